namespace CyroTix.Server.VfmApi.Lib
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using CyroTix.Db.Connection.SqlWhereContexts;
    using CyroTix.Db.Connectionlib.Pool;
    using CyroTix.Db.Connectionlib.RecordSet.DataSet;
    using CyroTix.Db.Connectionlib.SQL;
    using CyroTix.DefLib.Access.Db;
    using CyroTix.DefLib.Access.Db.Impl;
    using CyroTix.DefLib.Access.Extensions;
    using CyroTix.DefLib.Access.FieldIdentifier;
    using CyroTix.DefLib.Common.Enum;
    using CyroTix.Framework.Session;
    using CyroTix.Server.DbLayer.Api.Lib.Util;
    using CyroTix.Server.Network.Lib.Dispatcher;
    using CyroTix.Server.VfmApi.Lib.Model;
    using CyroTix.Toolkit.Serialization;
    using CyroTix.Toolkit.Session;

    /// <summary>
    /// Server side of <see cref="ISearchApi"/>: searches the installation's record tables through the SQL layer (the
    /// statement carries the session's restrictions, which the layer applies) on the fields the definitions mark for
    /// the search: a table's search view, a catalog field's catalog view (<see cref="SearchContext.CatalogFilter"/>).
    /// A search text matches a record when each of its words (separated by blanks, "*" as wildcard) is part of one of
    /// the searchable text fields; "*" alone matches every record.
    /// </summary>
    public class SearchApi : ISearchApi
    {
        /// <summary>
        /// The records of the field's catalog: column 0 the unique id, then the fields of the catalog view in order.
        /// </summary>
        public DataTableSurrogate SearchCatalog(int tableWithCatalog, int catalogFId, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client)
        {
            return Search(SearchContext.CatalogFilter(DefUtils.Field(tableWithCatalog, catalogFId)), searchText, numberOfResults, null, false, "", callSource);
        }

        /// <summary>
        /// The records of the context's table: column 0 the unique id, then the context's fields (without fields, the
        /// table's search view) in order; <paramref name="likeFilter"/> adds a LIKE condition per field of the table.
        /// </summary>
        public DataTableSurrogate Search(SearchContext searchContext, string searchText, int numberOfResults = 10, Dictionary<SearchTableAndField, string> likeFilter = null, bool selectionmode = false, string langNoIfSelectionmode = "", CallSource callSource = CallSource.Client, bool useClientGroup = false)
        {
            var tblNo = searchContext.TblNo;
            var defDb = DefUtils.DefDb(tblNo);
            if (defDb == null)
                throw new ArgumentException("table " + tblNo + " not found");

            // Fields of other tables (catalog columns shown through this table) are not columns of its record table.
            var fields = (searchContext.Fields != null
                    ? searchContext.Fields.Where(f => f.TableNo == tblNo || f.TableNo == 0).Select(f => defDb.FieldsFId(f.FId))
                    : DefUtils.DefView(tblNo).SearchView.SearchFields.Where(f => f.TableNo == tblNo).Select(f => defDb.FieldsFId(f.FId)))
                .Where(f => f != null && f.FId != (int)FKenns.UniqueId).ToList();

            var args = new Dictionary<string, object>();
            var conditions = new List<string>();
            var textCondition = TextCondition(tblNo, fields, searchText, args);
            if (textCondition != null)
                conditions.Add(textCondition);
            if (likeFilter != null)
            {
                foreach (var filter in likeFilter.Where(f => f.Key.TableNo == tblNo))
                {
                    var key = "@like" + args.Count.ToString(CultureInfo.InvariantCulture);
                    conditions.Add(ColumnName(tblNo, filter.Key.FId) + " LIKE " + key);
                    args[key] = filter.Value;
                }
            }

            var sql = SelectSql(tblNo, new[] { (int)FKenns.UniqueId }.Concat(fields.Select(f => f.FId)),
                conditions.Any() ? string.Join(" AND ", conditions) : null);

            var restrictions = Restrictions(searchContext.RestrictionOptionsToAdd);
            var table = Query(sql, restrictions, args);
            // The columns are named as the fields are identified everywhere else (table_0_0_0_0_fid).
            table.Columns[0].ColumnName = new UniqueLhFieldIdentifier(tblNo, (int)FKenns.UniqueId).ToString();
            for (var i = 0; i < fields.Count; i++)
            {
                table.Columns[i + 1].ColumnName = new UniqueLhFieldIdentifier(tblNo, fields[i].FId).ToString();
                table.Columns[i + 1].Caption = fields[i].Name?.ToString();
            }

            // The context's order fields, else the first field; only fields of the result can order it.
            var order = (searchContext.OrderFids != null && searchContext.OrderFids.Any()
                    ? searchContext.OrderFids.Where(f => f.TableNo == tblNo || f.TableNo == 0).Select(f => f.FId)
                    : fields.Take(1).Select(f => f.FId))
                .Select(fid => new UniqueLhFieldIdentifier(tblNo, fid).ToString()).Where(table.Columns.Contains);
            table = Sorted(table, order, searchContext.OrderDir == SortOrder.Descending);
            return new DataTableSurrogate(table, 0, numberOfResults > 0 ? numberOfResults : -1);
        }

        /// <summary>
        /// The records of the object, catalog and trans tables (as the flags say) that the search text matches, at most
        /// <paramref name="numberOfResults"/> in all: columns UniqueId, TableNo, TableName, Match (the first matching
        /// field's value), Id and Name (the first two fields of the table's search view).
        /// </summary>
        public DataTableSurrogate GlobalSearchMobile(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client)
        {
            var result = new DataTable("GlobalSearch");
            result.Columns.Add("UniqueId", typeof(object));
            result.Columns.Add("TableNo", typeof(int));
            result.Columns.Add("TableName", typeof(string));
            result.Columns.Add("Match", typeof(string));
            result.Columns.Add("Id", typeof(string));
            result.Columns.Add("Name", typeof(string));

            var tables = DefUtils.DbWorld().Tables.Values
                .Where(t => t.HasPhysicalTable && !t.IsSystemTable)
                .Where(t => (objects && t is DefDbObject) || (catalogs && t is DefDbObjCat && !(t is DefDbObject)) || (transes && t is DefDbTrans))
                .OrderBy(t => t.TableNo);
            var restrictions = Restrictions(null);
            var words = Words(searchText);
            foreach (var defDb in tables)
            {
                if (result.Rows.Count >= numberOfResults)
                    break;
                var fields = DefUtils.DefView(defDb.TableNo)?.SearchView.SearchFields
                    .Where(f => f.TableNo == defDb.TableNo).Select(f => defDb.FieldsFId(f.FId))
                    .Where(f => f != null && f.FId != (int)FKenns.UniqueId).ToList();
                var args = new Dictionary<string, object>();
                var condition = fields == null ? null : TextCondition(defDb.TableNo, fields, searchText, args);
                // A table without searchable fields, or a text without words, finds nothing here.
                if (condition == null)
                    continue;

                var sql = SelectSql(defDb.TableNo, new[] { (int)FKenns.UniqueId }.Concat(fields.Select(f => f.FId)), condition);
                var table = Query(sql, restrictions, args);
                table = fields.Any() ? Sorted(table, new[] { table.Columns[1].ColumnName }, false) : table;
                foreach (DataRow row in table.Rows.Cast<DataRow>().Take(numberOfResults - result.Rows.Count))
                {
                    var values = fields.Select((f, i) => row.IsNull(i + 1) ? null : Convert.ToString(row[i + 1], CultureInfo.InvariantCulture)).ToList();
                    var match = values.FirstOrDefault(v => v != null && words.Any(w => Like(v, w)));
                    result.Rows.Add(row[0], defDb.TableNo, defDb.Name?.ToString(), match,
                        values.Count > 0 ? values[0] : null, values.Count > 1 ? values[1] : null);
                }
            }
            return new DataTableSurrogate(result, 0, -1);
        }

        public GlobalSearchResult GlobalSearch(string searchText, bool objects, bool catalogs, bool transes, int numberOfResults, CallSource callSource = CallSource.Client, bool removeTailingEmptyColumns = true) => throw new NotSupportedException();
        public DataTableSurrogate SearchRoles(string searchText, int numberOfResults = 10, string likeFilter = null, bool getDataTable = false, SearchContext searchContext = null, bool selectionmode = false, bool removeMatchColumn = true, CallSource callSource = CallSource.Client) => throw new NotSupportedException();
        public DataTableSurrogate CatalogData(SearchContext catContext, string searchText, IEnumerable<CatalogRowFilter> catRowFilter, string langNo = null, CallSource callSource = CallSource.Client, int numberOfRows = 100, bool forselection = false) => throw new NotSupportedException();
        public DataTableSurrogate SearchExact(SearchContext searchContext, string searchText, int numberOfResults = 10, CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        /// <summary>
        /// The words of the search text; "*" or an empty text has none (every record matches).
        /// </summary>
        private static List<string> Words(string searchText)
        {
            return (searchText ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Where(w => w != "*").ToList();
        }

        /// <summary>
        /// Each word must be part of one of the text fields (types with a length that the definitions mark as
        /// searchable): "(f1 LIKE @s0 OR f2 LIKE @s0) AND (...)". Null when the text has no words; "1 = 0" when no
        /// field can hold them.
        /// </summary>
        internal static string TextCondition(int tblNo, List<Field> fields, string searchText, Dictionary<string, object> args)
        {
            var words = Words(searchText);
            if (!words.Any())
                return null;
            var textFields = fields.Where(f => f.IsSearchable() && f.HasLength()).ToList();
            if (!textFields.Any())
                return "1 = 0";
            var parts = new List<string>();
            foreach (var word in words)
            {
                var key = "@s" + args.Count.ToString(CultureInfo.InvariantCulture);
                args[key] = "%" + word.Replace('*', '%') + "%";
                parts.Add("(" + string.Join(" OR ", textFields.Select(f => ColumnName(tblNo, f.FId) + " LIKE " + key)) + ")");
            }
            return string.Join(" AND ", parts);
        }

        /// <summary>
        /// The value contains the word ("*" in the word stands for any text), ignoring case as the LIKE does.
        /// </summary>
        private static bool Like(string value, string word)
        {
            var position = 0;
            foreach (var part in word.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries))
            {
                position = value.IndexOf(part, position, StringComparison.CurrentCultureIgnoreCase);
                if (position < 0)
                    return false;
                position += part.Length;
            }
            return true;
        }

        /// <summary>
        /// The rows in the order of the columns. The queries carry no ORDER BY (nor TOP): the restricting layer passes
        /// a statement with ORDER BY over unrestricted, so the rows are ordered and counted here.
        /// </summary>
        internal static DataTable Sorted(DataTable table, IEnumerable<string> columns, bool descending)
        {
            var sort = string.Join(", ", columns.Select(c => "[" + c + "]" + (descending ? " DESC" : " ASC")));
            if (sort.Length == 0)
                return table;
            table.DefaultView.Sort = sort;
            return table.DefaultView.ToTable();
        }

        private static string ColumnName(int tblNo, int fid)
        {
            return string.Format(CultureInfo.InvariantCulture, "#ColumnName({0}, {1})#", tblNo, fid);
        }

        /// <summary>
        /// "SELECT" of the fields' columns from the table's record table, with the condition (none for null).
        /// </summary>
        internal static string SelectSql(int tblNo, IEnumerable<int> fids, string condition)
        {
            return "SELECT " + string.Join(", ", fids.Select(fid => ColumnName(tblNo, fid)))
                   + " FROM #Table(" + tblNo.ToString(CultureInfo.InvariantCulture) + ")#"
                   + (condition != null ? " WHERE " + condition : "");
        }

        /// <summary>
        /// The session's restrictions, with the context's own added.
        /// </summary>
        internal static RestrictionSet Restrictions(RestrictionSet toAdd)
        {
            var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            if (toAdd == null || !toAdd.Any())
                return restrictions;
            return new RestrictionSet((restrictions ?? new RestrictionSet()).Concat(toAdd));
        }

        /// <summary>
        /// Runs the query through the installation's SQL layer (meta functions resolved, restrictions applied).
        /// </summary>
        internal static DataTable Query(string sql, RestrictionSet restrictions, Dictionary<string, object> args)
        {
            using (var set = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(new Statement(sql, restrictions, args)))
            {
                return set.Tables[0].Copy();
            }
        }
    }
}
