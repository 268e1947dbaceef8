/*
 * Supplies the format functions for time fields, with None listed first as in the date and default
 * lists. The collection is built lazily on the first read of FormatFunctions4Field. Later reads
 * return the same instance, so all consumers of one adapter share it.
 */
using System.Collections.ObjectModel;
using CyroTix.DefLib.Access.Enum;

namespace ZalneVio.Common.Formula.Formula.FormatFunctions
{
    /// <summary>
    /// Time fields offer hour, minute, quarter-hour and half-hour parts.
    /// </summary>
    public class FormatFunctionsTime : FormatFunctionsAdapter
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
                        FormatFunction.Hour,
                        FormatFunction.Minute,
                        FormatFunction.QuarterHour,
                        FormatFunction.HalfHour
                    };

                return _formatfunctions;
            }
        }
    }
}
