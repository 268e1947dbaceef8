/*
 * Encodes a string or a uint as a one-byte type tag followed by its payload, and decodes the same
 * layout. A string is sent as its UTF-8 bytes after a byte count written through ByteHelper. The
 * public static helpers handle only the payload, without the tag, so callers that use them
 * directly must agree on the type themselves.
 */
using System;
using System.IO;
using System.Text;
using CyroTix.Framework.Util;

namespace CyroTix.Server.Network.Lib.Formatter
{
    /// <summary>
    /// Formatter designed for strings and simple values
    /// </summary>
    internal class SimpleValueFormatter : ValueFormatterAdapter
    {
        internal override void Serialize(Stream targetStream, object value)
        {
            // Only string and uint are accepted; a boxed int, any other type and null all reach
            // the exception below.
            if (value is string str)
            {
                targetStream.WriteByte((byte)SimpleValueFormatterType.String);
                SerializeString(str, targetStream);
            }
            else if (value is uint v)
            {
                targetStream.WriteByte((byte)SimpleValueFormatterType.UInt);
                SerializeUInt(v, targetStream);
            }
            else
            {
                throw new ArgumentException("only strings and int values are supported");
            }
        }

        internal override object Deserialize(Stream inputStream)
        {
            SimpleValueFormatterType type = (SimpleValueFormatterType)inputStream.ReadByte();
            switch (type)
            {
                case SimpleValueFormatterType.String:
                    return DeserializeString(inputStream);
                case SimpleValueFormatterType.UInt:
                    return ByteHelper.UIntFromStream(inputStream);
                default:
                    throw new ArgumentException("unsupported simplevalueformatter type found: "+type);
            }

            
        }

        public static void SerializeString(string str, Stream targetStream)
        {
            // The prefix counts encoded bytes, not characters: "hé" is 3 UTF-8 bytes, so a length
            // of 3 comes before them.
            byte[] data = Encoding.UTF8.GetBytes(str);
            ByteHelper.UIntToStream((uint)data.Length, targetStream);
            targetStream.Write(data, 0, data.Length);
        }

        public static string DeserializeString(Stream inputStream)
        {
            uint length = ByteHelper.UIntFromStream(inputStream);
            byte[] data = new byte[length];
            inputStream.ReadExactly(data, 0, (int)length);
            return Encoding.UTF8.GetString(data, 0, (int)length);
        }

        /// <summary>
        /// Reads a 4-byte length at offset and then that many string bytes; totalLen is prefix plus
        /// payload so the caller can advance its offset, e.g. 3 payload bytes give totalLen 7. Too
        /// little data gives null with totalLen 0.
        /// </summary>
        public static string DeserializeString(byte[] inputData, int offset, out uint totalLen)
        {
            if (inputData == null || inputData.Length < 4)
            {
                totalLen = 0;
                return null;
            }
            uint length = ByteHelper.UIntFromByteArray(inputData, offset);
            // The sum is done in long so a huge length read from the data cannot wrap around and
            // pass this bounds check.
            if (inputData.Length < offset + 4 + (long)length)
            {
                totalLen = 0;
                return null;
            }
            byte[] b = new byte[(int)length];
            Array.Copy(inputData, offset+4, b, 0, (int)length);
            totalLen = length + 4;
            return Encoding.UTF8.GetString(b, 0, (int)length);
        }

        public static void SerializeUInt(uint v, Stream targetStream)
        {
            ByteHelper.UIntToStream(v, targetStream);
        }

        public static uint DeserializeUInt(Stream inputStream)
        {
            return ByteHelper.UIntFromStream(inputStream);
        }
    }
}
