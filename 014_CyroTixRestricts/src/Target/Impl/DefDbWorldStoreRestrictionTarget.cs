/*
 * Marks tables that carry a store-related field id as restriction targets. FilterFids returns
 * table number 53's fid_pr_store and, for any table with a mapping_relationship_container field,
 * that id. IsTarget is true when the list is non-empty. An unknown name gives a null definition,
 * an empty list and false.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Restricts.Target.Impl
{
    public class DefDbWorldStoreRestrictionTarget : RestrictionTargetAdapter
    {
        public override bool IsTarget(string tbl)
        {
            var def = DefDbWorld.CreateDefDbWorld().TablesByName(tbl);
            return FilterFids(def).Count > 0;
        }

        public List<FKenns> FilterFids(DefDb defdb)
        {
            var fids = new List<FKenns>();
            if (defdb == null)
                return fids;

            // Both checks are independent, so table 53 with a mapping field yields two ids.
            if (defdb.TableNo == 53)
            {
                fids.Add(FKenns.fid_pr_store);
            }

            if (defdb.FieldsFId(FKenns.mapping_relationship_container) != null)
            {
                fids.Add(FKenns.mapping_relationship_container);
            }

            return fids;
        }

        public override string ToString()
        {
            return "DefDbWorldStoreRestrictionTarget";
        }
    }
}
