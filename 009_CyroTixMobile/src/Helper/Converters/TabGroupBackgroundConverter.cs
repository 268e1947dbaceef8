/*
 * Binding converter that turns a boolean into a tab group background: blue 598eb8 when true, white
 * when false; ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Converters
{
    class TabGroupBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Color.FromHex("#598eb8") : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
