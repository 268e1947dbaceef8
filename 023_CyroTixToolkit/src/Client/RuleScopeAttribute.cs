using System;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Toolkit.Client
{
    /// <summary>
    /// Marks a built-in rule name with the side (server, client or both) the rule works on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RuleScopeAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public RuleScopeAttribute(RuleScope scope)
        {
            Scope = scope;
        }

        /// <summary>
        /// The side the rule works on.
        /// </summary>
        public RuleScope Scope { get; }
    }
}
