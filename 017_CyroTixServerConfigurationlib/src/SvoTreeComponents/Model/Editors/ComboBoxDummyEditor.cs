/*
 * Describes a string-valued editor with a StringConverter. Its stored DefaultValue may hold
 * several entries separated by semicolons, and only the first entry is read as the default. It has
 * no icon and no header. It also carries a KeyValueTargetStrings list, which this class only
 * stores and hands back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class ComboBoxDummyEditor : Editor
    {
        private List<string> _keyValueTargetStrings;

        public List<string> KeyValueTargetStrings
        {
            get { return _keyValueTargetStrings; }
            set { _keyValueTargetStrings = value; }
        }

        public override CyroTix.Config.Editors.Editor.Model.Editors.EditorValueTypes ValueType
        {
            get { return EditorValueTypes.String; }
        }

        public override Type ReturnType
        {
            get { return typeof(string); }
        }

        public override IConfigConverter ConverterFromValueType
        {
            get { return new StringConverter(); }
        }

        /// <summary>
        /// A null DefaultValue gives an empty string. Otherwise the text before the first ';' is
        /// returned: "red;green" gives "red" and "" gives "". Split returns at least one element,
        /// so FirstOrDefault does not yield null here.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (DefaultValue == null)
            {
                return string.Empty;
            }

            return DefaultValue.Split(';').FirstOrDefault();
        }


        public override string ToString()
        {
            return "ComboBox: " + base.ToString();
        }


        public override void InitWithDefault()
        {
            DefaultValue = "";
        }

        public override string IconImageString { get { return ""; } }
        public override bool HasHeader { get { return false; } }

        /// <summary>
        /// Returns the same reference, since string values can't be changed in place.
        /// </summary>
        public override object MakeValueCopyForUse(object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
