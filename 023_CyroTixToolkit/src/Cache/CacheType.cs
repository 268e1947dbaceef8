/*
 * Enumerates cache categories, with Def as the zero default value.
 */
namespace CyroTix.Toolkit.Cache
{
    public enum CacheType
    {
        Def = 0,
        Image = 1,
        PackageSvo = 2,
        PackageEditor = 3,
        Other = 4
    }
}
