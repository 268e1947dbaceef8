/*
 * Keeps a SortedDictionary behind one ReaderWriterLockSlim, entered through ReadOnlyLock for reads
 * and WriteLock for changes, the same scheme ThreadSafeDictionary uses. Entries stay ordered by
 * the key comparer, so indexes, enumeration, copies and the First and Last helpers all follow
 * ascending key order. Get-or-create, replace and merge do their check and their store under one
 * WriteLock and run caller delegates while it is held. Keys, Values and Where return new lists, so
 * callers iterate snapshots without holding the lock.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Threading;

#endregion

namespace CyroTix.Framework.Collection
{
    public class ThreadSafeSortedDictionary<TKey, TValue>
    {
        private readonly SortedDictionary<TKey, TValue> _dict = new SortedDictionary<TKey, TValue>();

        /// <summary>
        /// SupportsRecursion lets ReaderWriterLockSlim be re-entered by the thread that holds it,
        /// which matters when the action given to WriteLock&lt;TResult&gt; calls other members of
        /// this dictionary.
        /// </summary>
        [LanronoNonSerialized]
        private readonly ReaderWriterLockSlim _dictionaryLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public ThreadSafeSortedDictionary()
        {
        }

        /// <summary>
        /// Copies through the indexer setter, so a repeated key in other keeps its last value
        /// instead of throwing.
        /// </summary>
        public ThreadSafeSortedDictionary(IEnumerable<KeyValuePair<TKey, TValue>> other)
        {
            foreach (var keyValuePair in other)
            {
                this[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        #region Testing Extra
        /// <summary>
        /// Key order makes the index meaningful: with keys 5, 2 and 9, At(0) returns key 2 and
        /// At(2) returns key 9. An out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public KeyValuePair<TKey, TValue> At(int index)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.ElementAt(index);
            }
        }

        /// <summary>
        /// Returns the entry with the smallest key, and throws InvalidOperationException when the
        /// dictionary is empty.
        /// </summary>
        public KeyValuePair<TKey, TValue> First()
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.First();
            }
        }

        /// <summary>
        /// The Count check returns defaultValue for an empty dictionary instead of letting First
        /// throw.
        /// </summary>
        public TValue FirstValueOrDefault(TValue defaultValue)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                if (_dict.Count == 0) return defaultValue;

                return _dict.First().Value;
            }
        }

        /// <summary>
        /// With keys 5, 2 and 9 this returns 2; with no keys it returns defaultValue.
        /// </summary>
        public TKey FirstKeyOrDefault(TKey defaultValue)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                if (_dict.Count == 0) return defaultValue;

                return _dict.First().Key;
            }
        }

        /// <summary>
        /// Returns the entry with the largest key. Enumerable.Last walks the entries to reach it
        /// and throws InvalidOperationException when the dictionary is empty.
        /// </summary>
        public KeyValuePair<TKey, TValue> Last()
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.Last();
            }
        }

        public TValue LastValueOrDefault(TValue defaultValue)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                if (_dict.Count == 0) return defaultValue;

                return _dict.Last().Value;
            }
        }

        /// <summary>
        /// With keys 5, 2 and 9 this returns 9; with no keys it returns defaultValue.
        /// </summary>
        public TKey LastKeyOrDefault(TKey defaultValue)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                if (_dict.Count == 0) return defaultValue;

                return _dict.Last().Key;
            }
        }
        #endregion

        /// <summary>
        /// Checks under ReadLockUpgradeable and builds the WriteLock guard only when the key is
        /// present, so an absent key returns without a write guard.
        /// </summary>
        public void RemoveSafe(TKey key)
        {
            using (new ReadLockUpgradeable(_dictionaryLock))
            {
                if (!_dict.ContainsKey(key)) return;

                using (new WriteLock(_dictionaryLock))
                {
                    _dict.Remove(key);
                }
            }
        }

        /// <summary>
        /// Insert-or-overwrite: removing first keeps Add from throwing on an existing key, and both
        /// steps share one WriteLock.
        /// </summary>
        public void MergeSafe(TKey key, TValue newValue)
        {
            using (new WriteLock(_dictionaryLock))
            {
                if (_dict.ContainsKey(key)) _dict.Remove(key);

                _dict.Add(key, newValue);
            }
        }


        public virtual bool Remove(TKey key)
        {
            using (new WriteLock(_dictionaryLock))
            {
                return _dict.Remove(key);
            }
        }

        /// <summary>
        /// No null check happens here, so a null key reaches SortedDictionary.ContainsKey, which
        /// throws ArgumentNullException.
        /// </summary>
        public virtual bool ContainsKey(TKey key)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.ContainsKey(key);
            }
        }

        /// <summary>
        /// filterFunc runs under the read guard, and matching keys are collected in ascending key
        /// order.
        /// </summary>
        public virtual List<TKey> Where(Func<TKey, TValue, bool> filterFunc)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                var resultList = new List<TKey>();
                foreach (var kvPair in _dict)
                {
                    if (filterFunc(kvPair.Key, kvPair.Value))
                    {
                        resultList.Add(kvPair.Key);
                    }
                }
                return resultList;
            }
        }

        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.TryGetValue(key, out value);
            }
        }


        public virtual TValue TryGetValueOrDefault(TKey key, TValue defValue)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                TValue val;

                if (_dict.TryGetValue(key, out val)) return val;

                return defValue;
            }
        }

        /// <summary>
        /// The check and the insert share one WriteLock, so concurrent callers for one missing key
        /// get a single created value. If insertDelegate throws, nothing is stored.
        /// </summary>
        public virtual TValue TryGetValueOrCreate(TKey key, InsertDelegate<TValue> insertDelegate)
        {
            using (new WriteLock(_dictionaryLock))
            {
                TValue val;

                if (!_dict.TryGetValue(key, out val))
                {
                    val = insertDelegate();
                    _dict[key] = val;
                }

                return val;
            }
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key; the setter adds or overwrites.
        /// </summary>
        public virtual TValue this[TKey key]
        {
            get
            {
                using (new ReadOnlyLock(_dictionaryLock))
                {
                    return _dict[key];
                }
            }
            set
            {
                using (new WriteLock(_dictionaryLock))
                {
                    _dict[key] = value;
                }
            }
        }

        /// <summary>
        /// A copy in ascending key order; later changes to the dictionary do not show in it.
        /// </summary>
        public virtual ICollection<TKey> Keys
        {
            get
            {
                using (new ReadOnlyLock(_dictionaryLock))
                {
                    return new List<TKey>(_dict.Keys);
                }
            }
        }

        public virtual ICollection<TValue> Values
        {
            get
            {
                using (new ReadOnlyLock(_dictionaryLock))
                {
                    return new List<TValue>(_dict.Values);
                }
            }
        }

        public virtual void Clear()
        {
            using (new WriteLock(_dictionaryLock))
            {
                _dict.Clear();
            }
        }

        public virtual int Count
        {
            get
            {
                using (new ReadOnlyLock(_dictionaryLock))
                {
                    return _dict.Count;
                }
            }
        }

        /// <summary>
        /// Matches only when the key is present and its stored value equals item.Value.
        /// </summary>
        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.Contains(item);
            }
        }

        /// <summary>
        /// Splits the pair for SortedDictionary.Add, which throws ArgumentException on a duplicate
        /// key.
        /// </summary>
        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            using (new WriteLock(_dictionaryLock))
            {
                _dict.Add(item.Key, item.Value);
            }
        }

        public virtual void Add(TKey key, TValue value)
        {
            using (new WriteLock(_dictionaryLock))
            {
                _dict.Add(key, value);
            }
        }

        /// <summary>
        /// All pairs go in under one WriteLock. A duplicate key throws partway through, and the
        /// pairs already added remain.
        /// </summary>
        public virtual void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> values)
        {
            using (new WriteLock(_dictionaryLock))
            {
                foreach (var value in values)
                {
                    _dict.Add(value.Key, value.Value);
                }
            }
        }

        public virtual void Replace(TKey key, TValue value)
        {
            using (new WriteLock(_dictionaryLock))
            {
                _dict[key] = value;
            }
        }

        /// <summary>
        /// A missing key passes default(TValue) to replaceDelegate: for int values, Replace(k, v
        /// =&gt; v + 1) stores 1, then 2 on the next call. Each result is stored and returned.
        /// </summary>
        public virtual TValue Replace(TKey key, ReplaceDelegate<TValue> replaceDelegate)
        {
            using (new WriteLock(_dictionaryLock))
            {
                TValue val;

                if (!_dict.TryGetValue(key, out val))
                {
                    val = replaceDelegate(default(TValue));
                    _dict[key] = val;
                }
                else
                {
                    val = replaceDelegate(val);
                    _dict[key] = val;
                }

                return val;
            }
        }

        /// <summary>
        /// A missing key stores defaultDelegate's result and skips replaceDelegate. With () =&gt; 1
        /// and v =&gt; v + 1, successive calls return 1, 2, 3.
        /// </summary>
        public virtual TValue ReplaceOrDefault(TKey key, ReplaceDelegate<TValue> replaceDelegate, Func<TValue> defaultDelegate)
        {
            using (new WriteLock(_dictionaryLock))
            {
                TValue val;

                if (!_dict.TryGetValue(key, out val))
                {
                    val = defaultDelegate();
                    _dict[key] = val;
                }
                else
                {
                    val = replaceDelegate(val);
                    _dict[key] = val;
                }

                return val;
            }
        }

        /// <summary>
        /// Removes by key alone: item.Value is not compared, so the entry goes even when its stored
        /// value differs.
        /// </summary>
        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            using (new WriteLock(_dictionaryLock))
            {
                return _dict.Remove(item.Key);
            }
        }

        /// <summary>
        /// Copies in ascending key order, and throws when array lacks room from arrayIndex onward.
        /// </summary>
        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                _dict.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// A constant false, so it takes no lock.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        #region Linq

        /// <summary>
        /// filter runs under the read guard in key order. When nothing matches, this returns
        /// default(KeyValuePair).
        /// </summary>
        public KeyValuePair<TKey, TValue> FirstOrDefault(Func<KeyValuePair<TKey, TValue>, bool> filter)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.FirstOrDefault(filter);
            }
        }

        public bool Any(Func<KeyValuePair<TKey, TValue>, bool> filter)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.Any(filter);
            }
        }

        #endregion

        /// <summary>
        /// Runs action under the write guard, so several calls on this dictionary made inside it
        /// act as one step; the action's result is returned.
        /// </summary>
        public TResult WriteLock<TResult>(Func<TResult> action)
        {
            using (new WriteLock(_dictionaryLock))
            {
                return action();
            }
        }
    }
}
