using System;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// Free text; stored and default texts are read through the translating string converter.
    /// </summary>
    [Serializable]
    public sealed class TextEditor : Editor
    {
        public override EditorValueTypes ValueType => EditorValueTypes.String;

        public override Type ReturnType => typeof(string);

        public override IConfigConverter ConverterFromValueType => new StringConverter();

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            // The default is read like a stored value, so a package text is translated as well.
            return ConverterFromValueType.ValueFromPersistor(DefaultValue ?? string.Empty, packageId, lang, installId);
        }

        public override String ToString()
        {
            return "TextEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            DefaultValue = string.Empty;
        }

        public override String IconImageString => "";

        public override Boolean HasHeader => true;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
