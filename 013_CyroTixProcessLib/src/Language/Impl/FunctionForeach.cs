/*
 * Sealed serializable FunctionGenericCall subclass with nothing but a constructor chaining to its
 * base.
 */
using System;
using CyroTix.Process.Lib.Language.Payload;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionForeach : FunctionGenericCall
    {
        public FunctionForeach()
            : base()
        {
        }
    }
}
