using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// The user is already signed in with another session and may not sign in twice. Its message is shown to the user as it is.
    /// </summary>
    [Serializable]
    public class AlreadyLoggedInException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message shown to the user.
        /// </summary>
        public AlreadyLoggedInException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates the exception from serialized data.
        /// </summary>
        protected AlreadyLoggedInException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
