using System;
using System.Collections.Generic;

namespace CyroTix.Toolkit.Util
{
    /// <summary>
    /// Equality comparer built from an equality function and a hash function.
    /// </summary>
    public class GenericEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;
        private readonly Func<T, int> _hashCode;

        /// <summary>
        /// Creates the comparer; equal items must give equal hash codes.
        /// </summary>
        public GenericEqualityComparer(Func<T, T, bool> equals, Func<T, int> hashCode)
        {
            _equals = equals;
            _hashCode = hashCode;
        }

        /// <inheritdoc />
        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        /// <inheritdoc />
        public int GetHashCode(T obj)
        {
            return _hashCode(obj);
        }
    }
}
