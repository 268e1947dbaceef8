/*
 * Carries a set of mandator ids as a restriction option. The single-id constructor wraps its id in
 * a one-element array, and ToString joins the ids with "; ", so ids 2 and 5 read
 * "MandatorRestrictionOption: 2; 5".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Option.Impl
{
    [Serializable]
    public sealed class MandatorRestrictionOption : IRestrictionOption
    {
        public MandatorRestrictionOption(int mandatorId) : this(new[] {mandatorId})
        {
        }

        public MandatorRestrictionOption(IEnumerable<int> mandatorIds)
        {
            // A null sequence leaves MandatorIds null rather than empty.
            if (mandatorIds == null) return;
            MandatorIds = mandatorIds.ToArray();
        }

        public int[] MandatorIds { get; }

        public override bool Equals(object obj)
        {
            var option = obj as MandatorRestrictionOption;

            if (option != null && option.MandatorIds == MandatorIds)
                return true;

            return false;
        }

        public override int GetHashCode() => MandatorIds.GetHashCode();

        public override string ToString()
        {
            string ids = string.Join("; ", MandatorIds);
            return string.Format("MandatorRestrictionOption: {0}", ids);
        }

        public string Description => ToString();
    }
}
