using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// Base of the program's own exceptions; serializable, so they can be passed from the server to the client.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        /// <summary>
        /// Creates the exception without message.
        /// </summary>
        public BaseException()
        {
        }

        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        public BaseException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates the exception with a message and the exception that caused it.
        /// </summary>
        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates the exception from serialized data.
        /// </summary>
        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
