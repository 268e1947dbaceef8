using System;
using System.Globalization;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class DateConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members
        /// <summary>
        /// Null is stored as the current date; a non-date value yields an empty string.
        /// </summary>
        public string ValueToPersistor([NotNull] object val)
        {
            try
            {
                if (val == null)
                    val = DateTime.Now;
                var dateVal = (DateTime?)val;
                return dateVal.Value.ToString("d", CultureInfo.InvariantCulture);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Converts a string into a <see cref="DateTime"/> with the format 'd' based on the <see cref="CultureInfo.InvariantCulture"/>
        /// and, if that fails, based on the <see cref="CultureInfo.CurrentCulture"/>.
        /// If both fail return NULL.
        /// </summary>
        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            var resDateVal = val;
            if (string.IsNullOrEmpty(val))
                return default(DateTime);
            // Short dotted dates are padded, e.g. "1.2.2020" becomes "01.02.2020"; single-digit
            // parts are padded, and fewer than three parts throws.
            if (val.Length < 10 && !string.IsNullOrEmpty(val))
            {
                var vals = val.Split('.');
                resDateVal = vals[0].Length < 2 ? "0" + vals[0] + "." : vals[0] + ".";
                resDateVal += vals[1].Length < 2 ? "0" + vals[1] + "." : vals[1] + ".";
                resDateVal += vals[2].Length < 2 ? "0" + vals[2] : vals[2];
            }
            DateTime resDate;
            // The invariant "d" pattern is tried first, then the current culture's short date
            // pattern.
            if (DateTime.TryParseExact(resDateVal, "d", CultureInfo.InvariantCulture, DateTimeStyles.None, out resDate))
            {
                return resDate;
            }
            if (DateTime.TryParseExact(resDateVal, "d", CultureInfo.CurrentCulture, DateTimeStyles.None, out resDate))
            {
                return resDate;
            }

            // Unparsable text returns null, while empty text returns DateTime.MinValue.
            return null;
        }

        public Type ConvertsType => typeof(DateTime);
        #endregion
    }
}
