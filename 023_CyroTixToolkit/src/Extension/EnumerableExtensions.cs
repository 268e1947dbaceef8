/*
 * Gives non-generic IEnumerable an Any that tests for a first element and a Count that uses
 * IList.Count when available and otherwise enumerates every element; each call starts a fresh
 * enumerator, so a lazy source runs again.
 */
namespace CyroTix.Toolkit.Extension
{
    using System.Collections;

    public static class EnumerableExtensions
    {
        public static bool Any(this IEnumerable enumerable)
        {
            return enumerable.GetEnumerator().MoveNext();
        }

        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable is IList list)
            {
                return list.Count;
            }

            var count = 0;
            var itr = enumerable.GetEnumerator();
            while (itr.MoveNext()) count++;
            return count;
        }
    }
}
