/*
 * Wraps a List<TValue> so that each member holds a guard on one ReaderWriterLockSlim: ReadOnlyLock
 * for reads and copies, WriteLock for changes. TryDequeue lets the list act as a
 * first-in-first-out queue by taking items from index 0. The lock uses NoRecursion, and no member
 * calls another member while holding it.
 */
#region

using System.Collections.Generic;
using System.Threading;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Threading;

#endregion

namespace CyroTix.Framework.Collection
{
    [LanronoSerializable]
    public class ThreadSafeList<TValue>
    {
        /// <summary>
        /// Returns a new array, a snapshot that stays valid after the guard is released.
        /// </summary>
        public TValue[] ToArray()
        {
            using (new ReadOnlyLock(_listLock))
            {
                return _innerList.ToArray();
            }
        }

        /// <summary>
        /// Read-only indexer; an index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public TValue this[int index]
        {
            get
            {
                using (new ReadOnlyLock(_listLock))
                {
                    return _innerList[index];
                }
            }
        }

        public void Add(TValue value)
        {
            using (new WriteLock(_listLock))
            {
                _innerList.Add(value);
            }
        }

        public int Count
        {
            get
            {
                using (new ReadOnlyLock(_listLock))
                {
                    return _innerList.Count;
                }
            }
        }

        public void RemoveAt(int index)
        {
            using (new WriteLock(_listLock))
            {
                _innerList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes only the first equal item, and an absent value is ignored.
        /// </summary>
        public void Remove(TValue value)
        {
            using (new WriteLock(_listLock))
            {
                _innerList.Remove(value);
            }
        }

        /// <summary>
        /// Returns default(TValue) when empty, which a caller cannot tell apart from a stored
        /// default such as null or 0. Removing index 0 shifts every later item down one place.
        /// </summary>
        public virtual TValue TryDequeue()
        {
            using (new WriteLock(_listLock))
            {
                if (_innerList.Count <= 0) return default(TValue);

                var firstValue = _innerList[0];
                _innerList.RemoveAt(0);

                return firstValue;
            }
        }

        public bool Contains(TValue value)
        {
            using (new ReadOnlyLock(_listLock))
            {
                return _innerList.Contains(value);
            }
        }

        public void Clear()
        {
            using (new WriteLock(_listLock))
            {
                _innerList.Clear();
            }
        }

        public virtual ICollection<TValue> Values
        {
            get
            {
                using (new ReadOnlyLock(_listLock))
                {
                    return new List<TValue>(_innerList);
                }
            }
        }

        private readonly List<TValue> _innerList = new List<TValue>();

        [LanronoNonSerialized]
        private readonly ReaderWriterLockSlim _listLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    }
}
