using System.Collections.ObjectModel;
using ZalneVio.Common.Formula.Formula;

namespace ZalneVio.Common.Formula.FormulaIntervals
{
    /// <summary>
    /// The interval units offered for one kind of field.
    /// </summary>
    public class FormulaIntervalsAdapter
    {
        public FormulaIntervalsAdapter(params FormulaInterval[] formulaIntervals)
        {
            FormulaIntervals4Field = new ObservableCollection<FormulaInterval>(formulaIntervals);
        }

        public ObservableCollection<FormulaInterval> FormulaIntervals4Field { get; private set; }
    }

    public static class FormulaIntervalsFactory
    {
        /// <summary>
        /// Dates are shifted by days, weeks, months or years, times by hours or minutes, decimals
        /// by a value and whole numbers by a whole value. Personnel and other fields get only None.
        /// </summary>
        public static FormulaIntervalsAdapter Create(FormulaEditorSourceType formulaEditorSourceType)
        {
            switch (formulaEditorSourceType)
            {
                case FormulaEditorSourceType.FormulaEditorSourceTypeDate:
                    return new FormulaIntervalsAdapter(FormulaInterval.None, FormulaInterval.Days, FormulaInterval.Weeks,
                        FormulaInterval.Months, FormulaInterval.Years);

                case FormulaEditorSourceType.FormulaEditorSourceTypeTime:
                    return new FormulaIntervalsAdapter(FormulaInterval.None, FormulaInterval.Hours, FormulaInterval.Minutes);

                case FormulaEditorSourceType.FormulaEditorSourceTypeDecimal:
                    return new FormulaIntervalsAdapter(FormulaInterval.None, FormulaInterval.Decimal);

                case FormulaEditorSourceType.FormulaEditorSourceTypeNumeric:
                    return new FormulaIntervalsAdapter(FormulaInterval.None, FormulaInterval.Number);

                default:
                    return new FormulaIntervalsAdapter(FormulaInterval.None);
            }
        }
    }
}
