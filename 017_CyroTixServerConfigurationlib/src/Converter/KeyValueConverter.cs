/*
 * Stores a key/value pair as "key|value" text and reads it back as a KeyValuePair<string, object>.
 * SetBrickConvert switches the type ConvertsType reports from the string-valued pair to the
 * object-valued one, and nothing in the class switches it back.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class KeyValueConverter : IConfigConverter
    {
        private bool _brickConvert;

        public void SetBrickConvert()
        {
            _brickConvert = true;
        }

        public string ValueToPersistor([NotNull] object val)
        {
            // Object-valued pairs are written by string concatenation, so a null Value leaves
            // nothing after the '|'. A value of neither pair type becomes a default pair and is
            // written as "|".
            if (val is KeyValuePair<string, object>)
            {
                var val2 = (KeyValuePair<string, object>) val;
                return val2.Key + "|" + val2.Value;
            }
            var val1 = val as KeyValuePair<string, string>? ?? new KeyValuePair<string, string>();
            return val1.Key + "|" + val1.Value;
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(val))
                return new KeyValuePair<string, object>();

            // Splits at the first '|' only, so "a|b|c" gives key "a" and value "b|c"; text without
            // '|' throws.
            var vals = val.Split(new[]{"|"}, 2, StringSplitOptions.None);
            if (vals.Length != 2)
                throw new Exception("Ein KeyValuePaar muss aus genau zwei Einträgen bestehen!");

            // The result is an object-valued pair whichever type ConvertsType reports.
            return new KeyValuePair<string, object>(vals[0], vals[1]);
        }

        public Type ConvertsType => _brickConvert ? typeof(KeyValuePair<string, object>) : typeof(KeyValuePair<string, string>);
    }
}
