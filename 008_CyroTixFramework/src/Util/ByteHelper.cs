/*
 * Converts long, uint, ushort and Guid values to and from bytes in arrays or streams, with the
 * least significant byte first. Most writers have a reader that takes the same layout back, so
 * values round-trip through the pair. The array methods write at the given offset, or at 0 for
 * long, and need room there: eight bytes for long, four for uint, two for ushort and sixteen for a
 * Guid.
 */
using System;
using System.IO;

namespace CyroTix.Framework.Util
{
    public static class ByteHelper
    {
        /// <summary>
        /// Example: 0x0102 is stored as 02, 01, then six zero bytes. A negative value stores its
        /// two's complement bytes.
        /// </summary>
        public static void LongToByteArray(long v, byte[] array)
        {
            array[0] = (byte) (v & 0xFF);
            array[1] = (byte) ((v >> 8) & 0xFF);
            array[2] = (byte) ((v >> 16) & 0xFF);
            array[3] = (byte) ((v >> 24) & 0xFF);

            array[4] = (byte) ((v >> 32) & 0xFF);
            array[5] = (byte) ((v >> 40) & 0xFF);
            array[6] = (byte) ((v >> 48) & 0xFF);
            array[7] = (byte) ((v >> 56) & 0xFF);
        }

        public static long LongFromByteArray(byte[] array)
        {
            // The shifted bytes never overlap, so adding them equals OR-ing them. The top byte
            // shifted by 56 brings back the sign of a negative long.
            return ( (long) array[0] ) +
                   ( (long) array[1] << 8 ) +
                   ( (long) array[2] << 16 ) +
                   ( (long) array[3] << 24 ) +
                   ( (long) array[4] << 32 ) +
                   ( (long) array[5] << 40 ) +
                   ( (long) array[6] << 48 ) +
                   ( (long) array[7] << 56 );
        }

        public static void UIntToStream(uint val, Stream stream)
        {
            stream.WriteByte( (byte) ( val & 0xFF ) );
            stream.WriteByte( (byte) ( ( val >> 8 ) & 0xFF ) );
            stream.WriteByte( (byte) ( ( val >> 16 ) & 0xFF ) );
            stream.WriteByte( (byte) ( ( val >> 24 ) & 0xFF ) );
        }

        public static uint UIntFromStream(Stream stream)
        {
            int num = stream.ReadByte();
            int num2 = stream.ReadByte();
            int num3 = stream.ReadByte();
            int num4 = stream.ReadByte();
            // A fourth byte of 0x80 or more makes num4 << 24 negative. In the default unchecked
            // context, the cast to uint keeps the bit pattern, so values above int.MaxValue come
            // back whole.
            return (uint) ( num + ( num2 << 8 ) + ( num3 << 16 ) + ( num4 << 24 ) );
        }

        public static void UIntToByteArray(uint val, byte[] targetArray, int offset)
        {
            targetArray[offset] = (byte) ( val & 0xFF );
            targetArray[offset + 1] = (byte) ( ( val >> 8 ) & 0xFF );
            targetArray[offset + 2] = (byte) ( ( val >> 16 ) & 0xFF );
            targetArray[offset + 3] = (byte) ( ( val >> 24 ) & 0xFF );
        }

        public static void UShortToByteArray(ushort val, byte[] targetArray, int offset)
        {
            targetArray[offset] = (byte) ( val & 0xFF );
            targetArray[offset + 1] = (byte) ( ( val >> 8 ) & 0xFF );
        }

        public static uint UIntFromByteArray(byte[] sourceArray, int offset)
        {
            int num = sourceArray[offset];
            int num2 = sourceArray[offset + 1] << 8;
            int num3 = sourceArray[offset + 2] << 16;
            int num4 = sourceArray[offset + 3] << 24;
            // As in UIntFromStream, the cast to uint restores values whose top byte is 0x80 or
            // more.
            return (uint) ( num + num2 + num3 + num4 );

        }

        public static void UShortToStream(ushort uval, Stream stream)
        {
            stream.WriteByte( (byte) ( uval & 0xFF ) );
            stream.WriteByte( (byte) ( ( uval >> 8 ) & 0xFF ) );
        }

        public static ushort UShortFromByteArray(byte[] sourceArray, int offset)
        {
            int num = sourceArray[offset];
            int num2 = sourceArray[offset + 1] << 8;
            return (ushort) ( num + num2 );
        }

        public static void GuidToStream(Guid g, Stream targetStream)
        {
            // Guid.ToByteArray yields 16 bytes in the Guid's own order, which the Guid(byte[])
            // constructor in the readers takes back.
            byte[] b = g.ToByteArray();
            targetStream.Write(b, 0, b.Length);
        }

        public static void GuidToByteArray(Guid g, byte[] targetArray, int offset)
        {
            Buffer.BlockCopy(g.ToByteArray(), 0, targetArray, offset, 16);
        }

        public static Guid GuidFromByteArray(byte[] sourceArray, int offset)
        {
            var b = new byte[16];
            Buffer.BlockCopy(sourceArray, offset, b, 0, 16);
            return new Guid(b);
        }

        public static Guid GuidFromStream(Stream stream)
        {
            var b = new byte[16];
            // Read may return fewer than 16 bytes, so keep reading until 16 arrive or the stream ends.
            stream.ReadAtLeast(b, 16, false);
            return new Guid(b);
        }

    }
}
