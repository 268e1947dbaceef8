/*
 * Immutable description of a lock: its priority, the change range and session unique ids, the user
 * id and a timestamp, all fixed by the constructor and exposed through get-only properties.
 */
using System;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    public sealed class LockResult
    {
        public LockResult(LockPriority lockPriority, Guid changeRangeUniqueId, Guid sessionUniqueId, string userId, DateTime dateTime)
        {
            LockPriority = lockPriority;
            ChangeRangeUniqueId = changeRangeUniqueId;
            SessionUniqueId = sessionUniqueId;
            UserId = userId;
            DateTime = dateTime;
        }

        public Guid SessionUniqueId { get; }
        public Guid ChangeRangeUniqueId { get; }
        public LockPriority LockPriority { get; }
        public string UserId { get; }
        public DateTime DateTime { get; }
    }
}
