/*
 * Stores int values as their ToString text and reads them back, mapping null to empty text and any
 * unparsable text to 0.
 */
using System;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class IntConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members

        public string ValueToPersistor([NotNull] object val)
        {
            if (val == null)
                return string.Empty;
            return val.ToString();
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            int result;
            // Int32.TryParse fails on null, empty, non-numeric and out-of-range text such as
            // "3000000000", and all of these read back as 0; a sign and surrounding white space
            // are accepted.
            if (Int32.TryParse(val, out result))
                return result;
            return 0;
        }

        public Type ConvertsType => typeof(int);
        #endregion
    }
}
