/*
 * Attribute that records one integer index, set in the constructor and read-only afterwards.
 */
using System;

namespace CyroTix.Toolkit.Attributes
{
    public class IndexAttribute : Attribute
    {
        public int Index { get; }

        public IndexAttribute(int index)
        {
            Index = index;
        }
    }
}
