using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// The install id is unknown, not licensed or not usable for this sign-in. Its message is shown to the user as it is.
    /// </summary>
    [Serializable]
    public class InstallIdException : BaseException
    {
        /// <summary>
        /// Creates the exception with the message shown to the user.
        /// </summary>
        public InstallIdException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates the exception from serialized data.
        /// </summary>
        protected InstallIdException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
