/*
 * Sealed serializable FunctionAdapter subclass with only a constructor chaining to the base.
 */
using System;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionPlug : FunctionAdapter
    {
        public FunctionPlug()
            : base()
        {
        }
    }
}
