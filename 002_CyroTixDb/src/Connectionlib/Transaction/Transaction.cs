/*
 * Wraps one pooled database connection in a transaction. The constructor takes a connection from
 * the pool for the install id and begins a transaction on it, and the execute methods pass their
 * statements to that connection. Commit or Rollback ends the transaction by returning the
 * connection to the pool, clearing the field and raising OnFinish. Execute calls belong between
 * construction and Commit or Rollback, since both clear the connection.
 */
using System;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Server.VfmApi.Lib.DbConnection;

namespace CyroTix.Db.Connectionlib.Transaction
{
    public class Transaction : IDisposable
    {
        private readonly string _installId;
        private readonly DbConnectionPool _pool;
        private DbConnectionAdapter _connection;
        /// <summary>
        /// Kept so that FreeConnection later receives the same flag that GetConnection and
        /// BeginTransaction got.
        /// </summary>
        private bool _fromDatamanagement;

        internal Transaction(string installId, DbConnectionPool pool, bool fromDatamanagement = false)
        {
            _installId = installId;
            _pool = pool;
            _connection = pool.GetConnection(installId, null, fromDatamanagement);
            _connection.BeginTransaction(fromDatamanagement);
            _fromDatamanagement = fromDatamanagement;
            Id = Guid.NewGuid();
        }

        ~Transaction()
        {
        }

        public void Dispose()
        {
            if (_connection != null)
            {
                // Disposing after Commit or Rollback does nothing, since both clear the
                // connection; disposing an unfinished transaction rolls it back.
                Rollback();
            }
        }

        public event OnFinishDelegate OnFinish;

        public void Commit()
        {
            try
            {
                // A closed connection cannot be committed, so Commit throws instead of
                // reporting a commit.
                if (_connection.IsClosed)
                {
                    throw new InvalidOperationException("connection is closed, transaction cannot be committed");
                }
                _connection.Commit();
                _pool.FreeConnection(_connection, _fromDatamanagement);
                // Clearing the field sets IsFinished and keeps Dispose from rolling back a
                // connection the pool now holds.
                _connection = null;
                OnFinish?.Invoke(this, Reason.Commit);
            }
            catch (Exception e)
            {
                // If anything fails, including the closed check, the connection stays set, so a
                // later Dispose still rolls it back.
                LogWrapper.LogException(e, "error executing transaction commit", LogCategories.Sql);
                throw;
            }
        }

        public void Rollback()
        {
            if (_connection != null)
            {
                _connection.Rollback();
                _pool.FreeConnection(_connection, _fromDatamanagement);
            }
            _connection = null;
            // Raised even when there is no connection, so calling Rollback twice raises OnFinish
            // twice.
            OnFinish?.Invoke(this, Reason.Rollback);
        }

        public T ExecuteQuery<T>(Statement statement, bool useTransform = true)
            where T : class, IRecordSet
        {
            // The affected-records result is discarded.
            bool affectedRecords;
            return _connection.ExecuteQuery<T>(_installId, _pool, statement, out affectedRecords, useTransform);
        }

        public void ExecuteNonQuery(SQL.Statement stmt, bool useTransform = true)
        {
            _connection.ExecuteNonQuery(_installId, _pool, stmt, useTransform);
        }

        public void ExecuteNonQuery(Statement stmt, bool useTransform, bool ignoreColumnErrors = false)
        {
            _connection.ExecuteNonQuery(_installId, _pool, stmt, useTransform, ignoreColumnErrors);
        }

        public void ValueCheck(Statement sql)
        {
            _connection.ValueCheck(sql);
        }

        public Guid Id { get; private set; }

        public bool IsFinished => _connection == null;
    }
}
