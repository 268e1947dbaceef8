/*
 * Serializable class with only an empty constructor; FunctionForeach derives from it.
 */
using System;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public class FunctionGenericCall
    {
        public FunctionGenericCall()
        {
        }
    }
}
