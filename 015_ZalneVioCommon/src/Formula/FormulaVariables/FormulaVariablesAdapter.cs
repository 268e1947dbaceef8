/*
 * Abstract source of the formula variables a field's editor can offer.
 */
using System.Collections.ObjectModel;

namespace ZalneVio.Common.Formula.FormulaVariables
{
    public abstract class FormulaVariablesAdapter
    {
        public abstract ObservableCollection<FormulaVariable> FormulaVariables4Field { get; }
    }
}
