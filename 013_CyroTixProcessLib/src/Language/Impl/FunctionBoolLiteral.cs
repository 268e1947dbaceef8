/*
 * Bool literal on FunctionValueAdapter. Its bool constructor stores the value without the Value
 * setter's change notification.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    /// <summary>
    /// A boolean constant/literal.
    /// </summary>
    [Serializable]
    public sealed class FunctionBoolLiteral : FunctionValueAdapter<bool>
    {
        public FunctionBoolLiteral() { }
        public FunctionBoolLiteral(bool v) : base(v) { }
    }
}
