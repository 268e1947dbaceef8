/*
 * Stores a list of ints as one pipe-separated string and reads such strings, or comma-separated
 * ones, back into a List<int>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.Configuration.Lib.Util;
using JetBrains.Annotations;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.Converter
{
    [Serializable]
    public sealed class IntListConverter : IConfigConverter
    {
        #region IMultiTypeConverter Members

        public string ValueToPersistor([NotNull] object val)
        {
            // A value that is not an IList<int>, null included, is stored as empty text.
            var intList = val as IList<int>;
            if (intList == null)
                return string.Empty;
            var returnValue = "";
            foreach (var i in intList)
            {
                returnValue += i;
                returnValue += "|";
            }
            // Drops the trailing separator, e.g. [1, 2, 3] builds "1|2|3|" and is stored as
            // "1|2|3"; an empty list stays empty text.
            if (intList.Count > 0)
                returnValue = returnValue.Remove(returnValue.Length - 1);

            return returnValue;
        }

        public object ValueFromPersistor([NotNull] string val, int? packageId, LHLangs lang, string installId = null)
        {
            // Both '|' and ',' separate items and empty entries are skipped, so "1,2||3" reads as
            // [1, 2, 3]; a non-numeric entry makes int.Parse throw FormatException.
            return string.IsNullOrEmpty(val)
                ? new List<int>()
                : val.Split(new[]{"|",","}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse)
                    .ToList();
        }

        public Type ConvertsType => typeof(List<int>);
        #endregion
    }
}
