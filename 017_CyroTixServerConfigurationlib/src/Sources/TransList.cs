/*
 * Supplies Trans tables as selectable items for a configuration source. These are either the Trans
 * entries of the object or catalog table chosen by the TableNo argument, or every Trans
 * definition. BuildList builds the list, applies an optional Tag filter and sorts it by the
 * orderBy field. Unconstrained results are kept in a static cache keyed by install, TableNo and
 * orderBy, while constrained requests are always built afresh.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Collection;
using CyroTix.MultiLang;
using DefDb = CyroTix.DefLib.Access.Db.DefDb;
using CyroTix.Package.Helper;

namespace CyroTix.Server.Configuration.Lib.Sources
{
    public sealed class TransList : TableList
    {
        /// <summary>
        /// Shared across all instances and threads; cached lists are handed out directly, so
        /// callers using the same key get the same list object.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>> _cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();

        public override List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            // No install yields a single empty item instead of a lookup.
            if (string.IsNullOrEmpty(installId))
            {
                return new List<SourceItemAdapter> { TableItem.Empty };
            }

            var tableNoString = arguments.ContainsKey("TableNo") ? arguments["TableNo"] : string.Empty;
            // A null orderBy becomes "", which BuildList treats as no sorting.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "";
            }

            var cacheKey = installId + tableNoString + orderBy;

            // Only unconstrained lists are cached, since the key holds no constraint values.
            if (constraints == null)
            {
                return _cache.TryGetValueOrCreate(cacheKey, () => BuildList(tableNoString, orderBy, availableTables));
            }

            return BuildList(tableNoString, orderBy, availableTables, constraints);
        }

        private List<SourceItemAdapter> BuildList(string tableNoString, string orderBy, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            var returnList = new List<SourceItemAdapter>();

            // A numeric TableNo limits the items to the Trans entries of object or catalog tables
            // with that number; otherwise every Trans definition is listed. A null availableTables
            // leaves the list empty.
            if (int.TryParse(tableNoString, out var tableNo) && availableTables != null)
            {
                var objCats =
                    availableTables(DefTypes.Object | DefTypes.Catalog);
                foreach (var entry in objCats)
                {
                    if (entry.TableNo == tableNo)
                    {
                        returnList.AddRange(((DefDbObjCat)entry).Transes.Select(trans => new TableItem((DefDb)trans.Trans)));
                    }
                }
            }
            else if (availableTables != null)
            {
                returnList.AddRange(availableTables(DefTypes.Trans).Select(tbl => new TableItem(tbl)));
            }

            if (constraints != null)
            {
                // Keeps items whose base definition has a tag with that Id, compared ignoring
                // case; OfType drops any item that is not a TableItem.
                if (constraints.ContainsKey("Tag"))
                {
                    returnList = returnList.OfType<TableItem>().Where(defdb => defdb.Table.BaseDefDb.Tags != null && defdb.Table.BaseDefDb.Tags.Count != 0 && defdb.Table.BaseDefDb.Tags.Tags.Any(t => string.Equals(t.Id, constraints["Tag"], StringComparison.CurrentCultureIgnoreCase))).Cast<SourceItemAdapter>().ToList();
                }
            }

            if (orderBy == string.Empty)
                return returnList;

            // Sorts by the value each item returns for the orderBy name.
            returnList = returnList.OrderBy(i => i.Value(orderBy))
                .ToList();

            return returnList;
        }
    }
}
