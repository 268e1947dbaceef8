using CyroTix.DbLayer.Lib.Layer;

namespace CyroTix.Restricts.Restriction
{
    /// <summary>
    /// Builds the restricting layer of an installation for the database type and name of the
    /// installation's plain layer (UnityDbLayerFactory), so both layers speak to the same database.
    /// </summary>
    public class RestrictsDbLayerFactory : IRestrictsDbLayerFactory
    {
        /// <summary>
        /// A new layer on each call; UnityRestrictsDbLayerFactory keeps it until its cache is reset.
        /// </summary>
        public RestrictsDbLayer Create(string installId, bool ignoreColumnErrors)
        {
            var dbLayer = UnityDbLayerFactory.Create(installId);
            return new RestrictsDbLayer(installId, dbLayer.DbType, dbLayer.DbName, ignoreColumnErrors);
        }
    }
}
