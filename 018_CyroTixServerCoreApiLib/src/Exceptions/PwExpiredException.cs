using System;
using System.Runtime.Serialization;

namespace CyroTix.Server.CoreApi.Lib.Exceptions
{
    /// <summary>
    /// Raised by a sign-in whose password has expired (<see cref="AuthenticationResult.PwExpired"/>);
    /// the message is shown to the user before the password must be changed.
    /// </summary>
    [Serializable]
    public sealed class PwExpiredException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PwExpiredException"/> class.
        /// </summary>
        public PwExpiredException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Restores the exception sent from the server to the client.
        /// </summary>
        private PwExpiredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
