/*
 * Wraps a byte array in a MemoryStream over the same buffer, without copying it.
 */
using System.IO;

namespace CyroTix.Server.CoreApi.Lib
{
    public static class ByteArrayExtension
    {
        public static MemoryStream GetStream(this byte[] byteArray)
        {
            return new MemoryStream(byteArray);
        }
    }
}
