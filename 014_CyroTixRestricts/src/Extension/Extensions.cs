/*
 * Extension methods that build altered copies of a RestrictionSet without touching the source set.
 * Each CloneAndChange method first calls the matching CloneAndRemove method to filter out every
 * option of one kind, such as mandator, parent or template options. It then adds at most one new
 * option of that kind. Getter methods read mandator ids or the parent option back out of a set.
 */
using System.Linq;
using System.Collections.Generic;
using CyroTix.Toolkit.Session;
using CyroTix.Restricts.Option.Impl;
using System;

namespace CyroTix.Restricts.Extension
{
    using CyroTix.Restricts.Option;

    public static class Extensions
    {
        public static RestrictionSet CloneAndRemoveMandatorRestrictions(this RestrictionSet restrictionOptions)
        {
            // A null set gives null here, while the other CloneAndRemove methods always build a
            // new RestrictionSet.
            return restrictionOptions == null ? null : new RestrictionSet(restrictionOptions.Where(r => !(r is MandatorRestrictionOption)).ToList<IRestrictionOption>());
        }

        public static bool HasMandatorRestrictions(this RestrictionSet restrictionOptions)
        {
            // A null set counts as having no mandator restrictions.
            return restrictionOptions == null ? false : restrictionOptions.Count(r => r is MandatorRestrictionOption) > 0;
        }

        public static RestrictionSet CloneAndChangeMandatorRestriction(this RestrictionSet restrictionOptions, int mandatorId)
        {
            // A null source is replaced by an empty set so the removal below returns a set and Add
            // can run on it.
            if (restrictionOptions == null)
                restrictionOptions = new RestrictionSet();

            RestrictionSet ret = CloneAndRemoveMandatorRestrictions(restrictionOptions);
            // A non-positive id only removes mandator restrictions. For example, {Mandator(3),
            // User} with id 5 gives {User, Mandator(5)}, and with id 0 gives {User}.
            if (mandatorId > 0)
                ret.Add(new MandatorRestrictionOption(mandatorId));
            return ret;
        }

        public static RestrictionSet CloneAndChangeMandatorRestriction(this RestrictionSet restrictionOptions, List<int> mandatorIds)
        {
            if (restrictionOptions == null)
                restrictionOptions = new RestrictionSet();

            RestrictionSet ret = CloneAndRemoveMandatorRestrictions(restrictionOptions);
            // Non-positive ids are dropped before a single combined option is built. For example,
            // [0, 4, -1, 7] gives Mandator([4, 7]), and [0] adds nothing. mandatorIds itself must
            // be non-null.
            var mids = mandatorIds.Where(id => id > 0).ToList<int>();
            if (mids.Count > 0)
                ret.Add(new MandatorRestrictionOption(mids));
            return ret;
        }

        /// <summary>
        /// check all mandatorrestriction from restrictionOptions and assemble a list of all mandatorids
        /// </summary>
        public static IList<int> GetMandatorIds(this RestrictionSet restrictionOptions)
        {
            List<int> ret = new List<int>();
            if (restrictionOptions != null)
            {
                List<MandatorRestrictionOption> mrestrictionOptions = restrictionOptions.Where(r => r is MandatorRestrictionOption)
                                                                                        .Select(r => r as MandatorRestrictionOption)
                                                                                        .ToList<MandatorRestrictionOption>();
                // The Where runs lazily while ret is filled, so an id already added is skipped,
                // whether it repeats inside one option or across several. For example, options [2,
                // 3] and [3, 5] give [2, 3, 5] in first-seen order. A null set gives an empty
                // list.
                foreach (int id in mrestrictionOptions.SelectMany(r => r.MandatorIds, (r, id) => new { r, id }).Where(f => !ret.Contains(f.id)).Select(f => f.id))
                {
                    ret.Add(id);
                }
            }
            return ret;
        }

        public static RestrictionSet CloneAndRemoveUserRestrictions(this RestrictionSet restrictionOptions)
        {
            return new RestrictionSet(restrictionOptions == null ? null : restrictionOptions.Where(r => !(r is UserRestrictionOption)).ToList<IRestrictionOption>());
        }

        public static RestrictionSet CloneAndRemoveParentOption(this RestrictionSet restrictionOptions)
        {
            return new RestrictionSet(restrictionOptions == null ? null : restrictionOptions.Where(r => !(r is CyroTix.Restricts.Option.Impl.ParentOption)).ToList<IRestrictionOption>());
        }

        public static RestrictionSet CloneAndChangeParentOption(this RestrictionSet restrictionOptions, int parentDefno, int transDefno)
        {
            // Wraps the single parent defno in a one-item list and uses the list overload.
            return CloneAndChangeParentOption(restrictionOptions, new List<int> { parentDefno }, transDefno);
        }

        public static RestrictionSet CloneAndChangeParentOption(this RestrictionSet restrictionOptions, List<int> parentDefnos, int transDefno)
        {
            if (restrictionOptions == null)
                restrictionOptions = new RestrictionSet();

            RestrictionSet ret = CloneAndRemoveParentOption(restrictionOptions);
            // An empty list only removes the existing ParentOption. A null list throws on Count.
            if (parentDefnos.Count > 0)
                ret.Add(new CyroTix.Restricts.Option.Impl.ParentOption(parentDefnos, transDefno));
            return ret;
        }

        public static CyroTix.Restricts.Option.Impl.ParentOption GetParentOption(this RestrictionSet restrictionOptions)
        {
            // Returns the first ParentOption found, or null when there is none or the set is null.
            return restrictionOptions == null ? null : restrictionOptions.OfType<CyroTix.Restricts.Option.Impl.ParentOption>().FirstOrDefault();
        }

        public static RestrictionSet CloneAndRemoveTemplateRestrictionOption(this RestrictionSet restrictionOptions)
        {
            return new RestrictionSet(restrictionOptions == null ? null : restrictionOptions.Where(r => !(r is TemplateRestrictionOption)).ToList<IRestrictionOption>());
        }

        public static RestrictionSet CloneAndChangeTemplateRestrictionOption(this RestrictionSet restrictionOptions, bool showTemplates)
        {
            if (restrictionOptions == null)
                restrictionOptions = new RestrictionSet();

            RestrictionSet ret = CloneAndRemoveTemplateRestrictionOption(restrictionOptions);
            // A TemplateRestrictionOption is always added, even for false, so the result states
            // the template setting explicitly.
            ret.Add(new TemplateRestrictionOption(showTemplates));
            return ret;
        }
    }
}
