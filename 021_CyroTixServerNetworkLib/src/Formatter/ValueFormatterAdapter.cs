/*
 * The contract each value formatter implements to write a value to a stream and read it back.
 */
using System.IO;

namespace CyroTix.Server.Network.Lib.Formatter
{
    internal abstract class ValueFormatterAdapter
    {
        internal abstract void Serialize(Stream targetStream, object value);
        internal abstract object Deserialize(Stream inputStream);
    }
}
