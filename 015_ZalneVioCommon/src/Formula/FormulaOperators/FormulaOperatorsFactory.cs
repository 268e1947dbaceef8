using System.Collections.ObjectModel;
using ZalneVio.Common.Formula.Formula;

namespace ZalneVio.Common.Formula.FormulaOperators
{
    /// <summary>
    /// The formula operators offered for one kind of field.
    /// </summary>
    public class FormulaOperatorsAdapter
    {
        public FormulaOperatorsAdapter(params FormulaOperator[] formulaOperators)
        {
            FormulaOperators4Field = new ObservableCollection<FormulaOperator>(formulaOperators);
        }

        public ObservableCollection<FormulaOperator> FormulaOperators4Field { get; private set; }
    }

    public static class FormulaOperatorsFactory
    {
        /// <summary>
        /// Dates and times can only be shifted by an interval (plus, minus); numbers can also be
        /// multiplied and divided. Personnel and other fields get only None.
        /// </summary>
        public static FormulaOperatorsAdapter Create(FormulaEditorSourceType formulaEditorSourceType)
        {
            switch (formulaEditorSourceType)
            {
                case FormulaEditorSourceType.FormulaEditorSourceTypeDate:
                case FormulaEditorSourceType.FormulaEditorSourceTypeTime:
                    return new FormulaOperatorsAdapter(FormulaOperator.None, FormulaOperator.Plus, FormulaOperator.Minus);

                case FormulaEditorSourceType.FormulaEditorSourceTypeDecimal:
                case FormulaEditorSourceType.FormulaEditorSourceTypeNumeric:
                    return new FormulaOperatorsAdapter(FormulaOperator.None, FormulaOperator.Plus, FormulaOperator.Minus,
                        FormulaOperator.Multiply, FormulaOperator.Divide);

                default:
                    return new FormulaOperatorsAdapter(FormulaOperator.None);
            }
        }
    }
}
