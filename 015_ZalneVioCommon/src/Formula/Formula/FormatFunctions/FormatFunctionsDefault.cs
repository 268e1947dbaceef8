/*
 * Supplies the fallback format function list, which holds only None, so these source types offer
 * no date or time part. The collection is created on first read and reused afterwards.
 */
using System.Collections.ObjectModel;
using CyroTix.DefLib.Access.Enum;

namespace ZalneVio.Common.Formula.Formula.FormatFunctions
{
    public class FormatFunctionsDefault : FormatFunctionsAdapter
    {
        private ObservableCollection<FormatFunction> _formatfunctions;

        public override ObservableCollection<FormatFunction> FormatFunctions4Field
        {
            get
            {
                if (_formatfunctions != null)
                    return _formatfunctions;
                
                _formatfunctions = new ObservableCollection<FormatFunction>
                {
                    FormatFunction.None
                };

                return _formatfunctions;
            }
        }
    }
}
