/*
 * Holds the top-level compact menu as a list of sections. Each section holds table groups, and
 * each table group holds actions. The Add methods walk down that chain by section Id and table
 * number, and most of them return false instead of throwing when a target is missing. Readers get
 * the sections ordered by Index.
 */
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public class CompactMainMenu
    {
        /// <summary>
        /// Kept in insertion order until GetMenuSections reorders it in place.
        /// </summary>
        readonly List<CompactMenuSection> _menuGroups = new List<CompactMenuSection>();

        /// <summary>
        /// Section Ids must be unique. A section whose Id is already present is rejected with false
        /// and is not added; the comparison is case-sensitive.
        /// </summary>
        internal bool AddMenuSection(CompactMenuSection menuSection)
        {
            if (GetSection(menuSection.Id) != null)
            {
                return false;
            }
            _menuGroups.Add(menuSection);
            return true;
        }

        internal bool AddTableToSection(string sectionID, CompactMenuTableGroup tblGroup)
        {
            CompactMenuSection menuSection = GetSection(sectionID);
            if (menuSection == null)
            {
                return false;
            }
            return menuSection.AddTableGroup(tblGroup);
        }

        /// <summary>
        /// Returns false when the section or its table group does not exist; otherwise the table
        /// group's own AddAction decides the result.
        /// </summary>
        internal bool AddAction(string sectionID, int tableNo, CompactMenuActionBase action)
        {
            CompactMenuSection menuSection = GetSection(sectionID);
            if (menuSection == null)
            {
                return false;
            }
            CompactMenuTableGroup menuTableGroup = menuSection.GetTableGroup(tableNo);
            if (menuTableGroup == null)
            {
                return false;
            }
            return menuSection.AddAction(tableNo, action);
        }

        /// <summary>
        /// Scans the sections in list order comparing Ids with ordinal string equality, and returns
        /// the first match or null.
        /// </summary>
        public CompactMenuSection GetSection(string id)
        {
            foreach(CompactMenuSection tMenuSection in _menuGroups)
            {
                if (tMenuSection.Id == id)
                {
                    return tMenuSection;
                }
            }
            return null;
        }

        /// <summary>
        /// Sorts the stored list by ascending Index and returns that same list, so callers see and
        /// can change the menu's own list. List.Sort is not stable, so sections sharing an Index
        /// may come back in any order.
        /// </summary>
        public List<CompactMenuSection> GetMenuSections()
        {
            _menuGroups.Sort(delegate(CompactMenuSection a, CompactMenuSection b)
            {
                return a.Index-b.Index;
            });
            return _menuGroups;
        }
    }
}
