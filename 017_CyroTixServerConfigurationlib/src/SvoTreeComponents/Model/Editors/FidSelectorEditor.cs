/*
 * Defines an integer-valued editor, read and stored through IntConverter, that also carries
 * TableNo and a source type; its default comes from parsing DefaultValue, with 0 as the fallback.
 */
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;
using System;
using System.Xml.Serialization;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class FidSelectorEditor : Editor
    {
        public string TableNo { get; set; }

        /// <summary>
        /// SourceType is kept out of XML; SourceTypeName is the property that is serialized.
        /// </summary>
        [XmlIgnore]
        public Type SourceType { get; set; }

        public string SourceTypeName { get; set; }
        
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
            // Example: DefaultValue "42" gives 42, while "4.2" or "abc" fail to parse as Int32 and
            // give 0.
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
            return "FidSelectorEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            DefaultValue = "0";
        }

        public override String IconImageString => "\\res\\svo_groupbox";

        public override Boolean HasHeader => true;

        /// <summary>
        /// Boxed ints cannot be changed, so handing back the same object works as an independent
        /// copy.
        /// </summary>
        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
