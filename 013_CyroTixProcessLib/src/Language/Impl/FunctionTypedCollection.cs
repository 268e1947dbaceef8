/*
 * Sealed serializable class with no state; its only member is a constructor chaining to object.
 */
using System;
using CyroTix.Process.Lib.Language.Payload;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionTypedCollection
    {
        public FunctionTypedCollection() : base()
        {
        }
    }
}
