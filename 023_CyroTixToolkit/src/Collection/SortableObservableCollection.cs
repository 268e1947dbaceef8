using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CyroTix.Toolkit.Collection
{
    /// <summary>
    /// An expansion of ObservableCollection to allow sorting
    /// </summary>
    /// <typeparam name="T">Any type</typeparam>
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// While true, OnCollectionChanged drops every event, so a batch of moves reaches listeners
        /// as one notice.
        /// </summary>
        private bool _beSilent;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SortableObservableCollection<typeparamref name="T"/>.
        /// </summary>
        public SortableObservableCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SortableObservableCollection<typeparamref name="T"/> that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">collection: The collection from which the elements are copied.</param>
        /// <exception cref="System.ArgumentNullException">The collection parameter cannot be null.</exception>
        public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Sort the list based on supplied linq
        /// </summary>
        /// <typeparam name="TResult">supplied query</typeparam>
        /// <param name="expression">anon type value</param>
        /// <param name="sortDirection">the sorting direction</param>
        public void Sort<TResult>(Func<T, TResult> expression, ListSortDirection sortDirection)
        {
            switch (sortDirection)
            {
                case ListSortDirection.Ascending:
                    Sort(Items.OrderBy(expression));
                    break;
                case ListSortDirection.Descending:
                    Sort(Items.OrderByDescending(expression));
                    break;
            }
        }

        /// <summary>
        /// Sort the list based on supplied enumerable list paramaters
        /// </summary>
        /// <param name="items">enumerable list should be the same as current</param>
        public void Sort(IEnumerable<T> items)
        {
            // If the sequence length differs from the current count, nothing is reordered and no
            // event is raised.
            if (items.Count() != Items.Count)
            {
                return;
            }

            // Each Move would otherwise raise its own change event. They are muted here and
            // replaced by a single Reset at the end.
            _beSilent = true;
            
            // Materialised once, so the target index is read from a fixed order. A lazy OrderBy
            // query would be re-run by each IndexOf.
            var list = items.ToList();
            foreach (var item in list)
            {
                int index = IndexOf(item);
                if (index != -1)
                {
                    // The item moves to its position in the sorted list. Walking the list from the
                    // front places positions 0, 1, 2… in turn.
                    Move(index, list.IndexOf(item));
                }
            }
            
            _beSilent = false;
            // The flag is cleared first, or this Reset would be muted too.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort()
        {
            // Only a List<T> backing store can be sorted in place. Otherwise the call does nothing
            // and raises no event.
            if (!(Items is List<T>))
            {
                return;
            }

            var type = typeof(T);
            // Types implementing IComparable use their own ordering. All others are ordered by the
            // ordinal comparison of their ToString text.
            if (typeof(IComparable).IsAssignableFrom(type))
            {
                (Items as List<T>).Sort();
            }
            else
            {
                (Items as List<T>).Sort((n, m) =>
                {
                    return String.Compare(n.ToString(), m.ToString(), StringComparison.Ordinal);
                });
            }
            // The in-place sort raises no per-item events, so one Reset tells listeners to re-read
            // everything.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(IComparer<T> comparer)
        {
            // Covers the whole collection, from 0 up to the current Count.
            Sort(0, Count, comparer);
        }

        public void Sort(Int32 index, Int32 count, IComparer<T> comparer)
        {
            if (!(Items is List<T>))
            {
                return;
            }

            (Items as List<T>).Sort(index, count, comparer);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Sort(Comparison<T> lambda)
        {
            if (!(Items is List<T>))
            {
                return;
            }
            
            (Items as List<T>).Sort(lambda);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Collections.ObjectModel.ObservableCollection`1.CollectionChanged"/> event with the provided arguments.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_beSilent)
            {
                return;
            }

            base.OnCollectionChanged(e);
        }

        #endregion
    }
}
