/*
 * Sealed serializable FunctionCall subclass that adds only a constructor chaining to its base.
 */
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [System.Serializable]
    public sealed class FunctionDisable : FunctionCall
    {
        public FunctionDisable()
            : base()
        {
        }
    }
}
