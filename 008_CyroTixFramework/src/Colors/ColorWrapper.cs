using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyroTix.Framework.Colors
{
    /// <summary>
    /// A platform neutral ARGB colour. Its text form is "#AARRGGBB", which ParseColor reads back.
    /// </summary>
    [Serializable]
    public sealed class ColorWrapper
    {
        /// <summary>
        /// Creates transparent black (all channels 0).
        /// </summary>
        public ColorWrapper()
        {
        }

        /// <summary>
        /// Copies the channels of another colour.
        /// </summary>
        public ColorWrapper(ColorWrapper color)
            : this(color.A, color.R, color.G, color.B)
        {
        }

        public ColorWrapper(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static ColorWrapper White => new ColorWrapper(255, 255, 255, 255);

        public static ColorWrapper Black => new ColorWrapper(255, 0, 0, 0);

        /// <summary>
        /// The named colours (System.Drawing's web colours), in name order.
        /// </summary>
        public static IList<ColorWrapper> PredefinedColors { get; } =
            Enum.GetValues(typeof(System.Drawing.KnownColor)).Cast<System.Drawing.KnownColor>()
                .Select(System.Drawing.Color.FromKnownColor)
                .Where(c => !c.IsSystemColor)
                .OrderBy(c => c.Name, StringComparer.Ordinal)
                .Select(c => new ColorWrapper(c.A, c.R, c.G, c.B))
                .ToList().AsReadOnly();

        /// <summary>
        /// Reads "#AARRGGBB", "#RRGGBB" (opaque), "#ARGB", "#RGB" or a colour name such as "Red".
        /// Text that is empty or not a colour gives transparent black when
        /// <paramref name="defaultOnError"/> is set, else null.
        /// </summary>
        public static ColorWrapper ParseColor(string color, bool defaultOnError)
        {
            var parsed = TryParse(color == null ? null : color.Trim());
            if (parsed == null && defaultOnError)
                return new ColorWrapper();
            return parsed;
        }

        private static ColorWrapper TryParse(string color)
        {
            if (string.IsNullOrEmpty(color))
                return null;

            if (color[0] != '#')
            {
                var named = System.Drawing.Color.FromName(color);
                return named.IsKnownColor ? new ColorWrapper(named.A, named.R, named.G, named.B) : null;
            }

            string hex = color.Substring(1);
            uint value;
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                return null;

            switch (hex.Length)
            {
                case 8:
                    return new ColorWrapper((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
                case 6:
                    return new ColorWrapper(255, (byte)(value >> 16), (byte)(value >> 8), (byte)value);
                case 4:
                    return new ColorWrapper(Twice(value >> 12), Twice(value >> 8), Twice(value >> 4), Twice(value));
                case 3:
                    return new ColorWrapper(255, Twice(value >> 8), Twice(value >> 4), Twice(value));
                default:
                    return null;
            }
        }

        private static byte Twice(uint nibble)
        {
            return (byte)((nibble & 0xF) * 17);
        }

        /// <summary>
        /// "#AARRGGBB" in upper case hex.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}
