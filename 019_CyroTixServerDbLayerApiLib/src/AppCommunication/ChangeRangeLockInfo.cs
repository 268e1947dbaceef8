/*
 * Serializable data holder that pairs a change range's Guid with the state-table keys of the
 * records locked for it.
 */
using System;
using CyroTix.Framework.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    [LanronoSerializable]
    public class ChangeRangeLockInfo
    {
        public Guid ChangeRangeId;
        public StateTableKey[] LockedRecords;
    }
}
