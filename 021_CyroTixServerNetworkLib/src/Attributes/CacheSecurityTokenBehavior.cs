/*
 * Carried by CacheAttribute into the CallableCacheMethodKey that ProxyAdapter builds for cached
 * calls.
 */
namespace CyroTix.Server.Network.Lib.Attributes
{
    public enum CacheSecurityTokenBehavior
    {
        Ignore,
        UseInstallId,
        UseInstallIdAndMandantId,
        UseInstallIdAndLang,
        UseInstallIdAndUserId
    }
}
