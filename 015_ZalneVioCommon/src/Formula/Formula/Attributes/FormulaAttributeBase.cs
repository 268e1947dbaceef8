/*
 * Base attribute holding one untyped Member value that derived attributes set.
 */
using System;

namespace ZalneVio.Common.Formula.Formula.Attributes
{
    public abstract class FormulaAttributeBase : Attribute
    {
        public object Member { get; set; }
    }
}
