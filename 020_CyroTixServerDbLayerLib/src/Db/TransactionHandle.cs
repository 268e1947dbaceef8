/*
 * Wraps one database transaction, opened at construction for the thread's install, and routes
 * statements through it until Commit or Rollback. Either call ends the handle: the transaction
 * reference is cleared, so later executes throw and a second Commit or Rollback does nothing.
 * ExecuteStatements replays the held statement list in order inside the same transaction.
 */
using System;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Restricts.Extension;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    public class TransactionHandle : ISqlExecutionHandle
    {
        private Transaction _transaction;
        private readonly List<Statement> _statements = new List<Statement>();
        public List<Statement> SqlStatements { get {
                return _statements;
            } }

        public TransactionHandle()
        {
            _transaction = DbConnectionPool.Pool().CreateTransaction(SecurityToken.FromThread().InstallId, false);
        }

        public TransactionHandle(List<Statement> statements) : this()
        {
            // Uses the caller's list instance itself, so statements the caller adds later are also
            // run by ExecuteStatements.
            _statements = statements;
        }

        public bool ExecuteStatements()
        {
            if (_transaction == null) throw new Exception("Connection not initialized. is this transaction already committed?");

            // An exception from one statement propagates and skips the rest. Nothing is rolled
            // back here, so the caller decides between Commit and Rollback.
            foreach (var statement in _statements)
            {
                _transaction.ExecuteNonQuery(statement, true);
            }
            return true;
        }

        public bool ExecuteNonQuery(Statement sql, int ifTransTableNo, int ifTransDefDbObjCatTableNo)
        {
            if (_transaction == null) throw new Exception("Connection not initialized. is this transaction already committed?");
            // Takes (transaction table, object/category table) in that order, the reverse of
            // ExecuteQuery. A nonzero object/category number clones the restriction options with
            // that parent option.
            if (ifTransDefDbObjCatTableNo != 0)
                sql.RestrictionOptions = sql.RestrictionOptions.CloneAndChangeParentOption(ifTransDefDbObjCatTableNo, ifTransTableNo);
            _transaction.ExecuteNonQuery(sql, true);

            return true;
        }

        public DataSetRecordSet ExecuteQuery(Statement sql, int ifTransDefDbObjCatTableNo, int ifTransTableNo)
        {
            if (_transaction == null) throw new Exception("Connection not initialized. is this transaction already committed?");
            if (ifTransDefDbObjCatTableNo != 0)
                sql.RestrictionOptions = sql.RestrictionOptions.CloneAndChangeParentOption(ifTransDefDbObjCatTableNo, ifTransTableNo);
            return _transaction.ExecuteQuery<DataSetRecordSet>(sql, true);
        }

        public void Commit()
        {
            if (_transaction == null) return;
            _transaction.Commit();
            _transaction = null;
        }

        public void Rollback()
        {
            if (_transaction == null) return;
            _transaction.Rollback();
            _transaction = null;
        }
    }
}
