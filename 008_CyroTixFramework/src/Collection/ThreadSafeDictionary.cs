/*
 * Wraps a Dictionary so that every access to the inner dictionary runs in a using block with a
 * guard over one shared ReaderWriterLockSlim. Lookups and copies go through ReadOnlyLock, and
 * every mutation goes through WriteLock. Compound operations such as get-or-create,
 * replace-with-delegate and merge do their check and their store under a single WriteLock, so no
 * other member can change the key between the two steps. Callbacks passed in run while that lock
 * is held. Keys, Values and Where hand out fresh lists, so callers can iterate them after the
 * guard is gone.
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
    [LanronoSerializable]
    public class ThreadSafeDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue> _dict = new Dictionary<TKey, TValue>();

        /// <summary>
        /// SupportsRecursion lets ReaderWriterLockSlim be re-entered by the thread that holds it.
        /// This matters when the action given to WriteLock&lt;TResult&gt; calls back into this
        /// dictionary.
        /// </summary>
        [LanronoNonSerialized]
        private readonly ReaderWriterLockSlim _dictionaryLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public ThreadSafeDictionary()
        {
        }

        /// <summary>
        /// Copies through the indexer setter, so a later duplicate key overwrites an earlier one
        /// instead of throwing: pairs (a,1) then (a,2) leave a mapped to 2.
        /// </summary>
        public ThreadSafeDictionary(IEnumerable<KeyValuePair<TKey, TValue>> other)
        {
            foreach (var keyValuePair in other)
            {
                this[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        /// <summary>
        /// The index follows the inner Dictionary's enumeration order, which is not sorted. An
        /// index outside 0..Count-1 makes ElementAt throw ArgumentOutOfRangeException.
        /// </summary>
        public KeyValuePair<TKey, TValue> At(int index)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.ElementAt(index);
            }
        }

        /// <summary>
        /// Checks for the key under ReadLockUpgradeable and builds the WriteLock guard only when
        /// the key is present, so an absent key returns without ever taking the write guard.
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
        /// Insert-or-overwrite: the Remove before Add keeps Add from throwing on an existing key.
        /// Both steps sit under the same WriteLock, so no other member sees the key missing in
        /// between.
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

        public virtual bool ContainsKey(TKey key)
        {
            // A null key returns false here instead of reaching Dictionary.ContainsKey, which
            // throws ArgumentNullException for null.
            if (key == null) return false; 

            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.ContainsKey(key);
            }
        }

        /// <summary>
        /// filterFunc runs for each entry while the read guard is held, and only the matching keys
        /// are collected, in enumeration order.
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


        /// <summary>
        /// A missing key returns defValue without storing it.
        /// </summary>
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
        /// The check and the insert share one WriteLock, so when several threads ask for the same
        /// missing key, insertDelegate runs once and all of them get that value. If insertDelegate
        /// throws, nothing is stored.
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
        /// The created value is stored only when insertDelegate sets insertResult to true.
        /// Otherwise it is returned unstored, and the next call for that key runs the delegate
        /// again.
        /// </summary>
        public virtual TValue TryGetValueOrCreate(TKey key, InsertDelegateWithFlag<TValue> insertDelegate)
        {
            using (new WriteLock(_dictionaryLock))
            {
                TValue val;

                if (!_dict.TryGetValue(key, out val))
                {
                    bool insertResult;
                    val = insertDelegate(out insertResult);
                    if (insertResult)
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
        /// This is a copy taken under the read guard: later changes do not show in it, and
        /// iterating it needs no lock.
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

        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.Contains(item);
            }
        }

        /// <summary>
        /// Goes through ICollection&lt;KeyValuePair&gt;.Add, which throws ArgumentException when
        /// the key already exists.
        /// </summary>
        public virtual void Add(KeyValuePair<TKey, TValue> item)
        {
            using (new WriteLock(_dictionaryLock))
            {
                _dict.Add(item);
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
        /// All pairs are added under one WriteLock. A duplicate key throws partway through, and the
        /// pairs added before it stay in the dictionary.
        /// </summary>
        public virtual void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> values)
        {
            using (new WriteLock(_dictionaryLock))
            {
                foreach (var value in values)
                {
                    _dict.Add(value);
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
        /// A missing key passes default(TValue) to replaceDelegate. For an int counter, Replace(k,
        /// v =&gt; v + 1) stores 1 on the first call and 2 on the second, and each result is both
        /// stored and returned.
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
        /// Unlike Replace, a missing key stores defaultDelegate's result without calling
        /// replaceDelegate. With defaultDelegate () =&gt; 1 and replaceDelegate v =&gt; v + 1,
        /// successive calls return 1, 2, 3.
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
        /// Through ICollection&lt;KeyValuePair&gt;.Remove, the entry is removed only when both the
        /// key and the value match the stored pair.
        /// </summary>
        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            using (new WriteLock(_dictionaryLock))
            {
                return _dict.Remove(item);
            }
        }

        /// <summary>
        /// Throws when array has fewer than Count slots from arrayIndex onward.
        /// </summary>
        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                _dict.CopyTo(array, arrayIndex);
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                using (new ReadOnlyLock(_dictionaryLock))
                {
                    return _dict.IsReadOnly;
                }
            }
        }

        #region Linq

        public KeyValuePair<TKey, TValue> FirstOrDefault(Func<KeyValuePair<TKey, TValue>, bool> filter)
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.FirstOrDefault(filter);
            }
        }

        /// <summary>
        /// On an empty dictionary this returns default(KeyValuePair), whose key and value are their
        /// type defaults.
        /// </summary>
        public KeyValuePair<TKey, TValue> FirstOrDefault()
        {
            using (new ReadOnlyLock(_dictionaryLock))
            {
                return _dict.FirstOrDefault();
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
        /// act as one step with no other writer between them; the action's result is returned.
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
