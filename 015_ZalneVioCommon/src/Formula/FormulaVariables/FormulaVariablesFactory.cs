/*
 * Picks the variable list for an editor source type. Date, Time and Personnel each get a dedicated
 * adapter, and every other type gets the default one containing only None. Each call returns a new
 * adapter, so lazily built lists are not shared between calls.
 */
namespace ZalneVio.Common.Formula.FormulaVariables
{
    public static class FormulaVariablesFactory
    {
        public static FormulaVariablesAdapter Create(ZalneVio.Common.Formula.Formula.FormulaEditorSourceType formulaEditorSourceType)
        {
            switch (formulaEditorSourceType)
            {
                case ZalneVio.Common.Formula.Formula.FormulaEditorSourceType.FormulaEditorSourceTypeDate:
                    return new FormulaVariablesDate();

                case ZalneVio.Common.Formula.Formula.FormulaEditorSourceType.FormulaEditorSourceTypeTime:
                    return new FormulaVariablesTime();

                case ZalneVio.Common.Formula.Formula.FormulaEditorSourceType.FormulaEditorSourceTypePersonnel:
                    return new FormulaVariablesPersonnel();

                default:
                    return new FormulaVariablesDefault();
            }
        }
    }
}
