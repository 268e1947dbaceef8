/*
 * Exception naming a rule that could not be found, with the rule name kept through serialization
 * under the key "rule".
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public sealed class RuleNotFoundException : BaseException
    {
        /// <summary>
        /// A public mutable field, not a property, and it is the value that gets serialized.
        /// </summary>
        public string RuleName;

        public RuleNotFoundException(string ruleName, string message)
            : base(message)
        {
            RuleName = ruleName;
        }

        public RuleNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            RuleName = (string)info.GetValue("rule", typeof(string));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("rule", RuleName);
            base.GetObjectData(info, context);
        }
    }
}
