/*
 * Stores ColorWrapper values as hex colour text and reads them back, treating a missing value as
 * opaque white "#FFFFFFFF". Reading accepts the "#RRGGBB" and "#AARRGGBB" forms, and the six-digit
 * form gets a full alpha before parsing.
 */
using System;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.Framework.Colors;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class ColorConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members

        public string ValueToPersistor([NotNull] object val)
        {
            if (val == null)
                return "#FFFFFFFF";
            // Any non-null value must be a ColorWrapper, otherwise the cast throws
            // InvalidCastException.
            return ((ColorWrapper)val).ToString();
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            if (string.IsNullOrEmpty(val))
            {
                return ColorWrapper.ParseColor("#FFFFFFFF", true);
            }
            // Only lengths 7 and 9 ('#' plus six or eight digits) are parsed; other lengths give a
            // default ColorWrapper, and a right-length string without a leading '#' gives null.
            if (val.Length != 7 && val.Length != 9)
                return new ColorWrapper();

            if (!val.StartsWith("#"))
                return null;

            // Adds an opaque alpha to six-digit colours, e.g. "#336699" becomes "#FF336699".
            if (val.Length == 7)
                val = val.Replace("#", "#FF");

            // Right-length text with digits ParseColor cannot read makes it throw, and the catch
            // turns that into a default ColorWrapper.
            try
            {
                return ColorWrapper.ParseColor(val, true);
            }
            catch
            {

                return new ColorWrapper();
            }
        }

        public Type ConvertsType => typeof(ColorWrapper);
        #endregion
    }
}
