/*
 * Keeps one connection pool per install ID in a static cache and hands out DbConnectionAdapter
 * instances from it. Each pool holds free and used lists, each split into normal and
 * data-management connections. The same flag must be passed when getting, freeing or closing a
 * connection. ExecuteQuery and ExecuteNonQuery take a connection, run the statement, retry on
 * fresh connections after reconnect errors, and free the connection afterwards. The pool also
 * tracks open ReaderRecordSet objects through weak references so CloseAll can dispose them before
 * the connections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.RecordSet.Reader;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.VfmApi.Lib.DbConnection;

namespace CyroTix.Db.Connectionlib.Pool
{
    /// <summary>
    /// A pool is tied to one InstallId; the static members operate across every cached pool.
    /// </summary>
    public sealed class DbConnectionPool
    {
        /// <summary>
        /// Weak references let record sets that are no longer referenced be collected; dead entries
        /// are pruned in ScavengeReaderRecordSet and CloseAllReaderRecordSets.
        /// </summary>
        private readonly ThreadSafeList<WeakReference<ReaderRecordSet>> _openRecordSets = new ThreadSafeList<WeakReference<ReaderRecordSet>>(); 
        private readonly CyroTix.Db.Connectionlib.Connection.IConnectionFactory _innerFactory;
        /// <summary>
        /// Keyed by install ID and filled lazily by Pool.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DbConnectionPool> CachedPool = new ThreadSafeDictionary<string, DbConnectionPool>();
        /// <summary>
        /// Replaced, not reused, in CloseAll because a disposed list ignores Add and Remove.
        /// </summary>
        private DescriptorConnectionList _freeConnections = new DescriptorConnectionList();
        private DescriptorConnectionList _usedConnections = new DescriptorConnectionList();
        public static int PoolId = 0;
        /// <summary>
        /// Each new instance takes the current value of the static counter, which then increases by
        /// one.
        /// </summary>
        public int PoolIdentifier = PoolId++;

        public DbConnectionPool(string installId, CyroTix.Db.Connectionlib.Connection.IConnectionFactory factory)
        {
            InstallId = installId;
            _innerFactory = factory;
        }


        /// <summary>
        /// Sums used plus free connections over all cached pools; null entries add nothing.
        /// </summary>
        public static int Count
        {
            get
            {
                // The loop runs inside CachedPool.WriteLock and returns the sum.
                return CachedPool.WriteLock(() =>
                {
                    var c = 0;
                    foreach (var key in CachedPool.Keys)
                    {
                        DbConnectionPool p;
                        if (CachedPool.TryGetValue(key, out p))
                        {
                            if (p != null)
                            {
                                c += p.UsedConnectionCount + p.FreeConnectionCount;
                            }
                        }
                    }
                    return c;
                });
            }
        }

        public static int ReaderRecordSetCount
        {
            get
            {
                return CachedPool.WriteLock(() =>
                {
                    var c = 0;
                    foreach (var key in CachedPool.Keys)
                    {
                        DbConnectionPool p;
                        if (CachedPool.TryGetValue(key, out p))
                        {
                            if (p != null)
                            {
                                c += p.OpenReaderRecordSetCount;
                            }
                        }
                    }
                    return c;
                });
            }
        }

        public string InstallId { get; private set; }


        public int UsedConnectionCount
        {
            get { return _usedConnections.Count; }
        }

        public int FreeConnectionCount
        {
            get { return _freeConnections.Count; }
        }

        public int OpenReaderRecordSetCount
        {
            get { return _openRecordSets.Count; }
        }

        /// <summary>
        /// Closes every cached pool's record sets and connections but leaves the pools in the cache
        /// for reuse.
        /// </summary>
        public static void Clear()
        {
            CachedPool.WriteLock(() =>
            {
                foreach (var key in CachedPool.Keys)
                {
                    CachedPool[key]?.CloseAll();
                }
                return true;
            });
        }

        public static bool PoolExists(string installId)
        {
            DbConnectionPool p;
            return CachedPool.TryGetValue(installId, out p);
        }

        public Transaction.Transaction CreateTransaction(string installId, bool fromDatamanagement = false)
        {
            return new Transaction.Transaction(installId, this, fromDatamanagement);
        }

        /// <summary>
        /// Runs untransformed and as a data-management query.
        /// </summary>
        public T ExecuteAdminQuery<T>(Statement statement)
            where T : class, IRecordSet
        {
            return ExecuteQuery<T>(statement, false, true);
        }

        /// <summary>
        /// retryCount is for recursion only: calls start at 0 and each reconnect retry adds one.
        /// </summary>
        public T ExecuteQuery<T>(Statement statement, bool transform = true, bool fromDatamanagement = false, int retryCount = 0) where T: class, IRecordSet
        {
            // Any call with a retryCount above 0 forces a brand-new connection instead of a pooled
            // one. Exceptions from here are outside the try and are not retried.
            var con = GetConnection(InstallId, statement, fromDatamanagement, retryCount > 0);
            // Stays true unless the adapter sets it false, for example to keep the connection in
            // use after returning.
            var freeConnection = true;
            T res;
            try
            {
                if (con == null)
                {
                    throw new ArgumentException($"unable to execute query: {statement} because no connection could established");
                }

                res = con.ExecuteQuery<T>(InstallId, this, statement, out freeConnection, transform);
                SetResultProperties(res, con.LastDbCommand);

                return res;
            }
            catch (Exception e)
            {
                // A call with a retryCount of 10 that fails is logged and rethrown, so one call
                // makes at most 11 attempts.
                if (con != null && con.IsReconnectException(e) && retryCount < 10)
                {
                    // Drops the failed connection from both lists; the finally's FreeConnection
                    // then no longer finds it among used ones and disposes it. This happens only
                    // after the nested retry has returned.
                    CloseConnection(con, fromDatamanagement);
                    return ExecuteQuery<T>(statement, transform, fromDatamanagement, retryCount + 1);
                }

                LogWrapper.LogException(e, $"unable to execute query: {statement}");
                throw;
            }
            finally
            {
                if (freeConnection)
                {
                    FreeConnection(con, fromDatamanagement);
                }
            }
        }

        /// <summary>
        /// Record sets are disposed before the connections they may still be reading from.
        /// </summary>
        public void CloseAll()
        {
            CloseAllReaderRecordSets();
            _freeConnections.Dispose();
            _freeConnections = new DescriptorConnectionList();
            _usedConnections.Dispose();
            _usedConnections = new DescriptorConnectionList();
        }

        /// <summary>
        /// Only removes the connection from the lists of the given kind; disposal is left to
        /// FreeConnection.
        /// </summary>
        private void CloseConnection(DbConnectionAdapter con, bool fromDataManagement)
        {
            if (_freeConnections.Contains(con, fromDataManagement))
            {
                _freeConnections.Remove(con, fromDataManagement);
            }
            if (_usedConnections.Contains(con, fromDataManagement))
            {
                _usedConnections.Remove(con, fromDataManagement);
            }
        }

        public void ExecuteAdminNonQuery(Statement statement, bool transform = true)
        {
            ExecuteNonQuery(statement, transform, true);
        }

        /// <summary>
        /// Same retry rules as ExecuteQuery: reconnect errors retry with a forced new connection,
        /// up to 11 attempts in all.
        /// </summary>
        public void ExecuteNonQuery(Statement statement, bool transform = true, bool fromDataManagement = false, bool ignoreColumnErrors = false, int retryCount = 0, int timeout = 0)
        {
            var sw = new Stopwatch();
            sw.Start();
            DbConnectionAdapter con;
            try {
                // Failures to get a connection are logged and rethrown without retry.
                con = GetConnection(InstallId, statement, fromDataManagement, retryCount > 0);
            }
            catch (Exception ex) {
                LogWrapper.LogException(ex, "unable to get Connection");
                throw;
            }
            try
            {
                if (con == null)
                {
                    throw new ArgumentException($"unable to execute query for {statement} because no connection could be established");
                }

                con.ExecuteNonQuery(InstallId, this, statement, transform, ignoreColumnErrors, timeout);
            }
            catch (Exception e)
            {
                if (con != null && con.IsReconnectException(e) && retryCount < 10)
                {
                    CloseConnection(con, fromDataManagement);
                    ExecuteNonQuery(statement, transform, fromDataManagement, ignoreColumnErrors, retryCount + 1, timeout);
                    return;
                }
                LogWrapper.LogException(e, $"unable to execute nonquery: {statement}");
                throw;
            }
            finally
            {
                // Always runs, so the connection goes back to the free list or, after
                // CloseConnection, is disposed.
                FreeConnection(con, fromDataManagement);
            }
        }

        /// <summary>
        /// Disposes every live record set. Collected ones are skipped and removed by the final
        /// Clear.
        /// </summary>
        private void CloseAllReaderRecordSets()
        {
            // Iterates over a copy because entries are removed inside the loop.
            foreach (var rsWr in _openRecordSets.Values.ToArray())
            {
                try
                {
                    ReaderRecordSet rs;
                    if (!rsWr.TryGetTarget(out rs)) continue;
                    rs.Dispose();
                    _openRecordSets.Remove(rsWr);
                }
                catch (Exception e)
                {
                    LogWrapper.LogException(e, "unable to close reader recordset");
                }
            } 
            _openRecordSets.Clear();
        }

        /// <summary>
        /// Dead weak references are pruned before each new registration, so the list does not grow
        /// with collected record sets.
        /// </summary>
        internal void AddReaderRecordSet(ReaderRecordSet rset)
        {
            ScavengeReaderRecordSet();
            _openRecordSets.Add(new WeakReference<ReaderRecordSet>(rset));
        }

        /// <summary>
        /// Removes the weak reference whose target is rset. A collected target yields null and
        /// never matches a non-null rset.
        /// </summary>
        internal void RemoveReaderRecordSet(ReaderRecordSet rset)
        {
            WeakReference<ReaderRecordSet> readerRecordSet = null;
            foreach (var rsWr in _openRecordSets.Values)
            {
                ReaderRecordSet rs;
                rsWr.TryGetTarget(out rs);
                if (rs == rset)
                {
                    readerRecordSet = rsWr;
                }
            }
            if (readerRecordSet != null)
            {
                _openRecordSets.Remove(readerRecordSet);
            }
        }

        private void ScavengeReaderRecordSet()
        {
            var refsToRemove = new List<WeakReference<ReaderRecordSet>>();
            foreach (var rsWr in _openRecordSets.Values)
            {
                ReaderRecordSet rs;
                if (!rsWr.TryGetTarget(out rs))
                {
                    refsToRemove.Add(rsWr);
                    _openRecordSets.Remove(rsWr);
                }
            }
            foreach (var weakReference in refsToRemove)
            {
                _openRecordSets.Remove(weakReference);
            }
        }

        /// <summary>
        /// A connection not found among used connections of the given kind is disposed instead of
        /// being returned to the free list.
        /// </summary>
        internal void FreeConnection(DbConnectionAdapter con, bool fromDataManagement = false)
        {
            if (con == null)
            {
                return;
            }

            if(!_usedConnections.Contains(con, fromDataManagement))
            {
                con.Dispose();
                return;
            }

            _usedConnections.Remove(con, fromDataManagement);
            _freeConnections.Add(con, fromDataManagement);
        }

        /// <summary>
        /// Marks the returned connection as used under the given kind; the caller must later pass
        /// it and the same flag to FreeConnection.
        /// </summary>
        internal DbConnectionAdapter GetConnection(string installId, Statement stmt, bool fromDataManagement = false, bool forceNew = false)
        {
            DbConnectionAdapter con;
            // Retries come here and skip the free list entirely.
            if (forceNew)
            {
                con = _innerFactory.CreateConnection(installId, stmt, fromDataManagement);
                _usedConnections.Add(con, fromDataManagement);
                return con;
            }


            // Reuses a free connection of the matching kind when one exists.
            con = _freeConnections.TryPop(fromDataManagement);

            // An empty free list or a closed connection leads to a new one from the factory.
            if (con == null || con.IsClosed)
            {
                con = _innerFactory.CreateConnection(installId, stmt, fromDataManagement);
            }
            _usedConnections.Add(con, fromDataManagement);
            if (con == null)
            {
                throw new ArgumentException("unable to get connection");
            }
            return con;
        }

        /// <summary>
        /// Opens a connection with no statement and disposes it at once; any exception or a null
        /// connection counts as failure.
        /// </summary>
        public bool TestConnection(string installId)
        {
            try
            {
                var con = _innerFactory.CreateConnection(installId, null);
                if (con == null)
                {
                    return false;
                }
                con.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null installId falls back to the install ID of the current thread's security token.
        /// The factory is resolved through Unity only when the pool is first created.
        /// </summary>
        public static DbConnectionPool Pool(string installId = null)
        {
            installId = installId ?? SecurityToken.FromThread().InstallId;
            return CachedPool.TryGetValueOrCreate(installId, () =>
            {
                var factory = UnityBase.Resolve<CyroTix.Db.Connectionlib.Connection.IConnectionFactory>();

                return new DbConnectionPool(installId, factory);
            });
        }

        public static DbConnectionPool Pool(SecurityToken securityToken)
        {
            return Pool(securityToken.InstallId);
        }

        /// <summary>
        /// Builds a pool outside the static cache, so Count, Clear and Pool do not see it.
        /// </summary>
        public static DbConnectionPool CreateDbConnectionPool(string installId, CyroTix.Db.Connectionlib.Connection.IConnectionFactory factory)
        {
            return new DbConnectionPool(installId, factory);
        }

        /// <summary>
        /// Copies the executed command's text onto the result; a null result or command leaves it
        /// unchanged.
        /// </summary>
        public static void SetResultProperties(IRecordSet result, DbCommand dbCommand)
        {
            if (result == null || dbCommand == null)
            {
                return;
            }
            result.CommandText = dbCommand.CommandText;
        }
    }
}
