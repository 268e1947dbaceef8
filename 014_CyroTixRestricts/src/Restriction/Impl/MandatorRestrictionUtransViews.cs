/*
 * Builds a restriction whose filter requires both the Parent and the Child origin of field 550 to
 * equal the same mandator id, or 0 in non-mandator mode. CreateActiveRestrictions keeps the
 * MandatorRestrictionOption entries of the options. If any remain and a requested table is a
 * target, it returns one new instance that carries the filter; otherwise it returns an empty list.
 */
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Toolkit.Session;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Restricts.Restriction.Impl
{
    public class MandatorRestrictionUtransViews : RestrictionAdapter
    {
        /// <summary>
        /// Chooses between matching 0 on both ends and matching the positive ids from the options.
        /// </summary>
        private bool _nonMandator;

        public MandatorRestrictionUtransViews(bool nonMandator)
        {
            _nonMandator = nonMandator;
            Ident = (NodeIdent)608;
            Type = NodeType.Expression;
            RestrictionTarget = new DefDbWorldUtransViewsRestrictionTarget(nonMandator);
        }

        public override string ToString()
        {
            return "MandatorRestrictionUtransViews";
        }

        /// <summary>
        /// Example: ids {2, 7} give (P = 2 AND C = 2) OR (P = 7 AND C = 7). In non-mandator mode
        /// the ids are ignored and only (P = 0 AND C = 0) results.
        /// </summary>
        private FilterOperationAdapter CreateFilter(RestrictionSet options)
        {
            if (options == null)
                return null;
            FilterOperationAdapter result = null;
            if (_nonMandator)
                result = CreateOneFilter(0);
            else
                foreach (int mandatorId in options.OfType<MandatorRestrictionOption>().SelectMany(opts => opts.MandatorIds).Where(id => id > 0))
                {
                    var comp = CreateOneFilter(mandatorId);
                    result = result == null ? comp : new FilterOrOperation(result, comp);
                }
            return result;
        }

        private FilterOperationAdapter CreateOneFilter(int id)
        {
            var comp1 = new FilterCompareOperation(
                new FilterFieldOperand(0, 550, UTransFieldOrigin.Parent),
                CompareOperators.Equal, new FilterLiteralOperand(id));
            var comp2 = new FilterCompareOperation(
                new FilterFieldOperand(0, 550, UTransFieldOrigin.Child),
                CompareOperators.Equal, new FilterLiteralOperand(id));
            // Both ends must match the same id, so a link between two different mandators matches
            // no single id.
            return new FilterAndOperation(comp1, comp2);
        }

        public override IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options)
        {
            var lResult = new List<MandatorRestrictionUtransViews>();
            var nonMandatorOptions = new RestrictionSet(options.OfType<MandatorRestrictionOption>().ToList());
            // Even in non-mandator mode, where the ids are ignored, at least one
            // MandatorRestrictionOption must be present for a filter to be built.
            if (nonMandatorOptions.Any() && tblList.Any(IsRestrictionTarget))
            {
                var nonMandatorFilter = CreateFilter(nonMandatorOptions);
                if (nonMandatorFilter != null)
                    lResult.Add(new MandatorRestrictionUtransViews(_nonMandator){Filter = nonMandatorFilter});
            }
            return lResult;
        }
    }
}
