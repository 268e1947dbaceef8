/*
 * Supplies the formula variables offered for personnel fields: None and PersonnelFunction. Like
 * the date and default adapters, it builds the collection on the first read and returns that same
 * instance afterwards.
 */
using System.Collections.ObjectModel;

namespace ZalneVio.Common.Formula.FormulaVariables
{
    public class FormulaVariablesPersonnel : FormulaVariablesAdapter
    {
        private ObservableCollection<FormulaVariable> _formulaVariables;

        public override ObservableCollection<FormulaVariable> FormulaVariables4Field
        {
            get
            {
                if (_formulaVariables == null)
                {
                    _formulaVariables = new ObservableCollection<FormulaVariable>()
                    {
                        FormulaVariable.None,
                        FormulaVariable.PersonnelFunction
                    };
                }
                return _formulaVariables;
            }
        }
    }
}
