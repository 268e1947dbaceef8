/*
 * Keeps, per install id, a process-wide cache of state table data that is held only through weak
 * references and keyed by GlobalKey, so cached records stay reachable only while something else
 * holds them. Readers are served from that cache when a live, non-empty entry exists; otherwise
 * they are loaded through the filter API by unique id, and Get with a create function adds new
 * data on a miss. Each Add calls Scaffold, which, once the interval has passed, queues a
 * thread-pool pass that prunes entries whose targets were collected. Other members patch cached
 * values in place, roll them back from a change range, or clear the cache and reload readers held
 * in server-side object stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Framework.Collection; 
using CyroTix.Framework.Session;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib {

    public sealed class StateTableManager {

        /// <summary>
        /// Cache of state table data per global key. The weak references let data be collected when
        /// nothing else uses it, which leaves dead entries behind for RemoveUnused to prune.
        /// </summary>
        private readonly ThreadSafeDictionary<GlobalKey, WeakReference<StateTableData>> _globalStateTables = new ThreadSafeDictionary<GlobalKey, WeakReference<StateTableData>>();

        /// <summary>
        /// One manager per install id, shared by all threads of the process.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, StateTableManager> Instances = new ThreadSafeDictionary<string, StateTableManager>();

        /// <summary>
        /// Time of the last scaffold, stored as DateTime.ToBinary so it can be read and swapped
        /// atomically with Interlocked.
        /// </summary>
        private long _lastScaffold = DateTime.Now.ToBinary();
        /// <summary>
        /// Compared against a difference of two ToBinary values of local times, which counts
        /// 100-nanosecond ticks, so the default 1,250,000,000 means 125 seconds between prune
        /// passes.
        /// </summary>
        public long ScaffoldInterval = 1250000000L;

        /// <summary>
        /// Static, so at most one prune pass runs at a time across all managers; a pass that cannot
        /// take the lock is skipped, not queued.
        /// </summary>
        internal static readonly object ScaffoldLock = new object();

        public static StateTableManager Instance(string installId = null) {
            // A null installId falls back to the install id of the security token on the current
            // thread; the first request for an id creates its manager.
            return Instances.TryGetValueOrCreate(installId ?? SecurityToken.FromThread().InstallId, () => new StateTableManager());
        }

        public void RemoveDeleted(StateTableKey key) {
            _globalStateTables.RemoveSafe(new GlobalKey(key));
        }

        /// <summary>
        /// Returns true only when an entry exists and its data has not been collected; a dead entry
        /// counts as missing.
        /// </summary>
        public bool Exists(StateTableKey key) {
            if (_globalStateTables.TryGetValue(new GlobalKey(key), out var reference)) {
                if (reference.TryGetTarget(out var _)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps the data in the reader that matches its runtime type, checked in the order object
        /// category, trans, utrans, link. Any other type, and null, ends in an ArgumentException.
        /// </summary>
        public static StateTableReader Create(StateTableData data) {
            if (data is StateTableObjCatData stateTableObjCatData) {
                return new StateTableObjCatReader(stateTableObjCatData);
            }
            if (data is StateTableTransData stateTableTransData) {
                return new StateTableTransReader(stateTableTransData);
            }
            if (data is StateTableUTransData stateTableUTransData) {
                return new StateTableUTransReader(stateTableUTransData);
            }
            if (data is StateTableLinkData stateTableLinkData) {
                return new StateTableLinkReader(stateTableLinkData);
            }
            throw new ArgumentException("Unbekannte StateTableKey. Datensatz kann nicht ermittelt werden.");
        }

        /// <summary>
        /// Returns the live cached data for the key, or null when there is no entry or its target
        /// was collected; it never loads anything.
        /// </summary>
        private StateTableData Get(StateTableKey key) {
            if (!_globalStateTables.TryGetValue(new GlobalKey(key), out var reference)) {
                return null;
            }

            if (!reference.TryGetTarget(out var s2)) {
                return null;
            }

            return s2;
        }

        /// <summary>
        /// Drops the entry, so the next GetReader for this key loads the record again.
        /// </summary>
        public void InvalidateCache(GlobalKey key) {
            _globalStateTables.RemoveSafe(key);
        }

        /// <summary>
        /// Same lookup as the StateTableKey overload, for a ready-made GlobalKey.
        /// </summary>
        private StateTableData Get(GlobalKey key) {
            if (!_globalStateTables.TryGetValue(key, out var reference)) {
                return null;
            }

            if (!reference.TryGetTarget(out var s2)) {
                return null;
            }

            return s2;
        }

        /// <summary>
        /// On a live hit, optionally overwrites the cached field data with setIfFound and returns
        /// the shared instance. On a miss or a collected entry, it builds new data with createFunc
        /// and caches it through Add, which replaces the dead entry.
        /// </summary>
        internal StateTableData Get(StateTableKey key, Func<StateTableKey, StateTableData> createFunc, Dictionary<int, object> setIfFound = null) {

            if (_globalStateTables.TryGetValue(new GlobalKey(key), out var reference)) {
                if (reference.TryGetTarget(out var s2)) {
                    if (setIfFound != null) {
                        s2.SetFieldDataDictionary(setIfFound);
                    }
                    return s2;
                }
            }

            // setIfFound is applied only on a hit; newly created data keeps whatever createFunc
            // produced.
            var sTable = createFunc.Invoke(key);
            Add(sTable);
            return sTable;
        }

        /// <summary>
        /// Applies integer increments to fields of cached data only. Keys not in the cache or
        /// already collected are skipped, and a null list does nothing.
        /// </summary>
        public void UpdateSpeedupColumns(List<Tuple<StateTableKey, Dictionary<int, int>>> newDeltas) {
            if (newDeltas == null) {
                return;
            }

            foreach (var delta in newDeltas) {
                if (_globalStateTables.TryGetValue(new GlobalKey(delta.Item1), out var reference)) {
                    if (reference.TryGetTarget(out var dummyStateTable)) {

                        foreach (var pair in delta.Item2) {
                            var oldValue = dummyStateTable.GetFieldValue(pair.Key);
                            // A null old value takes the delta itself, and an int has the delta
                            // added. A decimal is rounded by Convert.ToInt32 and stored as an int,
                            // so 4.6m plus 2 gives 7. Any other type is left unchanged.
                            if (oldValue == null) {
                                dummyStateTable.SetFieldValue(pair.Key, pair.Value);
                            }
                            else if (oldValue is int i) {
                                dummyStateTable.SetFieldValue(pair.Key, i + pair.Value);
                            }
                            else if (oldValue is decimal d) {
                                dummyStateTable.SetFieldValue(pair.Key, (Convert.ToInt32(d)) + pair.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serves a cached reader when forceRefresh is false and live, non-empty data exists.
        /// Otherwise it retrieves the first record whose unique id matches through the filter API,
        /// passing forceRefresh on.
        /// </summary>
        public StateTableReader GetReader(StateTableKey key, 
                                          RestrictionSet restriction = null, 
                                          IApiSession session = null, 
                                          CallSource callSource = CallSource.Server, 
                                          bool forceRefresh = false) {
            if (!forceRefresh) {
                StateTableData data = Get(key);
                if (data != null && !data.IsEmpty()) {
                    return Create(data);
                }
            }

            var call = CallableFactory.Call<IFilterApi>();
            var defDbTableNo = key.DefDbTableNo;
            var accessMode = -1;
            var sqlArgSet = new SqlArgSet {
                new FIdArg(FKenns.UniqueId, key.UniqueId, null, false)
            };
            return call.InternalRetrieveFirst(defDbTableNo,
                                              accessMode,
                                              null,
                                              sqlArgSet,
                                              null,
                                              session,
                                              restriction,
                                              false,
                                              forceRefresh);
        }

        /// <summary>
        /// Same flow as the StateTableKey overload, except that the cache lookup goes through
        /// GetReaderFromCache.
        /// </summary>
        public StateTableReader GetReader(GlobalKey key, 
                                          RestrictionSet restriction = null, 
                                          IApiSession session = null, 
                                          CallSource callSource = CallSource.Server, 
                                          bool forceRefresh = false) {
            if (!forceRefresh) {
                StateTableReader readerFromCache = GetReaderFromCache(key);
                if (readerFromCache != null) {
                    return readerFromCache;
                }
            }

            var call = CallableFactory.Call<IFilterApi>();
            var defDbTableNo = key.DefDbTableNo;
            var accessMode = -1;
            var sqlArgSet = new SqlArgSet {
                new FIdArg(FKenns.UniqueId, key.UniqueId, null, false)
            };
            return call.InternalRetrieveFirst(defDbTableNo,
                                              accessMode,
                                              null,
                                              sqlArgSet,
                                              null,
                                              session,
                                              restriction,
                                              false,
                                              forceRefresh);
        }

        /// <summary>
        /// Empty cached data is treated as a miss and yields null, just like a missing or collected
        /// entry.
        /// </summary>
        public StateTableReader GetReaderFromCache(GlobalKey key) {
            StateTableData data = Get(key);
            if (data != null && !data.IsEmpty()) {
                return Create(data);
            }
            return null;
        }

        /// <summary>
        /// Stores a weak reference under the data's own key, overwriting any existing entry, then
        /// gives Scaffold a chance to prune.
        /// </summary>
        internal void Add(StateTableData reader) {
            _globalStateTables[new GlobalKey(reader.Key)] = new WeakReference<StateTableData>(reader);

            Scaffold();
        }

        /// <summary>
        /// With force false, it proceeds only when ScaffoldInterval has passed since the last
        /// stamp. Either way the stamp is reset at once, so callers arriving in the meantime return
        /// early.
        /// </summary>
        public void Scaffold(bool force = false) {
            bool redo = false;
            if (!force) {
                long lastScaffold = Interlocked.Read(ref _lastScaffold);
                if ((DateTime.Now.ToBinary() - lastScaffold) > ScaffoldInterval) {
                    redo = true;
                    Interlocked.Exchange(ref _lastScaffold, DateTime.Now.ToBinary());
                }
            }
            else {
                redo = true;
                Interlocked.Exchange(ref _lastScaffold, DateTime.Now.ToBinary());
            }
            if (!redo) {
                return;
            }
            var token = SecurityToken.FromThread();
            // Without a token on the calling thread nothing is queued, yet the stamp was already
            // reset, so the next prune waits another full interval.
            if (token == null) {
                return;
            }

            // Pruning runs on a pool thread so that Add does not wait for it; the token captured
            // from the caller is bound there for the duration.
            ThreadPool.QueueUserWorkItem(unusedObj => {
                // The outer catch swallows any exception not handled inside, since an unhandled
                // exception on a thread-pool thread terminates the process.
                try {
                    using (new CallWatch("StateTableManager.Instance()", "Scaffold")) {
                        using (token.Bind(false)) {
                            // If another pass holds ScaffoldLock, this one gives up immediately.
                            if (!Monitor.TryEnter(ScaffoldLock)) {
                                return;
                            }
                            // Restamps when the pass actually starts.
                            Interlocked.Exchange(ref _lastScaffold, DateTime.Now.ToBinary());
                            try {
                                try {
                                    RemoveUnused();
                                }
                                catch (Exception exc) {
                                    // Prune failures are logged, and the finally block still
                                    // releases the lock.
                                    LogWrapper.LogException(exc, "unable to scaffold");
                                }
                            }
                            finally {
                                Monitor.Exit(ScaffoldLock);
                            }
                        }
                    }
                }
                catch (Exception) {
                }
            });
        }

        /// <summary>
        /// Removes entries whose data has been collected, then logs the count before and after plus
        /// the elapsed time.
        /// </summary>
        internal void RemoveUnused() {
            using (AppWatch watch = new AppWatch(AppCounter.StateTableScaffoldTime, AppCounter.StateTableScaffoldCount)) {
                int oldCount = _globalStateTables.Count;
                // Iterates over a snapshot of the keys so that removals do not disturb the
                // enumeration.
                GlobalKey[] array = _globalStateTables.Keys.ToArray();
                foreach (GlobalKey key in array) {
                    if (_globalStateTables.TryGetValue(key, out var value)) {
                        if (!value.TryGetTarget(out var _)) {
                            _globalStateTables.RemoveSafe(key);
                        }
                    }
                }
                // Milliseconds are ElapsedTicks times 1000 divided by Stopwatch.Frequency, with
                // integer truncation; for example, 30,000,000 ticks at a frequency of 10,000,000
                // gives 3000 ms.
                LogWrapper.Write(String.Concat("scaffolding StateTableManager: ", oldCount, " -> ", _globalStateTables.Count, " took ", (watch.ElapsedTicks * 1000 / System.Diagnostics.Stopwatch.Frequency), " ms"), LogCategories.Info);
            }
        }

        /// <summary>
        /// Restores cached data to the old database values the change range recorded for this key.
        /// If the entry is missing or collected, or no values were recorded, nothing happens.
        /// </summary>
        public void RevertData(StateTableKey key, ChangeRangeAdapter changeRange) {
            GlobalKey globalKey = new GlobalKey(key);
            if (!_globalStateTables.TryGetValue(globalKey, out var value)) {
                return;
            }

            if (!value.TryGetTarget(out var target)) {
                return;
            }

            if (!changeRange.DbOldValues.TryGetValue(globalKey, out Dictionary<int, Object> dictionary)) {
                return;
            }

            target.ReplaceDataValues(dictionary);
        }

        /// <summary>
        /// Clears the query cache and every weak entry, then reloads the readers kept in
        /// server-side object stores.
        /// </summary>
        public void ClearGlobalStateTableCache() {
            QueryCache.ClearCache();
            _globalStateTables.Clear();
            RefreshWebStore();
        }

        /// <summary>
        /// Walks all server-side object managers. For each persisted StateTableReader, it fetches
        /// the record again by table number and unique id and puts the fresh reader under the same
        /// store key.
        /// </summary>
        private static void RefreshWebStore() {
            foreach (object serverSideObjectManagerAsObject in SecurityToken.GetServerSideObjectManagers()) {
                if (serverSideObjectManagerAsObject is ServerSideObjectManager manager) {
                    var dicOfPersistedReadersOfType = manager.GetAllObjects<StateTableReader>();

                    foreach (KeyValuePair<string, Dictionary<ulong, StateTableReader>> kvp in dicOfPersistedReadersOfType) {
                        string uniqueStoreName = kvp.Key;
                        Dictionary<ulong, object> store = manager.GetStore(uniqueStoreName);

                        foreach (KeyValuePair<ulong, StateTableReader> kvp2 in kvp.Value) {
                            StateTableReader peek = kvp2.Value;
                            StateTableReader photo = null;

                            try {
                                photo = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(peek.Key.DefDbTableNo, peek.Key.UniqueId, null, null, CallSource.Server, true);
                            }
                            catch (Exception) {
                            }
                            // A failed or empty fetch leaves the old reader in the store; a fresh
                            // reader is flagged as in sync with the web client before it replaces
                            // the old one.
                            if (photo != null) {
                                photo.SetSyncWithWebClientFlag(true, null, null, null);
                                store[kvp2.Key] = photo;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts all entries, including ones whose data was collected but not yet pruned.
        /// </summary>
        public int Count => _globalStateTables.Count;

        /// <summary>
        /// Sums Count over every install-specific manager.
        /// </summary>
        public static int CountAll => Instances.Values.Sum(instance => instance.Count);

        /// <summary>
        /// Looks up by table number and guid and wraps any live data as a trans reader without
        /// checking its type, unlike Create. Returns null when the entry is missing or collected.
        /// </summary>
        public StateTableTransReader FindTrans(int tblNo, Guid g) {
            GlobalKey key = new GlobalKey(tblNo, g);
            if (_globalStateTables.TryGetValue(key, out WeakReference<StateTableData> weakRef)) {
                weakRef.TryGetTarget(out StateTableData sTable);
                if (sTable != null) {
                    return new StateTableTransReader(sTable);
                }
            }
            return null;
        }
    }
}
