/*
 * Sealed serializable class with only an empty constructor.
 */
using System;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionStart
    {

        public FunctionStart()
        {
        }
    }
}
