/*
 * Compares fields by FId alone: two distinct field objects with the same FId are equal and share a
 * hash code, two nulls are equal, and null never equals a field.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.Db
{
    public class FieldComparer<T> : IEqualityComparer<T> where T : IFieldBase
    {
        public bool Equals(T x, T y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.FId == y.FId;
        }

        public int GetHashCode(T obj)
        {
            return obj.FId;
        }
    }
}
