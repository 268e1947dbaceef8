using System;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// A term with its alternatives, stored as "default|alternative|...".
    /// </summary>
    [Serializable]
    public sealed class TermsEditor : Editor
    {
        /// <summary>
        /// Value type, return type and converter must all refer to TermEntry, because the stored
        /// text is turned into a TermEntry.
        /// </summary>
        public override EditorValueTypes ValueType => EditorValueTypes.TermEntry;

        public override Type ReturnType => typeof(TermEntry);

        public override IConfigConverter ConverterFromValueType => new TermEntryConverter();

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            // The default text has the stored form, so it is read through the converter.
            return ConverterFromValueType.ValueFromPersistor(DefaultValue ?? string.Empty, packageId, lang, installId);
        }

        public override String ToString()
        {
            return "TermsEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            // An empty default still goes through the converter in ReadDefaultValue, as does a
            // null one.
            DefaultValue = string.Empty;
        }

        public override String IconImageString => "";

        public override Boolean HasHeader => true;

        /// <summary>
        /// Anything that is not a TermEntry, null included, gives null rather than the object
        /// passed in.
        /// </summary>
        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            return (objectToCopy as TermEntry)?.Clone();
        }
    }
}
