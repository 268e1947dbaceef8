/*
 * A menu section identified by Id that keeps its table groups in a dictionary keyed by table
 * number. An action is added by table number and lands in the matching table group. GetTableGroups
 * returns the groups ordered by Index.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Colors;
using CyroTix.MultiLang;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public class CompactMenuSection
    {
        readonly Dictionary<int, CompactMenuTableGroup> _tableGroups = new Dictionary<int, CompactMenuTableGroup>();
        public string Id { get; set; }
        public MultiLangString Label { get; set; }
        public MultiLangString Description { get; set; }
        public string Icon { get; set; }
        public ColorWrapper Color { get; set; }
        public int Index { get; set; }
        internal int MenuLevel { get; set;}

        /// <summary>
        /// A group whose MenuLevel is above 3 throws ApplicationException, so level 3 is accepted
        /// and level 4 throws. A table number that is already present returns false and keeps the
        /// first group.
        /// </summary>
        internal bool AddTableGroup(CompactMenuTableGroup tblGroup)
        {
            if (tblGroup.MenuLevel > 3)
            {
                throw new ApplicationException("input group is already at the lowest level");
            }
            if (_tableGroups.ContainsKey(tblGroup.TblNo))
            {
                return false;
            }
            _tableGroups.Add(tblGroup.TblNo, tblGroup);
            return true;
        }

        /// <summary>
        /// Returns false when no group is registered for tableNo.
        /// </summary>
        internal bool AddAction(int tableNo, CompactMenuActionBase action)
        {
            CompactMenuTableGroup tableGroup = GetTableGroup(tableNo);
            if (tableGroup == null)
            {
                return false;
            }
            return tableGroup.AddAction(action);
        }

        public CompactMenuTableGroup GetTableGroup(int tableNo)
        {
            if (_tableGroups.TryGetValue(tableNo, out var group))
            {
                return group;
            }
            return null;
        }

        /// <summary>
        /// Copies the dictionary values into a new list and sorts that copy by ascending Index.
        /// Changing the returned list therefore leaves the section untouched, unlike
        /// CompactMainMenu.GetMenuSections.
        /// </summary>
        public List<CompactMenuTableGroup> GetTableGroups()
        {
            var groups = new List<CompactMenuTableGroup>(_tableGroups.Values);

            groups.Sort(delegate (CompactMenuTableGroup a, CompactMenuTableGroup b)
            {
                return a.Index - b.Index;
            });
            return groups;
        }
    }
}
