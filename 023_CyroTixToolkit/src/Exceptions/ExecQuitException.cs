using System;

namespace CyroTix.Toolkit.Exceptions
{
    /// <summary>
    /// Thrown with only a message, to quit an execution.
    /// </summary>
    public class ExecQuitException : Exception
    {
        public ExecQuitException(string s) : base(s)
        {
        }
    }
}
