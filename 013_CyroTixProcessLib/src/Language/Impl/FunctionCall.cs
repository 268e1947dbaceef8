/*
 * Serializable class with only an empty constructor; FunctionDisable derives from it.
 */
using System;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public class FunctionCall
    {
        public FunctionCall()
        {
        }
    }
}
