/*
 * Parses and formats dates and times for scripts using caller-supplied exact patterns. Parsing
 * tries every pattern in the arrays against a de-DE culture whose short patterns are set to the
 * first entry of each array, while formatting uses only the first entry. A failed parse returns
 * DateTime.MinValue, so the Is methods are what tell a failure apart from a real value.
 */
using System;
using System.Globalization;

namespace CyroTix.Toolkit.Scripting
{
    public class RubyImportDateTimeApi
    {
        private readonly string[] _dateFormat;
        private readonly string[] _timeFormat;
        private readonly CultureInfo _provider;

        public RubyImportDateTimeApi(string[] dateFormat, string[] timeFormat)
        {
            _dateFormat = dateFormat;
            _timeFormat = timeFormat;

            // Both arrays must be non-null and hold at least one pattern, since element 0 of each
            // is read here.
            _provider = new CultureInfo("de-DE", true) { DateTimeFormat = { ShortDatePattern = dateFormat[0], ShortTimePattern = timeFormat[0] }};
        }

        public DateTime ToDate(String str)
        {
            if (DateTime.TryParseExact(str, _dateFormat, _provider, DateTimeStyles.None, out DateTime date))
                return date.Date;
            return DateTime.MinValue;
        }

        public bool IsDate(String str)
        {
            if (DateTime.TryParseExact(str, _dateFormat, _provider, DateTimeStyles.None, out var _))
                return true;
            return false;
        }

        public string ToDateString(DateTime value)
        {
            return value.ToString(_dateFormat[0]);
        }        

        public DateTime ToTime(String str)
        {
            // Only hour, minute and second are kept, placed on day 0001-01-01; for example,
            // 14:30:15.5 becomes 14:30:15.
            if (DateTime.TryParseExact(str, _timeFormat, _provider, DateTimeStyles.None, out DateTime time))
                return new DateTime(1, 1, 1, time.Hour, time.Minute, time.Second);
            return DateTime.MinValue;
        }

        public bool IsTime(String str)
        {
            if (DateTime.TryParseExact(str, _timeFormat, _provider, DateTimeStyles.None, out var _))
                return true;
            return false;
        }

        public string ToTimeString(DateTime value)
        {
            return value.ToString(_timeFormat[0]);
        }        
    }
}
