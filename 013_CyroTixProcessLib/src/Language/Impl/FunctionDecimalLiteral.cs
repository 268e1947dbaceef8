/*
 * Decimal literal on FunctionValueAdapter. With only a parameterless constructor, the value starts
 * at zero.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionDecimalLiteral : FunctionValueAdapter<decimal>
    {
        public FunctionDecimalLiteral() { }
    }
}
