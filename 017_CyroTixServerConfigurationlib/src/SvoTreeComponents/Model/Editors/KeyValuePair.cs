/*
 * Defines an editor holding a single key and value as strings, whose default is that pair returned
 * as a framework key-value pair. Since this non-generic class named KeyValuePair is also in scope,
 * the framework struct is mostly spelled with its namespace; the form with two type arguments
 * resolves to the framework type anyway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class KeyValuePair : Editor
    {
        private string _key;
        private string _value;

        public override EditorValueTypes ValueType => EditorValueTypes.KeyValue;

        public String Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public String Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override Type ReturnType => typeof(List<KeyValuePair<string, object>>);

        public override IConfigConverter ConverterFromValueType => new IntConverter();

        /// <summary>
        /// Returns a boxed key-value pair built from the current Key and Value, with the value
        /// typed as object.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            var me = this;
            var resKv = new System.Collections.Generic.KeyValuePair<string, object>(me.Key, me.Value);
            var ch = new KeyValueConverter();
            ch.SetBrickConvert();
            return resKv;
        }

        public override String ToString()
        {
            return "KeyValuePair: " + base.ToString();
        }

        /// <summary>
        /// Copies Key and Value plus part of the base properties; BrickInternName and IsSecure are
        /// not carried over, and the target is cleared.
        /// </summary>
        public override Editor CloneEditor()
        {
            var a = new KeyValuePair();
            a.Arguments = Arguments?.Select(n => n.Clone() as EditorArgumentDefinition).ToList();
            a.DefaultValue = DefaultValue;
            a.Key = Key;
            a.Value = Value;
            a.DisplayName = DisplayName;
            a.Parent = Parent;
            a.TargetString = "";
            a.MultiToolTip = MultiToolTip;
            a.BrickName = BrickName;
            a.IsBrickInVisible = IsBrickInVisible;
            return a;
        }

        public override void InitWithDefault()
        {
            // Key gets the four-character text "null", not a null reference.
            Key = "null";
            Value = "";
        }

        public override String IconImageString => "\\res\\svo_popup";

        public override Boolean HasHeader => false;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            // The copy is a new list holding the same entries, so object values inside them are
            // shared, not cloned; anything other than such a list gives null.
            var ils = objectToCopy as List<System.Collections.Generic.KeyValuePair<string, object>>;
            if (ils == null)
            {
                return null;
            }
            return new List<System.Collections.Generic.KeyValuePair<string, object>>(ils);
        }
    }
}
