/*
 * Persists an IntKey as the decimal text of its Key and rebuilds an IntKey from that text, with
 * Key 0 for unparsable input.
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
    public sealed class IntKeyConverter : IConfigConverter
    {
        public string ValueToPersistor([NotNull] object val)
        {
            // A non-null value must be an IntKey or the cast throws; null is stored as empty text.
            if (val != null)
                return ((IntKey)val).Key.ToString();
            return string.Empty;
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            int result;
            // Empty or non-numeric text still yields a new IntKey, with Key 0, never null.
            if (Int32.TryParse(val, out result))
                return new IntKey() { Key = result };
            return new IntKey() { Key = 0 };
        }

        public Type ConvertsType => typeof(IntKey);
    }
    /// <summary>
    /// Mutable holder of one int, and the type this converter reports through ConvertsType.
    /// </summary>
    public class IntKey
    {
        public int Key { get; set; }
    }
}
