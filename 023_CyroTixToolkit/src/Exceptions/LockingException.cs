using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// A record could not be locked for exclusive changes, because another session holds the lock. Its message is shown to the user as it is.
    /// </summary>
    [Serializable]
    public class LockingException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message shown to the user.
        /// </summary>
        public LockingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates the exception from serialized data.
        /// </summary>
        protected LockingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
