/*
 * Writes the wave-formatter marker byte before the wave payload. Deserialize reads no marker, so
 * its caller must already have consumed that byte.
 */
using System.IO;
using CyroTix.Framework.Logging;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    internal sealed class Formatter : ValueFormatterAdapter
    {
        internal override void Serialize(Stream targetStream, object value)
        {
            targetStream.WriteByte((byte)ValueFormatterTypes.WaveFormatter);
            WaveFormatter.Serialize(targetStream, value);
        }

        internal override object Deserialize(Stream inputStream)
        {
            return WaveFormatter.Deserialize(inputStream);
        }
    }
}
