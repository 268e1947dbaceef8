/*
 * Sealed serializable class with only a constructor chaining to object.
 */
using System;
using CyroTix.Process.Lib.Language.Payload;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionTuple 
    {
        public FunctionTuple() : base() { }
    }
}
