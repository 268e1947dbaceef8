/*
 * Defines an editor for a single integer value, persisted through IntConverter, with 0 as the
 * default when DefaultValue is empty or not a valid integer; IntValue offers a cached integer view
 * of that default.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class IntEditor : Editor
    {
        /// <summary>
        /// Null until IntValue is first read or set; after that it holds the cached value.
        /// </summary>
        private int? _intValue;


        [XmlIgnore]
        public int IntValue
        {
            get
            {
                // On the first read the value is parsed from DefaultValue, and Int32.TryParse
                // leaves 0 on failure, so "abc" becomes 0; because the result is cached, later
                // changes to DefaultValue no longer alter IntValue.
                if (!_intValue.HasValue)
                {
                    int value = 0;
                    Int32.TryParse(DefaultValue, out value);
                    _intValue = value;
                }
                return _intValue.Value;
            }
            set { _intValue = value; }
        }

        public override EditorValueTypes ValueType => EditorValueTypes.Int;

        public override Type ReturnType => typeof(int);

        public override IConfigConverter ConverterFromValueType => new IntConverter();

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            var returnit = 0;
            
            //Falls Variable uninitialisiert wird sie auf 0 gesetzt.
            if (String.IsNullOrEmpty(DefaultValue))
            {
                return returnit;
            }
            // Example: "-7" gives -7, while "7.5" does not parse as Int32 and gives 0.
            int result;
            //Falls die Umwandlung fehlschlägt, bleibt returnit auf 0 gesetzt. Zurückgegeben wird der Wert.
            if (!Int32.TryParse(DefaultValue, out result))
            {
                return returnit;
            }
            return result;
        }

        public override String ToString()
        {
            return "IntEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            // The default is stored as text, so ReadDefaultValue later parses "0" back to 0.
            DefaultValue = "0";
        }

        public override String IconImageString => "\\res\\svo_int";

        public override Boolean HasHeader => true;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
