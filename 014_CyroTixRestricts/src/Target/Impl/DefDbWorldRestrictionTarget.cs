using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.Restricts.Target.Impl
{
    /// <summary>
    ///     Restriction target implementierung für alle Definitionssichten
    /// </summary>
    public class DefDbWorldRestrictionTarget : RestrictionTargetAdapter
    {
        // ## Member ##############################################
        #region Member

        /// <summary>
        ///     Optionaler Filter global (true), projekt (false)
        /// </summary>
        protected readonly bool? GlobalTables;

        #endregion

        // ## Konstruktion #############################################
        #region Konstruktion

        /// <summary>
        ///     Konstruktor mit globaler Tabellen Filter Option (true, false, opt null)
        /// </summary>
        /// <param name="globalTables">Optionaler Filter global (true), projekt (false)</param>
        public DefDbWorldRestrictionTarget(bool? globalTables)
        {
            GlobalTables = globalTables;
        }

        #endregion

        #region Ziele

        #region Interfaceimplementierungen

        /// <summary>
        ///     Prüft auf alle Definitionssichten mit optionalem globalen Restriktionskriterium
        /// </summary>
        /// <returns>Return <c>true</c>, wenn Definitionssicht gefunden wird und die optionalen Filterkriterien zutreffen, andernfalls <c>false</c></returns>
        public override bool IsTarget(string tbl)
        {
            // Unknown names are never a target, whatever the global filter says.
            var def = DefDbWorld.CreateDefDbWorld().TablesByName(tbl);
            if (def == null)
                return false;

            // Definition views with a table number below 3 are always excluded, before the global
            // filter is looked at.
            if (def.TableNo < 3)
                return false;

            // Without a filter every remaining view matches, including those that are not
            // DefDbObjCat.
            if (GlobalTables == null)
                return true;

            // With a filter set, only DefDbObjCat views can match, since only they carry IsGlobal.
            var x = def as DefDbObjCat;
            if (x == null)
            {
                return false;
            }

            // True keeps only global views, false keeps only project views.
            if (GlobalTables.Value)
            {
                return x.IsGlobal;
            }

            return !x.IsGlobal;
        }

        #endregion

        /// <summary>
        ///     Name des Zielobjektes
        /// </summary>
        public override String ToString()
        {
            return "DefDbWorldRestrictionTarget";
        }

        #endregion
    }
}
