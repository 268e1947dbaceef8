/*
 * Sealed serializable class with no instance state that only supplies two constant intern names.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [Serializable]
    public sealed class FunctionLet
    {
        public const string InternName = "BaseApiDefinition_SpecialLet";

        public const string InternLambdaName = "BaseApiDefinition_LetPlaceHolder";
    }
}
