/*
 * Static registry of ServerChangeRange objects, keyed first by the Secret of the SecurityToken on
 * the calling thread and then by change range id. Every read or write of the nested dictionaries
 * happens under one shared lock. The per-token methods throw NullReferenceException before locking
 * when the thread has no token. GetChangeRange creates and registers a range on a miss, and Remove
 * drops a token's group once it is empty. The static constructor removes a token's whole group
 * whenever SecurityTokenManager reports that token removed.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    public static class ChangeRangeManager
    {
        /// <summary>
        /// Guards both the outer and the inner dictionaries, since Dictionary is not safe for
        /// concurrent use.
        /// </summary>
        private static readonly object ChangeRangeLock = new object();

        /// <summary>
        /// Outer key is the token's Secret and inner key is the range's InstanceId, so one caller's
        /// ranges are never found under another caller's token.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<Guid, ServerChangeRange>> ChangeRanges = new Dictionary<Guid, Dictionary<Guid, ServerChangeRange>>();

        /// <summary>
        /// Registering a range whose InstanceId is already present replaces the old entry instead
        /// of throwing.
        /// </summary>
        public static void AddChangeRange(ServerChangeRange changeRange)
        {

            var token = SecurityToken.FromThread();
            if (token == null)
            {
                throw new NullReferenceException("no securityToken found on thread");
            }
            var authenticationToken = token.Secret; // note: the thread-hosted authentication token is the secretkey transported by SecurityTokenHeader

            lock (ChangeRangeLock)
            {
                Dictionary<Guid, ServerChangeRange> authenticationChangeRanges;
                if (ChangeRanges.TryGetValue(authenticationToken, out authenticationChangeRanges))
                {
                    ChangeRanges[authenticationToken][changeRange.InstanceId] = changeRange;
                }
                else
                {
                    ChangeRanges[authenticationToken] = new Dictionary<Guid, ServerChangeRange> { { changeRange.InstanceId, changeRange } };
                }
            }
        }
        /// <summary>
        /// Never returns null: on a miss it creates a range with a null first argument, the given
        /// session, LockPriority.Print and false, sets InstanceId to the requested id and registers
        /// it. Later calls with that id return the same instance.
        /// </summary>
        public static ServerChangeRange GetChangeRange(Guid changeRangeId, Util.IApiSession session = null)
        {
            var token = SecurityToken.FromThread();
            if (token == null)
            {
                throw new NullReferenceException("no securityToken found on thread");
            }
            var authenticationToken = token.Secret; // note: the thread-hosted authentication token is the secretkey transported by SecurityTokenHeader

            lock (ChangeRangeLock)
            {
                Dictionary<Guid, ServerChangeRange> authenticationChangeRanges;
                if (ChangeRanges.TryGetValue(authenticationToken, out authenticationChangeRanges))
                {
                    ServerChangeRange changeRange;
                    if (authenticationChangeRanges.TryGetValue(changeRangeId, out changeRange))
                    {
                        return changeRange;
                    }
                    changeRange = new ServerChangeRange(null, session, LockPriority.Print, false) { InstanceId = changeRangeId };
                    // Add cannot hit a duplicate here, because the lookup just failed under the
                    // same lock.
                    ChangeRanges[authenticationToken].Add(changeRange.InstanceId, changeRange);
                    return changeRange;
                }
                var newChangeRange = new ServerChangeRange(null, session, LockPriority.Print, false) { InstanceId = changeRangeId };
                ChangeRanges[authenticationToken] = new Dictionary<Guid, ServerChangeRange> { { newChangeRange.InstanceId, newChangeRange } };
                return newChangeRange;
            }
        }
        /// <summary>
        /// Does nothing when the token or the id is not registered.
        /// </summary>
        public static void Remove(Guid changeRangeId)
        {
            var token = SecurityToken.FromThread();
            if (token == null)
            {
                throw new NullReferenceException("no securityToken found on thread");
            }
            var authenticationToken = token.Secret; // note: the thread-hosted authentication token is the secretkey transported by SecurityTokenHeader

            lock(ChangeRangeLock)
            {
                Dictionary<Guid, ServerChangeRange> authenticationChangeRanges;
                if (!ChangeRanges.TryGetValue(authenticationToken, out authenticationChangeRanges))
                {
                    return;
                }
                if (!authenticationChangeRanges.ContainsKey(changeRangeId))
                {
                    return;
                }
                authenticationChangeRanges.Remove(changeRangeId);
                // Removing the emptied group stops the outer dictionary from keeping one empty
                // entry per token that has been used.
                if (authenticationChangeRanges.Count == 0)
                {
                    // no more changeranges for this authorization token
                    ChangeRanges.Remove(authenticationToken);
                }
            }
        }

        /// <summary>
        /// An explicit token is used when one is given, so the OnTokenRemoved handler can clear
        /// ranges without a token on the thread; removing an unknown token does nothing.
        /// </summary>
        public static void RemoveAllChangeRanges(SecurityToken token = null)
        {
            token = token ?? SecurityToken.FromThread();
            if (token == null)
            {
                throw new NullReferenceException("no securityToken found on thread");
            }
            var authenticationToken = token.Secret; // note: the thread-hosted authentication token is the secretkey transported by SecurityTokenHeader
            lock (ChangeRangeLock)
            {
                ChangeRanges.Remove(authenticationToken);
            }
        }

        /// <summary>
        /// Runs once, when the class is first used, and from then on clears a token's ranges each
        /// time OnTokenRemoved fires.
        /// </summary>
        static ChangeRangeManager()
        {
            SecurityTokenManager.OnTokenRemoved += (_, token) =>
            {
                RemoveAllChangeRanges(token);
            };
        }
        /// <summary>
        /// Counts ranges across all tokens, so it needs no token on the thread.
        /// </summary>
        public static int TotalCount
        {
            get
            {
                lock (ChangeRangeLock)
                {
                    var result = 0;
                    foreach (var changeRanges in ChangeRanges)
                    {
                        result += changeRanges.Value.Count;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Counts only the calling token's ranges and returns 0 when that token has none
        /// registered.
        /// </summary>
        public static int SessionCount
        {
            get
            {
                var token = SecurityToken.FromThread();
                if (token == null)
                {
                    throw new NullReferenceException("no securityToken found on thread");
                }
                var authenticationToken = token.Secret; // note: the thread-hosted authentication token is the secretkey transported by SecurityTokenHeader

                lock (ChangeRangeLock)
                {
                    Dictionary<Guid, ServerChangeRange> authenticationChangeRanges;
                    if (ChangeRanges.TryGetValue(authenticationToken, out authenticationChangeRanges))
                    {
                        return authenticationChangeRanges.Count;
                    }
                    return 0;
                }
            }
        }
    }
}
