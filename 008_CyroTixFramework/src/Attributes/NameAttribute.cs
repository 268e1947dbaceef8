/*
 * Attribute holding one string, fixed at construction and only readable afterward.
 */
using System;

namespace CyroTix.Framework.Attributes
{
    public class NameAttribute : Attribute
    {
        public string Name { get; }

        public NameAttribute( string name )
        {
            // Stored as given, with no check for null or empty.
            Name = name;
        }
    }
}
