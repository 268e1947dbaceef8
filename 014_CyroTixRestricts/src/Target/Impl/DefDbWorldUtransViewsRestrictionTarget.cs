/*
 * Applies the base class's global filter to utrans views instead of tables. The name is resolved
 * among utrans views. Missing views and views with TableNo below 3 never match, and a null
 * GlobalTables accepts the rest. Otherwise the view's Parent must be global for true or non-global
 * for false.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.Restricts.Target.Impl
{
    ///<summary>
    /// Restriction target implementierung für die Utransformationseigenschaften der Sicht
    ///</summary>
    public class DefDbWorldUtransViewsRestrictionTarget : DefDbWorldRestrictionTarget
    {
        public DefDbWorldUtransViewsRestrictionTarget(bool? globalTables)
            : base(globalTables) { }

        public override bool IsTarget(string tbl)
        {
            DefDbUTrans defDb = DefDbWorld.CreateDefDbWorld().UtransViewsByName(tbl);
            if (defDb == null)
                return false;
            if (defDb.TableNo < 3)
                return false;
            if (GlobalTables == null)
                return true;

            if (GlobalTables.Value)
            {
                // The global flag is read from the parent definition, not from the view itself.
                return defDb.Parent.IsGlobal;
            }

            return !defDb.Parent.IsGlobal;
        }

        public override String ToString()
        {
            return "DefDbWorldUtransViewsRestrictionTarget";
        }
    }
}
