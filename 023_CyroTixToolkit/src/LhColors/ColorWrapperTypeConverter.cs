/*
 * Lets designers and property grids turn a string into a color through ColorWrapper.ParseColor. It
 * offers ColorWrapper.PredefinedColors as suggestions in a drop-down list. Values outside that
 * list stay allowed, because the standard values are not exclusive.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using CyroTix.Framework.Colors;
using Color = System.Drawing.Color;

namespace CyroTix.Toolkit.LhColors
{
    public sealed class ColorWrapperTypeConverter : TypeConverter
    {
        #region TypeConverter Members

        public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType)
        {
            if(sourceType == typeof(string))
                return true;
            
            return base.CanConvertFrom (context, sourceType);
        }
        
        /// <summary>
        /// Only string input is parsed here; every other value type goes to the base TypeConverter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if(value is string)
            {
                return ColorWrapper.ParseColor((string)value, true);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(ColorWrapper.PredefinedColors as ICollection);
        }

        /// <summary>
        /// Returning false keeps the list from being exclusive, so typed values not in
        /// PredefinedColors are still accepted.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

		#endregion
	}    
}
