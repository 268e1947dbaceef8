/*
 * Declares two interfaces keyed by install id: a global-data display setting and a
 * RestrictsDbLayer factory.
 */
using CyroTix.Framework.Api.Dll;

namespace CyroTix.Restricts.Restriction
{
    public interface IRestrictsConfiguration
    {
        bool ShowGlobalData(string installId);
    }

    public interface IRestrictsDbLayerFactory
    {
        RestrictsDbLayer Create(string installId, bool ignoreColumnErrors);
    }
}
