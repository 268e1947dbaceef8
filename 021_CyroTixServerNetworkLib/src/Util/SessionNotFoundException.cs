using System;

namespace CyroTix.Server.Network.Lib.Util
{
    /// <summary>
    /// The server does not know (or no longer knows) the session of a call.
    /// </summary>
    public class SessionNotFoundException : Exception
    {
        public SessionNotFoundException(string message) : base(message)
        {
        }

        public SessionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
