/*
 * Exception for a failed unit-test assertion. It carries brick and rule names, which are saved
 * under "brickName" and "ruleName" during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public sealed class UnitTestAssertException : BaseException
    {
        public UnitTestAssertException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys must match those written in GetObjectData. A missing key throws a
            // SerializationException.
            BrickName = info.GetString("brickName");
            RuleName = info.GetString("ruleName");
        }

        public UnitTestAssertException(string brickName, string ruleName, string msg)
            : base(msg)
        {
            BrickName = brickName;
            RuleName = ruleName;
        }

        /// <summary>
        /// Both names can also be set after construction, and the values present at serialization
        /// time are the ones stored.
        /// </summary>
        public string BrickName { get; set; }

        public string RuleName { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("brickName", BrickName);
            info.AddValue("ruleName", RuleName);
            base.GetObjectData(info, context);
        }
    }
}
