/*
 * Exposes a function literal's first argument as a string.
 */
using CyroTix.BrickSDK1.Attr;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Process.Lib.Language.Impl
{
    public interface IFunctionLiteralAdapter
    {
        string FirstArgumentAsString { get; }
    }
}
