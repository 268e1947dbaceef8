/*
 * Units a formula value can be measured in, each with a Lang key for its display text. None has an
 * empty key and so no label.
 */
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.FormulaIntervals
{
    public enum FormulaInterval
    {
        [Lang("")]
        None,
        [Lang("1472#TAGE")]
        Days,
        [Lang("1473#MONATE")]
        Months,
        [Lang("1474#WOCHEN")]
        Weeks,
        [Lang("1475#JAHRE")]
        Years,
        [Lang("1476#WERT")]
        Decimal,
        [Lang("1477#GANZZAHLIGER WERT")]
        Number,
        [Lang("9613#STUNDEN")]
        Hours,
        [Lang("9614#MINUTEN")]
        Minutes
    }
}
