/*
 * Orders values so that every value comes before its followers. Callers register values and edges
 * with AddItem and AddFollower. GetSortedList then counts each item's incoming edges, repeatedly
 * emits the first item in Items that has none left, and lowers the counts of that item's
 * followers. When no such item remains, the edges form a cycle, and the sorter looks for the pair
 * involved so it can name them in a NotSortableException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;

namespace CyroTix.DBLayer.Traditional.Utils.TopologicalSorting
{
    /// <summary>
    /// Sortiert anhand der Nachfolger - Vorgänger Beziehung.
    /// </summary>
    public class TopologicalSorter<T>
    {
        public readonly List<Item<T>> Items = new List<Item<T>>();

        private readonly string _notSortableExceptionMessage;

        /// <summary>
        /// The message is passed through LangHelper.T only when the exception is thrown.
        /// </summary>
        public TopologicalSorter(string notSortableExceptionMessage)
        {
            _notSortableExceptionMessage = notSortableExceptionMessage;
        }

        /// <summary>
        ///     Prüft ob Element bereits in Items vorhanden ist und fügt es gegebenenfalls hinzu.
        /// </summary>
        /// <param name="item">Element.</param>
        public void AddItem(T item, string displayname)
        {
            // Names are unique in Items: a repeated value is ignored, and the first display name
            // is kept.
            if (Items.FirstOrDefault(i => Equals(i.Name, item)) == null)
                Items.Add(new Item<T>(item, new List<T>(), displayname));
        }

        /// <summary>
        ///     Prüft ob Elemente bereits in Items vorhanden sind und
        ///     fügt sie wenn notwendig und vorhanden in der Followerliste ein.
        /// </summary>
        /// <param name="item">Item (Wer hat den Follower?).</param>
        /// <param name="follower">Folger (Wer hat das Item?).</param>
        public void AddFollower(T item, T follower, string displaynameitem, string displaynamefollower)
        {
            var selectedItem = Items.FirstOrDefault(i => Equals(i.Name, item));
            if (selectedItem == null)
                AddItem(item, displaynameitem);

            selectedItem = Items.First(i => Equals(i.Name, item));
            // Duplicate edges are ignored, so each distinct edge later adds exactly one to the
            // follower's count.
            if (!selectedItem.Followers.Contains(follower))
                selectedItem.Followers.Add(follower);

            if (Items.FirstOrDefault(i => Equals(i.Name, follower)) == null)
                AddItem(follower, displaynamefollower);
        }

        /// <summary>
        ///     Return a sorted list with all items inside referential order.
        /// </summary>
        public List<T> GetSortedList()
        {
            var retVal = new List<T>();
            // The copy is a new list of the same Item objects, so the Foregoers counts set below
            // are written to the entries of Items.
            var workingCopy = new List<Item<T>>(Items);

            foreach (var item in workingCopy)
            foreach (var temp in item.Followers)
            foreach (var item1 in workingCopy.Where(item1 => Equals(item1.Name, temp)))
                item1.Foregoers++;

            while (workingCopy.Count > 0)
            {
                // Ties go to insertion order. After AddFollower(A, B) and AddFollower(C, B), Items
                // holds A, B, C with B counted twice. A goes first and B drops to 1, then C goes
                // and B drops to 0, then B goes, giving A, C, B.
                var nextItem = workingCopy.FirstOrDefault(it => it.Foregoers == 0);

                if (nextItem == null)
                {
                    // Infinite Loop
                    // Thos way we try to get the two offending entities
                    foreach (var it1 in workingCopy)
                    foreach (var it2 in workingCopy)
                    {
                        var it1Foregoers = "";
                        var it2Foregoers = "";
                        // Tests every ordered pair, including an item paired with itself, for a
                        // direct mutual edge or a two-step path in each direction; the ref strings
                        // collect the display names along the path found.
                        if ((IsInFollowersOf(it1, it2, ref it1Foregoers) && IsInFollowersOf(it2, it1, ref it2Foregoers)) ||
                            (FollowerIsInFollowersOf(it1, it2, workingCopy, ref it1Foregoers) &&
                             FollowerIsInFollowersOf(it2, it1, workingCopy, ref it2Foregoers)))
                        {
                            var foregoers = it2.DisplayName + " " + it1Foregoers.Trim() + " <-> " + it1.DisplayName + " " + it2Foregoers.Trim();
                            throw new NotSortableException((LangHelper.T(_notSortableExceptionMessage)) + "\n" + foregoers);
                        }
                    }

                    throw new NotSortableException(LangHelper.T(_notSortableExceptionMessage));
                }

                retVal.Add(nextItem.Name);
                workingCopy.Remove(nextItem);

                foreach (var item in nextItem.Followers)
                foreach (var item1 in workingCopy.Where(item1 => Equals(item1.Name, item)))
                    item1.Foregoers--;
            }

            return retVal;
        }

        /// <summary>
        /// item1 may be null when FollowerIsInFollowersOf looks up a follower that was already
        /// removed from the working copy.
        /// </summary>
        private static bool IsInFollowersOf(Item<T> item1, Item<T> item2, ref string foregoers)
        {
            if (item1 == null || item2 == null) return false;

            if (item1.Followers.Any(it1Follower => Equals(it1Follower, item2.Name)))
            {
                foregoers = foregoers.Trim() + " -> " + item1.DisplayName;
                return true;
            }

            return false;
        }

        private static bool FollowerIsInFollowersOf(Item<T> item1, Item<T> item2, List<Item<T>> workingcopy, ref string foregoers)
        {
            foreach (var follower in item1.Followers)
            {
                if (IsInFollowersOf(workingcopy.FirstOrDefault(f => f.Name.Equals(follower)), item2, ref foregoers))
                {
                    foregoers = foregoers.Trim() + " -> " + item1.DisplayName;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when item has an edge to or from any registered item, in either direction.
        /// </summary>
        public bool ItemBelongsTo(Item<T> item)
        {
            foreach (var i in Items)
            {
                if (i.Followers.Contains(item.Name))
                    return true;
                if (item.Followers.Contains(i.Name))
                    return true;
            }

            return false;
        }
    }
}
