/*
 * Sealed serializable class holding the constant intern name BaseApiDefinition_Sequence and an
 * empty constructor.
 */
using System;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionSequence
    {
        public const string InternName = "BaseApiDefinition_Sequence";

        public FunctionSequence()
        {
        }
    }
}
