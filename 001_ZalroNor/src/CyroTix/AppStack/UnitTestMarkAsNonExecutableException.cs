using System;
using System.Runtime.Serialization;

namespace CyroTix.AppStack
{
    /// <summary>
    /// Thrown in a unit test run to mark the rule under test as not executable; the runtime passes it on
    /// unwrapped, like UnitTestAssertException.
    /// </summary>
    [Serializable]
    public sealed class UnitTestMarkAsNonExecutableException : Exception
    {
        public UnitTestMarkAsNonExecutableException(string message)
            : base(message)
        {
        }

        private UnitTestMarkAsNonExecutableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
