/*
 * Holds connection adapters in two thread-safe lists, one for normal and one for data-management
 * connections. Each operation takes a flag that picks the list. The pool keeps one instance for
 * free and one for used connections and moves adapters between them. Once Dispose has run, the
 * instance is inert, so the pool replaces it with a new one.
 */
using System;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;

namespace CyroTix.Db.Connectionlib.Pool
{
    public sealed class DescriptorConnectionList : IDisposable
    {
        /// <summary>
        /// Once true, Add and Remove do nothing, TryPop returns null, Count returns 0 and Contains
        /// returns false.
        /// </summary>
        private bool _disposed;

        private readonly ThreadSafeList<DbConnectionAdapter> _connections =
            new ThreadSafeList<DbConnectionAdapter>();

        private readonly ThreadSafeList<DbConnectionAdapter> _dmConnections =
            new ThreadSafeList<DbConnectionAdapter>();

        /// <summary>
        /// Sets the flag before disposing so later calls see the list as dead even if disposing a
        /// connection throws. Any exception is logged, not rethrown.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            try
            {
                _disposed = true;
                foreach (var con in _connections.Values)
                {
                    con.Dispose();
                }
                foreach (var con in _dmConnections.Values)
                {
                    con.Dispose();
                }
                _dmConnections.Clear();
                _connections.Clear();
            } catch(Exception e)
            {
                LogWrapper.LogException(e, "unable to dispose DescriptorConnectionList");
            }

        }

        public void Add(DbConnectionAdapter con, bool dmConnection)
        {
            if (_disposed)
            {
                return;
            }

            if (dmConnection)
            {
                _dmConnections.Add(con);
                return;
            }
            _connections.Add(con);

        }

        /// <summary>
        /// Returns null after Dispose; the pool treats a null result as no free connection and
        /// creates a new one.
        /// </summary>
        public DbConnectionAdapter TryPop(bool dmConnection)
        {
            if (_disposed)
            {
                return null;
            }

            if (dmConnection)
            {
                return _dmConnections.TryDequeue();
            }
            return _connections.TryDequeue();

        }

        public void Remove(DbConnectionAdapter con, bool dmConnection)
        {
            if(_disposed)
            {
                return;
            }

            if (dmConnection)
            {
                _dmConnections.Remove(con);
                return;
            }

            _connections.Remove(con);
        }

        /// <summary>
        /// Counts both kinds together, even though every other member works on one kind.
        /// </summary>
        public int Count
        {
            get { return _disposed ? 0 : _connections.Count + _dmConnections.Count; }
        }

        /// <summary>
        /// Looks only in the list for the given kind, so an adapter stored under the other flag is
        /// reported as absent.
        /// </summary>
        public bool Contains(DbConnectionAdapter con, bool dmConnection)
        {

            if (_disposed)
                return false;

            if (dmConnection)
            {
                return _dmConnections.Contains(con);
            }
            return _connections.Contains(con);

        }
        }
}
