/*
 * Node for TopologicalSorter: Name identifies it, Followers lists the names that must come after
 * it, and Foregoers is the incoming-edge count that the sorter sets and lowers. ToString gives,
 * for example, "A Followers: B, C, " with a trailing comma.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.Utils.TopologicalSorting
{
    public class Item<T>
    {
        internal Item(T name, List<T> followers, string displayname)
        {
            Name = name;

            Followers = followers;

            DisplayName = displayname;
        }

        internal List<T> Followers { get; private set; }

        internal T Name { get; private set; }

        internal string DisplayName { get; private set; }

        internal int Foregoers { get; set; }

        public override string ToString()
        {
            var retVal = Name.ToString();

            if (Followers.Count > 0)
            {
                retVal += " Followers: ";
                retVal = Followers.Aggregate(retVal, (current, follower) => current + follower.ToString() + ", ");
            }

            return retVal;
        }
    }
}
