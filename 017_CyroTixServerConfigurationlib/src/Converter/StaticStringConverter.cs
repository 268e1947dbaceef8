/*
 * Passes string configuration values through unchanged in both directions, without the translation
 * StringConverter applies when reading.
 */
using System;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class StaticStringConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members

        public string ValueToPersistor([NotNull] object val)
        {
            // Null stays null here rather than becoming empty text; other values are stored by
            // ToString.
            return val == null ? null : val.ToString();
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            return val;
        }

        public Type ConvertsType => typeof(string);
        #endregion
    }
}
