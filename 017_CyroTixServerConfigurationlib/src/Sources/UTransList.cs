/*
 * Supplies the UTrans child tables of Trans definitions as selectable items, narrowed by the
 * TableNo and TransNo arguments. Items returns a cached list, keyed by install, both arguments and
 * orderBy joined with '|'. When constraints are given, it builds a fresh list instead. BuildList
 * does the lookup, the optional Tag filter and the sorting. The cache is static and shared by all
 * instances.
 */
using cyrotix.server.configuration.lib.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Collection;
using CyroTix.Package.Helper;

namespace CyroTix.Server.Configuration.Lib.Sources
{
    public sealed class UTransList : TableList
    {
        private static readonly ThreadSafeDictionary<string, List<SourceItemAdapter>>
            Cache = new ThreadSafeDictionary<string, List<SourceItemAdapter>>();

        public override List<SourceItemAdapter> Items(string installId, string orderBy, Dictionary<string, string> arguments, object[] indexer, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            // No install yields a single empty item, which is not cached.
            if (string.IsNullOrEmpty(installId))
            {
                return new List<SourceItemAdapter> { TableItem.Empty };
            }
            var tableNoString = arguments.ContainsKey("TableNo") ? arguments["TableNo"] : string.Empty;
            var transTableNoString = arguments.ContainsKey("TransNo") ? arguments["TransNo"] : string.Empty;
            var cacheKey = installId + "|" + tableNoString + "|" + transTableNoString + "|" + orderBy;

            // Constrained lists skip the cache because the key holds no constraint values.
            if (constraints != null)
            {
                return BuildList(orderBy, tableNoString, transTableNoString, availableTables, constraints);
            }

            return Cache.TryGetValueOrCreate(cacheKey, () => BuildList(orderBy, tableNoString, transTableNoString, availableTables));
        }

        private List<SourceItemAdapter> BuildList(string orderBy, string tableNoString, string transTableNoString, AvailableTables availableTables, Dictionary<string, string> constraints = null)
        {
            // A null orderBy becomes "", which means the list keeps lookup order.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "";
            }

            var returnList = new List<SourceItemAdapter>();

            // There are three cases. When TableNo and TransNo are both numeric, only the UTrans
            // children of that one Trans under the matching object or catalog table are listed.
            // When only TableNo is numeric, the children of all its Trans entries are listed. When
            // TableNo is missing or not numeric, the children of every Trans definition are
            // listed.
            if (int.TryParse(tableNoString, out var objCatTableNo))
            {
                if (int.TryParse(transTableNoString, out var transTableNo))
                {
                    if (availableTables != null)
                    {
                        var objCats = availableTables(DefTypes.Object | DefTypes.Catalog);
                        foreach (var objCat in objCats)
                        {
                            if (objCat.TableNo == objCatTableNo)
                            {
                                foreach (var transes in ((DefDbObjCat) objCat).Transes)
                                {
                                    if (((DefDb) transes.Trans).TableNo == transTableNo)
                                    {
                                        // Each item carries the child's name, its table number and
                                        // its tags, which the Tag filter below reads.
                                        returnList.AddRange(transes.Trans.UTranses.Select(uTranse => new TableItem(uTranse.Name, ((DefDb)uTranse.UTrans).TableNo, uTranse.BaseUTransChild.Tags)));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (availableTables != null)
                {
                    var objCats = availableTables(DefTypes.Object | DefTypes.Catalog);
                    foreach (var objCat in objCats)
                    {
                        if (objCat.TableNo == objCatTableNo)
                        {
                            foreach (var transes in ((DefDbObjCat)objCat).Transes)
                            {
                                returnList.AddRange(transes.Trans.UTranses.Select(uTranse => new TableItem(uTranse.Name, ((DefDb)uTranse.UTrans).TableNo, uTranse.BaseUTransChild.Tags)));
                            }
                        }
                    }
                }
            }
            else if (availableTables != null)
            {
                // In this branch a child is added only when no listed item has its table number
                // (Nummer), so a table reached through several Trans definitions appears once,
                // with the first name and tags seen. Definitions whose UTranses is null are
                // skipped.
                var transList = availableTables(DefTypes.Trans);
                foreach (var obj in transList)
                {
                    if (((DefDbTrans)obj).UTranses != null)
                    {
                        foreach (var uTransChild in ((DefDbTrans)obj).UTranses)
                        {
                            if (returnList.All(r => ((TableItem)r).Nummer != ((DefDb)uTransChild.UTrans).TableNo))
                            {
                                returnList.Add(new TableItem(uTransChild.Name, ((DefDb)uTransChild.UTrans).TableNo, uTransChild.BaseUTransChild.Tags));
                            }
                        }
                    }
                }
            }

            if (constraints != null)
            {
                if (constraints.ContainsKey("Tag"))
                {
                    // Keeps items with a tag whose Id equals the Tag constraint, ignoring case;
                    // items with null tags are dropped.
                    returnList = returnList.OfType<TableItem>()
                        .Where(defdb => defdb.Tags != null && defdb.Tags.Any(t =>
                            string.Equals(t.Id, constraints["Tag"], StringComparison.CurrentCultureIgnoreCase))).Cast<SourceItemAdapter>()
                        .ToList();
                }
            }


            if (orderBy == string.Empty)
                return returnList;

            // Sorts by each item's Value for the orderBy name; OrderBy is stable, so items with
            // equal values keep their lookup order.
            return returnList.OrderBy(i => i.Value(orderBy)).ToList();
        }
    }
}
