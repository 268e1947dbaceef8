/*
 * A restriction target fixed to one table number. IsTarget resolves the incoming name through the
 * supplied DefDbWorld and matches only when that definition's TableNo equals the stored number.
 * Names the world cannot resolve never match. Names are compared through the definition's number
 * rather than directly, so any name the world maps to that definition counts.
 */
using System;
using System.Xml.Serialization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.Restricts.Target.Impl
{
    public class DefDbRestrictionTarget : RestrictionTargetAdapter
    {
        #region Konstruktor

        public DefDbRestrictionTarget(Int32 tableno, DefDbWorld world)
        {
            Tablenno = tableno;
            World = world;
        }

        #endregion

        #region public Eigenschaften

        public Int32 Tablenno { get; }

        public DefDbWorld World { get; }

        #endregion

        #region public Methoden

        /// <summary>
        /// Prüft auf die Definitionssicht zu internem Tabellennamen
        /// </summary>
        /// <returns>Return <c>true</c>, wenn die Tabellennummern (DefDb.TableNo) übereinstimmen, andernfalls <c>false</c></returns>
        public override bool IsTarget(string tbl)
        {
            // Only tables are searched, not utrans views, so a view name yields null here and the
            // method returns false.
            var def = World.TablesByName(tbl);
            return def != null && def.TableNo == Tablenno;
        }

        public override string ToString()
        {
            return String.Format("DefDbRestrictionTarget on {0}", Tablenno);
        }

        #endregion
    }
}
