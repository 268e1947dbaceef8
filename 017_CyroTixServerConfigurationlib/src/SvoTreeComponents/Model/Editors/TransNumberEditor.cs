using System;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Converter;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    /// <summary>
    /// Number of a transaction table, stored as an integer.
    /// </summary>
    [Serializable]
    public sealed class TransNumberEditor : Editor
    {
        public override EditorValueTypes ValueType => EditorValueTypes.Int;

        public override Type ReturnType => typeof(int);

        public override IConfigConverter ConverterFromValueType => new IntConverter();

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            // An empty or unparsable default gives 0, as with the integer editor.
            int result;
            // Surrounding spaces and a sign are accepted: " 12 " gives 12, while "12a", an empty
            // string or null give 0.
            return Int32.TryParse(DefaultValue, out result) ? result : 0;
        }

        public override String ToString()
        {
            return "TransNumberEditor: " + base.ToString();
        }

        public override void InitWithDefault()
        {
            // Stored as text, and ReadDefaultValue turns it into 0, the same value an empty
            // default gives.
            DefaultValue = "0";
        }

        public override String IconImageString => "\\res\\svo_int";

        public override Boolean HasHeader => true;

        public override Object MakeValueCopyForUse(Object objectToCopy)
        {
            // The value is a boxed int, which cannot be changed, so handing back the same object
            // is enough.
            return objectToCopy;
        }
    }
}
