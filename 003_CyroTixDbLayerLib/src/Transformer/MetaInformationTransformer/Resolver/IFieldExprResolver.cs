namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    /// Marks a meta function whose result stands where a field expression stands (column, value).
    /// </summary>
    public interface IFieldExprResolver : ISqlFunctionResolver
    {
    }
}
