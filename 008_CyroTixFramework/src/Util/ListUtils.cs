/*
 * Helpers for appending items to collections, finding the position of the first item that matches
 * a predicate, and getting a sorted copy of a collection. Each works only on the arguments it is
 * given.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Framework.Util
{
    public static class ListUtils
    {
        public static void AddRange<T>(ICollection<T> collection, IEnumerable<T> items)
        {
            // A List<T> takes the items through its own AddRange, and any other collection gets
            // them one Add at a time.
            var list = collection as List<T>;

            if (list != null)
            {
                list.AddRange(items);
                return;
            }

            foreach (var c in items)
            {
                collection.Add(c);
            }
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Enumerates at most once and stops at the first accepted item, returning its zero-based
        /// position, or -1 when none is accepted.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null)
                throw new ArgumentNullException("items");
            if (predicate == null)
                throw new ArgumentNullException("predicate");
            var retVal = 0;
            foreach (var item in items)
            {
                if (predicate(item))
                    return retVal;
                retVal++;
            }
            return -1;
        }

        public static IList<T> ToSortedList<T>(this ICollection<T> collection, Comparison<T> comparison)
        {
            // Sorting a new array leaves the collection's own order unchanged. Array.Sort is not
            // stable, and the returned array has a fixed size, so Add or Remove through the IList
            // throw NotSupportedException.
            var targetArray = new T[collection.Count];
            collection.CopyTo(targetArray, 0);
            Array.Sort(targetArray, comparison);
            return targetArray;
        }
    }
}
