/*
 * Supplies the formula variables for date fields: None and Today. The list is created on the first
 * read of FormulaVariables4Field. That same instance is returned on every later read from this
 * adapter.
 */
using System.Collections.ObjectModel;

namespace ZalneVio.Common.Formula.FormulaVariables
{
    public class FormulaVariablesDate : FormulaVariablesAdapter
    {
        private ObservableCollection<FormulaVariable> _formulaVariables;

        public override ObservableCollection<FormulaVariable> FormulaVariables4Field
        {
            get
            {
                if (_formulaVariables == null)
                    _formulaVariables = new ObservableCollection<FormulaVariable>
                    {
                        FormulaVariable.None,
                        FormulaVariable.Today
                    };

                return _formulaVariables;
            }
        }
    }
}
