/*
 * Attribute that stores a FormulaOperator value in the inherited Member property.
 */
using ZalneVio.Common.Formula.FormulaOperators;

namespace ZalneVio.Common.Formula.Formula.Attributes
{
    public class FormulaOperatorAttribute : FormulaAttributeBase
    {
        public FormulaOperatorAttribute(FormulaOperator member)
        {
            Member = member;
        }
    }
}
