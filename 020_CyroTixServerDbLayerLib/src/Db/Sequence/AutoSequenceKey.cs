/*
 * Identifies one sequence counter by client, table, field, install and number mask, so
 * AutoSequencer keeps a separate running number for each combination. Equality and hashing both go
 * through the field-by-field ordering in CompareTo. The install id is taken from the calling
 * thread's security token when the key is built, so keys built under different install ids never
 * compare equal.
 */
using System;
using CyroTix.Framework.Session;

namespace CyroTix.Server.DbLayer.Lib.Db.Sequence
{
    internal sealed class AutoSequenceKey : IComparable
    {
        internal AutoSequenceKey(int clientId, int tblNo, int fId, AutoSequenceMask mask)
        {
            ClientId = clientId;
            Table = tblNo;
            FId = fId;
            Mask = mask;

            // Null when the thread has no token; CompareOrdinal then orders a null install id
            // before any non-null one.
            var threadToken = SecurityToken.FromThread();
            InstallId = threadToken?.InstallId;
        }

        public int Table { get; }
        public int FId { get; }
        public string InstallId { get; }
        public int ClientId { get; }
        public AutoSequenceMask Mask { get; }

        public int CompareTo(object obj)
        {
            if (obj is AutoSequenceKey f)
            {
                int result = ClientId.CompareTo(f.ClientId);
                if (result != 0) return result;
                result = FId.CompareTo(f.FId);
                if (result != 0) return result;
                result = Table.CompareTo(f.Table);
                if (result != 0) return result;
                result = String.CompareOrdinal(InstallId, f.InstallId);
                if (result != 0) return result;
                result = (Mask == null?(f.Mask != null? 1 : 0) : Mask.CompareTo(f.Mask));
                if (result != 0) return result;
                return 0;
            }
            return 1;
        }

        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return (InstallId?.GetHashCode()??0) ^ Table ^ ClientId ^ FId ^ (Mask?.GetHashCode()??0);
        }
    }
}
