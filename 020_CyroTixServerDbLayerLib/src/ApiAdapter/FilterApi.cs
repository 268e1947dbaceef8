using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Server.DbLayer.Api.Lib.Util;

using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Toolkit.Session;
using CyroTix.Server.DbLayer.Api.Lib.Cache;

using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;

using CyroTix.MultiLang;
using CyroTix.Framework.Logging;

using CyroTix.Toolkit.Util.Performance;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    /// <summary>
    /// API RetrieveCall adapter class.
    /// </summary>
    public class FilterApi : IFilterApi
    {
        #region Implementation of IFilterApi

        /// <summary>
        /// Internal count.
        /// </summary>
        /// <param name="defTblNo">Identifier for the table.</param>
        /// <param name="parentIfTrans">The parent if trans.</param>
        /// <param name="where">A where SQL filter sentence.</param>
        /// <param name="values">The appropiate values for the where.</param>
        /// <param name="session">The value of IApiSession.</param>
        /// <param name="restrictionOptions">Options for restrictions.</param>
        /// <returns>
        /// The count of specified table and filter.
        /// </returns>
        public int InternalCount(int defTblNo, int parentIfTrans, string where, SqlArgSet values, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            return FastCount(defTblNo, parentIfTrans, where, values, session, restrictionOptions);
        }

        /// <summary>
        /// Internal custom retrieve call.
        /// </summary>
        /// <param name="topCount">The top count.</param>
        /// <param name="defTblNo">The table number for which the data should be loaded.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A filter for which</param>
        /// <param name="values">The database parameters for the filter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The session in which the database request should be executed.</param>
        /// <param name="restrictionOptions">A set of options for restrictions.</param>
        /// <returns>
        /// An array of state tables.
        /// </returns>
        public StateTableReader[] InternalCustomRetrieveAll(int topCount, int defTblNo, int parentIfTrans, string where, SqlArgSet values, string order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            try
            {
                // A topCount of 0 or less means no TOP clause, so all rows are returned. order is
                // inserted into the SQL as raw text.
                var sql = BuildQuery(defTblNo, where, values, topCount > 0 ? " TOP " + topCount + " * " : " * ");
                if (!string.IsNullOrEmpty(order))
                {
                    sql += " ORDER BY " + order;
                }

                // No default order is applied here, so row order depends on the database unless an
                // order is given.
                return ExecSqlToRows(session, defTblNo, parentIfTrans, sql, values, restrictionOptions)?.ToArray();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "FastRetrieveAll failed");
                throw;
            }
        }

        /// <summary>
        /// Gets the index of the internal.
        /// </summary>
        /// <param name="defTblNo">The table identifier.</param>
        /// <param name="parentIfTrans">The parentIfTrans.</param>
        /// <param name="current">The current.</param>
        /// <param name="where">The where.</param>
        /// <param name="args">The args.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The session.</param>
        /// <param name="restrictionOptions">The restriction options.</param>
        /// <returns>If not found -1 <see cref="int"/>.</returns>
        public int InternalIndex(int defTblNo, int parentIfTrans, StateTableKey current, string where, SqlArgSet args, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            if (current == null)
            {
                return -1;
            }

            // Delegates with a single key. If the key is not found in the filtered set, the result
            // is -1.
            var indices = this.InternalIndices(defTblNo, parentIfTrans, new[] { current }, where, args, order, session, restrictionOptions);
            if (!indices.Any())
            {
                return -1;
            }

            return indices.ElementAt(0).Value;
        }

        /// <summary>
        /// Internal index queries.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="keys">The keys.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="args">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The session.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// A dictionary with the StateTableKeys and the corresponding index.
        /// </returns>
        public Dictionary<StateTableKey, int> InternalIndices(int defTblNo, int parentIfTrans, StateTableKey[] keys, string where, SqlArgSet args, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            var result = new Dictionary<StateTableKey, int>();

            // keys must not be null. An empty array returns an empty dictionary.
            if (!keys.Any())
            {
                return result;
            }

            // fetch call rights via the first key tbl no
            var call = Server.DbLayer.Api.Lib.StateTableManager.Instance().GetReader(keys.FirstOrDefault(x => x != null), null, null, CallSource.Server, false);
            if (call == null)
            {
                return result;
            }

            if (order == null || !order.Any())
            {
                order = FilterApi.GetOrderSet(defTblNo);
            }

            // If the table has a parent guid field, a positive parent on the record replaces a
            // different positive parentIfTrans. This way dependent records are queried within
            // their own parent.
            if (call.Key.DefDb().FieldsFId(FKenns.ParentTableNo) != null)
            {
                var parentGuid = call.ValueType<int>(null, FKenns.ParentTableNo, session);
                if (parentIfTrans > 0 && parentGuid.HasValue && parentGuid.Value > 0 && parentIfTrans != parentGuid.Value)
                {
                    parentIfTrans = parentGuid.Value;
                }
            }

            try
            {
                var sb = new StringBuilder();
                // The selected identity column depends on the reader type: "LG" for a UTrans
                // reader, "G" otherwise. The outer select reads it back as row[1].
                var defColl = call is StateTableUTransReader ? "LG" : "G"; // this should never throw an exception

                sb.AppendFormat("SELECT [ROW], {0} FROM ( ", defColl);
                // ROW_NUMBER is computed over the full filtered set before the outer filter picks
                // the wanted keys. The numbers are therefore positions in the whole list, not in
                // the key subset.
                sb.AppendFormat("SELECT ROW_NUMBER() OVER ( " + BuildOrderBy(defTblNo, order) + " ) AS [ROW], {0} FROM ", defColl);

                sb.Append("#Table(" + defTblNo + ")# ");
                // args gets the @uniqueIdN parameters added, so a caller's set is changed in
                // place.
                args = args ?? new SqlArgSet();
                var whereCondition = FilterApi.BuildWhere(defTblNo, where, args);

                if (!string.IsNullOrEmpty(whereCondition.Trim()))
                {
                    sb.Append(" WHERE ");
                    sb.Append(whereCondition);
                }

                sb.Append(") as t WHERE (");
                var uniqueIndex = 0;

                var firstKey = true;
                // Null keys are skipped, and each key gets its own @uniqueIdN parameter, joined
                // with OR. If every key is null, the SQL ends in an empty "WHERE ()".
                foreach (var key in keys.Where(x => x != null))
                {
                    if (firstKey)
                    {
                        firstKey = false;
                    }
                    else
                    {
                        sb.Append(" OR ");
                    }

                    var uniqueIdParameter = string.Format("@uniqueId{0}", uniqueIndex++);

                    sb.AppendFormat("#ColumnName({0}, {1})# = {2}", defTblNo, (int)FKenns.UniqueId, uniqueIdParameter);
                    args.Add(new SqlArg(uniqueIdParameter, key.UniqueId));
                }

                sb.Append(")");

                var records = ExecSqlToDs(session, defTblNo, parentIfTrans, sb.ToString(), args, restrictionOptions)?.Tables[0].Rows;
                if (records == null)
                {
                    return result;
                }

                for (var i = 0; i < records.Count; i++)
                {
                    var row = records[i];
                    // The key is matched by comparing the parsed Guid in column 1 with UniqueId.
                    // If keys are duplicated, the first one wins. result.Add throws when the same
                    // key gets two rows.
                    var key = keys.FirstOrDefault(x => x != null && x.UniqueId == Guid.Parse(row[1].ToString()));
                    if (key != null)
                    {
                        // ROW_NUMBER starts at 1, so subtracting 1 gives a 0-based index. Example:
                        // ROW 1 maps to index 0. Keys that the filter excludes are absent from the
                        // result.
                        result.Add(key, int.Parse(row[0].ToString()) - 1);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "InternalIndices failed");
                throw;
            }
        }

        /// <summary>
        /// Internal query call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// An array state table reader.
        /// </returns>
        public StateTableReader[] InternalRetrieveAll(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            try
            {
                if (order == null || !order.Any())
                {
                    order = FilterApi.GetOrderSet(defTblNo);
                }

                // Check if query was already cached
                StateTableReader[] result = null;
                // A cache hit returns the stored array directly, without querying. The key
                // includes the filter, values, order, session and restrictions.
                if (QueryCache.All(defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, ref result))
                {
                    return result;
                }

                var selectSql = BuildQuery(defTblNo, where, values);
                var orderSql = BuildOrderBy(defTblNo, order);

                selectSql += orderSql;

                result = ExecSqlToRows(session, defTblNo, parentIfTrans, selectSql, values, restrictionOptions)?.ToArray();

                // Record query in cache
                QueryCache.RecordListLoaded(defTblNo, parentIfTrans, where, values, order, result, session, restrictionOptions);

                return result;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "FastRetrieveAll failed");
                throw;
            }
        }

        /// <summary>
        /// Internal queries first call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <param name="noSort">if set to <c>true</c> the response would return null if existing results could not be sorted</param>
        /// <param name="forceRefresh">if set to <c>true</c> [force refresh].</param>
        /// <returns>
        /// A state table reader.
        /// </returns>
        public StateTableReader InternalRetrieveFirst(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null, bool noSort = false, bool forceRefresh = false)
        {
            if (order == null || !order.Any())
            {
                // With noSort and no order given, no sort fields are added. BuildOrderBy still
                // appends the unique id.
                if (!noSort)
                {
                    order = FilterApi.GetOrderSet(defTblNo);
                }
            }

            return this.InternalRetrieve(QueryType.Top1, defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, null, forceRefresh);
        }

        /// <summary>
        /// Internal queries last call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// A state table reader.
        /// </returns>
        public StateTableReader InternalRetrieveLast(int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            if (order == null || !order.Any())
            {
                order = FilterApi.GetOrderSet(defTblNo);
            }

            // Last is run as TOP 1 over the reversed order. Example: A Asc, B Desc becomes A Desc,
            // B Asc.
            var invertOrder = order.Select(x => new FIdOrder(x.Order == DbOrder.Desc ? DbOrder.Asc : DbOrder.Desc, x.FId));

            return this.InternalRetrieve(QueryType.Last, defTblNo, parentIfTrans, where, values, new FIdOrderSet(invertOrder), session, restrictionOptions);
        }

        /// <summary>
        /// Internal query call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="current">A state table descriptor.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// A state table reader.
        /// </returns>
        public StateTableReader InternalRetrieveNext(int defTblNo, int parentIfTrans, StateTableKey current, string where, SqlArgSet values, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            return this.InternalRetrieve(QueryType.Next, defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, current);
        }

        /// <summary>
        /// Internals queries page call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="count">The count.</param>
        /// <param name="start">The start.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// An array of state table reader descriptors.
        /// </returns>
        public StateTableReader[] InternalRetrievePage(int defTblNo, int parentIfTrans, string where, SqlArgSet values, int count, int start = 0, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            try
            {
                if (order == null || !order.Any())
                {
                    order = FilterApi.GetOrderSet(defTblNo);
                }

                // Check if query was already cached
                StateTableReader[] result = null;
                if (QueryCache.Page(defTblNo, parentIfTrans, where, values, order, start, count, session, restrictionOptions, ref result))
                {
                    return result;
                }

                var defDb = DefUtils.DefDb(defTblNo);
                // For a UTrans definition, its column list is used in place of the base
                // definition's columns.
                var columns = (defDb as DefDbUTrans ?? defDb).FieldColumnNamesAsString();
                var sqlSelect = BuildQuery(defTblNo, where, values, columns);
                var orderSql = FilterApi.BuildOrderBy(defTblNo, order);
                sqlSelect += orderSql;

                // In case of a query with #CatVal# functions we have to use a slower mechanism
                var queryCatVal = sqlSelect.ToLower().Contains("#catval");
                if (!queryCatVal)
                {
                    // With LIMIT, start and count are passed through to the #-placeholder
                    // translation as they stand.
                    sqlSelect += string.Format(" LIMIT({0},{1})", start, count);
                }

                var rows = ExecSqlToRows(session, defTblNo, parentIfTrans, sqlSelect, values, restrictionOptions);
                // Fallback without LIMIT: all matching rows are loaded and sliced in memory. start
                // is treated as 1-based here. Example: start=11, count=10 gives first=10 and takes
                // indices 10..19. If fewer rows exist, it takes what is left. A start of 0 counts as
                // 1, and a start past the last row gives an empty page.
                if (queryCatVal)
                {
                    var first = Math.Max(start - 1, 0);
                    var last = first + count;
                    var allCount = rows.Count;

                    if (first < allCount)
                    {
                        rows = rows.GetRange(first, last > allCount ? allCount - first : count);
                    }
                    else
                    {
                        rows = new List<StateTableReader>();
                    }
                }

                result = rows?.ToArray();

                // Record page in cache
                QueryCache.RecordPageLoaded(defTblNo, parentIfTrans, where, values, order, start, count, result, session, restrictionOptions);

                return result;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "FastRetrievePage failed");
                throw;
            }
        }

        /// <summary>
        /// Internal queries previous call.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="current">A state table descriptor.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns>
        /// A state table reader.
        /// </returns>
        public StateTableReader InternalRetrievePrev(int defTblNo, int parentIfTrans, StateTableKey current, string where, SqlArgSet values, FIdOrderSet order = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            return this.InternalRetrieve(QueryType.Prev, defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, current);
        }

        /// <summary>
        /// Internal retrieve none existing catalog fids.
        /// </summary>
        /// <param name="fieldsToCheck">The values of catalog fids to check.</param>
        /// <param name="session">The value of IApiSession.</param>
        /// <param name="restrictionOptions">Restriction options for getting only datasets that pass the given restriction.</param>
        /// <returns>
        /// Returns an array of NonExistingCatalogFId.
        /// </returns>
        public NonExistingCatalogFId[] RetrieveNoneExistingCatalogFids(NonExistingCatalogFId[] fieldsToCheck, IApiSession session, RestrictionSet restrictionOptions)
        {
            var result = new List<NonExistingCatalogFId>();

            RestrictionSet tableRights = null;
            // Only the mandator restrictions from the options are applied to the existence check.
            // Other restriction kinds are dropped.
            var mandatorRightsOptions = restrictionOptions?.OfType<MandatorRestrictionOption>();

            if (mandatorRightsOptions != null && mandatorRightsOptions.Any())
            {
                tableRights = new RestrictionSet(mandatorRightsOptions);
            }

            foreach (var check in fieldsToCheck)
            {
                int fid = check.PkFId;
                int tblNo = check.TableNo;
                object value = check.Value;

                // The value is converted to its database form before it is used as an FIdArg on
                // the primary key field.
                object parsedData = DefUtils.Field(tblNo, fid).FormatLhToDb(value);

                var defTblNo = tblNo;
                var parentIfTrans = -1;
                var args = new SqlArgSet();
                args.Add(new FIdArg(fid, parsedData));

                // A TOP 1 lookup with noSort and no parent. A null reader means no record with
                // this key passes the mandator restriction.
                var retrieved = this.InternalRetrieveFirst(defTblNo, parentIfTrans, null, args, null, session, tableRights, true);
                if (retrieved == null)
                {
                    result.Add(check);
                }
            }

            // Returns null, not an empty array, when every reference exists.
            if (result.Any())
            {
                return result.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Batch retrieve first call. The results are not cached!
        /// </summary>
        /// <param name="catalogTblNoList">The catalog table no list.</param>
        /// <param name="values">The appropiate values for the where.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <param name="noSort">if set to <c>true</c> the response would return null if existing results could not be sorted</param>
        /// <returns>
        /// An array state table reader.
        /// </returns>
        private static StateTableReader[] BatchRetrieveFirst(List<int> catalogTblNoList, SqlArgSet values, IApiSession session = null, RestrictionSet restrictionOptions = null, bool noSort = false)
        {
            try
            {
                var largeSql = new StringBuilder();
                var returnRecords = new List<StateTableReader>();

                var orderSets = new Dictionary<int, FIdOrderSet>();

                foreach (var catalogTblNo in catalogTblNoList)
                {
                    orderSets[catalogTblNo] = noSort ? null : FilterApi.GetOrderSet(catalogTblNo);
                }

                // Check which request can be loaded from cache and create single sql statements
                var tblNoForRows = new List<int>();
                var queryValues = new SqlArgSet();
                for (var i = 0; i < catalogTblNoList.Count; i++)
                {
                    StateTableReader firstFromCache = null;
                    // values[i] belongs to catalogTblNoList[i]. Both lists must be aligned by
                    // index and have the same length.
                    SqlArgSet argsForCurrentQuery = new SqlArgSet(values[i]);
                    // A cache hit returns a record, or null when no match was stored. Either way
                    // no SQL is issued for that catalog.
                    if (QueryCache.First(catalogTblNoList[i], -1, null, argsForCurrentQuery, orderSets[catalogTblNoList[i]], session, restrictionOptions, ref firstFromCache))
                    {
                        if (firstFromCache != null)
                        {
                            returnRecords.Add(firstFromCache);
                        }

                        continue;
                    }

                    largeSql.Append(BuildQuery(catalogTblNoList[i], null, argsForCurrentQuery, " TOP 1 * "));
                    largeSql.Append(BuildOrderBy(catalogTblNoList[i], orderSets[catalogTblNoList[i]]));
                    tblNoForRows.Add(catalogTblNoList[i]);
                    queryValues.Add(values[i]);

                    // Statements are joined with "; " to run as one batch. If the last catalog was
                    // served from the cache, a trailing separator can remain.
                    if (i != catalogTblNoList.Count - 1)
                    {
                        largeSql.Append(" ; ");
                    }
                }

                // return if no query has to be executed
                if (!tblNoForRows.Any())
                {
                    return returnRecords.ToArray();
                }

                // The null-permitting variant keeps one slot per statement, so index i of
                // converted lines up with tblNoForRows[i] and queryValues[i].
                var converted = FilterApi.ExecSqlToRowsWithNullResult(session, tblNoForRows, -1, largeSql.ToString(), queryValues, restrictionOptions);

                /*
                 * Add rows returned from database to cached queries and to returned records.
                 * All catalogs should be returned as results. If a query does not return a result it is saved as null.
                 */
                for (var i = 0; i < converted.Count; i++)
                {
                    if (converted[i] != null)
                    {
                        var catalogTblNo = converted[i].Key.DefDbTableNo;
                        // A row is cached only when its table matches the statement's table. This
                        // guards against result sets shifting out of line.
                        if (tblNoForRows[i] == catalogTblNo)
                        {
                            QueryCache.RecordLoaded(converted[i].Key.DefDbTableNo, -1, string.Empty, new SqlArgSet(queryValues[i]), orderSets[converted[i].Key.DefDbTableNo], converted[i], session, restrictionOptions);
                        }
                    }
                }

                // Cached records come first, then the rows from the database. The output order
                // therefore does not follow catalogTblNoList.
                return returnRecords.Concat(converted.Where(r => r != null)).ToArray();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "BatchRetrieveFirst failed");
                throw;
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Builds the order by statement and checks the fids.
        /// </summary>
        /// <param name="defTblNo">The table identifier.</param>
        /// <param name="orderBy">The order by sentence.</param>
        /// <param name="queryType">The QueryType that specifies if the order should be inverted.</param>
        /// <returns>
        /// A string with the order.
        /// </returns>
        internal static string BuildOrderBy(int defTblNo, IEnumerable<FIdOrder> orderBy, QueryType queryType = QueryType.All)
        {
            var orderBySet = orderBy?.ToList() ?? new List<FIdOrder>();

            // The unique id (FId 999) is appended when it is missing, so the order is total and
            // stable across calls. Its direction follows the query type, so Prev and Last run
            // descending.
            if (!orderBySet.Any() || orderBySet.All(oo => oo.FId != 999))
            {
                // sort by unique id is the most fastest sort
                orderBySet.Add(new FIdOrder((queryType == QueryType.Prev || queryType == QueryType.Last) ? DbOrder.Desc : DbOrder.Asc, FKenns.UniqueId));
            }

            var defDb = DefUtils.DefDb(defTblNo);
            var orderByString = orderBySet.Aggregate(
                string.Empty,
                (current, o) =>
                    {
                        if (o.FId != 999)
                        {
                            if (!o.CorrespondingFId.HasValue)
                            {
                                // A plain field column is passed with the field's default value,
                                // so null values sort as that default. The unique id below gets no
                                // default.
                                return string.Format("{0} #COLUMNNAME({1}, {2}, {4})# {3}, ", current, defTblNo, o.FId, o.Order, defDb.FieldsFId(o.FId).DefaultValue());
                            }
                            else
                            {
                                // With CorrespondingFId set, the query sorts by a value looked up
                                // in a catalog (#CATVAL). InternalRetrievePage detects this token
                                // and cannot use LIMIT.
                                return string.Format("{0} #CATVAL({1}, {2}, {3})# {4}, ", current, defTblNo, o.CorrespondingFId, o.FId, o.Order);
                            }
                        }
                        else
                        {
                            // Uniqueid cannot have default value
                            return string.Format("{0} #COLUMNNAME({1}, {2})# {3}, ", current, defTblNo, o.FId, o.Order);
                        }
                    });
            // Every fragment ends with ", ". Cutting off the last two characters removes the
            // trailing separator. The set is never empty here, because the unique id was added
            // above.
            return (" ORDER BY " + orderByString.Substring(0, orderByString.Length - 2));
        }

        /// <summary>
        /// Builds the query without order but maybe where.
        /// </summary>
        /// <param name="defTblNo">The table identifier.</param>
        /// <param name="where">A where SQL filter sentence.</param>
        /// <param name="whereArgs">The where arguments values.</param>
        /// <param name="topClause">The top clause.</param>
        /// <returns>A SQL statement string.</returns>
        private static string BuildQuery(int defTblNo, string where, SqlArgSet whereArgs, string topClause = "*")
        {
            var sql = new StringBuilder();
            sql.Append("SELECT " + topClause + " FROM ");

            sql.Append("#Table(" + defTblNo + ")# ");

            var whereSql = BuildWhere(defTblNo, where, whereArgs);

            if (string.IsNullOrEmpty(whereSql))
            {
                return sql.ToString();
            }

            sql.Append("WHERE ");
            sql.Append(whereSql);

            return sql.ToString();
        }

        /// <summary>
        /// Builds the query with the self containing where statement.
        /// </summary>
        /// <param name="defTblNo">The table identifier.</param>
        /// <param name="where">A where SQL filter sentence.</param>
        /// <param name="args">The values for the where parameter.</param>
        /// <param name="current">A state table descriptor.</param>
        /// <param name="order">The order by sentence.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="queryType">The QueryType that specifies if the order should be inverted.</param>
        /// <returns>A tuple of the sql statement and the argument values.</returns>
        private static Tuple<string, SqlArgSet> BuildQuery(int defTblNo, string where, SqlArgSet args, StateTableReader current, IEnumerable<FIdOrder> order, IApiSession session, QueryType queryType = QueryType.All)
        {
            var columnPart = "*";
            var writeCurrent = new StringBuilder();
            switch (queryType)
            {
                case QueryType.Count:
                    columnPart = "COUNT(*)";
                    break;
                case QueryType.Top1:
                case QueryType.Next:
                case QueryType.Prev:
                    columnPart = "TOP 1 *";

                    break;
            }

            writeCurrent.Append("SELECT " + columnPart + " FROM ");

            writeCurrent.Append("#Table(" + defTblNo + ")# ");

            var whereParts = BuildWhere(defTblNo, where, args, current, order, session, queryType);

            if (string.IsNullOrEmpty(whereParts.Item1.Trim()))
            {
                return new Tuple<string, SqlArgSet>(writeCurrent.ToString(), args);
            }

            writeCurrent.Append("WHERE ");
            writeCurrent.Append(whereParts.Item1);

            return new Tuple<string, SqlArgSet>(writeCurrent.ToString(), whereParts.Item2);
        }

        /// <summary>
        /// Builds the where condition. In case of next or previous the where will contain order column values
        /// that need to be considered within the filter statement. Therefore the values will also be recalculated.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="args">The where parameter.</param>
        /// <param name="current">A state table descriptor.</param>
        /// <param name="orderBy">The order by SQL part.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="queryType">The QueryType that specifies if the order should be inverted.</param>
        /// <returns>
        /// A tuple of the sql statement and the argument values.
        /// </returns>
        private static Tuple<string, SqlArgSet> BuildWhere(int defTblNo, string where, SqlArgSet args, StateTableReader current, IEnumerable<FIdOrder> orderBy, IApiSession session, QueryType queryType)
        {
            var withoutOrder = FilterApi.BuildWhere(defTblNo, where, args);

            var orderBySet = orderBy?.ToList() ?? new List<FIdOrder>();
            if (!orderBySet.Any())
            {
                return new Tuple<string, SqlArgSet>(withoutOrder, args);
            }

            var whereCompleted = string.Empty;
            var
            recalulateArgs = new SqlArgSet();

            // The user filter is wrapped as "filter AND ( seek )". Without the brackets, the ORs
            // of the seek condition would bind wrongly against the AND of the filter.
            if (!string.IsNullOrEmpty(withoutOrder))
            {
                withoutOrder += " AND ( ";
                whereCompleted = ")";
            }

            var defDb = DefUtils.DefDb(defTblNo);
            // The unique id is added as the last tie breaker so that the lexicographic comparison
            // is strict. Without it, two rows with equal sort values could be skipped or returned
            // again when stepping.
            if (orderBySet.All(oo => oo.FId != 999))
            {
                // sort by unique id is the most fastest sort
                orderBySet.Add(new FIdOrder((queryType == QueryType.Prev || queryType == QueryType.Last) ? DbOrder.Desc : DbOrder.Asc, FKenns.UniqueId));
            }

            var restAnd = string.Empty;
            var equals = new List<string>();
            // Each column uses ">" when ascending and "<" when descending. Prev gets its order
            // inverted before reaching here, so the row directly before the current one comes first
            // under TOP 1.
            for (var i = 0; i < orderBySet.Count; i++)
            {
                var dir = orderBySet[i].Order == DbOrder.Desc ? "<" : ">";
                if (i > 0)
                {
                    restAnd += " OR (";
                    for (var j = 0; j < i; j++)
                    {
                        restAnd += equals[j] + " AND ";
                    }
                }

                var dbField = defDb.FieldsFId(orderBySet[i].FId);
                // The values are read from the current record and passed as @order0, @order1, ...
                // parameters. The index i in the name must match the position in orderBySet, so
                // the equals list and the parameters stay aligned.
                var value = current.Value<object>(null, orderBySet[i].FId, session);

                restAnd += string.Format(" #COLUMNNAME({0}, {1}, {4})# {3} #ColumnValue({0}, {1}, @order{2}, {4})#", defTblNo, orderBySet[i].FId, i, dir, defDb.FieldsFId(orderBySet[i].FId).DefaultValue());
                recalulateArgs.Add(new SqlArg("order" + i, value == null ? (object)null : dbField.FormatLhToDb(value)));

                if (i > 0)
                {
                    restAnd += ")";
                }

                equals.Add(string.Format(" #COLUMNNAME({0}, {1}, {3})# = #ColumnValue({0}, {1}, @order{2}, {3})#", defTblNo, orderBySet[i].FId, i, defDb.FieldsFId(orderBySet[i].FId).DefaultValue()));
            }

            // The order parameters are appended to the caller's args set, which is changed in
            // place. A reused args set will therefore carry @orderN entries into later calls.
            if (args != null)
            {
                args.AddRange(recalulateArgs);
            }

            return new Tuple<string, SqlArgSet>(withoutOrder + restAnd + whereCompleted, args ?? recalulateArgs);
        }

        /// <summary>
        /// Builds the where statement.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="args">The where parameter.</param>
        /// <returns>A where statement.</returns>
        private static string BuildWhere(int defTblNo, string where, SqlArgSet args)
        {
            // With no explicit where and only FIdArgs, each argument becomes "column = @key",
            // joined by AND. Any other kind of argument means where is used as given.
            if (where == null && args != null && args.All(x => x is FIdArg))
            {
                var whereClause = true;
                var complete = string.Empty;

                foreach (FIdArg basic in args)
                {
                    if (whereClause)
                    {
                        whereClause = false;
                    }
                    else
                    {
                        complete += " AND ";
                    }

                    // Cast arguments are compared through #ColumnValue with the field's default
                    // value, except that string values on text fields are compared directly.
                    if (basic.Cast)
                    {
                        var field = DefDbWorld.CreateDefDbWorld().Tables[defTblNo].FieldsFId(basic.FId);
                        complete += basic.Value is string && basic.Value != null && field.FieldType == FieldType.String
                                        ? string.Format("#ColumnName({0}, {1})# = @{2}", defTblNo, basic.FId, basic.Key)
                                        : string.Format("#ColumnName({0}, {1}, {3})# = #ColumnValue({0}, {1}, @{2}, {3})#", defTblNo, basic.FId, basic.Key, field.DefaultValue());
                        continue;
                    }

                    complete += string.Format("#ColumnName({0}, {1})# = @{2}", defTblNo, basic.FId, basic.Key);
                }

                return complete;
            }

            return !string.IsNullOrEmpty(where) ? where : string.Empty;
        }

        /// <summary>
        /// Executes the SQL.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="defDbTableNo">The table identifier.</param>
        /// <param name="parentIfTrans">The parent identifier.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="sqlParameter">The SQL arguments.</param>
        /// <param name="options">The options.</param>
        /// <returns>The resulting dataset.</returns>
        private static DataSetRecordSet ExecSqlToDs(IApiSession session, int defDbTableNo, int parentIfTrans, string sql, SqlArgSet sqlParameter, RestrictionSet options)
        {
            sqlParameter = sqlParameter ?? new SqlArgSet();
            var sqlExecHandle = session?.SqlExecutionHandle ?? new Lib.Db.SqlExecutionHandle();
            // Without a session, a new execution handle is created for this single call.
            return sqlExecHandle.ExecuteQuery(new Statement(sql, options, sqlParameter.ToArray()), parentIfTrans, defDbTableNo);
        }

        /// <summary>
        /// Executes the SQL to rows.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="defDbTableNo">The table identifier.</param>
        /// <param name="parentIfTrans">The parent identifier.</param>
        /// <param name="sql">The SQL.</param>
        /// <param name="sqlParameter">The SQL arguments.</param>
        /// <param name="options">The options.</param>
        /// <returns>The returned rows.</returns>
        private static List<StateTableReader> ExecSqlToRows(IApiSession session, int defDbTableNo, int parentIfTrans, string sql, SqlArgSet sqlParameter, RestrictionSet options)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            var statetableReaders = new List<StateTableReader>();

            using (var dsRecordSet = FilterApi.ExecSqlToDs(session, defDbTableNo, parentIfTrans, sql, sqlParameter, options))
            {
                // Only the first result table is converted into readers.
                statetableReaders.AddRange(dsRecordSet.Tables[0].Rows.Cast<object>().Select(r => DbHelper.DataRowToRow(session, parentIfTrans, defDbTableNo, (DataRow)r, options)));
            }

            AppStatistics.AddStateTableRetrieveCount(stopWatch.ElapsedTicks, statetableReaders.Count);

            return statetableReaders;
        }

        /// <summary>
        /// Executes multiple catalog queries (batch call) to rows.
        /// </summary>
        /// <param name="session">The IApiSession.</param>
        /// <param name="catalogTableNoList">The catalog table no list.</param>
        /// <param name="parentIfTrans">The parent if trans.</param>
        /// <param name="sql">The SQL call.</param>
        /// <param name="sqlParameter">The parameter for the sql call.</param>
        /// <param name="options">The restriction options.</param>
        /// <returns>
        /// A list of found rows.
        /// </returns>
        private static List<StateTableReader> ExecSqlToRows(IApiSession session, List<int> catalogTableNoList, int parentIfTrans, string sql, SqlArgSet sqlParameter, RestrictionSet options)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            var statetableReaders = new List<StateTableReader>();

            // Table number 0 and parent 0 are passed because the batch covers several tables. Each
            // result table i is then mapped to catalogTableNoList[i].
            using (var dsRecordSet = FilterApi.ExecSqlToDs(session, 0, 0, sql, sqlParameter, options))
            {
                for (var i = 0; i < dsRecordSet.Tables.Count; i++)
                {
                    statetableReaders.AddRange(dsRecordSet.Tables[i].Rows.Cast<object>().Select(r =>
                        {
                            try
                            {
                                return DbHelper.DataRowToRow(session, parentIfTrans, catalogTableNoList[i], (DataRow)r, options);
                            }
                            catch (Exception)
                            {
                                // A row that fails to convert is logged and dropped, so one bad
                                // catalog row does not abort the batch.
                                LogWrapper.Write("DbHelper.DataRowToRow failed for catalog" + catalogTableNoList[i]);
                                return null;
                            }
                        }).Where(r => r != null));
                }
            }

            AppStatistics.AddStateTableRetrieveCount(stopWatch.ElapsedTicks, statetableReaders.Count);

            return statetableReaders;
        }

        /// <summary>
        /// Executes multiple catalog queries (batch call) to rows.
        /// Null results are permitted the result list. Needed to link requests with their results.
        /// </summary>
        /// <param name="session">The IApiSession.</param>
        /// <param name="catalogTableNoList">The catalog table no list.</param>
        /// <param name="parentIfTrans">The parent if trans.</param>
        /// <param name="sql">The SQL call.</param>
        /// <param name="sqlParameter">The parameter for the sql call.</param>
        /// <param name="options">The restriction options.</param>
        /// <returns>
        /// A list of found rows.
        /// </returns>
        private static List<StateTableReader> ExecSqlToRowsWithNullResult(IApiSession session, List<int> catalogTableNoList, int parentIfTrans, string sql, SqlArgSet sqlParameter, RestrictionSet options)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            var statetableReaders = new List<StateTableReader>();

            using (var dsRecordSet = FilterApi.ExecSqlToDs(session, 0, 0, sql, sqlParameter, options))
            {
                for (var i = 0; i < dsRecordSet.Tables.Count; i++)
                {
                    // An empty result set still adds a null placeholder, so positions stay aligned
                    // with the batched statements.
                    if (dsRecordSet.Tables[i].Rows.Count == 0)
                    {
                        statetableReaders.Add(null);
                        continue;
                    }

                    statetableReaders.AddRange(dsRecordSet.Tables[i].Rows.Cast<object>().Select(r =>
                        {
                            try
                            {
                                return DbHelper.DataRowToRow(session, parentIfTrans, catalogTableNoList[i], (DataRow)r, options);
                            }
                            catch (Exception)
                            {
                                LogWrapper.Write("DbHelper.DataRowToRow failed for catalog" + catalogTableNoList[i]);
                                return null;
                            }
                        }));
                }
            }

            AppStatistics.AddStateTableRetrieveCount(stopWatch.ElapsedTicks, statetableReaders.Count);

            return statetableReaders;
        }

        /// <summary>
        /// Fast query to count retrieved records.
        /// </summary>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <returns> The count of specified table and filter.</returns>
        private static int FastCount(int defTblNo, int parentIfTrans, string where, SqlArgSet values, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            try
            {
                var query = BuildQuery(defTblNo, where, values, " COUNT(*) ");

                // Val2Int reads the COUNT(*) scalar. A null record set counts as 0.
                return ExecSqlToDs(session, defTblNo, parentIfTrans, query, values, restrictionOptions)?.Val2Int(0, 0) ?? 0;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "FastCount failed");
                throw;
            }
        }

        /// <summary>
        /// Gets the catalogs values and arguments.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <param name="session">The session.</param>
        /// <param name="formels">The formels.</param>
        /// <param name="changeRange">The change range.</param>
        /// <param name="valuesList">The values list.</param>
        /// <returns>A list of table numbers of catalogs that could not be resolved.</returns>
        private static List<int> GetCatalogsValuesAndArgs(StateTableReader record, IApiSession session, List<FieldFormula> formels, IChangeRange changeRange, SqlArgSet valuesList)
        {
            /*
             * Get all catalogs
             */
            var catalogs = new Dictionary<int, DefDbObjCat>();

            var recordDbTbl = DefUtils.DefDb(record.Key.DefDbTableNo);

            foreach (var formel in formels)
            {
                var recordField = recordDbTbl.FieldsFId(formel.FId);
                if (recordField == null)
                {
                    continue;
                }

                // Maps each formula field on the record to its catalog definition. Fields unknown
                // to the record's table are skipped.
                catalogs[formel.FId] = recordField.Catalog;
            }

            /*
             * Build value list
             */
            var removeCats = new List<int>();
            foreach (var catalog in catalogs)
            {
                // The record's value for the referencing field is what gets looked up in the
                // catalog's primary key. A null value means there is nothing to resolve.
                var value = record.Value<object>(changeRange as ChangeRangeAdapter, catalog.Key, session);
                if (value == null)
                {
                    removeCats.Add(catalog.Key);
                    continue;
                }

                var catalogTable = DefUtils.DefDb(catalog.Value.TableNo);
                if (catalogTable == null)
                {
                    removeCats.Add(catalog.Key);
                    continue;
                }

                // The argument name carries both the referencing FId and the catalog primary key
                // FId. Example: field 12 with pk 1 gives "Tbl12Fid1", so arguments stay unique
                // when several fields point to one catalog.
                var argName = string.Format("Tbl{0}Fid{1}", catalog.Key, catalog.Value.PkField.FId);

                var newValue = new FIdArg(catalog.Value.PkField.FId, value, argName, true);
                valuesList.Add(newValue);
            }

            removeCats.ForEach(c => catalogs.Remove(c));

            // Returns catalog table numbers in the same order as the arguments added to
            // valuesList, which BatchRetrieveFirst pairs by index.
            return catalogs.Values.Select(catDefDb => catDefDb.TableNo).ToList();
        }

        /// <summary>
        /// Gets the order set.
        /// </summary>
        /// <param name="defTblNo">The table number.</param>
        /// <param name="dbOrder">Ascending or Descending order.</param>
        /// <returns>An order set.</returns>
        internal static FIdOrderSet GetOrderSet(int defTblNo, DbOrder dbOrder = DbOrder.Asc)
        {
            var defDb = DefUtils.DefDb(defTblNo);
            if (defDb != null)
            {
                // Sort fields from the table definition, all in one direction. Returns null for an
                // unknown table. Callers then pass null on as the order.
                return new FIdOrderSet(defDb.SortFields.Where(
                        @field => @field != null).Select(
                            @field => new FIdOrder(dbOrder, @field.FId)));
            }

            return null;
        }

        /// <summary>
        /// Internals queries common call.
        /// </summary>
        /// <param name="queryType">Type of the query.</param>
        /// <param name="defTblNo">The identifier of the requested table.</param>
        /// <param name="parentIfTrans">The if trans.</param>
        /// <param name="where">A SQL conform where condition.</param>
        /// <param name="values">The where parameter.</param>
        /// <param name="order">The order.</param>
        /// <param name="session">The api session with the database in which the call should be executed.</param>
        /// <param name="restrictionOptions">Options for the restriction.</param>
        /// <param name="current">The current.</param>
        /// <param name="forceRefresh">if set to <c>true</c> [force refresh].</param>
        /// <returns>
        /// A state table reader.
        /// </returns>
        private StateTableReader InternalRetrieve(QueryType queryType, int defTblNo, int parentIfTrans, string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions, StateTableKey current = null, bool forceRefresh = false)
        {
            var queryTypeString = string.Empty;
            try
            {
                // parentIfTrans must be set to null in case no transaction is needed. only applicable for the first call!
                if (((values?.FirstOrDefault(item => item.Key == "parentGuid")) != null && (values?.FirstOrDefault(item => item.Key == "parentTbl")) != null) || (values?.FirstOrDefault(item => (item is FIdArg && ((FIdArg)item).FId == (int)FKenns.UniqueId))) != null)
                {
                    // if a pk is used, this parent hust be ignored
                    parentIfTrans = -1;
                }

                switch (queryType)
                {
                    case QueryType.Top1:
                    case QueryType.Last:
                        queryTypeString = queryType == QueryType.Top1 ? "First" : "Last";
                        StateTableReader firstFromCache;

                        // Only First reads from the cache, and forceRefresh bypasses it. Last
                        // always queries, though its result is still recorded in the cache below.
                        if (queryType == QueryType.Top1 && !forceRefresh)
                        {
                            firstFromCache = null;
                            if (QueryCache.First(defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, ref firstFromCache))
                            {
                                return firstFromCache;
                            }
                        }

                        var singleSql = BuildQuery(defTblNo, where, values, " TOP 1 * ");

                        // Passing queryType makes the added unique-id tie breaker descend for
                        // Last, matching the order that InternalRetrieveLast already inverted.
                        var orderSql = BuildOrderBy(defTblNo, order, queryType);

                        singleSql += orderSql;

                        var rows = ExecSqlToRows(session, defTblNo, parentIfTrans, singleSql, values, restrictionOptions);
                        var first = rows?.FirstOrDefault();

                        // Record query in cache
                        QueryCache.RecordLoaded(defTblNo, parentIfTrans, where, values, order, first, session, restrictionOptions);
                        return first;

                    case QueryType.Next:
                    case QueryType.Prev:
                        queryTypeString = queryType == QueryType.Next ? "Next" : "Prev";

                        // get current state table descriptor
                        if (current == null)
                        {
                            // Next and Prev need a position to step from, so a null current is an
                            // error. The first/last methods cover stepping without one.
                            throw new ArgumentNullException("FilterApi: the StateTableKey object 'current' should never be null!");
                        }

                        // The current record is loaded again by unique id, without a filter or
                        // parent, so its latest sort values drive the seek. If it no longer
                        // exists, the method falls back to the last record of the list.
                        var resultCurrents = this.InternalRetrieveFirst(current.DefDbTableNo, -1, null, new SqlArgSet(new FIdArg(FKenns.UniqueId, current.UniqueId)), null, session, restrictionOptions);
                        if (resultCurrents == null)
                        {
                            return this.InternalRetrieveLast(defTblNo, parentIfTrans, where, values, order, session, restrictionOptions);
                        }
                        
                        if (order == null || !order.Any())
                        {
                            // Without an order, the table's sort fields are used, Desc for Prev.
                            // This makes the "<" comparison in BuildWhere pick the nearest
                            // previous row.
                            order = FilterApi.GetOrderSet(defTblNo, queryType == QueryType.Next ? DbOrder.Asc : DbOrder.Desc);
                        }
                        else if (queryType == QueryType.Prev)
                        {
                            order = new FIdOrderSet(order.Select(x => new FIdOrder(x.Order == DbOrder.Desc ? DbOrder.Asc : DbOrder.Desc, x.FId, x.CorrespondingFId)));
                        }

                        // if one record is dependent from others just take the exact value
                        if (resultCurrents.Key.DefDb().FieldsFId(FKenns.ParentTableNo) != null)
                        {
                            var parentGuid = resultCurrents.ValueType<int>(null, FKenns.ParentTableNo, session);
                            if (parentIfTrans > 0 && parentGuid.HasValue && parentGuid.Value > 0 && parentIfTrans != parentGuid.Value)
                            {
                                parentIfTrans = parentGuid.Value;
                            }
                        }
                        
                        var inclWhere = BuildQuery(defTblNo, where, values, resultCurrents, order, session, queryType);

                        var fullSql = inclWhere.Item1 + BuildOrderBy(defTblNo, order, queryType);

                        var results = ExecSqlToRows(session, defTblNo, parentIfTrans, fullSql, inclWhere.Item2, restrictionOptions);
                        return results?.FirstOrDefault();
                    // Count and All are not served through this single-row path.
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "InternalRetrieve" + queryTypeString + " failed");
                throw;
            }
        }

        #endregion

        #region Formula

        /// <summary>
        /// A regex for resolving field formula expressions.
        /// </summary>
        private static readonly Regex FieldExprRegex = new Regex(@"{([1-9][0-9]*?)}", RegexOptions.Compiled);

        /// <summary>
        /// Loads, executes and formats field formula expressions.
        /// </summary>
        /// <param name="key">The identifier that references the tablerow against which the formula is executed</param>
        /// <param name="formels">Formula field definitions in terms of their defining table_no/field_no.</param>
        /// <param name="changeRangeId">The change range id for calculations.</param>
        /// <param name="session">The Apisession in which the statetable is executed.</param>
        /// <param name="restrictionOptions">The restriction options.</param>
        /// <param name="callSource">Identifies the calling entry point of the service.</param>
        /// <returns>
        /// An array of ParsedFieldFormula objects or null.
        /// Null means that the provided key could not be resolved.
        /// </returns>
        public ParsedFieldFormula[] LoadParsedFieldFormels(StateTableKey key, List<FieldFormula> formels, Guid? changeRangeId, IApiSession session = null, RestrictionSet restrictionOptions = null, CallSource callSource = CallSource.Server)
        {
            // The table right is only checked for calls coming from the client. Server-internal
            // callers skip it.
            if (callSource == CallSource.Client)
            {
                var useTbl = key.DefDbTableNo;
                if (!RightsSettings.GetRightSettings().CheckTableRight(TableRights.Select, useTbl))
                {
                    throw new System.Security.SecurityException(LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können."));
                }
            }

            ChangeRangeAdapter changeRange = null;
            if (changeRangeId.HasValue)
            {
                changeRange = ChangeRangeManager.GetChangeRange(changeRangeId.Value, session);
            }

            try
            {
                var record = key.Retrieve(session, restrictionOptions, changeRange);
                if (record == null)
                {
                    return null;
                }

                var parameterArgs = new SqlArgSet();
                var catalogs = FilterApi.GetCatalogsValuesAndArgs(record, session, formels, changeRange, parameterArgs);

                /*
                 * Retrieve catalog records if needed
                 * and replace all found expressions
                 */
                var catalogsRecordsArgs = !parameterArgs.Any() ? new List<StateTableReader>() : FilterApi.BatchRetrieveFirst(catalogs, parameterArgs, session, restrictionOptions, true).ToList();

                // If no catalog could be resolved, an empty array is returned, even for formulas
                // that have no placeholders.
                if (!catalogsRecordsArgs.Any())
                {
                    return new ParsedFieldFormula[0];
                }

                var results = new List<ParsedFieldFormula>();

                foreach (var rec in formels)
                {
                    var recordField = key.DefDb().FieldsFId(rec.FId);
                    if (recordField == null)
                    {
                        continue;
                    }

                    var matches = FieldExprRegex.Matches(rec.Formula);
                    var resultparsed = rec.Formula;

                    if (matches.Count <= 0)
                    {
                        results.Add(new ParsedFieldFormula() { Formular = rec.Formula, FId = rec.FId, IsDrawnField = rec.IsDrawnField, Result = resultparsed });

                        continue;
                    }

                    var recordCat = recordField.Catalog;
                    var fid = 0;
                    var recordValue = record.Value<object>(changeRange, recordField, session);

                    foreach (Match m in matches)
                    {
                        if (m.Groups.Count != 2 || !int.TryParse(m.Groups[1].ToString(), out fid))
                        {
                            continue;
                        }

                        var value = string.Empty as object;
                        // The placeholder number is looked up as a field of the catalog the
                        // formula field refers to. Multi-language fields are swapped for their
                        // language field.
                        var rightField = ((DefDb)recordCat).FieldsFId(fid);

                        if (rightField != null)
                        {
                            if (rightField.IsMultiLang)
                            {
                                rightField = DefUtils.LangField(((DefDb)recordCat).TableNo, rightField.FId);
                            }

                            value = catalogsRecordsArgs.FirstOrDefault(cat =>
                                {
                                    if (cat.Key.DefDbTableNo != recordField.Catalog.TableNo)
                                    {
                                        return false;
                                    }

                                    if (recordValue == null)
                                    {
                                        return false;
                                    }

                                    var catPkValue = cat.Value<object>(changeRange, cat.Key.DefDb().PkField, session);
                                    if (catPkValue == null)
                                    {
                                        return false;
                                    }

                                    // The catalog record is chosen by comparing its primary key
                                    // with the record's reference value as case-insensitive
                                    // strings.
                                    return string.Equals(recordValue.ToString(), catPkValue.ToString(), StringComparison.InvariantCultureIgnoreCase);
                                })?.Value<object>(changeRange, rightField.FId, null);

                            // A BLOB value replaces the whole result with its Base64 text, not
                            // just the placeholder. If the value is not a byte array, the
                            // placeholder stays unreplaced.
                            if (rightField.FieldType == FieldType.Binary && value != null)
                            {
                                try
                                {
                                    resultparsed = Convert.ToBase64String((byte[])value);
                                    continue;
                                }
                                catch
                                {
                                    continue;
                                }
                            }

                            resultparsed = resultparsed.Replace("{" + fid + "}", (value ?? string.Empty).ToString());
                        }
                        else
                        {
                            // Unknown catalog fields replace the placeholder with an empty string.
                            resultparsed = resultparsed.Replace("{" + fid + "}", (value ?? string.Empty).ToString());
                        }
                    }

                    // Drawn fields are prefixed as "fid|result", using the last placeholder number
                    // parsed. Example: a formula "{3} {5}" gives "5|...".
                    results.Add(rec.IsDrawnField ?
                                   new ParsedFieldFormula() { Formular = rec.Formula, FId = rec.FId, IsDrawnField = rec.IsDrawnField, Result = string.Format("{0}|{1}", fid, resultparsed) }
                                 : new ParsedFieldFormula() { Formular = rec.Formula, FId = rec.FId, IsDrawnField = rec.IsDrawnField, Result = resultparsed });
                }

                return results.ToArray();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "LoadParsedFieldFormels failed");
                throw;
            }
        }

        #endregion
    }
}
