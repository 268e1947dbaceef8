/*
 * Kinds of source a formula editor works with: default, date, time, decimal, numeric or personnel.
 */
namespace ZalneVio.Common.Formula.Formula
{
    public enum FormulaEditorSourceType
    {
        FormulaEditorSourceTypeDefault,
        FormulaEditorSourceTypeDate,
        FormulaEditorSourceTypeTime,
        FormulaEditorSourceTypeDecimal,
        FormulaEditorSourceTypeNumeric,
        FormulaEditorSourceTypePersonnel
    }
}
