/*
 * Describes a date setting editor that returns DateTime values through a DateConverter and reads
 * its default from the stored DefaultValue text. Missing text and text that won't parse both read
 * as the default DateTime value.
 */
using System;
using System.Globalization;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Config.Editors.Editor.Model.Editors;
using CyroTix.Server.Configuration.Lib.Converter;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors
{
    [Serializable]
    public sealed class DateEditor : Editor
    {
        public override CyroTix.Config.Editors.Editor.Model.Editors.EditorValueTypes ValueType
        {
            get { return EditorValueTypes.Date; }
        }

        public override Type ReturnType
        {
            get { return typeof(DateTime); }
        }

        public override IConfigConverter ConverterFromValueType
        {
            get { return new DateConverter(); }
        }

        public override object ReadDefaultValue(int packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(DefaultValue))
            {
                return new DateTime();
            }
            DateTime date;
            // Parsing uses the invariant culture, so the same stored text gives the same date
            // whatever the machine's regional settings. On failure it falls back to new
            // DateTime(), which equals DateTime.MinValue, just as empty text does. Callers
            // therefore can't tell a bad value from a missing one.
            if (!DateTime.TryParse(DefaultValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                //could not parse, who cares
                return new DateTime();
            }

            return date;
        }

        public override string ToString()
        {
            return "DateEditor: " + base.ToString();
        }
        public override string IconImageString { get { return "\\res\\svo_calendar"; } }
        public override bool HasHeader { get { return true; } }

        /// <summary>
        /// Returns the same object it was given.
        /// </summary>
        public override object MakeValueCopyForUse(object objectToCopy)
        {
            return objectToCopy;
        }
    }
}
