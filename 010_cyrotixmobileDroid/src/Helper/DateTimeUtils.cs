/*
 * Gives access to Android's locale number format and the device's date and time patterns, which
 * the platform uses to adjust a .NET culture. The date and time formatters are fetched once from
 * the application context, on first use. The 24-hour flag is read again on every access.
 */
using Android.Text.Format;
using Java.Text;
using Java.Util;
using Application = Android.App.Application;

namespace cyrotix.mobile.Droid.Helper
{
    public class DateTimeUtils
    {
        #region static

        private static readonly Android.Content.Context _context;
        private static readonly Java.Text.DateFormat _dateFormat;
        private static readonly Java.Text.DateFormat _timeFormat;

        static DateTimeUtils()
        {
            _context = Application.Context;
            _dateFormat = Android.Text.Format.DateFormat.GetDateFormat(_context);
            _timeFormat = Android.Text.Format.DateFormat.GetTimeFormat(_context);
        }
        #endregion
        
        public static NumberFormat NumberFormat => NumberFormat.Instance;
        
        public static DecimalFormatSymbols DecimalFormatSymbols => DecimalFormatSymbols.Instance;

        public static string DatePattern => ((SimpleDateFormat)_dateFormat).ToLocalizedPattern();

        /// <summary>
        /// Java's AM/PM marker "a" becomes .NET's "tt", so "h:mm a" turns into "h:mm tt".
        /// </summary>
        public static string TimePattern => ((SimpleDateFormat)_timeFormat).ToLocalizedPattern().Replace("a", "tt");

        public static bool Is24HourView => Android.Text.Format.DateFormat.Is24HourFormat(_context);
    }
}
