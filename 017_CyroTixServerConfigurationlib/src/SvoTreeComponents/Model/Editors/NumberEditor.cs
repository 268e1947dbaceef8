/*
 * Defines an editor for a floating-point value persisted through DoubleConverter, whose default is
 * parsed from DefaultValue by that same converter.
 */
using System;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Designs;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class NumberEditor : Editor
    { 
        public override EditorValueTypes ValueType => EditorValueTypes.Number;

        public override Type ReturnType => typeof(Double);

        public override IConfigConverter ConverterFromValueType => new DoubleConverter();

        /// <summary>
        /// A non-empty default is parsed by the converter used for stored values, with the given
        /// package, language and install; if this throws, GetValue catches it and returns null.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId)
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return 0;
            }
            return (double) this.ConverterFromValueType.ValueFromPersistor(DefaultValue, packageId, lang, installId);
        }

        public override String ToString()
        {
            return "NumberEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            // Stored as text; ReadDefaultValue later passes "0" through the converter.
            DefaultValue = "0";
        }

        public override String IconImageString => "\\res\\svo_double";

        public override Boolean HasHeader => true;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
