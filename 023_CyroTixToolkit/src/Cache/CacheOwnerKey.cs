/*
 * Defines cache owner identity by hash code: one owner matches another when their HashCode values
 * are equal, and CacheOwnerKey hashes its string id, with a null id giving zero.
 */
using System;

namespace CyroTix.Toolkit.Cache
{
    public interface ICacheOwner
    {
        bool Match(ICacheOwner cacheOwner);

        int HashCode { get; }
    }

    [Serializable]
    public class CacheOwnerKey : ICacheOwner
    {
        public string UniqueId { get; }

        public CacheOwnerKey(string key)
        {
            UniqueId = key;
        }

        public bool Match(ICacheOwner cacheOwner)
        {
            // Only hash codes are compared, so two null ids match, and so do two different ids
            // whose string hashes are equal.
            return cacheOwner.HashCode == HashCode;
        }

        public int HashCode => UniqueId?.GetHashCode() ?? 0;
            

        public void Dispose()
        {
        }
    }
}
