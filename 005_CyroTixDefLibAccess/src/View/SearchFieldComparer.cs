/*
 * Orders search fields by ascending Priority, so priority 1 sorts before 5. Nulls go after all
 * non-null fields, and equal priorities compare as 0.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.View
{
    public class SearchFieldComparer : IComparer<SearchField>
    {
        public int Compare(SearchField x, SearchField y)
        {
            #region demand preconditions

            if (x == null && y == null) return 0;

            // ReSharper disable once CompareNonConstrainedGenericWithNull
            if (x == null) return 1;

            // ReSharper disable once CompareNonConstrainedGenericWithNull
            if (y == null) return -1;

            #endregion

            return x.Priority.CompareTo(y.Priority);
        }
    }
}
