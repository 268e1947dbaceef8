/*
 * Converts date strings between explicit formats, parsing with the named culture or invariant
 * culture when none is given.
 */
using System;
using System.Globalization;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyDateApi
    {
        public string TransformDate(string dateString, string dateInputFormat, string dateOutputFormat, string cultureInfo = null)
        {
            var culture = cultureInfo == null ? CultureInfo.InvariantCulture : new CultureInfo(cultureInfo);
            var date = DateTime.ParseExact(dateString, dateInputFormat, culture);
            // Output formatting uses the current thread culture, not the culture used for parsing.
            return date.ToString(dateOutputFormat);
        }

        public DateTime ParseDate(string dateString, string dateInputFormat, string cultureInfo = null)
        {
            var culture = cultureInfo == null ? CultureInfo.InvariantCulture : new CultureInfo(cultureInfo);
            // ParseExact throws when the text does not match the format exactly.
            return DateTime.ParseExact(dateString, dateInputFormat, culture);
        }
    }
}
