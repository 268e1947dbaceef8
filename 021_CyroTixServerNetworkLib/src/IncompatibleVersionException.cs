using System;

namespace CyroTix.Server.Network.Lib
{
    /// <summary>
    /// Client and server speak different protocol or product versions.
    /// </summary>
    public class IncompatibleVersionException : Exception
    {
        public IncompatibleVersionException(string message) : base(message)
        {
        }

        public IncompatibleVersionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
