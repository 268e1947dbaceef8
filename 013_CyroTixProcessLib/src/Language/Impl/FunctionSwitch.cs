/*
 * Sealed serializable class whose only member is a constructor chaining to object.
 */
using System;
using CyroTix.Process.Lib.Language.Serialization;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionSwitch
    {
        public FunctionSwitch()
            : base()
        {
        }
    }
}
