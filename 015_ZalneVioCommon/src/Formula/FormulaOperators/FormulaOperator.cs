/*
 * Arithmetic operators for formulas plus None, each labelled with its own symbol as Lang text.
 */
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.FormulaOperators
{
    public enum FormulaOperator
    {
        [Lang("")]
        None,
        [Lang("+")]
        Plus,
        [Lang("-")]
        Minus,
        [Lang("*")]
        Multiply,
        [Lang("/")]
        Divide
    }
}
