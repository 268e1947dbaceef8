/*
 * Attribute that stores a FormulaInterval value in the inherited Member property.
 */
using ZalneVio.Common.Formula.FormulaIntervals;

namespace ZalneVio.Common.Formula.Formula.Attributes
{
    public class FormulaIntervalAttribute : FormulaAttributeBase
    {
        public FormulaIntervalAttribute(FormulaInterval member)
        {
            Member = member;
        }
    }
}
