using System;
using System.Collections.Generic;
using CyroTix.Framework.Session;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Set of restriction options (mandator, user, parent, template ...) that apply to the data access of a session.
    /// </summary>
    [Serializable]
    public class RestrictionSet : List<IRestrictionOption>
    {
        /// <summary>
        /// Payload key under which an overwritten set is kept on the security token.
        /// </summary>
        private const string OverwriteKey = "CyroTix.Toolkit.Session.RestrictionSet.Overwrite";

        /// <summary>
        /// Creates an empty set.
        /// </summary>
        public RestrictionSet()
        {
        }

        /// <summary>
        /// Creates a set with the given options; null gives an empty set.
        /// </summary>
        public RestrictionSet(IEnumerable<IRestrictionOption> options)
        {
            if (options != null)
                AddRange(options);
        }

        /// <summary>
        /// Returns the restriction options of the session: a set written by <see cref="OverwriteRestrictions"/>
        /// if there is one, else the set of the session's <see cref="RightsSettings"/>. Null without token or settings.
        /// </summary>
        public static RestrictionSet GetRestrictionOptions(SecurityToken token)
        {
            if (token == null)
                return null;

            var overwritten = token.GetPayload(PayloadTypes.Session, OverwriteKey) as RestrictionSet;
            if (overwritten != null)
                return overwritten;

            return RightsSettings.GetRightSettings(token)?.RestrictionSet;
        }

        /// <summary>
        /// Replaces the restriction options of the session until <see cref="ResetRestrictions"/> is called.
        /// </summary>
        public static void OverwriteRestrictions(SecurityToken token, RestrictionSet restrictions)
        {
            if (token == null)
                return;

            if (restrictions == null)
                token.RemovePayload(PayloadTypes.Session, OverwriteKey);
            else
                token.SetPayload(PayloadTypes.Session, OverwriteKey, restrictions);
        }

        /// <summary>
        /// Drops an overwritten set, so the session's own restriction options apply again.
        /// </summary>
        public static void ResetRestrictions(SecurityToken token)
        {
            token?.RemovePayload(PayloadTypes.Session, OverwriteKey);
        }
    }

    /// <summary>
    /// Restriction access on the security token.
    /// </summary>
    public static class RestrictionSetExtensions
    {
        /// <summary>
        /// Returns the restriction options that apply to the token's session.
        /// </summary>
        public static RestrictionSet GetRestrictionOptions(this SecurityToken token)
        {
            return RestrictionSet.GetRestrictionOptions(token);
        }
    }
}
