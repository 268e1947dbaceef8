/*
 * Binding converter with the reverse of TabGroupBackgroundConverter's colors: true gives white,
 * false the blue 598eb8; ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Converters
{
    class TabGroupTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.White : Color.FromHex("598eb8");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
