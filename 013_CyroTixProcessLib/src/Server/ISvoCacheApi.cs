/*
 * Exposes one parameterless call, ClearCache, for emptying a cache.
 */
namespace CyroTix.Process.Lib.Server
{
    public interface ISvoCacheApi
    {
         void ClearCache();
    }
}
