/*
 * Attribute that stores a FormulaVariable value in the inherited Member property.
 */
using ZalneVio.Common.Formula.FormulaVariables;

namespace ZalneVio.Common.Formula.Formula.Attributes
{
    public class FormulaVariableAttribute : FormulaAttributeBase
    {
        public FormulaVariableAttribute(FormulaVariable member)
        {
            Member = member;
        }
    }
}
