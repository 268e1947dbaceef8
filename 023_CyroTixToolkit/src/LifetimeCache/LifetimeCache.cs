using System;
using System.Collections.Concurrent;

namespace CyroTix.Toolkit.LifetimeCache
{
    /// <summary>
    /// Thread-safe cache whose entries live for a fixed time after they were stored; an expired or missing entry is
    /// created again by the factory given to the constructor.
    /// </summary>
    public class LifetimeCache<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, Tuple<DateTime, TValue>> _entries = new ConcurrentDictionary<TKey, Tuple<DateTime, TValue>>();
        private readonly TimeSpan _lifetime;
        private readonly Func<TKey, TValue> _create;

        /// <summary>
        /// Creates the cache.
        /// </summary>
        /// <param name="lifetime">how long an entry is kept after it was stored</param>
        /// <param name="create">creates the value of a key that is missing or expired</param>
        public LifetimeCache(TimeSpan lifetime, Func<TKey, TValue> create)
        {
            _lifetime = lifetime;
            _create = create ?? throw new ArgumentNullException(nameof(create));
        }

        /// <summary>
        /// Returns the cached value of the key, or creates, stores and returns it when it is missing or expired.
        /// </summary>
        public TValue Get(TKey key)
        {
            Tuple<DateTime, TValue> entry;
            if (_entries.TryGetValue(key, out entry) && DateTime.UtcNow - entry.Item1 < _lifetime)
                return entry.Item2;

            var value = _create(key);
            _entries[key] = Tuple.Create(DateTime.UtcNow, value);
            return value;
        }

        /// <summary>
        /// Gets the value like <see cref="Get"/>; setting stores the value with a new lifetime.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return Get(key); }
            set { _entries[key] = Tuple.Create(DateTime.UtcNow, value); }
        }

        /// <summary>
        /// Removes all entries.
        /// </summary>
        public void Clear()
        {
            _entries.Clear();
        }
    }
}
