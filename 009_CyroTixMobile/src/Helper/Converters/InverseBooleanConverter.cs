using System;
using System.Globalization;
using Xamarin.Forms;

namespace CyroTix.Mobile.Helper.Converters
{
    /// <summary>
    /// Binds a bool to its negation in both directions (e.g. an image visible while a toggle is
    /// not checked).
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
