using cyrotix.server.configuration.lib.Sources;
using System.Collections.Generic;
using CyroTix.Framework.Collection;

namespace CyroTix.Server.Configuration.Lib.Sources
{
    /// <summary>
    /// Combines transaction and sub-transaction lists, transaction entries first.
    /// </summary>
    public sealed class TransUTransList : TableList
    {
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> _cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();
        public override List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            if (string.IsNullOrEmpty(installId))
            {
                return new List<SourceItemAdapter> { TableItem.Empty };
            }
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "";
            }

            // The key holds the TableNo and TransNo arguments that the inner lists read, so each
            // pair of them gets its own cached list.
            var tableNoString = arguments.ContainsKey("TableNo") ? arguments["TableNo"] : string.Empty;
            var transTableNoString = arguments.ContainsKey("TransNo") ? arguments["TransNo"] : string.Empty;
            var cacheKey = installId + "|" + tableNoString + "|" + transTableNoString + "|" + orderBy;

            if (constraints != null)
            {
                return BuildList(installId, orderBy, arguments, indexer, availableTables, constraints);
            }

            return _cache.TryGetValueOrCreate(cacheKey, () => BuildList(installId, orderBy, arguments, indexer, availableTables));
        }

        private List<SourceItemAdapter> BuildList(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            // The inner lists come from their own caches, so the transaction entries are copied into
            // a new list before the sub-transactions are appended.
            var returnList = new List<SourceItemAdapter>(new TransList().Items(installId, orderBy, arguments, indexer, availableTables, constraints));
            returnList.AddRange(new UTransList().Items(installId, orderBy, arguments, indexer, availableTables, constraints));
            return returnList;
        }
    }
}
