/*
 * Supplies the catalog tables as sortable source items. Items checks its arguments and then either
 * serves a cached list or builds a new one. BuildList collects tables from the AvailableTables
 * delegate, can filter them by a tag, and can sort them by a named property. Results without
 * constraints are stored in a static cache that every instance shares.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.Configuration.Lib;
using cyrotix.server.configuration.lib.Sources;
using CyroTix.Framework;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Lib.Sources
{
    public sealed class CatalogList : TableList
    {
        /// <summary>
        /// The key is the install id followed by the sort property. The cached lists are returned
        /// as they are, so callers receive the same list instance each time.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> Cache = new ();

        public override List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments,
                                                      object[] indexer, AvailableTables availableTables,
                                                      Dictionary<string, string>? constraints = null)
        {
            // An empty install id returns just the empty placeholder item and touches neither the
            // cache nor the tables.
            if (string.IsNullOrEmpty(installId))
            {
                return [TableItem.Empty];
            }

            // Turns a null orderBy into an empty string, so the cache key is well formed and
            // BuildList's unsorted check matches it.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = string.Empty;
            }

            // For example, install "12" with orderBy "Name" gives the key "12Name".
            string uniqueString = installId + orderBy;
            // Constrained results depend on the constraints, so they skip the cache.
            return constraints == null
                       ? Cache.TryGetValueOrCreate(uniqueString, () => BuildList(orderBy, availableTables))
                       : this.BuildList(orderBy, availableTables, constraints);
        }

        private List<SourceItemAdapter> BuildList(string orderBy, AvailableTables availableTables, Dictionary<string, string>? constraints = null)
        {
            List<SourceItemAdapter> unsorted = [];
            // A null delegate leaves the list empty.
            if (availableTables != null)
            {
                unsorted.AddRange(from DefDb tbl in availableTables(DefTypes.Catalog) select new TableItem(tbl));
            }

            // Keeps only the tables that have at least one tag whose Id equals the "Tag"
            // constraint value.
            if ((constraints != null) && constraints.ContainsKey("Tag"))
            {
                unsorted = unsorted.OfType<TableItem>().Where(defdb => {
                    return defdb.Table!.BaseDefDb!.Tags != null && defdb.Table.BaseDefDb.Tags.Count > 0 && defdb.Table.BaseDefDb.Tags.Tags.Any(t => t!.Id == constraints["Tag"]);
                }).Cast<SourceItemAdapter>().ToList();
            }

            if (string.Equals(orderBy, string.Empty))
            {
                return unsorted;
            }

            // Sorts by each item's Value for the given property name.
            unsorted =
                unsorted
                    .OrderBy(i => i.Value(orderBy)).ToList();

            return unsorted;
        }
    }
}
