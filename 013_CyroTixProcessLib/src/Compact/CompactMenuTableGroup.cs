/*
 * A table group is itself a section, with its own Id, labels, Index and nested groups, and adds a
 * table number, a type id and an Index-ordered list of actions.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Compact
{
    [System.Serializable]
    public class CompactMenuTableGroup : CompactMenuSection
    {
        readonly List<CompactMenuActionBase> _actions = new List<CompactMenuActionBase> ();
        public int TblNo { get; set; }
        public string TypeId { get; set; }

        /// <summary>
        /// Always appends and returns true; an action already in the list is added again.
        /// </summary>
        internal bool AddAction(CompactMenuActionBase action)
        {
            _actions.Add(action);
            return true;
        }

        /// <summary>
        /// Sorts the stored list by Index in place and returns that list, not a copy.
        /// </summary>
        public List<CompactMenuActionBase> GetActions()
        {
            _actions.Sort(delegate(CompactMenuActionBase a, CompactMenuActionBase b)
            {
                return a.Index-b.Index;
            });
            return _actions;
        }
    }
}
