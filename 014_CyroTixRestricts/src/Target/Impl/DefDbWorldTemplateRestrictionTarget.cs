/*
 * Marks tables whose definition has a FlagTemplate field as restriction targets. FilterFids
 * returns that single id or an empty list, and IsTarget is true only for a non-empty list. Unknown
 * names resolve to null and therefore never match.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Restricts.Target.Impl
{
    public class DefDbWorldTemplateRestrictionTarget : RestrictionTargetAdapter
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

            if (defdb.FieldsFId(FKenns.FlagTemplate) != null)
            {
                fids.Add(FKenns.FlagTemplate);
            }

            return fids;
        }

        public override string ToString()
        {
            return "DefDbWorldTemplateRestrictionTarget";
        }
    }
}
