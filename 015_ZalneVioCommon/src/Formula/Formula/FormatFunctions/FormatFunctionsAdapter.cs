/*
 * Abstract source of the format functions a field's formula editor can offer.
 */
using System.Collections.ObjectModel;
using CyroTix.DefLib.Access.Enum;

namespace ZalneVio.Common.Formula.Formula.FormatFunctions
{
    public abstract class FormatFunctionsAdapter
    {
        public abstract ObservableCollection<FormatFunction> FormatFunctions4Field { get; }
    }
}
