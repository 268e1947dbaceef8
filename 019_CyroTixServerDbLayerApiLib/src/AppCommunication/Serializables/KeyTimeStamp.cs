using System;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    /// <summary>
    /// A timestamp with a real point of time and the TableNo. Used as a parameter in a GetDataRange
    /// call on the server. The server will examine each read access on a restrict and sets
    /// the value on it, if the target is a KeyRangeRestrict-Type
    /// </summary>
    [Serializable] public class KeyTimeStamp
    {
        public StateTableKey Key { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// The timestamp is read once, through changeRange and session, at construction. Later
        /// changes to the record do not update it.
        /// </summary>
        public KeyTimeStamp(IRecord record, ChangeRangeAdapter changeRange, IApiSession session = null)
        {
            Key = record.Key;
            TimeStamp = record.GetTimeStamp(changeRange, session);
        }
    }
}
