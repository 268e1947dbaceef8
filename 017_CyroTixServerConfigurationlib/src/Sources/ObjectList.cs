/*
 * Narrows TableList to object tables only, with its own static cache separate from the base class
 * cache. Unconstrained requests are cached per install and order; a constraints dictionary forces
 * a fresh build that may filter by tag.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Lib.Sources {
    public sealed class ObjectList : TableList {
        #region Overrides of TableList

        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> Cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();
        public override List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments,
            object[] indexer, AvailableTables availableTables,  Dictionary<string, string> constraints = null) {
            
            // Without an install id the empty placeholder item is returned, uncached.
            if (String.IsNullOrEmpty(installId)) {
                return new List<SourceItemAdapter> { TableItem.Empty };
            }
            if (string.IsNullOrEmpty(orderBy)) {
                orderBy = "";
            }
            // The underscore keeps install and order apart, e.g. "X" and "Name" give "X_Name".
            var key = installId + "_" + orderBy;

            // Constrained results are never cached, because the key does not include the
            // constraints.
            if (constraints ==null) {
                return Cache.TryGetValueOrCreate(key, () => BuildList(orderBy, availableTables));
            }

            return BuildList(orderBy, availableTables,constraints);
        }
        private List<SourceItemAdapter> BuildList(string orderBy, AvailableTables availableTables, Dictionary<string, string> constraints = null) {
            var sourceItems = new List<SourceItemAdapter>();

            if (availableTables != null) {
                sourceItems.AddRange(availableTables(DefTypes.Object).Select(tbl => new TableItem(tbl)));
            }
            if (constraints!=null) {
                if (constraints.ContainsKey("Tag")) {
                    // Keeps tables whose base definition has a tag with Id equal to
                    // constraints["Tag"], ignoring case; other constraint keys have no effect
                    // here.
                    sourceItems = sourceItems.OfType<TableItem>().Where(defdb => defdb.Table.BaseDefDb.Tags != null && defdb.Table.BaseDefDb.Tags.Count > 0 && defdb.Table.BaseDefDb.Tags.Tags.Any(t => String.Equals(t.Id, constraints["Tag"], StringComparison.CurrentCultureIgnoreCase))).Cast<SourceItemAdapter>().ToList();
                }
            }
            // With no order the items stay in the order availableTables returned them.
            if (String.IsNullOrEmpty(orderBy)) {
                return sourceItems;
            }
            sourceItems = sourceItems.OrderBy(i => i.Value(orderBy)).ToList();
            return sourceItems;
        }
        #endregion
    }
}
