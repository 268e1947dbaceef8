/*
 * Holds one pending change to a record's count column as a delta, keyed by the record's key and a
 * child table number. ParentTblNo and RecordId read through Key. Delta and Committed stay
 * writable, while Key and ChildTblNo are fixed at construction.
 */
using System;
using System.Diagnostics;
using CyroTix.Framework.Collection;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    /// <summary>
    /// Vorgemerkte Änderung (Delta) an UcTable oder ChildTable eines Datensatzes
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{ParentTblNo} {ChildTblNo} {RecordId}")]
    internal class SpeedupColumnItem
    {
        public readonly StateTableKey Key;
        public readonly int ChildTblNo;
        public int Delta;
        public bool Committed;

        public SpeedupColumnItem()
        {
        }

        public SpeedupColumnItem(StateTableKey key, int childTblNo, int delta)
        {
            Key = key;
            ChildTblNo = childTblNo;
            Delta = delta;
        }

        public int ParentTblNo
        {
            get { return Key.DefDbTableNo; }
        }

        public Guid RecordId
        {
            get { return Key.UniqueId; }
        }

        /// <summary>
        /// A child table number of 0 means the delta applies to the UcTable rather than a child
        /// table.
        /// </summary>
        public bool IsUc
        {
            get { return ChildTblNo == 0; }
        }
    }
}
