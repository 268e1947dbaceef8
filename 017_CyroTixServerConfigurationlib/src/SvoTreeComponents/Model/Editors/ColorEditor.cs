/*
 * Describes a color setting editor whose values are ColorWrapper objects, converted by a
 * ColorConverter. The stored DefaultValue text is parsed through ColorWrapper.ParseColor. Values
 * handed out for use are new ColorWrapper instances, not the one passed in.
 */
using System;
using CyroTix.Framework.Colors;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class ColorEditor : Editor
    {
        public override CyroTix.Config.Editors.Editor.Model.Editors.EditorValueTypes ValueType
        {
            get { return EditorValueTypes.Color; }
        }

        public override Type ReturnType
        {
            get { return typeof(ColorWrapper); }
        }

        public override IConfigConverter ConverterFromValueType
        {
            get { return new ColorConverter(); }
        }

        /// <summary>
        /// Null or empty text gives null rather than a color, so callers must handle a missing
        /// default. Any other text goes to ParseColor unchanged.
        /// </summary>
        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return null;
            }

            var returnValue = ColorWrapper.ParseColor(DefaultValue, true);

            return returnValue;
        }


        public override string ToString()
        {
            return "ColorEditor: " + base.ToString();
        }
        public override string IconImageString { get { return "\\res\\svo_color"; } }
        public override bool HasHeader { get { return true; } }

        /// <summary>
        /// Anything that isn't a ColorWrapper gives null, and that includes null itself. A
        /// ColorWrapper is passed to a new instance built from it, so the caller gets a different
        /// object from the one passed in.
        /// </summary>
        public override object MakeValueCopyForUse(object objectToCopy)
        {
            var color = objectToCopy as ColorWrapper;
            if (color != null)
            {
                return new ColorWrapper(color);
            }

            return null;
        }
    }
}
