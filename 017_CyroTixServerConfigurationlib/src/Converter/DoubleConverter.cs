/*
 * Stores double values as text and reads them back, accepting a comma as the decimal mark and
 * yielding 0 for anything unreadable.
 */
using System;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using System.Globalization;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class DoubleConverter : IConfigConverter
    {
        public string ValueToPersistor([NotNull] object val)
        {
            return val != null ? val.ToString() : string.Empty;
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            // A comma counts as the decimal mark only when no dot is present, e.g. "3,5" becomes
            // "3.5" and parses as 3.5; text that already has a dot is left as is.
            if (val != null && (!val.Contains(".") && val.Contains(",")))
            {
                val = val.Replace(',', '.');
            }
            double doubleVal;
            // Parsing uses the invariant culture with NumberStyles.Any, and a null, empty or
            // invalid string ends in the 0d fallback.
            if (double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleVal))
                return doubleVal;
            return 0d;
        }

        public Type ConvertsType => typeof(double);
    }
    
}
