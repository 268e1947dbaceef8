/*
 * Values a formula can use: a free value (None), today, the personnel function, or now.
 */
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.FormulaVariables
{
    public enum FormulaVariable
    {
        [Lang("1480#Freier Wert")]
        None,

        [Lang("1481#HEUTE")]
        Today,
        [Lang("1482#ANWENDERFUNKTION")]
        PersonnelFunction,
        [Lang("9602#JETZT")]
        Now
    }
}
