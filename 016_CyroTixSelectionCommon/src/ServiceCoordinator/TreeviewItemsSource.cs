/*
 * Holds the bindable list of top-level tree groups and passes each favorite or group operation on
 * to every group, which handles its own nested children. Replacing Groups raises PropertyChanged
 * so bound views pick up the new collection. Changes to items inside the collection are reported
 * by the ObservableCollection itself. Only TryGetGroup, and so AddGroup, creates a missing list.
 * The other public methods enumerate Groups directly and throw if it was never set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CyroTix.Selection.Common.Components;

namespace CyroTix.Selection.Common.ServiceCoordinator
{
    public class TreeviewItemsSource : INotifyPropertyChanged
    {
        ObservableCollection<GroupInfo> _groups;
        public ObservableCollection<GroupInfo> Groups
        {
            set
            {
                _groups = value;
                OnPropertyChanged("Groups");
            }
            get => _groups;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when someone is subscribed. The name must match the property name
        /// for bindings to react.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void RemoveFavorite(Guid id)
        {
            foreach (var g in Groups)
                g.RemoveFavorite(id);
        }

        /// <summary>
        /// Each group first removes matching nested subgroups, then matching top-level groups are
        /// removed. ToList takes a snapshot because removing from an ObservableCollection while
        /// enumerating it throws.
        /// </summary>
        public void RemoveGroup(SelectionComponentTypeInfo selectionComponentTypeInfo)
        {
            foreach (var g in Groups)
                g.RemoveGroup(selectionComponentTypeInfo);

            foreach (var g in Groups.Where(child =>
                child.SelectionComponentTypeInfo.Equals(selectionComponentTypeInfo)).ToList())
                Groups.Remove(g);
        }

        /// <summary>
        /// Searches the top level first, then asks each group's own TryGetGroup and returns the
        /// first non-null hit, or null if nothing matches. Creating an empty list here also raises
        /// PropertyChanged.
        /// </summary>
        private GroupInfo TryGetGroup(SelectionComponentTypeInfo selectionComponentTypeInfo)
        {
            if (Groups == null)
                Groups = new ObservableCollection<GroupInfo>();

            var group = Groups.FirstOrDefault(g => g.SelectionComponentTypeInfo.Equals(selectionComponentTypeInfo));
            if (group == null)
                group = Groups.Select(groupInfo => groupInfo.TryGetGroup(selectionComponentTypeInfo))
                    .FirstOrDefault(subgroup => subgroup != null);
            return group;
        }

        /// <summary>
        /// A nonzero transtableno means a subgroup under the (maintableno, 0) parent. For example,
        /// AddGroup(5, 3) on an empty tree adds top-level group (5,0) and then (5,3) as its child.
        /// A second AddGroup(5, 3) returns early.
        /// </summary>
        public void AddGroup(int maintableno, int transtableno)
        {
            var tblnoSelcomp = new SelectionComponentTypeInfo(maintableno, transtableno);

            if (TryGetGroup(tblnoSelcomp) != null)
                return;

            if (transtableno != 0)
            {
                var tblnoMatrixForSelcomp = new SelectionComponentTypeInfo(maintableno, 0);
                var group = TryGetGroup(tblnoMatrixForSelcomp);
                if (group == null)
                {
                    Groups.Add(new GroupInfo(tblnoMatrixForSelcomp.GetSeltypeName(),
                        "", tblnoMatrixForSelcomp, true));
                    // Looks the parent up again to get the instance just added, so the child is
                    // attached to it.
                    group = TryGetGroup(tblnoMatrixForSelcomp);
                }

                group.Children.Add(new GroupInfo(tblnoSelcomp.GetSeltypeName(), "", tblnoSelcomp, true));
                return;
            }

            Groups.Add(new GroupInfo(tblnoSelcomp.GetSeltypeName(), "", tblnoSelcomp, true));
        }

        public void SetFavoriteRecordcount(
            System.Collections.Generic.KeyValuePair<Guid, string> keyValuePair)
        {
            // Stops at the first group that reports it handled the pair.
            foreach (var g in Groups)
                if (g.SetFavoriteRecordcount(keyValuePair))
                    return;
        }

        public int GetMaxMyFavoriteIndex()
        {
            // Starting at 0 makes an empty list, or groups reporting only negative values, yield
            // 0.
            int max = 0;
            foreach (var g in Groups)
            {
                var max2 = g.GetMaxMyFavoriteIndex();
                if (max2 > max)
                    max = max2;
            }
            
            return max;
        }

        public System.Collections.Generic.Dictionary<Guid, int> GetMyFavorites()
        {
            var myFavs = new System.Collections.Generic.Dictionary<Guid, int>();
            foreach (var g in Groups)
                foreach (var kv in g.GetMyFavorites())
                    myFavs[kv.Key] = kv.Value;

            return myFavs;
        }

        public void SwapMyFavoriteIndex(int oldindex, int newindex)
        {
            if (oldindex == newindex)
                return;

            foreach (var g in Groups)
                g.SwapMyFavoriteIndex(oldindex, newindex);
        }

        public bool SetMyFavoriteIndex(Guid selId, int newindex)
        {
            // Returns true at the first group that accepts the index, and false if none does.
            foreach (var g in Groups)
                if (g.SetMyFavoriteIndex(selId, newindex))
                    return true;

            return false;

        }
    }
}
