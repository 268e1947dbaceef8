/*
 * Builds a new MsSql DbLayer for the given install id on every call, with database name TestDb and
 * the default transformer chain.
 */
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Transformer;
using CyroTix.Framework;

namespace CyroTix.DbLayer.Lib.Layer
{
    public class MsSqlDbLayerFactory : IDbLayerFactory
    {
        public DbLayer Create(string installId, IList<ITransformer> transformers = null)
        {
            return new DbLayer(installId, DbTypes.MsSql, "TestDb");
        }
    }
}
