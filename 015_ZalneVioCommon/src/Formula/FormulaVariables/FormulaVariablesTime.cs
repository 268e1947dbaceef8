/*
 * Supplies the formula variables for date-time fields: a cached list holding FormulaVariable.None
 * and FormulaVariable.Now.
 */
using System;
using System.Collections.ObjectModel;

namespace ZalneVio.Common.Formula.FormulaVariables
{
	/// <summary>
	/// DateTime field formula variables.
	/// </summary>
	public class FormulaVariablesTime : FormulaVariablesAdapter
	{
		ObservableCollection<FormulaVariable> _formulaVariables;

		public override ObservableCollection<FormulaVariable> FormulaVariables4Field
		{
			get
			{
				// The list is built on first read, and later reads return that same collection.
				if (_formulaVariables == null)
				{
					_formulaVariables = new ObservableCollection<FormulaVariable>() { FormulaVariable.None, FormulaVariable.Now };
				}
				return _formulaVariables;
			}
		}
	}
}
