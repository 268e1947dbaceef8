/*
 * Expands template options into per-table UserRestrictions. CreateActiveRestrictions does nothing
 * unless the options hold at least one TemplateRestrictionOption. It then builds a filter over the
 * fields named by FilterFids for each requested table that the template target accepts. For each
 * requested utrans view it builds such filters for the view's child and parent tables and copies
 * them onto the view with Child or Parent field origin. The list of target tables is computed once
 * per instance and cached.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Restriction.Impl
{
    public class TemplateRestriction : RestrictionAdapter
    {
        private List<DefDb> _targetTables;

        public TemplateRestriction()
        {
            Ident = NodeIdent.TemplateRestriction;
            Type = NodeType.Expression;
            RestrictionTarget = new DefDbWorldTemplateRestrictionTarget();
        }

        /// <summary>
        /// Filled from the whole world on first use and cached, so later calls don't consult the
        /// world again.
        /// </summary>
        private IEnumerable<DefDb> TargetTables => _targetTables ?? (_targetTables = DefDbWorld.CreateDefDbWorld().Tables.Where(t => IsRestrictionTarget(t.Value.DbTable)).Select(t => t.Value).ToList());

        public override string ToString() => "TemplateRestriction";

        private FilterOperationAdapter CreateFilter(DefDb table, IEnumerable<TemplateRestrictionOption> templateOptions)
        {
            if (templateOptions == null) return null;

            FilterOperationAdapter f = null;

            // fids are the field numbers the template target picks for this table; when there are
            // none, f stays null and the table gets no filter.
            var fids = ((DefDbWorldTemplateRestrictionTarget)RestrictionTarget).FilterFids(table);

            foreach (var r in templateOptions)
                foreach (var x in fids)
                {
                    FilterOperationAdapter ff;
                    // Example: one option with ShowTemplates false and fields 5 and 6 gives (5 = 0
                    // OR 5 IS NULL) AND (6 = 0 OR 6 IS NULL); with true it gives 5 = 1 AND 6 = 1.
                    if (r.ShowTemplates)
                        ff = new FilterCompareOperation(new FilterFieldOperand(table.TableNo, (int)x, UTransFieldOrigin.Current), CompareOperators.Equal, new FilterLiteralOperand(1));
                    else
                        ff = new FilterOrOperation(new FilterCompareOperation(new FilterFieldOperand(table.TableNo, (int)x, UTransFieldOrigin.Current), CompareOperators.Equal, new FilterLiteralOperand(0)),
                                                            new FilterCompareOperation(new FilterFieldOperand(table.TableNo, (int)x, UTransFieldOrigin.Current), CompareOperators.IsNull, new FilterLiteralOperand((string)null)), 1, 1);
                    // Terms from all options and all fields are joined by AND in loop order.
                    f = f == null ? ff : new FilterAndOperation(f, ff);
                }

            return f;
        }

        public override IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options)
        {
            var restrictions = new List<UserRestriction>();

            var templateOptions = options.OfType<TemplateRestrictionOption>().ToList();
            if (templateOptions.Count == 0) return restrictions;

            var tables = TargetTables.Where(t => tblList.Contains(t.DbTable));

            // Filter may be null here when the table has no fields from FilterFids;
            // RestrictionManager skips such restrictions.
            restrictions.AddRange(tables.Select(defDb => new UserRestriction
                                          {
                                              RestrictionTarget = new DbTableRestrictionTarget(defDb.DbTable),
                                              Filter = CreateFilter(defDb, templateOptions)
                                          }));

            var dvt = new DefDbWorldUtransViewsRestrictionTarget(null);
            var world = DefDbWorld.CreateDefDbWorld();
            foreach (var tab in tblList.Where(tab => dvt.IsTarget(tab)))
            {
                var utrans = world.UtransViewsByName(tab);
                var trans = utrans.Child;

                // zugehöriges Mapping
                var f = CreateFilter(trans, templateOptions);
                // Unlike the table pass, null filters are dropped here before copying, since Copy
                // is called on f.
                if (f != null)
                    restrictions.Add(new UserRestriction
                    {
                        RestrictionTarget = new DbTableRestrictionTarget(utrans.DbTable),
                        Filter = f.Copy(false, utrans, UTransFieldOrigin.Child, false),
                    });

                // zugehöriger Parent
                f = CreateFilter(utrans.Parent, templateOptions);
                if (f != null)
                    restrictions.Add(new UserRestriction
                    {
                        RestrictionTarget = new DbTableRestrictionTarget(utrans.DbTable),
                        Filter = f.Copy(false, utrans, UTransFieldOrigin.Parent, false),
                    });
            }

            return restrictions;
        }
    }
}
