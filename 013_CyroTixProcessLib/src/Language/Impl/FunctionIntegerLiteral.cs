/*
 * Sealed serializable class with only an empty constructor; unlike the long and double literals,
 * it derives from no value adapter.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionIntegerLiteral
    {
        public FunctionIntegerLiteral() { }
    }
}
