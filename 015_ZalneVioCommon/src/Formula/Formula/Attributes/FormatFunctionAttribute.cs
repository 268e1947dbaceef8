/*
 * Attribute that stores a FormatFunction value in the inherited Member property.
 */
using CyroTix.DefLib.Access.Enum;

namespace ZalneVio.Common.Formula.Formula.Attributes
{
    public class FormatFunctionAttribute : FormulaAttributeBase
    {
        public FormatFunctionAttribute(FormatFunction member)
        {
            Member = member;
        }
    }
}
