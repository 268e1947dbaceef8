/*
 * Keeps two process-wide caches, each behind its own ReaderWriterLockSlim: stored method return
 * values keyed by CallableCacheKey, and the CacheAttribute found by reflection for each type and
 * method name. Callers ask IsCacheMethod or ResolveCacheAttriute whether a method is cached, then
 * use InsertCacheValue and RetrieveCacheValue for the values. The clear methods drop matching
 * entries while holding the write lock, and only after the lock is released do they raise OnReset.
 * The two locks are never held at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Threading;

namespace CyroTix.Server.Network.Lib.Callable
{
    public static class CallableCache
    {
        /// <summary>
        /// Raised after each clear with the cleared type and method name; a full clear passes null
        /// for both.
        /// </summary>
        public static event CacheResetDelegate OnReset;

        /// <summary>
        /// Keyed by "AssemblyQualifiedName|methodName"; a null value records that the method was
        /// found but has no CacheAttribute.
        /// </summary>
        private static readonly Dictionary<string, CacheAttribute> MethodCache = new Dictionary<string, CacheAttribute>();
        private static readonly ReaderWriterLockSlim MethodCacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Equality and hashing of the keys come from CallableCacheKey, so two calls share an entry
        /// only when their method, security fields and arguments all compare equal.
        /// </summary>
        private static readonly Dictionary<CallableCacheKey, MethodReturnValue> MethodReturnCache = new Dictionary<CallableCacheKey, MethodReturnValue>();
        private static readonly ReaderWriterLockSlim MethodReturnCacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Once the return-value cache holds more than this many entries, the next insert empties
        /// it before adding its own item.
        /// </summary>
        public const int OverFlowLimit = 1000000;

        public static int Count
        {
            get
            {
                using( new ReadOnlyLock(MethodReturnCacheLock) )
                {
                    return MethodReturnCache.Count;
                }
            }
        }

        /// <summary>
        /// Counts successful lookups in RetrieveCacheValue only; misses do not increment it.
        /// </summary>
        private static long _retrieveCounter = 0;
        public static long RetrieveCounter
        {
            get { return Interlocked.Read( ref _retrieveCounter ); }
            // Any assignment resets the counter to zero, whatever value is assigned.
            set { Interlocked.Exchange( ref _retrieveCounter, 0 ); }
        }

        public static void ClearCache( Type interfaceType )
        {
            using (new WriteLock(MethodReturnCacheLock))
            {
                // Matches only keys whose declaring type is exactly this type. The keys are copied
                // with ToList first, because removing from a Dictionary while enumerating its Keys
                // throws.
                foreach (var k in MethodReturnCache.Keys.Where(k => k.MethodBase == interfaceType).ToList())
                {
                    MethodReturnCache.Remove(k);
                }
            }
            InvokeCacheReset(interfaceType);
        }

        internal static void ClearCache( )
        {
            using (new WriteLock(MethodReturnCacheLock))
            {
                MethodReturnCache.Clear();
            }
            InvokeCacheReset();
        }

        public static void ClearCache( Type interfaceType, string methodName )
        {
            using (new WriteLock(MethodReturnCacheLock))
            {
                // Method names are matched case-insensitively through ToLower, while the type must
                // match exactly.
                foreach (var k in MethodReturnCache.Keys.Where(k => k.MethodBase == interfaceType && k.MethodName.ToLower() == methodName.ToLower()).ToList())
                {
                    MethodReturnCache.Remove(k);
                }
            }
            InvokeCacheReset(interfaceType, methodName);
        }

        public static void ClearAll()
        {
            using (new WriteLock(MethodReturnCacheLock))
            {
                MethodReturnCache.Clear();
            }
            // The return-value lock is released before the method lock is taken, so the two locks
            // are never held together.
            using (new WriteLock(MethodCacheLock))
            {
                MethodCache.Clear();
            }
            InvokeCacheReset();
        }

        public static bool InsertCacheValue(CallableCacheKey key, MethodReturnValue msg)
        {
            using( new WriteLock( MethodReturnCacheLock ) )
            {
                // Example: at 1,000,001 entries the check is true, the whole cache is cleared, and
                // after this insert it holds a single entry.
                if (MethodReturnCache.Count > OverFlowLimit )
                {
                    LogWrapper.Write($"overflow limit in callable cache reached (more than {OverFlowLimit} items in cache)" );
                    MethodReturnCache.Clear();
                }
                // The indexer overwrites any existing value for an equal key instead of throwing.
                MethodReturnCache[key] = msg;
                return true;
            }
        }

        public static MethodReturnValue RetrieveCacheValue( CallableCacheKey key )
        {
            // The write lock is taken even for a lookup, so retrievals also exclude one another.
            using( new WriteLock( MethodReturnCacheLock ) )
            {
                if( !MethodReturnCache.TryGetValue( key, out var result ) )
                {
                    return null;
                }
                Interlocked.Increment( ref _retrieveCounter );
                return result;
            }
        }

        public static CacheAttribute IsCacheMethod(CallableCacheMethodKey key)
        {
            return ResolveCacheAttriute(key.MethodBase, key.MethodName );
        }

        public static CacheAttribute ResolveCacheAttriute(Type target, string methodName)
        {
            // The assembly-qualified name keeps types with the same full name in different
            // assemblies apart.
            var cacheKey = target.AssemblyQualifiedName + "|" + methodName;
            CacheAttribute result;
            using (new ReadOnlyLock(MethodCacheLock))
            {
                CacheAttribute cacheResult;
                // TryGetValue also succeeds for a stored null, so a method known to lack the
                // attribute returns null without reflecting again.
                if ( MethodCache.TryGetValue( cacheKey, out cacheResult ) )
                {
                    return cacheResult;
                }
            }
            
            // Methods declared on the type and on its base interfaces are searched; among overloads,
            // one carrying the CacheAttribute is preferred.
            var typeInfo = target.GetTypeInfo();
            // OrderBy is a stable sort, so among methods that all carry or all lack the attribute,
            // those declared on the type come before those from its interfaces. GetDeclaredMethods
            // does not return members inherited from base classes.
            var method = typeInfo.GetDeclaredMethods(methodName)
                .Concat(typeInfo.ImplementedInterfaces.SelectMany(i => i.GetTypeInfo().GetDeclaredMethods(methodName)))
                .OrderBy(m => m.GetCustomAttributes(typeof(CacheAttribute)).Any() ? 0 : 1)
                .FirstOrDefault();
            // When no method has this name, nothing is stored, so every later call repeats the
            // reflection.
            if (method == null)
            {
                return null;
            }
            result = (CacheAttribute) method.GetCustomAttributes( typeof(CacheAttribute) ).FirstOrDefault();
            if (result != null)
            {
                // The reflection ran outside any lock, so two threads may resolve the same method
                // at once; both write the same entry, and the later write replaces the earlier.
                using( new WriteLock( MethodCacheLock ) )
                {
                    MethodCache[cacheKey] = result;
                }
            }
            else
            {
                using (new WriteLock(MethodCacheLock))
                {
                    MethodCache[cacheKey] = null;
                }
                return null;
            }
            return result;
        }

        /// <summary>
        /// Handler exceptions are swallowed so that a clear never fails after the data is gone. A
        /// throwing handler still stops the handlers after it in the multicast list.
        /// </summary>
        private static void InvokeCacheReset( Type interfaceType = null, string method = null)
        {
            try
            {
                OnReset?.Invoke(interfaceType, method);
            }
            catch
            {
                // ignored
            }
        }
    }
}
