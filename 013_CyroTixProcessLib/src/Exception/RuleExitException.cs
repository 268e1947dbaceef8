using System;
using System.Runtime.Serialization;

namespace CyroTix.Process.Lib.Exception
{
    /// <summary>
    /// This exception is used to stop the execution of subrules 
    /// </summary>
    [global::System.Serializable]
    public sealed class RuleExitException : System.Exception
    {
        /// <summary>
        /// Text and Arguments are plain properties and are not restored by the serialization
        /// constructor.
        /// </summary>
        public RuleExitException() { }
        /// <summary>
        /// The base serialization constructor is not called, so the message and other base state
        /// are not restored from info.
        /// </summary>
        public RuleExitException(SerializationInfo info, StreamingContext context) { }
        public string Text { get; set; }
        public object[] Arguments { get; set; }
    }
}
