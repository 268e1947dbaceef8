/*
 * Wraps one open database connection and its optional transaction behind a provider-neutral base
 * class. Subclasses supply command building and query execution. DbConnectionPool calls
 * ExecuteQuery and ExecuteNonQuery and reads LastDbCommand afterwards. ValueCheck parses an UPDATE
 * or INSERT statement and rebuilds the affected rows in memory. It then hands them to
 * RestrictionTransformer, so values that break a table's restriction clause are caught before the
 * statement runs. It reads through the current Transaction and InnerConnection, so
 * BeginTransaction state carries into those reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.Restriction;
using CyroTix.Server.VfmApi.Lib.DbConnection;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Db.Connectionlib.Connection
{
    /// <summary>
    /// Owns InnerConnection until Dispose; Transaction is set only between BeginTransaction and
    /// Commit or a successful Rollback.
    /// </summary>
    public abstract class DbConnectionAdapter
    {
        /// <summary>
        /// Set by subclasses; DbConnectionPool copies its CommandText into the returned record set
        /// through LastDbCommand.
        /// </summary>
        protected DbCommand _dbCommand;

        /// <summary>
        /// The out flag tells the pool whether to move this connection back to its free list once
        /// the call returns; false leaves it counted as used.
        /// </summary>
        public abstract T ExecuteQuery<T>(string installId, DbConnectionPool pool, Statement cmd, out bool freeConnection, bool transform)
            where T : class, IRecordSet;
        public abstract void ExecuteNonQuery(string installId, DbConnectionPool pool, Statement sql, bool transform, bool ignoreColumnErrors = false, int timeout = 0);

        /// <summary>
        /// Builds the provider command for a statement and returns the final SQL text through sql;
        /// ValueCheckGetDataTable relies on it for its reads.
        /// </summary>
        protected abstract DbCommand GetDbCommand(string installId, Statement statement, out string sql,
            bool transform, bool ignoreColumnErrors);

        /// <summary>
        /// The pool retries a query or non-query on a fresh connection only when this returns true
        /// for the thrown exception.
        /// </summary>
        public abstract bool IsReconnectException(Exception e);

        protected DbConnectionAdapter(DbConnection con)
        {
            InnerConnection = con;
        }



        protected DbConnection InnerConnection { get; private set; }
        protected DbTransaction Transaction { get; private set; }

        public DbCommand LastDbCommand { get { return _dbCommand; } }

        /// <summary>
        /// Closes, disposes and nulls the connection, so a second call returns at the null check.
        /// </summary>
        public virtual void Dispose()
        {
            if (InnerConnection == null)
                return;
            InnerConnection.Close();
            InnerConnection.Dispose();
            InnerConnection = null;

        }
        /// <summary>
        /// Snapshot isolation by default, Serializable when called for data management.
        /// </summary>
        public virtual void BeginTransaction(bool fromDatamanagement = false)
        {
            var isolationLevel = IsolationLevel.Snapshot;

            if (fromDatamanagement)
            {
                isolationLevel = IsolationLevel.Serializable;
            }
            // If starting the transaction fails, the connection is closed, reopened and the start
            // is tried once more; a second failure propagates to the caller.
            try
            {
                Transaction = InnerConnection.BeginTransaction(isolationLevel);
            }
            catch
            {
                InnerConnection.Close();
                InnerConnection.Open();
                Transaction = InnerConnection.BeginTransaction(isolationLevel);
            }
        }

        public abstract bool IsClosed { get; }

        /// <summary>
        /// Requires an earlier BeginTransaction. Commits only while the transaction's connection is
        /// still open; Transaction is cleared in both cases.
        /// </summary>
        public virtual void Commit()
        {
            if (Transaction.Connection != null &&  Transaction.Connection.State == ConnectionState.Open)
            {
                Transaction.Commit();
            }

            Transaction = null;
        }

        /// <summary>
        /// Any exception is logged and swallowed; if Rollback throws, Transaction keeps its old
        /// value because the clearing line is skipped.
        /// </summary>
        public virtual void Rollback()
        {
            // Has to work in every case!!
            try
            {
                Transaction.Rollback();
                Transaction = null;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "error executing rollback");
            }
        }

        /// <summary>
        /// Checks only UPDATE and INSERT statements whose table has a restriction clause. A
        /// violation surfaces from RestrictionTransformer.CheckDataTableValues.
        /// </summary>
        public void ValueCheck(Statement sql)
        {
            if (sql.RestrictionOptions == null)
                return;

            // we dont need mandator restrictions (will be checked on server)
            sql.RestrictionOptions = sql.RestrictionOptions.CloneAndRemoveMandatorRestrictions().CloneAndRemoveParentOption();
            // Mandator and parent options were stripped just above, so nothing may be left to
            // check.
            if (sql.RestrictionOptions == null || sql.RestrictionOptions.Count == 0)
                // still empty
                return;

            var restrictionFactory = UnityRestrictsDbLayerFactory.Create(SecurityToken.FromThread().InstallId);

            // Takes the SQL statement nodes under the first root node of the parsed text.
            var statements = restrictionFactory
                .GetNodeStructure(sql.Sql, sql.RestrictionOptions)[0]
                .GetChilds(NodeIdent.SQLStmt);
            foreach (var statement in statements)
            {
                // Upper-cased here so GetCols can strip an upper-cased "TABLE." prefix from column
                // names.
                var tablename = statement.GetDescendant(NodeIdent.TableName).GenerateValue().ToUpper().Trim();

                var restrictionclause = restrictionFactory.GetRestrictionClause(tablename,
                    sql.RestrictionOptions);
                if (string.IsNullOrEmpty(restrictionclause))
                    // no need for value checking on this query
                    continue;

                var restrictionclauseVerbose =
                    restrictionFactory.GetRestrictionClauseVerbose(tablename, sql.RestrictionOptions);

                var updateStmt = statement.GetChild(NodeIdent.UpdateStmt);
                var insertStmt = statement.GetChild(NodeIdent.InsertStmt);
                if (updateStmt == null && insertStmt == null)
                    // no need for value checking on this query
                    continue;

                // When a node has both children, only the UPDATE branch is checked.
                if(updateStmt != null)
                    UpdateValueCheck(tablename, sql, updateStmt, restrictionclause, restrictionclauseVerbose);
                else
                    InsertValueCheck(tablename, sql, insertStmt, restrictionclause, restrictionclauseVerbose);
            }
        }

        // returns all data rows selected by the given statement
        private DataTable ValueCheckGetDataTable(Statement statement)
        {
            // Always transformed and with column errors not ignored.
            string sql;
            var command = GetDbCommand(SecurityToken.FromThread().InstallId, statement, out sql, true, false);
            // Runs inside the current transaction on the same connection, so the read sees changes
            // already made in it.
            command.Transaction = Transaction;
            command.Connection = InnerConnection;

            var dt = new DataTable();
            dt.Load(command.ExecuteReader());
            return dt;
        }

        /// <summary>
        /// Example: "UPDATE T SET A = 1 WHERE B = 2" becomes "SELECT * FROM T WHERE B = 2". Every
        /// row read then gets A = 1 in memory before the restriction check.
        /// </summary>
        private void UpdateValueCheck(string tablename, Statement sql, INode sqlStmt,
            string restrictionclause, string restrictionclauseVerbose)
        {
            var sqlStmtNewVal = $"SELECT * FROM {tablename}";
            var whereClause = sqlStmt.GetDescendant(NodeIdent.WhereExpr);
            if (whereClause != null)
                sqlStmtNewVal = $"{sqlStmtNewVal} WHERE {whereClause.GenerateValue()}";

            var valsToSet = GetValsToSet(sql, sqlStmt, NodeIdent.FieldExprValue);
            // cols[i] is paired with valsToSet[i], so column and value order must match the SET
            // items.
            var cols = GetCols(tablename, sqlStmt, valsToSet.Count());

            // check if column filter contains one of our columns
            if (!GetRestrictedCols(tablename, sql).Any(cols.Contains))
                return;

            // Reuses the original parameters so placeholders in the copied WHERE clause still
            // bind.
            var newSql = new Statement(sqlStmtNewVal, sql.RestrictionOptions, sql.Parameter);
            var dt = ValueCheckGetDataTable(newSql);

            // no rows affected by the update, nothing to check
            if (dt.Rows.Count == 0)
                return;

            // Only the in-memory DataTable changes; nothing is written back to the database.
            foreach (DataRow row in dt.Rows)
            {
                for (var i = 0; i < valsToSet.Length; i++)
                    row[cols[i]] = valsToSet[i];
            }

            RestrictionTransformer.CheckDataTableValues(dt, restrictionclause, restrictionclauseVerbose);
        }

        private IEnumerable<string> GetRestrictedCols(string tablename, Statement sql)
        {
            var restrictionFactory = UnityRestrictsDbLayerFactory.Create(SecurityToken.FromThread().InstallId);
            return restrictionFactory.GetRestrictedCols(tablename, sql.RestrictionOptions);
        }

        /// <summary>
        /// Builds a single new row from the VALUES list and checks it against the same restriction
        /// clause as an update.
        /// </summary>
        private void InsertValueCheck(string tablename, Statement sql, INode sqlStmt,
            string restrictionclause, string restrictionclauseVerbose)
        {
            // The value list is read first; its length limits how many column names are paired.
            var valsToSet = GetValsToSet(sql, sqlStmt, NodeIdent.ValueList);
            var cols = GetCols(tablename, sqlStmt, valsToSet.Count());

            // we only want to create an emtpy table
            var newSql = new Statement($"SELECT * FROM {tablename} WHERE G IS NULL");
            var dt = ValueCheckGetDataTable(newSql);
            // The row gets the table's columns from the loaded schema, so each name in cols must
            // exist there or the assignment throws.
            var row = dt.NewRow();

            for (var i = 0; i < valsToSet.Length; i++)
                row[cols[i]] = valsToSet[i];

            dt.Rows.Add(row);

            RestrictionTransformer.CheckDataTableValues(dt, restrictionclause, restrictionclauseVerbose);
        }

        #region String Helper

        /// <summary>
        /// Example: with tablename "T", "t.name" becomes "NAME". List.GetRange throws when fewer
        /// than count column names were found.
        /// </summary>
        private static List<string> GetCols(string tablename, INode sqlStmt, int count)
        {
            return sqlStmt.GetNodes(NodeIdent.ColumnName)
                .Select(c => c.GenerateValue().ToUpper().Replace($"{tablename}.", "").Trim())
                .ToList()
                .GetRange(0, count);
        }

        /// <summary>
        /// A value text that equals a key in sql.Parameter takes that parameter's value, with null
        /// turned into DBNull. The text "null" in any case becomes DBNull. Any other text has
        /// apostrophes removed and is unescaped by UnSqlify.
        /// </summary>
        private static object[] GetValsToSet(Statement sql, INode sqlStmt, NodeIdent ident)
        {
            // UPDATE: the value after "=" of each SET item; INSERT: the items of the VALUES list.
            var valNodes = ident == NodeIdent.FieldExprValue
                ? sqlStmt.GetChilds(ident).Select(n => n.ChildNodes.Last())
                : sqlStmt.GetChild(ident)?.ChildNodes.Where(n => n.Ident != NodeIdent.CommaToken) ?? Enumerable.Empty<INode>();
            // Trimmed so the parameter lookup and the "null" test match text that carries
            // surrounding spaces.
            var vals = valNodes.Select(v => v.GenerateValue().Trim()).ToList();

            var valsArray = new object[vals.Count];
            for (var i = 0; i < vals.Count; i++)
            {
                if (sql.Parameter.ContainsKey(vals[i]))
                    valsArray[i] = sql.Parameter.Where(kvp => kvp.Key == vals[i]).Select(kvp => (kvp.Value ?? DBNull.Value)).First();
                else if (vals[i].ToLower() == "null")
                    valsArray[i] = DBNull.Value;
                else
                    valsArray[i] = vals[i].RemoveApostrophes().UnSqlify();
            }
            return valsArray;
        }
        #endregion
    }
}
