/*
 * Builds, for one install, a single list with the object list items followed by the catalog list
 * items. Unconstrained results are kept in a process-wide cache keyed by install and sort order.
 */
using System.Collections.Generic;
using cyrotix.server.configuration.lib.Sources;
using CyroTix.Server.Configuration.Lib.Sources;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Sources
{
    public sealed class ObjectAndCatalogList : TableList
    {
        /// <summary>
        /// Static, so every instance shares it. Entries are keyed by installId plus orderBy, and
        /// nothing here ever removes them.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> _cache =
            new ThreadSafeDictionary<string, List<SourceItemAdapter>>();

        public override List<SourceItemAdapter> Items(string installId, string orderBy,
            Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables,
            Dictionary<string, string> constraints = null)
        {
            // An empty or null install yields one placeholder item and no lookup.
            if (string.IsNullOrEmpty(installId))
            {
                return new List<SourceItemAdapter>
                {
                    TableItem.Empty
                };
            }

            // Turns null into empty, so installId "a" with a null orderBy gets the key "a".
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "";
            }

            var name = installId + orderBy;

            // Constrained requests bypass the cache, so they are rebuilt on every call.
            if (constraints != null)
            {
                return BuildList(installId, orderBy, arguments, indexer, availableTables, constraints);
            }

            // Only installId and orderBy form the key. The arguments, indexer and availableTables
            // of the call that builds an entry therefore decide what later calls with the same key
            // receive, and those callers share one list instance.
            return _cache.TryGetValueOrCreate(name,
                () => { return BuildList(installId, orderBy, arguments, indexer, availableTables); });
        }

        private List<SourceItemAdapter> BuildList(string installId, string orderBy,
            Dictionary<string, string> arguments,
            object[] indexer,
            AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            // The object list comes from its own cache, so it is copied before the catalogs are
            // appended.
            var res = new List<SourceItemAdapter>(new ObjectList().Items(installId, orderBy, arguments, indexer, availableTables, constraints));

            var catalogList =
                new CatalogList().Items(installId, orderBy, arguments, indexer, availableTables, constraints);

            res.AddRange(catalogList);


            return res;
        }
    }
}
