/*
 * Holds the configured restrictions and turns them into one filter per query node.
 * RestrictionsToApply lets each held restriction expand itself against the distinct table names
 * and the non-null options. It then gives every expanded restriction that has a filter to each
 * node whose table that restriction targets, and filters that land on the same node are joined
 * with AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.DbModel;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Framework.Exceptions;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Restriction;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Manager
{
    [Serializable]
    public class RestrictionManager : List<RestrictionAdapter>
    {
        public SortedList<INode, FilterOperationAdapter> RestrictionsToApply(KeyValuePair<INode, string>[] tblList, RestrictionSet options, bool returnColumnName)
        {
            var f = new SortedList<INode, FilterOperationAdapter>();

            if (options == null)
                return f;

            // Null entries are dropped into a fresh set, so restrictions never see them, and a set
            // holding only nulls is treated as empty.
            options = new RestrictionSet(options.Where(o => o != null).ToList());
            if (options.Count == 0)
                return f;

            var ff = new List<RestrictionAdapter>();

            var tblnames = new List<string>();
            // Removes duplicate names while keeping first-seen order: nodes (n1,"A"), (n2,"B"),
            // (n3,"A") give ["A","B"]. The check sees names added in earlier iterations because
            // Where runs lazily.
            foreach (var tbl in tblList.Where(tbl => !tblnames.Contains(tbl.Value)))
                tblnames.Add(tbl.Value);

            foreach (var restriction in this)
                ff.AddRange(restriction.CreateActiveRestrictions(tblnames.ToArray(), options));

            // Expanded restrictions whose Filter is null, such as template restrictions for a
            // table with no fields to filter, are skipped by the check below.
            foreach (var restriction in ff)
                foreach (var tbl in tblList)
                    if (restriction.Filter != null && restriction.IsRestrictionTarget(tbl.Value))
                    {
                        var filter = restriction.Filter.Copy(true, DefDbWorld.CreateDefDbWorld().TryFindDefDb(tbl.Value), UTransFieldOrigin.Current, returnColumnName);
                        // A second filter for the same node is joined with the existing one by
                        // AND, so two matching restrictions on node n1 give (first AND second).
                        if (f.ContainsKey(tbl.Key))
                            f[tbl.Key] = new FilterAndOperation(f[tbl.Key], filter);
                        else
                            f.Add(tbl.Key, filter);
                    }

            return f;
        }

        public void RemoveAllUserRestrictions()
        {
            RemoveAll(item => item is UserRestriction);
        }

        public List<UserRestriction> GetUserRestrictions => (from item in this where item is UserRestriction select (UserRestriction) item).ToList();
    }
}
