/*
 * Restricts a single movement table to rows that belong to permitted parent object or catalog
 * tables; the constructor builds the filter once from the parents, the options and the movement's
 * definition number. When a UserRestrictionOption targets a parent, that parent contributes a
 * counted subselect. Otherwise it contributes a comparison of field 4 with the parent's table
 * number, optionally ANDed with a condition on field 550. The per-parent parts are ORed.
 * CreateActiveRestrictions returns only this instance, and the static helpers list a movement's
 * parent tables that pass a given table right.
 */
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Session;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Restricts.Restriction.Impl
{
    public class ParentRestriction : RestrictionAdapter
    {
        /// <summary>
        /// Einschränkungen für transtabellen für Objekt/Katalog :
        /// + [Parent]Objekt/Katalog ok und der Bewegung ist die zugehörige Mirrored-Bewegung (und umgekehrt)
        /// + nicht [Parent]Objekt/Katalog und der Bewegung kann nicht die zugehörige Mirrored-Bewegung sein (und umgekehrt)
        /// </summary>
        /// <param name="parents">Liste mit den Objekt/Katalog Tabellen</param>
        /// <param name="targetTablename">Zieltabelle (Bewegung)</param>
        /// <param name="options">Einschränkungsoptionen</param>
        /// <param name="transDefno">TransDefno des Objektobjektes. Zum Setzen der Einscränkungen bzw.zum überprüfen ob sie gesetzt wurden.</param>
        public ParentRestriction(string targetTablename, IEnumerable<DefLib.Access.Db.Impl.DefDbObjCat> parents, RestrictionSet options, int transDefno, string installId)
        {
            Ident = (NodeIdent)609;
            Type = NodeType.Expression;
            RestrictionTarget = new DbTableRestrictionTarget(targetTablename);
            Filter = CreateFilter(parents, options, transDefno, installId);
        }

        /// <summary>
        /// Returns null when options are null or when parents is empty; null entries among the
        /// parents are skipped.
        /// </summary>
        private FilterOperationAdapter CreateFilter(IEnumerable<DefLib.Access.Db.Impl.DefDbObjCat> parents, RestrictionSet options, int transDefno, string installId)
        {
            if (options == null)
                return null;
            // The -1 to 0 mapping only affects the subselect template; the field operands below
            // use transDefno unchanged.
            var currenttransdefno = transDefno == -1 ? 0 : transDefno;
            FilterOperationAdapter result = null;
            foreach (var parentDefDbObjCat in parents)
            {
                if (parentDefDbObjCat == null)
                    continue;
                int parentKeyFid;
                // The key field is ParentUniqueId when the parent owns the movement directly, and
                // XparentUniqueId when it owns the movement's mirror.
                if (parentDefDbObjCat.Transes.Exists(t => t.Trans.TableNo == transDefno))
                {
                    parentKeyFid = (int)FKenns.ParentUniqueId;
                }
                else if (parentDefDbObjCat.Transes.Exists(t => t.Trans.MirroredTrans != null && t.Trans.MirroredTrans.TableNo == transDefno))
                {
                    parentKeyFid = (int)FKenns.XparentUniqueId;
                }
                else
                {
                    // A parent unrelated to the movement aborts the whole filter instead of being
                    // skipped.
                    throw new System.Exception(LangHelper.T(
                        "9054#Die Bewegung mit der Defnummer {0} ist weder Bewegung noch Spiegelbewegung zum Objekt mit der Nummer {1}, der Filter kann nicht gesetzt werden!",
                        transDefno, parentDefDbObjCat.TableNo));
                }
                // A parent counts as overridden when any UserRestrictionOption targets its
                // DbTable; the first match is enough.
                var modificator = false;
                foreach (var option in options)
                {
                    if ((option as UserRestrictionOption)?.TargetTablename == parentDefDbObjCat.DbTable)
                    {
                        modificator = true;
                        break;
                    }
                }
                if (modificator) // Parentobjekt/Parentkatalog wurde per Option übersteuert (Hier muss der Filter anders gesetzt werden)
                {
                    var select = string.Format("SELECT COUNT(#Column({0},999)#) FROM #Table({0})# WHERE #Column({0},999)# = #Column({1},{2})#",
                    parentDefDbObjCat.TableNo, currenttransdefno, parentKeyFid);
                    // The template is transformed with the same options, and the first "SELECT *
                    // FROM" of the result is rewritten before it becomes the subselect, which must
                    // yield a count greater than 0.
                    var res = UnityRestrictsDbLayerFactory.Create(SecurityToken.FromThread().InstallId, true).Transform(select, options);
                    var comp = new FilterCompareOperation(
                        new FilterSubselectOperand(res.ReplaceFirst("SELECT * FROM", "SELECT G FROM")),
                        CompareOperators.GreaterThan, new FilterLiteralOperand(0));
                    result = result == null ? comp : new FilterOrOperation(result, comp);
                }
                else // Parentobjekt/Parentkatalog wurde nicht per Option übersteuert (Normaler Filter)
                {
                    FilterOperationAdapter andifglobal = null;
                    // A global parent only allows rows whose field 550 is 0, regardless of any
                    // mandator ids.
                    if (parentDefDbObjCat.IsGlobal)
                    {
                        andifglobal = new FilterCompareOperation(
                            new FilterFieldOperand(transDefno, 550, UTransFieldOrigin.Current),
                            CompareOperators.Equal, new FilterLiteralOperand(0));
                    }
                    else
                    {
                        // Every nonzero id is taken here, including negative ones, unlike the
                        // positive-only filters in the mandator restrictions.
                        foreach (var mandotorOption in options.OfType<MandatorRestrictionOption>())
                            foreach (var mandatorId in mandotorOption.MandatorIds.Where(m => m != 0))
                            {
                                var comp = new FilterCompareOperation(
                                    new FilterFieldOperand(transDefno, 550, UTransFieldOrigin.Current),
                                    CompareOperators.Equal, new FilterLiteralOperand(mandatorId));
                                andifglobal = andifglobal == null ? comp : new FilterOrOperation(andifglobal, comp);
                            }
                        // The 0 comparison is only prepended when there is at least one id; with
                        // no ids at all, andifglobal stays null.
                        if (andifglobal != null && ShowGlobalData(installId))
                            andifglobal = new FilterOrOperation(new FilterCompareOperation(
                                new FilterFieldOperand(transDefno, 550, UTransFieldOrigin.Current),
                                CompareOperators.Equal, new FilterLiteralOperand(0)), andifglobal);
                    }

                    // Example: parent 10 is global and parent 12 is not, with ids {3} and
                    // ShowGlobalData false. The result is (4 = 10 AND 550 = 0) OR (4 = 12 AND 550
                    // = 3).
                    FilterOperationAdapter comp2 = new FilterCompareOperation(
                        new FilterFieldOperand(transDefno, 4, UTransFieldOrigin.Current),
                        CompareOperators.Equal, new FilterLiteralOperand(parentDefDbObjCat.TableNo));
                    if (andifglobal != null)
                    {
                        // A copy of the field 550 condition is ANDed onto the parent comparison;
                        // when andifglobal is null, only field 4 is checked.
                        andifglobal = andifglobal.Copy(true, null, UTransFieldOrigin.Current, false);
                        comp2 = new FilterAndOperation(comp2, andifglobal, 1, 1);
                    }
                    result = result == null ? comp2 : new FilterOrOperation(result, comp2);
                }
            }
            return result;
        }

        public override string ToString()
        {
            return "ParentRestriction";
        }

        /// <summary>
        /// Built for one movement table with its filter already set, so it is itself the active
        /// restriction when that table is requested; otherwise none.
        /// </summary>
        public override IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options)
        {
            var lResult = new List<RestrictionAdapter>();
            // Filter is null only when CreateFilter returned null, and then nothing is returned.
            if (Filter != null && tblList.Any(IsRestrictionTarget))
                lResult.Add(this);
            return lResult;
        }

        public static List<int> GetOverAllObjectsAndCatalogsDefNos(int transTableNo, TableRights right, int notThisParent = -1, List<int> onlytheseparents =null)
        {
            // Same selection and checks as GetOverAllObjectsAndCatalogsDefDbs, reduced to the
            // table numbers.
            return GetOverAllObjectsAndCatalogsDefDbs(transTableNo, right, notThisParent, onlytheseparents).Select(defDbObjCat => defDbObjCat.TableNo).ToList();
        }

        /// <summary>
        /// notThisParent = -1 and onlytheseparents = null disable those two filters. With
        /// TableRights.None no right is checked at all.
        /// </summary>
        public static List<DefLib.Access.Db.Impl.DefDbObjCat> GetOverAllObjectsAndCatalogsDefDbs(int transTableNo, TableRights right, int notThisParent = -1, List<int> onlytheseparents =null)
        {
            var lResult = new List<DefLib.Access.Db.Impl.DefDbObjCat>();
            // Without the right on the movement itself the list is empty; None skips all
            // checks.
            if (right != TableRights.None && RightsSettings.GetRightSettings().CheckTableRight(right, transTableNo) == false)
                return lResult;

            var parentTable = new List<DefDbObjCat>();
            // RIGHT_EFFVIEWS takes the parents from the view world's loaded objects and catalogs
            // whose selection view contains the movement. Every other right scans all DefDbObjCat
            // tables of the DefDbWorld.
            if (right == TableRights.RIGHT_EFFVIEWS)
            {
                var wcl = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld);
                foreach (var item in wcl.LoadedObjectsAndCatalogs.Where(item => item.Value.SelectionView.Transes.ToList().Exists(trans => trans.Trans.TableNo == transTableNo)))
                    parentTable.Add(item.Value.DefDbCatalog);
            }
            else
            {
                foreach (var item in DefDbWorld.CreateDefDbWorld().Tables)
                {
                    var table = item.Value as DefDbObjCat;
                    if (table != null && table.Transes.Any(t => t.Trans.TableNo == transTableNo))
                        parentTable.Add(table);
                }
            }

            foreach (var defDbObjCat in parentTable)
            {
                if (notThisParent != -1 && notThisParent == defDbObjCat.TableNo)
                    continue;
                if (onlytheseparents !=null && onlytheseparents.Contains(defDbObjCat.TableNo) == false)
                    continue;
                // Each parent also needs the right itself, so it takes the right on both the
                // movement and the parent for a parent to be returned.
                if (right != TableRights.None && RightsSettings.GetRightSettings().CheckTableRight(right, defDbObjCat.TableNo) == false)
                    continue;
                lResult.Add(defDbObjCat);
            }
            return lResult;
        }
    }
}
