/*
 * A single operation that clears the cache for the given install id.
 */
namespace ZalroNor.ServerAPI
{
    public interface IAppStackCacheApi
    {
        void ClearCache(string installId);
    }
}
