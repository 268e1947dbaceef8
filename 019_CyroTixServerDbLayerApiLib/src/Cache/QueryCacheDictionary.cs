/*
 * Keeps values in one inner dictionary per caller context, keyed by the thread's installation id,
 * the session id and the restriction set's descriptions. Every member takes the single _lock. C#
 * locks are reentrant, so the nested calls into GetSessionCache, Scaffold and Remove from inside a
 * held lock do not deadlock. Replace stores entries under a per-context size limit and first runs
 * Scaffold. Scaffold, at most once per interval, removes keys whose entries have been untouched
 * longer than the alive time. Get and GetOrCreate refresh an entry's Touched time, so entries that
 * are in use do not expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.Cache
{
    /// <summary>
    /// Cache-dictionary for session based values (None load-from-db queries).<br />
    /// - Support for cleanup of leftover cache entries, based on last-modified timestamp <br />
    /// - Uses ApiSessionId + SecurityToken Installation to generate unique hashcode.<br />
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public sealed class QueryCacheDictionary<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// The outer key is the context string built by GetSessionCache. Inner dictionaries are
        /// created on demand and dropped by Remove once they are empty.
        /// </summary>
        private readonly Dictionary<string, Dictionary<TKey, CacheEntry>> _sessionCache = new Dictionary<string, Dictionary<TKey, CacheEntry>>();
        /// <summary>
        /// Per-context entry limit, checked only by Replace.
        /// </summary>
        private readonly int _maximumCount = 1000;
        /// <summary>
        /// Idle time in milliseconds after which Scaffold treats an entry as expired. It is
        /// compared with the TotalMilliseconds since Touched.
        /// </summary>
        private readonly long _maximumTime = 100000L;
        /// <summary>
        /// Minimum milliseconds between two Scaffold passes. With 5000, a call 3 s after the last
        /// pass returns at once.
        /// </summary>
        private readonly long _scaffoldInterval = 5000L;

        /// <summary>
        /// Starts at construction time, so the first pass can happen no sooner than one interval
        /// after the dictionary is created.
        /// </summary>
        private DateTime _lastScaffold = DateTime.Now;
        private readonly object _lock = new object();
        
        public QueryCacheDictionary(string name)
        {
            Name = name;
        }
        
        /// <summary>
        /// Replaces the defaults of 1000 entries, 100000 ms idle time and 5000 ms between passes.
        /// </summary>
        public QueryCacheDictionary(string name, int maximumEntryCount, long maximumAliveTime, long scaffoldInterval) : this(name)
        {
            _maximumCount = maximumEntryCount;
            _maximumTime = maximumAliveTime;
            _scaffoldInterval = scaffoldInterval;
        }

        public string Name { get; private set; }
        
        public void Clear()
        {
            lock (_lock)
            {
                _sessionCache.Clear();
            }
        }

        /// <summary>
        /// The expiry pass runs before the limit check, so freshly expired entries can make room
        /// for the new key.
        /// </summary>
        public void Replace(IApiSession session, RestrictionSet set, TKey key, TValue val)
        {
            lock (_lock)
            {
                Scaffold();

                var cache = GetSessionCache(session, set, true);
                // A full session cache silently drops new keys; overwrites of keys it
                // already holds are still stored.
                if (cache.Count >= _maximumCount && !cache.ContainsKey(key))
                {
                    return; // Cache is fully loaded
                }

                cache[key] = new CacheEntry {Touched = DateTime.Now, Value = val};
            }
        }

        /// <summary>
        /// Removes the key from every context's dictionary, not only the caller's, and drops any
        /// context left empty.
        /// </summary>
        public void Remove(TKey key)
        {
            lock (_lock)
            {
                // Empty contexts are collected first and removed afterwards, because changing
                // _sessionCache while enumerating it throws InvalidOperationException.
                var removable = new List<string>();
                foreach (var scKvp in _sessionCache)
                {
                    scKvp.Value.Remove(key);
                    if (scKvp.Value.Count == 0)
                    {
                        removable.Add(scKvp.Key);
                    }
                }
            
                foreach (var toRemove in removable)
                {
                    _sessionCache.Remove(toRemove);
                }
            }
        }

        /// <summary>
        /// Looks up without creating a context. A hit refreshes Touched, so the entry survives
        /// later Scaffold passes.
        /// </summary>
        public bool Get(IApiSession session, RestrictionSet set, TKey key, out TValue val)
        {
            lock (_lock)
            {
                CacheEntry ce;
                var cache = GetSessionCache(session, set);
                if (cache != null && cache.TryGetValue(key, out ce))
                {
                    ce.Touched = DateTime.Now;
                    val = ce.Value;
                    return true;
                }

                val = default(TValue);
                return false;
            }
        }

        /// <summary>
        /// Returns null both for a missing key and for a stored null value; this works because
        /// TValue is constrained to reference types.
        /// </summary>
        public TValue GetOrNull(IApiSession session, RestrictionSet set, TKey key)
        {
            TValue val;
            return Get(session, set, key, out val) ? val : null;
        }

        /// <summary>
        /// Creates the context if needed. Unlike Replace, it neither runs Scaffold nor enforces
        /// _maximumCount.
        /// </summary>
        public TValue GetOrCreate(IApiSession session, RestrictionSet set, TKey key, Func<TValue> createDelegate)
        {
            lock (_lock)
            {
                CacheEntry ce;
                var cache = GetSessionCache(session, set, true);
                if (cache.TryGetValue(key, out ce))
                {
                    ce.Touched = DateTime.Now;
                    return ce.Value;
                }

                // The delegate runs while _lock is held, so it blocks every other caller until it
                // returns. If it throws, nothing is stored and the exception propagates.
                var val = createDelegate();
                cache[key] = new CacheEntry {Touched = DateTime.Now, Value = val};
                return val;
            }
        }

        /// <summary>
        /// Public, and also called from Replace. The interval check makes most calls return
        /// immediately.
        /// </summary>
        public void Scaffold()
        {
            lock (_lock)
            {
                var diff = DateTime.Now.Subtract(_lastScaffold);
                if (diff.TotalMilliseconds < _scaffoldInterval)
                {
                    return;
                }
                
                using (new AppWatch(AppCounter.QueryCacheDictionaryScaffoldTime, AppCounter.QueryCacheDictionaryScaffoldCount))
                {
                    _lastScaffold = DateTime.Now;
                
                    // Expired keys are gathered in a first pass and removed in a second, since
                    // Remove changes the dictionaries being enumerated.
                    var outOfScopes = new List<TKey>();
                
                    // lazy removal with service cycle interval (first step)
                    foreach (var scKvp in _sessionCache)
                    {
                        foreach (var ceKvp in scKvp.Value)
                        {
                            // With the default 100000 ms, an entry last touched 101 s ago is
                            // collected and one touched 99 s ago is kept.
                            if (DateTime.Now.Subtract(ceKvp.Value.Touched).TotalMilliseconds > _maximumTime)
                            {
                                outOfScopes.Add(ceKvp.Key);
                            }
                        }
                    }
                
                    // delete out-of-scope entries (second step)
                    foreach (var outOfScope in outOfScopes)
                    {
                        Remove(outOfScope);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when the context has no dictionary, and does not create one.
        /// </summary>
        public int GetCount(IApiSession session, RestrictionSet set)
        {
            lock (_lock)
            {
                var cache = GetSessionCache(session, set);
                return cache != null ? cache.Count : 0;
            }
        }

        public int SessionCount
        {
            get
            {
                lock (_lock)
                {
                    return _sessionCache.Count;
                }
            }
        }

        /// <summary>
        /// Builds the context key and returns its dictionary. For an unknown context it creates and
        /// registers an empty one only when createIfNotExists is true, and otherwise returns null.
        /// </summary>
        private Dictionary<TKey, CacheEntry> GetSessionCache(IApiSession session, RestrictionSet set, bool createIfNotExists = false)
        {
            lock (_lock)
            {
                // Without a session, the text of Guid.Empty is used, so all sessionless callers
                // with the same restrictions and installation share one context.
                var key = Guid.Empty.ToString();
                if (session != null)
                {
                    key = session.Id.ToString();
                }

                if (set != null)
                {
                    // Descriptions are appended straight after the session id, joined by "|" in
                    // the set's enumeration order. The same restrictions in another order
                    // therefore give a different context.
                    key += string.Join("|", set.Select(o => o.Description));
                }
            
                // ADD Security Token to the complex key ;)
                key = SecurityToken.FromThread().InstallId + "_" + key;
                
                Dictionary<TKey, CacheEntry> cache;
                if (_sessionCache.TryGetValue(key, out cache))
                {
                    return cache;
                }

                if (!createIfNotExists)
                {
                    return null;
                }
                
                cache = new Dictionary<TKey, CacheEntry>();
                _sessionCache[key] = cache;
                
                return cache;
            }
        }

        /// <summary>
        /// Pairs a value with its last access time. Because this is a class, reads change Touched
        /// on the stored instance in place, and the entry need not be re-inserted.
        /// </summary>
        internal sealed class CacheEntry
        {
            internal DateTime Touched;
            internal TValue Value;
        }
    }
}
