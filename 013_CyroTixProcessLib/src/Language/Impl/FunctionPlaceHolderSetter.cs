/*
 * Serializable, non-sealed class with only a constructor chaining to object.
 */
using System;
using CyroTix.Framework.Util;


namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public class FunctionPlaceHolderSetter
    {
        public FunctionPlaceHolderSetter() : base()
        {
        }
    }
}
