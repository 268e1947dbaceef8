/*
 * Attribute for a field that lists the int values it applies to. IsValid reports whether a given
 * value is among them, so an attribute built with no values accepts none.
 */
using System;
using System.Linq;

namespace CyroTix.Server.Configuration.Lib.Sources.Enums
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false, Inherited=false)]
    public class TermValidForAttribute : Attribute
    {
        private readonly int[] _validFor;

        public TermValidForAttribute(params int[] validFor)
        {
            this._validFor = validFor;
        }

        public bool IsValid(int argument)
        {
            return _validFor.Contains(argument);
        }
    }
}
