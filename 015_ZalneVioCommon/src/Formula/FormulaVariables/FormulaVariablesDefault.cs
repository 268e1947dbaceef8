/*
 * Supplies the fallback variable list, holding only None, for source types without variables of
 * their own. The collection is built on first read and reused by this adapter afterwards.
 */
using System.Collections.ObjectModel;

namespace ZalneVio.Common.Formula.FormulaVariables
{
    public class FormulaVariablesDefault : FormulaVariablesAdapter
    {
        private ObservableCollection<FormulaVariable> _formulaVariables;

        public override ObservableCollection<FormulaVariable> FormulaVariables4Field
        {
            get
            {
                if (_formulaVariables == null)
                    _formulaVariables = new ObservableCollection<FormulaVariable>
                    {
                        FormulaVariable.None
                    };

                return _formulaVariables;
            }
        }
    }
}
