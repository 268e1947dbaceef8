/*
 * Binding converter that prefixes a non-empty string with a bullet and a space, so "Item" shows as
 * "• Item"; null or empty passes through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Converters
{
    class DotStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty((string) value) ? value : "• " + (string) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
