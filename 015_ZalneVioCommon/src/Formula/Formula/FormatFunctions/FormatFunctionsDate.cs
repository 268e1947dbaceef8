/*
 * Supplies the format functions for date fields: None, then year, day of week, week of year,
 * month, quarter and day. The list is built on the first read of FormatFunctions4Field. Every
 * later read of the same adapter returns that instance, so any change a caller makes to it
 * persists.
 */
using System.Collections.ObjectModel;
using CyroTix.DefLib.Access.Enum;

namespace ZalneVio.Common.Formula.Formula.FormatFunctions
{
    public class FormatFunctionsDate : FormatFunctionsAdapter
    {
        private ObservableCollection<FormatFunction> _formatfunctions;

        public override ObservableCollection<FormatFunction> FormatFunctions4Field
        {
            get
            {
                if (_formatfunctions == null)
                    _formatfunctions = new ObservableCollection<FormatFunction>
                    {
                        FormatFunction.None,
                        FormatFunction.Year,
                        FormatFunction.DayOfWeek,
                        FormatFunction.WeekOfYear,
                        FormatFunction.Month,
                        FormatFunction.Quarter,
                        FormatFunction.Day
                    };

                return _formatfunctions;
            }
        }
    }
}
