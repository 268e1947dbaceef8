using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public class CriticalRuleException : BaseException
    {
        /// <summary>
        /// Stored under the key "stack" during serialization; the constructor below must read the
        /// same key.
        /// </summary>
        public string[] Callstack;

        public CriticalRuleException(string message, Exception? innerException,
            List<string>? callstack)
            : base(message, innerException)
        {

            // A null callstack becomes an empty array, so Callstack is never null after
            // construction.
            if (callstack == null) callstack = new List<string>();
            Callstack = callstack.ToArray();
        }

        public CriticalRuleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Callstack = (string[])info.GetValue("stack", typeof(string[]));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("stack", Callstack);
            base.GetObjectData(info, context);
        }
    }
}
