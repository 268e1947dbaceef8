/*
 * Serializing writes only the Null marker byte, and deserializing returns null without reading
 * anything more from the stream.
 */
using System.IO;

namespace CyroTix.Server.Network.Lib.Formatter
{
    internal sealed class NullValueFormatter : ValueFormatterAdapter
    {
        internal override void Serialize(Stream targetStream, object value)
        {
            targetStream.WriteByte((byte)ValueFormatterTypes.Null);
        }

        internal override object Deserialize(Stream inputStream)
        {
            return null;
        }
    }
}
