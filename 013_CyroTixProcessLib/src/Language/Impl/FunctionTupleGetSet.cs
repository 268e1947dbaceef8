/*
 * Serializable, non-sealed class holding nothing but a constructor that chains to object.
 */
using System;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public class FunctionTupleGetSet
    {

        public FunctionTupleGetSet()
            : base()
        {
        }
    }
}
