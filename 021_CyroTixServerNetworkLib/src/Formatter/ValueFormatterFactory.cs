/*
 * Write sends null to the null formatter and every other value to the wave formatter. Read reads
 * one marker byte and dispatches on it. Because Read consumes the marker before calling
 * Deserialize, the matching Deserialize reads only what follows that byte.
 */
using System;
using System.IO;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;

namespace CyroTix.Server.Network.Lib.Formatter
{
    public static class ValueFormatterFactory
    {
        private static readonly NullValueFormatter NullValueFormatter = new NullValueFormatter();
        private static readonly WaveValueFormatter WaveFormatter = new WaveValueFormatter();

        private static ValueFormatterAdapter ChooseAdapter(object o)
        {
            if (o == null)
            {
                return NullValueFormatter;
            }
            return WaveFormatter;
        }

        public static void Write(Stream stream, object o)
        {
            ChooseAdapter(o).Serialize(stream, o);
        }

        public static object Read(Stream stream)
        {
            ValueFormatterTypes valueType = (ValueFormatterTypes)stream.ReadByte();
            switch (valueType)
            {
                case ValueFormatterTypes.BinaryFormatter:
                    // A stream tagged for BinaryFormatter is rejected, not decoded.
                    throw new NotSupportedException("BinaryFormatter is not supported on UWP");
                case ValueFormatterTypes.WaveFormatter:
                    return WaveFormatter.Deserialize(stream);
                case ValueFormatterTypes.Null:
                    return NullValueFormatter.Deserialize(stream);
                default:
                    throw new ArgumentException("unknown formatter type: "+valueType);
            }
        }
    }
}
