/*
 * Builds a list of distinct field entries, one FidItem per field name, for the tables chosen by
 * the TableNo argument. Items forms a cache key and reaches BuildList only through the cache
 * factory, so for a given key the table lookup runs through a static cache shared by all
 * instances. BuildList maps TableNo to table kinds, gathers field names and orders the result.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public class FidList : IConfigListSource {
        #region Implementation of ISourceType<TableItem>
        /// <summary>
        /// Member names are matched case-insensitively; any other name yields null.
        /// </summary>
        public Type MemberType(string memberName) {
            switch (memberName.ToUpper()) {
                case "NAME": return typeof (string);
                case "NUMMER": return typeof (int);
            }
            return null;
        }
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> _cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();
        public virtual List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            // Without an install id only the single empty placeholder is returned, uncached, and
            // arguments is never read.
            if (string.IsNullOrEmpty(installId)) {
                return new List<SourceItemAdapter> {FidItem.Empty};
            }

            // From here on arguments must not be null; a missing TableNo becomes an empty string,
            // which falls to the default case and gives an empty list.
            var tableNoString = arguments.ContainsKey("TableNo") ? arguments["TableNo"] : string.Empty;
            if (string.IsNullOrEmpty(orderBy)) {
                orderBy = "";
            }
            // Parts are joined without separators, e.g. install "X", TableNo "5" and orderBy
            // "Name" give "X5Name".
            var key = installId + tableNoString + orderBy;
            return _cache.TryGetValueOrCreate(key, () => BuildList(tableNoString, orderBy, availableTables));
        }

        private List<SourceItemAdapter> BuildList(string tableNoString, string orderBy, AvailableTables availableTables) {
            var sortedList = new SortedList<string, SourceItemAdapter>();
            IEnumerable<DefDb> defDbArray;
            int tableNo;
            // Non-positive codes select table kinds rather than one table: "0" none, "-1" object
            // and catalog, "-2" object, "-3" transaction tables.
            switch (tableNoString) {
                case "0":
                    defDbArray = availableTables.Invoke(DefTypes.None);
                    break;
                case "-1":
                    defDbArray = availableTables.Invoke(DefTypes.Object | DefTypes.Catalog);
                    break;
                case "-2":
                    defDbArray = availableTables.Invoke(DefTypes.Object);
                    break;
                case "-3":
                    defDbArray = availableTables.Invoke(DefTypes.Trans);
                    break;
                default:
                    // A number above 2 picks tables of every kind with that TableNo, e.g. "7"
                    // keeps only table 7; "1", "2" or text give null and so an empty list.
                    defDbArray = int.TryParse(tableNoString, out tableNo) && tableNo > 2 ? availableTables.Invoke(DefTypes.Object | DefTypes.Catalog | DefTypes.Trans | DefTypes.UTrans | DefTypes.Other).Where(t => t.TableNo == tableNo) : null;
                    break;
            }

            if (defDbArray != null) {
                foreach (var defDb in defDbArray) {
                    // The ContainsKey check runs lazily per field, after earlier Adds, so the
                    // first table to supply a name wins and Add never meets a duplicate; empty
                    // names and names containing "(undef" are skipped.
                    foreach (var field in from field in defDb.Fields where !sortedList.ContainsKey((string)field.Name) select field
                        into @field where !string.IsNullOrEmpty((string)@field.Name) && !((object)@field.Name).ToString().Contains("(undef") select field) {
                        sortedList.Add((string)field.Name, new FidItem((string)field.Name, field.FId));
                    }
                }

            }

            var source = new List<SourceItemAdapter>();
            source.AddRange(from KeyValuePair<string, SourceItemAdapter> o in sortedList select o.Value);
            // OrderBy is stable, so items with equal values for orderBy keep the name order of the
            // SortedList.
            return source.OrderBy(i => i.Value(orderBy)).ToList();
        }
    }
    #endregion
}
