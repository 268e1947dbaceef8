/*
 * String literal on FunctionValueAdapter; a null value prints as empty through ToString.
 */
using System;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionStringLiteral : FunctionValueAdapter<string>
    {

        public FunctionStringLiteral() { }

    }
}
