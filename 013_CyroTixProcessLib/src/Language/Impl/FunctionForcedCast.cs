/*
 * Sealed serializable FunctionAdapter subclass whose only member is a constructor chaining to the
 * base.
 */
using CyroTix.Process.Lib.Language;
using System;
using System.Diagnostics;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionForcedCast : FunctionAdapter
    {
        public FunctionForcedCast() : base()
        {
        }
    }
}
