/*
 * Offers the tables of all five definition kinds as TableItem entries, optionally filtered by tag
 * or field id and ordered by a property. Unconstrained results are cached per install id and order
 * in a static cache; any constraints dictionary, even an empty one, bypasses it. ObjectList
 * overrides Items to restrict this to object tables.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public class TableList : IConfigListSource {
        #region Implementation of ISourceType<TableItem>
        public Type MemberType(string memberName) {
            switch (memberName.ToUpper()) {
                case "NAME": return typeof (string);
                case "NUMMER": return typeof (int);
            }
            return null;
        }

        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> Cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();
        public virtual List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            if (string.IsNullOrEmpty(installId)) {
                return new List<SourceItemAdapter> { TableItem.Empty };
            }
            if (string.IsNullOrEmpty(orderBy)) {
                orderBy = "";
            }
            // No separator is used, e.g. install "X" with order "Name" gives "XName".
            var key = installId + orderBy;
            if (constraints != null) {
                return BuildList(orderBy, availableTables, constraints);
            }

            return Cache.TryGetValueOrCreate(key, () => BuildList(orderBy, availableTables));
        }

        private List<SourceItemAdapter> BuildList(string orderBy, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            var sourceItems = new List<SourceItemAdapter>();

            if (availableTables != null) {
                sourceItems.AddRange(availableTables(DefTypes.Object | DefTypes.Catalog | DefTypes.Trans | DefTypes.UTrans | DefTypes.Other).Select(tbl => new TableItem(tbl)));
            }
            if (constraints !=null) {
                if (constraints.ContainsKey("Tag")) {
                    // Keeps tables whose base definition carries a tag whose Id matches
                    // constraints["Tag"] ignoring case.
                    sourceItems = sourceItems.OfType<TableItem>().Where(defdb => defdb.Table.BaseDefDb.Tags != null && defdb.Table.BaseDefDb.Tags.Count > 0 && defdb.Table.BaseDefDb.Tags.Tags.Any(t => String.Equals(t.Id, constraints["Tag"], StringComparison.CurrentCultureIgnoreCase))).Cast<SourceItemAdapter>().ToList();
                }
                // Applied after the tag filter, so with both keys a table must match both.
                if (constraints.ContainsKey("Fid")) {
                    // Each field id is formatted with the invariant culture and compared as text,
                    // e.g. Fid "42" keeps tables with a field whose FId is 42.
                    sourceItems = sourceItems.OfType<TableItem>().Where(defdb => defdb.Table.BaseDefDb.Fields != null && defdb.Table.BaseDefDb.Fields.Length > 0 && defdb.Table.BaseDefDb.Fields.Any(f => String.Equals(f.FId.ToString("", System.Globalization.CultureInfo.InvariantCulture), constraints["Fid"], StringComparison.CurrentCultureIgnoreCase))).Cast<SourceItemAdapter>().ToList();
                }
            }


            // Items keep the order availableTables gave them when no order is requested; a null
            // orderBy was already turned into an empty string.
            if (orderBy == string.Empty) {
                return sourceItems;
            }
            sourceItems = sourceItems.OrderBy(i => i.Value(orderBy)).ToList();
            return sourceItems;
        }


        #endregion
    }
}
