/*
 * Sealed FunctionAdapter subclass; BrickDefinition checks for it as the init type when creating
 * result helpers.
 */
using System;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionCustomLiteral : FunctionAdapter
    {
        public FunctionCustomLiteral() { }
    }
}
