/*
 * Internal tag for String values (0) and UInt values (1, implicit).
 */
namespace CyroTix.Server.Network.Lib.Formatter
{
    internal enum SimpleValueFormatterType
    {
        String = 0,
        UInt
    }
}
