/*
 * Turns bool configuration values into text for storage and back, falling back to false whenever a
 * value is missing or unreadable.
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
    public sealed class BoolConverter : IConfigConverter
    {
        public string ValueToPersistor([NotNull] object val)
        {
            // A null value is stored as the text "False".
            if (val == null)
                val = false;
            return val.ToString();
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(val))
                return false;

            // bool.TryParse ignores case and surrounding white space, so " TRUE " gives true; any
            // other text leaves boolVal at false.
            var boolVal = false;
            bool.TryParse(val, out boolVal);
            return boolVal;
        }

        public Type ConvertsType => typeof(bool);
    }
}
