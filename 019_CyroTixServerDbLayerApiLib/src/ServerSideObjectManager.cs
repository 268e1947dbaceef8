using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Server.DbLayer.Api.Lib
{
    /// <summary>
    /// Objects kept on the server for a session (held in a security token payload under
    /// "serverSideObjectManager"), in named stores keyed by object id.
    /// </summary>
    public class ServerSideObjectManager
    {
        private readonly Dictionary<string, Dictionary<ulong, object>> _stores = new Dictionary<string, Dictionary<ulong, object>>();

        /// <summary>
        /// The store with this name; an unknown name gets a new empty store.
        /// </summary>
        public Dictionary<ulong, object> GetStore(string uniqueStoreName)
        {
            lock (_stores)
            {
                if (!_stores.TryGetValue(uniqueStoreName, out var store))
                    _stores[uniqueStoreName] = store = new Dictionary<ulong, object>();
                return store;
            }
        }

        /// <summary>
        /// Per store name, the stored objects of type T by id (copies, so callers may write to the stores meanwhile).
        /// </summary>
        public Dictionary<string, Dictionary<ulong, T>> GetAllObjects<T>()
        {
            lock (_stores)
            {
                return _stores.ToDictionary(s => s.Key,
                    s => s.Value.Where(o => o.Value is T).ToDictionary(o => o.Key, o => (T)o.Value));
            }
        }
    }
}
