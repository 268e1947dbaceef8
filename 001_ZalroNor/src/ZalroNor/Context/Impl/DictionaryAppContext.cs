/*
 * Stores rule arguments keyed by RuleArgNames in its own dictionary and chains further IAppContext
 * add-ons behind it. A lookup checks the own values first, then each add-on in the order it was
 * included. Writes always land in the own dictionary and overwrite any earlier value for the key,
 * while reads fall through to the add-ons. BuildAndRemove, GetKeyDump, CollectFindKeys and Dump
 * walk the same add-on tree to copy it, list its keys or render it as text. The ISyncWithWebClient
 * part keeps a flag and a hash built from the stored values that themselves implement that
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using ZalroNor.Debugger;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Context.Impl
{
    [Serializable]
    public class DictionaryAppContext : IAppContext, ISyncWithWebClient
    {
        /// <summary>
        /// Values owned by this level: every Add, Set and indexer assignment writes here, and
        /// Remove and Exist look only here.
        /// </summary>
        protected readonly Dictionary<RuleArgNames, object> ValueCollectionImpl;
        /// <summary>
        /// Add-ons in inclusion order; this order decides which add-on wins in Find when several of
        /// them hold the same key.
        /// </summary>
        protected readonly List<IAppContext> SubContextsImpl;
        /// <summary>
        /// Only stored and returned; nothing in this class reads it, and BuildAndRemove does not
        /// carry it into the copy.
        /// </summary>
        int? _managedThreadId;
        public int? ManagedThreadId
        {
            get { return _managedThreadId; }
            set { _managedThreadId = value; }
        }
        public DictionaryAppContext()
        {
            ValueCollectionImpl = new Dictionary<RuleArgNames, object>();
            SubContextsImpl = new List<IAppContext>();
        }

        /// <summary>
        /// Takes a shallow copy of the parent's own values, so later writes to either dictionary
        /// don't affect the other, but the stored objects are shared. The parent's add-ons are not
        /// carried over. A null parent throws NullReferenceException.
        /// </summary>
        public DictionaryAppContext(DictionaryAppContext parent)
        {
            ValueCollectionImpl = new Dictionary<RuleArgNames, object>(parent.ValueCollectionImpl);
            SubContextsImpl = new List<IAppContext>();
        }

        /// <summary>
        /// Adds a new sub context to environment
        /// </summary>
        /// <param name="addon"></param>
        public void Include(IAppContext addon)
        {
            // A null add-on is rejected here because the lookups below call into every entry of
            // the list.
            if (addon == null)
                throw new ArgumentException("subcontext may never be null");
            // An add-on that is already included (by Equals) is ignored, so the same context is
            // never searched twice at this level.
            if (SubContextsImpl.Contains(addon))
                return;

            SubContextsImpl.Add(addon);
        }

        /// <summary>
        /// Get adds-ons
        /// </summary>
        public IEnumerable<IAppContext> AddOns
        {
            // Exposes the live list; iterating it while Include or RemoveAllAddOns runs makes List
            // enumeration throw InvalidOperationException.
            get { return SubContextsImpl; }
        }

        /// <summary>
        /// Removes all AddOns
        /// </summary>
        public void RemoveAllAddOns()
        {
            // Drops only the add-ons; the own values stay, unlike Clear.
            SubContextsImpl.Clear();
        }

        /// <summary>
        /// Create a copy of the whole context stack but skipping the
        /// specified keys
        /// </summary>
        /// <returns>The minimal copy of the context stack</returns>
        public virtual IAppContext BuildAndRemove(params RuleArgNames[] ids)
        {
            // The copy is always a DictionaryAppContext, whatever the runtime type of this
            // instance. Only values and add-ons carry over, so ManagedThreadId and the sync flag
            // start fresh.
            var ret = new DictionaryAppContext();

            foreach (var entry in ValueCollectionImpl)
            {
                // ids is scanned linearly for each entry, and an empty ids array copies every
                // entry. Values are shared by reference, not cloned.
                if (ids.Contains(entry.Key)) continue;
                
                ret.ValueCollectionImpl[entry.Key] = entry.Value;
            }
            foreach (var subcontext in SubContextsImpl)
            {
                // Each add-on builds its own filtered copy, so the removal reaches the whole tree.
                // For example, BuildAndRemove(X) on a root holding X, with an add-on holding X and
                // Y, yields a root without X and an add-on holding only Y.
                ret.SubContextsImpl.Add(subcontext.BuildAndRemove(ids));
            }

            return ret;
        }

        /// <summary>
        /// Returns a List of Key names from Dictionary so one could interate over the whole contents of the dictionary
        /// </summary>
        public IEnumerable<RuleArgNames> Keys
        {
            // Snapshot of the own keys only; add-on keys are gathered by CollectFindKeys. Because
            // it is a copy, a caller may Remove while iterating it.
            get { return ValueCollectionImpl.Keys.ToList(); }
        }

        /// <summary>
        /// Sets a named value in the context
        /// </summary>
        /// <param name="id">The value data id</param>
        /// <param name="value">The value to write</param>
        public void Set(RuleArgNames id, object value)
        {
            // Set always passes Side.Server; AddInternal here does not store the side but hands it
            // on to overriding classes.
            AddInternal(value, id, Side.Server);
        }


        /// <summary>
        /// Adds a named value in the context
        /// </summary>
        /// <param name="target">The value to add</param>
        /// <param name="id">The value data id</param>
        public virtual void Add(object target, RuleArgNames id, Side side = Side.Server)
        {
            AddInternal(target, id, side);
        }

        /// <summary>
        /// Overload resolution gives ISyncWithWebClient targets a default of ServerAndClient, and
        /// strings and other objects a default of Server. All three overloads end in AddInternal.
        /// </summary>
        public virtual void Add(ISyncWithWebClient target, RuleArgNames id, Side side = Side.ServerAndClient)
        {
            AddInternal(target, id, side);
        }


        public virtual void Add(string target, RuleArgNames id, Side side = Side.Server)
        {
            AddInternal(target, id, side);
        }

        protected virtual void AddInternal(object target, RuleArgNames id, Side side = Side.Server)
        {
            // The indexer assignment overwrites silently, so adding an existing id replaces its
            // value. The side argument is ignored at this level.
            ValueCollectionImpl[id] = target;
        }
        /// <summary>
        /// Finds a named value in the context
        /// </summary>
        /// <param name="id">The value data id</param>
        /// <returns>The value</returns>
        public virtual object Find(RuleArgNames id)
        {
            bool found;
            // Discards the found flag, so a stored null and a missing key both come back as null.
            return Find(id, out found);
        }

        public virtual object Find(RuleArgNames id, out bool found)
        {
            // Own values win over add-ons. A key stored here with a null value returns null with
            // found set to true, and the add-ons are not searched.
            if (ValueCollectionImpl.ContainsKey(id))
            {
                found = true;
                return ValueCollectionImpl[id];
            }

            foreach (var addOn in SubContextsImpl)
            {
                // Each add-on's Find sets found, but the search stops only on a non-null result.
                // An add-on holding the key with a null value is therefore passed over, and the
                // next add-on is tried.
                object ret = addOn.Find(id, out found);
                if (ret != null)
                {
                    return ret;
                }
            }

            // Reached when nothing non-null was found anywhere, including when some add-on
            // reported found for a null value.
            found = false;
            return null;
        }
        public T Find<T>(RuleArgNames name)
        {
            var obj = Find(name);
            // A missing key or a null value yields default(T), for example 0 for int. A stored
            // value of another type makes the cast throw InvalidCastException.
            if (obj == null)
                return default(T);

            return (T)obj;
        }

        /// <summary>
        /// Determines if contains name value.
        /// </summary>
        /// <param name="name">The value data id.</param>
        /// <returns>
        ///   <c>true</c> if contains name value; otherwise, <c>false</c>.
        /// </returns>
        public bool Exist(RuleArgNames name)
        {
            // Checks only this level, so a key that Find would return from an add-on gives false
            // here.
            return this.ValueCollectionImpl.ContainsKey(name);
        }
        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> with the specified id and side
        /// </summary>
        public object this[object target, RuleArgNames id, Side side = Side.Server]
        {
            set
            {
                // A null assigned value is rejected with ArgumentNullException. The object stored
                // under id is the target index argument, which goes through the virtual Add so
                // overrides see it.
                if (value == null)
                    throw new ArgumentNullException("value");

                Add(target, id, side);
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Object"/> with the specified id
        /// </summary>
        public object this[RuleArgNames id]
        {
            // Read-only by id: goes through Find, so add-ons are searched and a missing key gives
            // null.
            get { return Find(id); }
        }

        public IList<RuleArgNames> KeyTypes
        {
            // Same snapshot as Keys, typed as IList.
            get { return ValueCollectionImpl.Keys.ToList(); }
        }

        /// <summary>
        /// Removes the named value from the context
        /// </summary>
        /// <param name="id">The value data id</param>
        public virtual void Remove(RuleArgNames id)
        {
            // Removes only from this level, so the same key in an add-on stays visible to Find
            // afterward. Removing a missing key does nothing.
            ValueCollectionImpl.Remove(id);
        }

        public virtual void Clear()
        {
            ValueCollectionImpl.Clear();
            // Unlike RemoveAllAddOns, this empties both the values and the add-ons.
            SubContextsImpl.Clear();
        }

        public bool TryFindSubContext(Type type, out IAppContext context)
        {
            // Matches the exact runtime type, so subclasses of type are not found. Direct add-ons
            // are checked before any nested level.
            if (SubContexts.Any(s => s.GetType() == type))
            {
                context = SubContexts.Find(s => s.GetType() == type);
                return true;
            }
            foreach (var subContext in SubContexts)
            {
                // After the direct level, each direct add-on's own add-ons are searched
                // depth-first, one full branch before the next add-on.
                var ret = FindSubContext(type, subContext.AddOns);
                if (ret != null)
                {
                    context = ret;
                    return true;
                }
            }
            context = null;
            return false;
        }

        /// <summary>
        /// Depth-first search: an add-on is tested itself, then its whole subtree, before its next
        /// sibling. Returns null when nothing matches.
        /// </summary>
        static IAppContext FindSubContext(Type type, IEnumerable<IAppContext> addOns)
        {
            IAppContext ret = null;
            foreach (var addOn in addOns)
            {
                if (addOn.GetType() == type)
                {
                    ret = addOn;
                    break;
                }
                ret = FindSubContext(type, addOn.AddOns);
                if (ret != null)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gets key dump for key verification
        /// </summary>
        public void GetKeyDump(SortedSet<string> target, string prefix = "")
        {
            // Keys are written as dot-separated paths. For example, key CatalogNo in the second
            // add-on of the root's first add-on becomes subContext[0].subContext[1].CatalogNo,
            // while root keys get no prefix.
            string lastPath = "";
            if (!string.IsNullOrEmpty(prefix))
            {
                lastPath = prefix + ".";
            }
            foreach (var key in this.ValueCollectionImpl)
            {
                target.Add(lastPath + key.Key);
            }
            // The index counts add-ons in list order from zero and is incremented after use.
            var i = 0;
            foreach (var subContext in this.SubContextsImpl)
            {
                subContext.GetKeyDump(target, lastPath + "subContext[" + i++ + "]");
            }
        }

        /// <summary>
        /// Renders values as comma-joined key:value text in one of three modes. With ignoreKeys,
        /// keys lists exclusions and every other collected key is dumped in enum order. Otherwise a
        /// non-empty keys lists exactly what to dump, in the given order. Otherwise every collected
        /// key is dumped in collection order. Values come from Find, so a key present at several
        /// levels appears once per level, each time with the topmost non-null value.
        /// </summary>
        public string Dump(RuleArgNames[] keys, bool ignoreKeys = false)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

            if (ignoreKeys)
            {
                var keylist = new List<RuleArgNames>();
                // Collects keys from this level and from nested DictionaryAppContext add-ons only.
                // Keys of other add-on types are not listed, though Find still searches those
                // add-ons.
                CollectFindKeys(keylist);
                // Sorting uses the enum's underlying numeric order.
                keylist.Sort();
                foreach (var key in keylist)
                {
                    if (!keys.Contains(key))
                    {
                        var o = Find(key);
                        // A null or missing value still produces an entry, written as the key
                        // followed by a bare colon.
                        if (o != null)   
                        {
                            // Switching on the int value lets the listed rule keys share the
                            // table-number branch.
                            switch ((int)key)
                            {
                                // Rules 
                                case (int)RuleArgNames.RangeRuleId:
                                case (int)RuleArgNames.RangeName:
                                case (int)RuleArgNames.CatalogNo:
                                case (int)RuleArgNames.ObjectCatalogDefNo:
                                case (int)RuleArgNames.TableSelectorCatalog:
                                case (int)RuleArgNames.DmsLinkRecord:
                                    string tblNo = null;
                                    // For these keys only the table number is shown. For example,
                                    // "Id=5, Table=123, Row=7" matches "Table=123,", whose last
                                    // comma is at index 9, so Substring(6, 3) gives "123". Without
                                    // a match tblNo stays null and the entry ends after the colon.
                                    var match = Regex.Match(o.ToString(), @"Table=\d{1,3},");
                                    if (match.Captures.Count > 0)
                                    {
                                        var str = match.Captures[0].ToString();
                                        tblNo = str.Substring(6, str.LastIndexOf(',') - 6);
                                    }
                                    list.Add(key + " (tblNo):" + tblNo);
                                    break;
                                default:
                                    // Strings are an IEnumerable of char, so they are kept out of
                                    // this branch and printed whole.
                                    if (o is System.Collections.IEnumerable && o.GetType() != typeof(string))
                                    {
                                        var collection = o as System.Collections.IEnumerable;
                                        var charlist = new List<object>();
                                        bool comparable = false;
                                        foreach (var c in collection)
                                        {
                                            // In this branch a single IComparable element is
                                            // enough to sort the whole list, whereas the other two
                                            // branches require every element to be IComparable.
                                            if (c is IComparable)
                                                comparable = true;
                                            charlist.Add(c);
                                        }
                                        if (comparable)
                                        {
                                            var sorted = charlist.OrderBy(x => x).ToArray();
                                            list.Add(key + ":" + string.Join(",", sorted));
                                        }
                                        else
                                        {
                                            list.Add(key + ":" + string.Join(",", charlist));
                                        }
                                    }
                                    else
                                        list.Add(key + ":" + o);
                                    break;
                            }
                        }
                        else
                            list.Add(key + ":");
                    }
                }
            }
            else if (keys.Any())
            {
                // Requested keys are dumped in the given order, including duplicates and keys
                // found only in add-ons that are not DictionaryAppContext.
                foreach (var key in keys)
                {
                    var o = Find(key);
                    if (o != null)
                    {
                        switch ((int)key)
                        {
                            // Rules 
                            case (int)RuleArgNames.RangeRuleId:
                            case (int)RuleArgNames.RangeName:
                            case (int)RuleArgNames.CatalogNo:
                            case (int)RuleArgNames.ObjectCatalogDefNo:
                            case (int)RuleArgNames.TableSelectorCatalog:
                            case (int)RuleArgNames.DmsLinkRecord:
                                string tblNo = null;
                                var match = Regex.Match(o.ToString(), @"Table=\d{1,3},");
                                if (match.Captures.Count > 0)
                                {
                                    var str = match.Captures[0].ToString();
                                    tblNo = str.Substring(6, str.LastIndexOf(',') - 6);
                                }
                                list.Add(key + " (tblNo):" + tblNo);
                                break;
                            default:
                                if (o is System.Collections.IEnumerable && o.GetType() != typeof(string))
                                {
                                    var collection = o as System.Collections.IEnumerable;
                                    var charlist = new List<object>();
                                    foreach (var c in collection)
                                    {
                                        charlist.Add(c);
                                    }
                                    // Sorts only when every element implements IComparable;
                                    // otherwise the collected order is kept.
                                    var sorted = charlist.All(x => x is IComparable) ? charlist.OrderBy(x => x).ToArray() : charlist.ToArray();
                                    list.Add(key + ":" + string.Join(",", sorted));
                                }
                                else
                                    list.Add(key + ":" + o);
                                break;
                        }
                    }
                    else
                        list.Add(key + ":");
                }
            }
            else
            {
                var keylist = new List<RuleArgNames>();
                CollectFindKeys(keylist);
                // No sort is done here, so the order is the own keys in dictionary enumeration
                // order followed by each add-on's keys.
                foreach (var key in keylist)
                {
                    var o = Find(key);
                    if (o != null)
                    {
                        switch ((int)key)
                        {
                            // Rules 
                            case (int)RuleArgNames.RangeRuleId:
                            case (int)RuleArgNames.RangeName:
                            case (int)RuleArgNames.CatalogNo:
                            case (int)RuleArgNames.ObjectCatalogDefNo:
                            case (int)RuleArgNames.TableSelectorCatalog:
                            case (int)RuleArgNames.DmsLinkRecord:
                                string tblNo = null;
                                var match = Regex.Match(o.ToString(), @"Table=\d{1,3},");
                                if (match.Captures.Count > 0)
                                {
                                    var str = match.Captures[0].ToString();
                                    tblNo = str.Substring(6, str.LastIndexOf(',') - 6);
                                }
                                list.Add(key + " (tblNo):" + tblNo);
                                break;
                            default:
                                if (o is System.Collections.IEnumerable && o.GetType() != typeof(string))
                                {
                                    var collection = o as System.Collections.IEnumerable;
                                    var charlist = new List<object>();
                                    foreach (var c in collection)
                                    {
                                        charlist.Add(c);
                                    }
                                    var sorted = charlist.All(x => x is IComparable) ? charlist.OrderBy(x => x).ToArray() : charlist.ToArray();
                                    list.Add(key + ":" + string.Join(",", sorted));
                                }
                                else
                                    list.Add(key + ":" + o);
                                break;
                        }
                    }
                    else
                        list.Add(key + ":");
                }
            }

            // Entries and collection elements both use commas, so the result cannot be split back
            // into entries unambiguously.
            return string.Join(",", list);
        }

        public void CollectFindKeys(List<RuleArgNames> resultList)
        {
            // Appends without de-duplication, so a key held at two levels appears twice. The order
            // is depth-first: own keys, then each DictionaryAppContext add-on's subtree in turn.
            resultList.AddRange(Keys);
            foreach (var subContext in this.SubContextsImpl)
            {
                var subC = subContext as DictionaryAppContext;
                if (subC != null)
                    subC.CollectFindKeys(resultList);
            }
        }


        /// <summary>
        /// Returns the live dictionary, so writes through it bypass AddInternal and any override of
        /// it.
        /// </summary>
        public Dictionary<RuleArgNames, object> ValueCollection
        {
            get { return this.ValueCollectionImpl; }
        }

        /// <summary>
        /// Live list also used by TryFindSubContext; edits made through it bypass Include's null
        /// and duplicate checks.
        /// </summary>
        public List<IAppContext> SubContexts
        {
            get { return this.SubContextsImpl; }
        }


        #region ISyncWithWebClient


        public void ResetSyncWithWebClientFlag()
        {
            this._syncWithWebClient = false;
        }
        private bool _syncWithWebClient = false;

        /// <summary>
        /// Gets or sets a value indicating whether [sync with web client].
        /// </summary>
        /// <value><c>true</c> if [sync with web client]; otherwise, <c>false</c>.</value>
        public bool SyncWithWebClient
        {
            get { return this._syncWithWebClient; }
            set { this._syncWithWebClient = value; }
        }

        public int HashCode
        {
            get
            {
                int hashCode = 0;

                // XOR over the HashCode of the stored values that implement ISyncWithWebClient;
                // other values and add-ons don't count. The result ignores order and is 0 when
                // there are none, and two values with equal hashes cancel, for example 5 ^ 5 = 0.
                foreach (var value in ValueCollectionImpl.Values.OfType<ISyncWithWebClient>())
                {
                    hashCode ^= value.HashCode;
                }

                return hashCode;
            }
        }

        #endregion

        /// <summary>
        /// Splits a dictionary into parallel key and value arrays in its enumeration order, so
        /// index i of both arrays belongs to the same entry.
        /// </summary>
        static Tuple<RuleArgNames[], object[]> DictionaryToValues(IDictionary<RuleArgNames, object> collection)
        {
            var serializedListKeys = new RuleArgNames[collection.Count];
            var serializedListValues = new object[collection.Count];

            int i = 0;
            foreach (var kvp in collection)
            {
                serializedListKeys[i] = kvp.Key;
                serializedListValues[i] = kvp.Value;
                i++;
            }
            return Tuple.Create(serializedListKeys, serializedListValues);
        }
    }
}
