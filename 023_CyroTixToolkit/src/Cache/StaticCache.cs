/*
 * Keeps one process-wide dictionary for each TKey and TOut pair, mapping cache owners to values.
 * Keys are compared through ICacheOwner.Match and HashCode, so owners with equal hash codes share
 * one entry. Static returns a stored value, or computes and stores one; Set replaces an entry;
 * GetValue returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Util;

namespace CyroTix.Toolkit.Cache
{
    public delegate void InvokeCacheFunctionDelegate(SecurityToken securityToken, string installId);

    [Serializable]
    public static class StaticCache<TKey, TOut> where TKey : ICacheOwner where TOut : class
    {
        private static readonly Dictionary<TKey, TOut> StaticCachedValues = new Dictionary<TKey, TOut>(new GenericEqualityComparer<TKey>((item1, item2) => item1.Match(item2), (item) => item.HashCode));

        public static TOut GetValue(TKey key)
        {
            // Scans every entry with Match instead of using a hash lookup; the first match in
            // enumeration order wins.
            var keyValuePairs = StaticCachedValues.Where(kv => kv.Key.Match(key)).ToArray();

            if (keyValuePairs.Any())
                return keyValuePairs.First().Value;
            
            return null;
        }

        public static void Set(TKey cacheOwnerKey, TOut configuration)
        {
            // Removing first lets Add succeed when a matching key already exists; Add alone throws
            // on a duplicate key.
            RemoveSafe(cacheOwnerKey);
            StaticCachedValues.Add(cacheOwnerKey, configuration);
        }

        public static void RemoveSafe(TKey cacheOwnerKey)
        {
            if (StaticCachedValues.ContainsKey(cacheOwnerKey))
                StaticCachedValues.Remove(cacheOwnerKey);
        }

        public static TOut Static(TKey key, Func<TKey, TOut> func)
        {
            var keyValuePairs = StaticCachedValues.Where(kv => kv.Key.Match(key)).ToArray();

            if (keyValuePairs.Any())
                return keyValuePairs.First().Value;

            var result = func(key);

            // A null result throws and nothing is stored, so a null from GetValue always means a
            // miss.
            if (result == null)
                throw new Exception("NULL kann nicht gecached werden");

            StaticCachedValues[key] = result;
            return result;
        }

        public static IEnumerable<KeyValuePair<TKey, TOut>> StaticValues()
        {
            // Keeps only values whose runtime type is exactly TOut, which drops instances of
            // subclasses, and returns the result as a new dictionary.
            return StaticCachedValues.Where(kv => kv.Value.GetType() == typeof(TOut)).ToDictionary((kv) => kv.Key, (kv) => kv.Value);
        }
    }
}
