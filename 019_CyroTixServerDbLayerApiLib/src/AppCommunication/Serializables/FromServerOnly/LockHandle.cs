/*
 * Identifies a lock by the Guid of its owner and a priority. Two handles are equal only when both
 * parts match, and the == and != operators go through Equals. Sorting orders by owner first and
 * then by priority.
 */
using System;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    [Serializable]
    public class LockHandle : IComparable<LockHandle>
    {
        public readonly Guid Owner;
        
        public readonly LockPriority Priority;

        internal LockHandle(LockPriority priority, Guid owner)
        {
            Owner = owner;
            Priority = priority;
        }

        public override bool Equals(object obj)
        {
            var lh = obj as LockHandle;
            return lh != null && Owner == lh.Owner && Priority == lh.Priority;
        }
        public static bool operator ==(LockHandle lh1, LockHandle lh2)
        {
            // Two null handles compare equal, and a null handle never equals a non-null one.
            if ((object)lh1 == null)
                return (object)lh2 == null;
            return lh1.Equals(lh2);
        }
        public static bool operator !=(LockHandle lh1, LockHandle lh2)
        {
            return !(lh1 == lh2);
        }

        public override int GetHashCode()
        {
            return Owner.GetHashCode() ^ Priority.GetHashCode();
        }

        public int CompareTo(LockHandle other)
        {
            // Returning -1 sorts this handle before a null one.
            if (other == null)
                return -1;
            return (Owner.CompareTo(other.Owner) != 0) 
                ? Owner.CompareTo(other.Owner) 
                : Priority.CompareTo(other.Priority);
        }
    }
}
