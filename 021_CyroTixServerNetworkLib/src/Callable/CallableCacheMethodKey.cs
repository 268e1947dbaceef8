/*
 * Identifies a method that may be cached by its declaring type, its name and its
 * CacheSecurityTokenBehavior. It serves as the method lookup key for CallableCache.IsCacheMethod
 * and as the base class of CallableCacheKey. Equality is defined as CompareTo returning zero.
 * Ordering goes by behavior, then method name, then the type's full name, all compared ordinally.
 */
using System;
using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.Network.Lib.Callable
{
    [System.Diagnostics.DebuggerDisplay("CallableCacheMethodKey: {MethodName}")]
    public class CallableCacheMethodKey : IComparable
    {
        public CallableCacheMethodKey(CacheSecurityTokenBehavior securityTokenBehavior, Type methodBase, string methodName)
        {
            if (methodBase == null)
            {
                // Both the type and the name are required, because GetHashCode and CompareTo use
                // them without null checks.
                throw new ArgumentException( "may never be null", nameof(methodBase) );
            }
            if( methodName == null )
            {
                throw new ArgumentException( "may never be null", nameof(methodName) );
            }

            MethodBase = methodBase;
            MethodName = methodName;
            SecurityTokenBehavior = securityTokenBehavior;
        }

        public string MethodName { get; }
        public Type MethodBase { get; }
        public CacheSecurityTokenBehavior SecurityTokenBehavior { get; }

        public override bool Equals(object obj)
        {
            var methodBaseObj = obj as CallableCacheMethodKey;
            if (methodBaseObj == null)
            {
                return false;
            }
            return CompareTo(methodBaseObj) == 0;
        }

        public override int GetHashCode()
        {
            // XOR of the name hash, the type hash and the behavior's integer value.
            return MethodName.GetHashCode() ^ MethodBase.GetHashCode() ^ (int)SecurityTokenBehavior;
        }

        public virtual int CompareTo(object obj)
        {
            if (!(obj is CallableCacheMethodKey methodBaseObj))
            {
                // Comparing with an object of any other type throws instead of returning an order.
                throw new Exception("Unable to compare CallableCacheKey to Object");
            }
            return CompareTo(methodBaseObj);
        }

        private int CompareTo(CallableCacheMethodKey key)
        {
            var result = SecurityTokenBehavior.CompareTo(key.SecurityTokenBehavior);
            if (result != 0)
            {
                return result;
            }
            // The other key's value is the first argument here, so the sign is the reverse of this
            // key's own order; only zero is relied on for equality.
            result = String.Compare(key.MethodName, MethodName, StringComparison.Ordinal);
            if (result != 0)
            {
                return result;
            }
            result = String.Compare(key.MethodBase.FullName, MethodBase.FullName, StringComparison.Ordinal);
            if (result == 0)
            {
                return 0;
            }
            return result;
        }
    }
}
