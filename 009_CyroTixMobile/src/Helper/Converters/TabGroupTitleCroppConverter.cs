/*
 * Shortens a tab group title until its measured width in 8-point Helvetica is at most 90% of a
 * 140-unit item, so 126 units, dropping one trailing character per pass. Widths come from the
 * ITextMeter resolved from Bootstrapper.Container when the class is first used, so one must be
 * registered by then.
 */
using System;
using System.Globalization;
using Unity;
using Xamarin.Forms;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Helper;

namespace CyroTix.Mobile.Helper.Converters
{
    class TabGroupTitleCroppConverter : IValueConverter
    {
        private static readonly ITextMeter TextMeter = Bootstrapper.Container.Resolve<ITextMeter>();
        private static double _itemWidth = 140;

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var originalValue = (string) value;
            var croppedValue = originalValue;
            var isCropped = false;
            var textSize = TextMeter.MeasureTextSize(croppedValue, 8, "Helvetica");
            while (textSize.Width > _itemWidth * 0.9)
            {
                croppedValue = croppedValue.Remove(croppedValue.Length - 1, 1);
                textSize = TextMeter.MeasureTextSize(croppedValue, 8, "Helvetica");
                isCropped = true;
            }
            if (isCropped)
            {
                // The ellipsis is appended after the last measurement, so a cropped title can end
                // up wider than 126 units.
                croppedValue += "...";
            }

            return croppedValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
