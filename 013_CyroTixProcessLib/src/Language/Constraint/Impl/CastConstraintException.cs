/*
 * Exception whose settable properties record a cast's function name, source type and target type.
 */
using System;

namespace  CyroTix.Process.Lib.Language.Constraint.Impl
{
    public sealed class CastConstraintException : System.Exception
    {
        public string FunctionName { get; set; }
        public Type TargetType { get; set; }
        public Type SourceType { get; set; }
    }
}
