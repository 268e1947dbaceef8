/*
 * Declares one boolean query over a definition number, a catalog id value and an app context.
 */
namespace CyroTix.Server.VfmApi.Lib
{
    using ZalroNor.Context;

    public interface ICardApi
    {
        bool IsCatalogNewEntry(int defNo, string catalogIdValue, IAppContext context);
    }
}
