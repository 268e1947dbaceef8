/*
 * Builds filters that restrict rows of the requested tables by comparing field 550 with mandator
 * ids, or only with 0 when NonMandator is set. CreateActiveRestrictions is the entry point. It
 * first turns the MandatorRestrictionOption entries of the options into a copy of this restriction
 * that carries the filter. It then adds whatever MandatorRestrictionUtransViews yields in the same
 * mode. In mandator mode it also adds ParentRestriction instances for movement tables tied to a
 * parent option, or, for a single movement table, tied to all of its objects and catalogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Restriction.Impl
{
    public class MandatorRestriction : RestrictionAdapter
    {
        /// <summary>
        /// Switches the class into non-mandator mode, in which the filter matches only 0 and no
        /// parent restrictions are built; NonMandatorRestriction sets it after this constructor has
        /// run.
        /// </summary>
        protected bool NonMandator;
        private readonly string _installId;
        ///<summary>
        ///ctor
        ///</summary>
        public MandatorRestriction(string installId)
        {
            Ident = (NodeIdent)606;
            Type = NodeType.Expression;
            // Built with false here; NonMandatorRestriction replaces it with a target built with
            // true.
            RestrictionTarget = new DefDbWorldRestrictionTarget(false);
            _installId = installId;
        }

        public override string ToString()
        {
            return "MandatorRestriction";
        }

        /// <summary>
        /// Returns null for null options, and also when no branch adds a comparison. Example: ids
        /// {3, 0, 5} with ShowGlobalData true give (550 = 0 OR 550 = 3) OR 550 = 5. With
        /// ShowGlobalData false the same ids give 550 = 3 OR 550 = 5.
        /// </summary>
        private FilterOperationAdapter CreateFilter(RestrictionSet options)
        {
            if (options == null)
                return null;
            FilterOperationAdapter result = null;
            // In non-mandator mode this 0 comparison is the whole filter, whatever the options
            // hold.
            if (NonMandator || ShowGlobalData(_installId))
                result = new FilterCompareOperation(new FilterFieldOperand(0, 550, UTransFieldOrigin.Current), CompareOperators.Equal, new FilterLiteralOperand(0));
            // Only positive ids are ORed onto the filter, so 0 and negative ids are dropped.
            if (NonMandator == false)
                foreach (int mandatorId in options.OfType<MandatorRestrictionOption>().SelectMany(opts => opts.MandatorIds).Where(id => id > 0))
                {
                    var comp = new FilterCompareOperation(new FilterFieldOperand(0, 550, UTransFieldOrigin.Current), CompareOperators.Equal, new FilterLiteralOperand(mandatorId));
                    result = result == null ? comp : new FilterOrOperation(result, comp);
                }
            return result;
        }

        public override IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options)
        {
            var lResult = new List<RestrictionAdapter>();
            // Only the MandatorRestrictionOption entries are kept; options and tblList must not be
            // null, because both are enumerated directly.
            var nonMandatorOptions = new RestrictionSet(options.OfType<MandatorRestrictionOption>().ToList());
            if (nonMandatorOptions.Any() && tblList.Any(IsRestrictionTarget))
            {
                var nonMandatorFilter = CreateFilter(nonMandatorOptions);
                if (nonMandatorFilter != null)
                {
                    // A new instance of the same kind carries the filter, so the instance this
                    // method is called on is never returned itself.
                    lResult.Add(NonMandator ? (RestrictionAdapter)new NonMandatorRestriction(_installId) { Filter = nonMandatorFilter } : new MandatorRestriction(_installId) { Filter = nonMandatorFilter });
                }
            }
            // Added in both modes, after the table restriction.
            var mandatorRestrictionUtransViews = new MandatorRestrictionUtransViews(NonMandator);
            lResult.AddRange(mandatorRestrictionUtransViews.CreateActiveRestrictions(tblList, options));
            if(NonMandator)
                return lResult;
            var defDbWorld = DefLib.Access.Db.DefDbWorld.CreateDefDbWorld();
            // Each parent definition number that is missing from the tables, or that is not a
            // DefDbObjCat, is skipped, so gzok can stay empty even when the option lists numbers.
            var gz = options.GetParentOption();
            var gzok = new List<DefLib.Access.Db.Impl.DefDbObjCat>();
            if (gz != null && gz.ParentDefnos != null && gz.ParentDefnos.Length > 0)
                foreach (var defno in gz.ParentDefnos.Where(parentDefno => defDbWorld.Tables.ContainsKey(parentDefno)))
                {
                    var oc = defDbWorld.Tables[defno] as DefLib.Access.Db.Impl.DefDbObjCat;
                    if (oc != null)
                        gzok.Add(oc);
                }
            if (gz != null && gzok.Count > 0)
            {
                foreach (var tablename in tblList)
                {
                    var def = defDbWorld.TablesByName(tablename);
                    // A movement table qualifies when its own number or its mirrored movement's
                    // number equals the option's TransDefno; the ParentRestriction still receives
                    // the option's TransDefno, not the table's number.
                    if (def is DefLib.Access.Db.Impl.DefDbTrans && (def.TableNo == gz.TransDefno || ((DefLib.Access.Db.Impl.DefDbTrans) def).MirroredTrans?.TableNo == gz.TransDefno))
                    {
                        lResult.Add(new ParentRestriction(tablename, gzok, options, gz.TransDefno, _installId));
                    }
                }
            }
            else if (tblList.Length == 1 && nonMandatorOptions.Any() && lResult.Count(r => r is ParentRestriction) == 0)
            {
                // Fallback without a usable parent option: this branch only runs for a single
                // table with mandator options, and it restricts a movement to all of its object
                // and catalog tables.
                var def = defDbWorld.TablesByName(tblList[0]);
                if (def is DefLib.Access.Db.Impl.DefDbTrans)
                {
                    // None skips every table right check.
                    var relapar = ParentRestriction.GetOverAllObjectsAndCatalogsDefDbs(def.TableNo, TableRights.None);
                    lResult.Add(new ParentRestriction(def.DbTable, relapar, options, def.TableNo, _installId));
                }
            }

            return lResult;
        }
    }
}
