/*
 * Serializable class whose sole member is an empty constructor chaining to object.
 */
using System;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public class FunctionCustomCall
    {
        public FunctionCustomCall()
            : base()
        {
        }
    }
}
