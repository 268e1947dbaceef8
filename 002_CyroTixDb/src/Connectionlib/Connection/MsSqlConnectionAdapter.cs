using System;
using System.Data;
using System.Data.Common;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.RecordSet.Reader;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Restricts.Restriction;
using CyroTix.Server.VfmApi.Lib.DbConnection;
using Microsoft.Data.SqlClient;

namespace CyroTix.Db.Connectionlib.Connection
{
    /// <summary>
    /// The adapter of an installation on SQL Server (DbTypes.MsSql), over the open connection of an ADO.NET provider.
    /// With transform set, a statement is first rewritten by the installation's DB layer with the statement's
    /// restrictions; its parameters are passed as command parameters.
    /// </summary>
    public class MsSqlConnectionAdapter : DbConnectionAdapter
    {
        /// <summary>
        /// Fills a data set from an open reader, one table per result set ("Table", "Table1", ...).
        /// </summary>
        private sealed class ReaderAdapter : DataAdapter
        {
            public void Fill(System.Data.DataSet dataSet, IDataReader reader)
            {
                Fill(dataSet, "Table", reader, 0, 0);
            }
        }

        public MsSqlConnectionAdapter(DbConnection con) : base(con)
        {
        }

        /// <summary>
        /// A ReaderRecordSet keeps the reader open: outside a transaction it also keeps this connection, which it frees
        /// when disposed (freeConnection false). Any other record set is read completely into a DataSetRecordSet.
        /// </summary>
        public override T ExecuteQuery<T>(string installId, DbConnectionPool pool, Statement cmd, out bool freeConnection, bool transform)
        {
            string sql;
            _dbCommand = GetDbCommand(installId, cmd, out sql, transform, false);
            freeConnection = true;
            if (typeof(T) == typeof(ReaderRecordSet))
            {
                var reader = _dbCommand.ExecuteReader();
                if (Transaction != null)
                    return (T)(IRecordSet)new ReaderRecordSet(pool, reader);
                freeConnection = false;
                return (T)(IRecordSet)new ReaderRecordSet(pool, this, reader);
            }

            var set = new DataSetRecordSet();
            using (var reader = _dbCommand.ExecuteReader())
                new ReaderAdapter().Fill(set, reader);
            return (T)(IRecordSet)set;
        }

        public override void ExecuteNonQuery(string installId, DbConnectionPool pool, Statement sql, bool transform, bool ignoreColumnErrors = false, int timeout = 0)
        {
            string text;
            _dbCommand = GetDbCommand(installId, sql, out text, transform, ignoreColumnErrors);
            if (timeout > 0)
                _dbCommand.CommandTimeout = timeout;
            _dbCommand.ExecuteNonQuery();
        }

        protected override DbCommand GetDbCommand(string installId, Statement statement, out string sql, bool transform, bool ignoreColumnErrors)
        {
            sql = transform
                ? UnityRestrictsDbLayerFactory.Create(installId, ignoreColumnErrors).Transform(statement.Sql, statement.RestrictionOptions)
                : statement.Sql;
            var command = InnerConnection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = Transaction;
            foreach (var parameter in statement.Parameter)
            {
                var dbParameter = command.CreateParameter();
                // The parts name their parameters with or without the "@" that the statement text uses.
                dbParameter.ParameterName = parameter.Key.StartsWith("@", StringComparison.Ordinal) ? parameter.Key : "@" + parameter.Key;
                dbParameter.Value = parameter.Value ?? DBNull.Value;
                // A type the statement names (a SqlDbType) is given to SqlClient's parameters; else the provider infers it.
                if (statement.ParameterTyps.TryGetValue(parameter.Key, out var type) && dbParameter is SqlParameter sqlParameter)
                    sqlParameter.SqlDbType = (SqlDbType)type;
                command.Parameters.Add(dbParameter);
            }
            return command;
        }

        /// <summary>
        /// A failure that left the connection closed or broken (the provider closes it on transport errors): the pool
        /// retries on a new connection.
        /// </summary>
        public override bool IsReconnectException(Exception e)
        {
            return (e is DbException || e is InvalidOperationException) && IsClosed;
        }

        public override bool IsClosed
        {
            get { return InnerConnection == null || InnerConnection.State == ConnectionState.Closed || InnerConnection.State == ConnectionState.Broken; }
        }
    }
}
