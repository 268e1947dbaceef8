/*
 * Encodes and decodes primitive values on a stream for the formatter. Integers use a
 * variable-length form: the value is cut into 7-bit groups, lowest first, and each byte carries
 * one group with its high bit set when another byte follows, so small values take one byte. Signed
 * values are cast to their unsigned form first, so any negative int costs five bytes and any
 * negative long costs ten. Float, double and Guid are written as raw bytes, char as two bytes with
 * the low byte first, and bool as one byte. Each numeric Read method stops after the same number
 * of bytes its Write counterpart produced, so the two must change together.
 */
using System;
using System.IO;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public static class PrimitiveSerialization
    {
        public static void WriteUInt(Stream stream, UInt32 i)
        {
            // Values 0 to 126 fit in one byte with the high bit clear. 127 takes the two-byte
            // branch even though it fits in 7 bits, and it still decodes correctly because the
            // reader only looks at continuation bits. Example: 300 has 44 in its low 7 bits and 2
            // above them, so it is written as 172 (44 + 128) followed by 2.
            if (i < 127)
            {
                var by = (byte)(i & 0x7F);
                stream.WriteByte(by);
                //first byte is our value, need nothing more
                return;
            }
            else if (i < 16384)
            {
                //14bits, we need 2 bytes
                var by = (byte)((i & 0x7F) + 128); //the first byte is marked to indicate a next byte is used, the last 128 indicate that yet another byte is used
                stream.WriteByte(by);
                by = (byte)((i >> 7) & 0x7F);
                stream.WriteByte(by);
                //our byte are only 7bits so we shift 7 bits to the right so we have the bits that was over the 7 bit limit
                return;
            }
            else if (i < 2097152)
            {
                //21bits, we need 3 bytes
                var by = (byte)((i & 0x7F) + 128);
                // Each branch repeats the same pattern one group longer. Every byte except the
                // last adds 128 to mark a continuation, and the last byte holds the remaining high
                // bits with its high bit clear.
                stream.WriteByte(by);
                by = (byte)(((i >> 7) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)((i >> 14) & 0x7F);
                stream.WriteByte(by);
                return;
            }
            else if (i < 268435456)
            {
                //28bits, we need 4 bytes
                var by = (byte)((i & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)(((i >> 7) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)(((i >> 14) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)((i >> 21) & 0x7F);
                stream.WriteByte(by);
                return;
            }
            else
            {
                //32bits we need to use 5bytes
                var by = (byte)((i & 0x7F) + 128);
                // A uint has at most 32 bits, so the fifth byte holds only the top 4 bits. For
                // example, -1 cast to uint is written as 255, 255, 255, 255, 15.
                stream.WriteByte(by);
                by = (byte)(((i >> 7) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)(((i >> 14) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)(((i >> 21) & 0x7F) + 128);
                stream.WriteByte(by);
                by = (byte)((i >> 28) & 0x7F);
                stream.WriteByte(by);
                return;
            }
        }
        public static void WriteShort(Stream stream, short s)
        {
            // The cast keeps the bits and drops the sign, so -1 is sent as 65535 and takes three
            // bytes. ReadShort casts back to recover the sign.
            WriteUShort(stream, (ushort)s);
        }
        public static short ReadShort(Stream stream)
        {
            return (short)ReadUShort(stream);
        }
        public static void WriteUShort(Stream stream, UInt16 s)
        {
            // Uses the same encoding as WriteUInt for values below 16384, but stops at three bytes
            // because a ushort has 16 bits. The third byte carries bits 14 and 15 only.
            if (s < 127)
            {
                int by = (byte)(s & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (s < 16384)
            {
                int by = (byte)((s & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((s >> 7) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else
            {
                int by = (byte)((s & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((s >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((s >> 14) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
        }

        public static ushort ReadUShort(Stream stream)
        {
            // Reads at most three bytes, matching WriteUShort. The third byte ends the value
            // whatever its high bit is.
            int by = stream.ReadByte();
            ushort i = (ushort)(by & 0x7F);
            if ((by & 0x80) == 0)
            {
                //no next byte
                return i;
            }
            by = stream.ReadByte();
            // Each further group is shifted left 7 bits more than the one before. For the bytes
            // 172 and 2, this gives 44 + (2 << 7) = 300.
            i += (ushort)((by & 0x7F) << 7); // the magic of 7-bit bytes
            if ((by & 0x80) == 0)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ushort)((by & 0x7F) << (7 + 7));
            return i;
        }
        public static void WriteInt(Stream stream, Int32 i)
        {
            // Negative ints always take the five-byte branch of WriteUInt, because their unsigned
            // form is at least 2^31.
            WriteUInt(stream, (uint)i);
        }
        public static void WriteFloat(Stream stream, float f)
        {
            // BitConverter uses the machine's byte order. The raw four bytes read back correctly
            // only when writer and reader share endianness.
            byte[] bytes = BitConverter.GetBytes(f);
            stream.Write(bytes, 0, bytes.Length);
        }
        public static float ReadFloat(Stream stream)
        {
            byte[] bytes = new byte[4];
            // ReadExactly throws EndOfStreamException when fewer than four bytes remain, instead
            // of returning a partial value.
            stream.ReadExactly(bytes, 0, 4);
            return BitConverter.ToSingle(bytes, 0);
        }
        public static void WriteDecimal(Stream stream, decimal f)
        {
            // decimal.GetBits returns four ints: three for the 96-bit integer part and one holding
            // scale and sign. Each int is varint-encoded, and the sign bit of a negative decimal
            // makes its last int take five bytes.
            int[] bits = decimal.GetBits(f);
            for (int i = 0; i < bits.Length; i++)
            {
                PrimitiveSerialization.WriteInt(stream, bits[i]);
            }
        }
        public static decimal ReadDecimal(Stream stream)
        {
            // Exactly four ints are read back, matching the length of the GetBits array that
            // WriteDecimal wrote.
            int[] bits = new int[4];
            for (int i = 0; i < bits.Length; i++)
            {
                bits[i] = PrimitiveSerialization.ReadInt(stream);
            }
            return new decimal(bits);
        }
        public static void WriteDouble(Stream stream, double f)
        {
            // Eight raw bytes in machine byte order, the same scheme as WriteFloat.
            byte[] bytes = BitConverter.GetBytes(f);
            stream.Write(bytes, 0, bytes.Length);
        }
        public static double ReadDouble(Stream stream)
        {
            byte[] bytes = new byte[8];
            stream.ReadExactly(bytes, 0, 8);
            return BitConverter.ToDouble(bytes, 0);
        }

        public static uint ReadUInt(Stream stream)
        {
            int by = stream.ReadByte();
            uint i = (uint)(by & 0x7F);
            // The < 128 test checks the continuation bit of the byte just read. It is equivalent
            // to the (by & 0x80) == 0 test in ReadUShort.
            if (by < 128)
            {
                //no next byte
                return i;
            }
            by = stream.ReadByte();
            i += (uint)((by & 0x7F) << 7); // the magic of 7-bit bytes
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (uint)((by & 0x7F) << (7 + 7));
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (uint)((by & 0x7F) << (7 + 7 + 7));
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            // The fifth byte ends the value unconditionally, matching the five-byte limit of
            // WriteUInt. After the shift by 28, only its low 4 bits stay inside 32 bits.
            i += (uint)((by & 0x7F) << (7 + 7 + 7 + 7));
            return i;
        }
        public static int ReadInt(Stream stream)
        {
            return (int)ReadUInt(stream);
        }
        public static void WriteULong(Stream stream, UInt64 l)
        {
            // Uses the WriteUInt scheme extended to 64 bits. Each else-if bound is 2 to the power
            // of 7 times the byte count; for example, 34359738368 is 2^35, the first value too
            // large for five bytes.
            if (l < 127)
            {
                ulong by = (byte)(l & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 16384)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 7) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 2097152)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 14) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 268435456)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 21) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 34359738368)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 21) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 28) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 4398046511104)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 21) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 28) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 35) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 562949953421312)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 21) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 28) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 35) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 42) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else if (l < 72057594037927936)
            {
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 21) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 28) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 35) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 42) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 49) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
            else
            {
                // Values of 2^56 and above take ten bytes. Nine continuation bytes cover bits 0 to
                // 62, and the tenth holds bit 63 alone, which is set for every negative long
                // passed through WriteLong.
                ulong by = (byte)((l & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 7) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 14) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 21) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 28) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 35) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 42) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 49) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)(((l >> 56) & 0x7F) + 128);
                stream.WriteByte((byte)by);
                by = (byte)((l >> 63) & 0x7F);
                stream.WriteByte((byte)by);
                return;
            }
        }
        public static void WriteLong(Stream stream, Int64 l)
        {
            WriteULong(stream, (ulong)l);
        }
        public static Int64 ReadLong(Stream stream)
        {
            return (long)ReadULong(stream);
        }
        public static UInt64 ReadULong(Stream stream)
        {
            // Reads up to ten bytes, mirroring WriteULong. The (ulong) cast is applied before the
            // shift, so groups beyond bit 31 are not lost to 32-bit int arithmetic.
            int by = stream.ReadByte();
            ulong i = (ulong)(by & 0x7F);
            if (by < 128)
            {
                //no next byte
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << 7; // the magic of 7-bit bytes
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << 14;
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 3);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 4);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 5);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 6);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 7);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            i += (ulong)(by & 0x7F) << (7 * 8);
            if (by < 128)
            {
                return i;
            }
            by = stream.ReadByte();
            // The tenth group is shifted by 63, so only its lowest bit survives, which is the only
            // bit WriteULong puts there.
            i += (ulong)(by & 0x7F) << (7 * 9);
            return i;
        }

        public static void WriteBool(Stream stream, bool v)
        {
            stream.WriteByte(v ? (byte)1 : (byte)0);
        }
        public static bool ReadBool(Stream stream)
        {
            // Only a byte equal to 1 reads as true; any other value, 0 included, gives false.
            return stream.ReadByte() == 1;
        }
        public static void WriteChar(Stream stream, Char c)
        {
            // Writes the low byte first, then the high byte, so 'A' (65) is written as 65, 0.
            stream.WriteByte((byte)(c & 0xFF));
            stream.WriteByte((byte)(c >> 8));
        }
        public static char ReadChar(Stream stream)
        {
            int i = stream.ReadByte();
            int j = stream.ReadByte() << 8;
            // Reassembles the low-first byte pair written by WriteChar.
            return (Char)(i + j);
        }
        public static void WriteReference(Stream stream, long refId)
        {
            // Reference ids use the same varint long encoding, so ids from 0 to 126 take a single
            // byte.
            PrimitiveSerialization.WriteLong(stream, refId);
        }
        public static long ReadReference(Stream stream)
        {
            return PrimitiveSerialization.ReadLong(stream);
        }
        public static void WriteGuid(Stream stream, Guid g)
        {
            // Guid.ToByteArray yields 16 bytes, which are written with no length prefix.
            byte[] b = g.ToByteArray();
            stream.Write(b, 0, b.Length);
        }
        public static Guid ReadGuid(Stream stream)
        {
            return CyroTix.Framework.Util.ByteHelper.GuidFromStream(stream);
        }
    }
}
