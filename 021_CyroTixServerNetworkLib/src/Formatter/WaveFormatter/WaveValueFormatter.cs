/*
 * Serialize puts a one-byte ValueFormatterTypes tag before the WaveFormatter output, while
 * Deserialize hands the stream straight to WaveFormatter without reading such a byte itself.
 */
using System.IO;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
  internal sealed class WaveValueFormatter : ValueFormatterAdapter
  {
    internal override object Deserialize(Stream inputStream)
    {
      return WaveFormatter.Deserialize(inputStream);
    }

    internal override void Serialize(Stream targetStream, object value)
    {
      targetStream.WriteByte((byte)ValueFormatterTypes.WaveFormatter);
      WaveFormatter.Serialize(targetStream, value);
    }
  }
}
