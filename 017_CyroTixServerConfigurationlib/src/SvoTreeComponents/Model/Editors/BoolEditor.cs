/*
 * Describes a boolean setting editor that reports bool as its value and return type, supplies a
 * BoolConverter, and turns the stored DefaultValue text into a bool. Text that is missing or
 * doesn't parse reads as false, and InitWithDefault writes "false", so a freshly initialised
 * editor reads back false.
 */
using System;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class BoolEditor : Editor
    {
        public override string IconImageString { get { return "\\res\\svo_checkbox"; } }
        public override bool HasHeader { get { return true; } }

        public override string ToString()
        {
            return "BoolEditor: " + base.ToString();
        }

        public override CyroTix.Config.Editors.Editor.Model.Editors.EditorValueTypes ValueType
        {
            get { return EditorValueTypes.Bool; }
        }

        public override Type ReturnType
        {
            get { return typeof(bool); }
        }

        public override IConfigConverter ConverterFromValueType
        {
            get { return new BoolConverter(); }
        }

        /// <summary>
        /// Empty text, null text and text that won't parse all give false, so callers can't tell a
        /// stored false from a bad value. bool.TryParse ignores case and surrounding white space,
        /// so " True " gives true and "yes" gives false.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return false;
            }

            bool b;
            if (bool.TryParse(DefaultValue, out b))
            {
                return b;
            }

            else
            {
                return false;
            }
        }

        public override void InitWithDefault()
        {
            DefaultValue = "false";
        }

        /// <summary>
        /// Hands back the same object it was given.
        /// </summary>
        public override object MakeValueCopyForUse(object objectToCopy)
        {
            return objectToCopy;
        }

    }
}
