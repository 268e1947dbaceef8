/*
 * Declares an attribute that carries no values, so it only marks the element it decorates.
 */
using System;

namespace CyroTix.Toolkit.Attributes
{
    public class CacheClearAttribute : Attribute
    {
        public CacheClearAttribute()
        {
        }
    }
}
