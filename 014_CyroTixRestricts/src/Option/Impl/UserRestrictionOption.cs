/*
 * Carries one table name and its filter as a restriction option, built from a UserRestriction with
 * the filter copied against that table's definition in the given world.
 * UserRestriction.CreateActiveRestrictions reads these options back.
 */
using System;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Toolkit.Session;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Restricts.Option.Impl
{
    [Serializable]
    public sealed class UserRestrictionOption : IRestrictionOption
    {
        public UserRestrictionOption()
        {
        }

        public UserRestrictionOption(UserRestriction userRestriction, DefDbWorld world)
        {
            TargetTablename = userRestriction.TargetTablename;
            // Copy gets the table's definition from TryFindDefDb and field origin Current, as in
            // RestrictionManager, but passes false for the last flag.
            Filter = userRestriction.Filter.Copy(true, world.TryFindDefDb(TargetTablename), UTransFieldOrigin.Current, false);
        }

        public string TargetTablename { get; set; }

        public FilterOperationAdapter Filter { get; set; }

        public override string ToString()
        {
            return $"UserRestrictionOption: {TargetTablename}: {Filter.GenerateValue()}";
        }

        public string Description => ToString();
    }
}
