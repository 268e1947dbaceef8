/*
 * Builds a DbLayer for an install id, optionally with a transformer list.
 */
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Transformer;

namespace CyroTix.DbLayer.Lib.Layer
{
    public interface IDbLayerFactory
    {
        DbLayer Create(string installId, IList<ITransformer> transformers = null);
    }
}
