/*
 * Attribute that carries a single read-only string tag, given when it is constructed.
 */
using System;
using CyroTix.Toolkit.Cache;

namespace CyroTix.Toolkit.Attributes
{
    public class TagAttribute : Attribute
    {
        public string Tag { get; }

        public TagAttribute(string tag)
        {
            Tag = tag;
        }
    }
}
