/*
 * Serializable class with no members beyond the implicit default constructor.
 */
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Impl
{
    [System.Serializable]
    public class FunctionIf
    {
    }
}
