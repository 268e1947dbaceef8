/*
 * Binding converter mapping a boolean to a tint: white when true, transparent, and so no visible
 * tint, when false; ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Converters
{
    class TabGroupTintColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.White : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
