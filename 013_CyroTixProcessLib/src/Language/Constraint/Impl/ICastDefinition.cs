/*
 * Describes a cast as a key string paired with a function string.
 */
using System.Diagnostics;

namespace CyroTix.Process.Lib.Language.Constraint.Impl
{
    public interface ICastDefinition
    {
        string Key { get; }

        string Function { get; }
    }
}
