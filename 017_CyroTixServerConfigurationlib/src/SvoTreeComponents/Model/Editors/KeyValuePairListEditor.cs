/*
 * Defines an editor for a list of key-value pairs whose defaults come from KeyValueItems and whose
 * stored values live under one target per default pair. MakeKeyValueTargetStrings derives those
 * targets from PackageId, TargetString and the number of default pairs. GetValue reads each target
 * through SvoAccessManager and converts it with KeyValueConverter. If any single entry is missing,
 * the whole default list is returned instead of a partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class KeyValuePairListEditor : Editor
    {

        private List<String> _keyValueTargetStrings;

        [XmlIgnore]
        public List<String> KeyValueTargetStrings
        {
            get { return _keyValueTargetStrings; }
            set { _keyValueTargetStrings = value; }
        }

        public override EditorValueTypes ValueType => EditorValueTypes.KeyValue;

        public override Type ReturnType => typeof(List<System.Collections.Generic.KeyValuePair<string, object>>);

        public override IConfigConverter ConverterFromValueType => new KeyValueConverter();

        private object GetValueFromSubValues(List<string> subvalues)
        {
            var ss = new List<System.Collections.Generic.KeyValuePair<string, object>>();
            foreach (var var in subvalues)
            {
                var split = var.Split(new[] {"|"}, 2, StringSplitOptions.None);
                if (split.Length != 2)
                {
                    throw new Exception("Ein KeyValuePaar muss aus genau zwei Einträgen bestehen!");
                }
                ss.Add(new System.Collections.Generic.KeyValuePair<string, object>(split[0], split[1]));
            }
            return ss;
        }

        [XmlIgnore]
        public List<System.Collections.Generic.KeyValuePair<string, object>> DefaultPairs
        {
            get
            {
                // KeyValueItems starts as an empty list but can be set to null, which gives an
                // empty result here.
                if (KeyValueItems == null)
                {
                    return new List<System.Collections.Generic.KeyValuePair<string, object>>();
                }

                // Each call builds a new list from the items, so callers may change it without
                // affecting KeyValueItems.
                return KeyValueItems.Select(n => new System.Collections.Generic.KeyValuePair<string, object>(n.Key, n.Value)).ToList();
            }
        }

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            return DefaultPairs ?? new List<System.Collections.Generic.KeyValuePair<string, object>>();
        }

        public override String ToString()
        {
            return "KeyValuePairList: " + base.ToString();
        }

        public List<KeyValueItem> KeyValueItems { get; set; } = new List<KeyValueItem>();

        public override void InitWithDefault()
        {
            // Defaults for this editor come from KeyValueItems; DefaultPairs and ReadDefaultValue
            // do not read DefaultValue.
            DefaultValue = "";
        }

        public override String IconImageString => "";

        public override Boolean HasHeader => true;

        public List<string> MakeKeyValueTargetStrings()
        {
            // Example: PackageId 3, TargetString "#kv.Value" and two default pairs give
            // "3/kv.Value.Value1" and "3/kv.Value.Value2"; '#' is removed after the suffix is
            // appended, the count follows the default pairs rather than the stored data, and
            // DbTargetString is not consulted.
            return DefaultPairs.Select((n, m) => TargetString + ".Value" + (m + 1)).Select(n => PackageId + "/" + n.Replace("#", "")).ToList();
        }

        public override object GetValue(string installId, LHLangs lang)
        {
            var targetStrings = MakeKeyValueTargetStrings();
            var returnit = true;
            var values = new List<System.Collections.Generic.KeyValuePair<string, object>>();
            // Every target is still fetched after a miss, but once one is missing no further
            // values are converted.
            foreach (var s in targetStrings)
            {
                var value = SvoAccessManager.Instance(installId).GetSvoStringFromCollection(s, lang);
                if (value == null)
                {
                    returnit = false;
                }
                if (returnit)
                {
                    // The converter's result must be a key-value pair of string and object,
                    // otherwise this cast throws.
                    var subvalue = (System.Collections.Generic.KeyValuePair<string, object>)
                        this.ConverterFromValueType.ValueFromPersistor(value, PackageId, lang, installId);
                    values.Add(subvalue);
                }
            }
            // With no default pairs there are no targets, so an empty list is returned.
            if (returnit)
            {
                return values;
            }
            return DefaultPairs;
        }

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            // New list, same entries: object values inside the pairs are shared; anything other
            // than such a list gives null.
            var ils = objectToCopy as List<System.Collections.Generic.KeyValuePair<string, object>>;
            if (ils == null)
            {
                return null;
            }
            return new List<System.Collections.Generic.KeyValuePair<string, object>>(ils);
        }
    }
}
