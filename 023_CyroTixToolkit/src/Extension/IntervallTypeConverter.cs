using System;
using System.ComponentModel;
using System.Globalization;
using CyroTix.Toolkit.DB;

namespace CyroTix.Toolkit.Extension
{
    /// <summary>
    /// Converts <see cref="Intervall"/> from and to text ("h:mm" or minutes), e.g. for property grids and settings.
    /// </summary>
    public class IntervallTypeConverter : TypeConverter
    {
        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                Intervall result;
                // Text that doesn't parse throws FormatException rather than yielding a default
                // Intervall.
                if (Intervall.TryParse(text, out result))
                    return result;
                throw new FormatException("not an interval: " + text);
            }

            // Any non-string goes to the base converter, which throws NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only Intervall values are turned to text here; every other value or target type goes
            // to the base.
            if (destinationType == typeof(string) && value is Intervall intervall)
                return intervall.ToString();

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
