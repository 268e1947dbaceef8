namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    /// Marks a meta function whose result stands where a table expression stands (table, joins).
    /// </summary>
    public interface ITableExprResolver : ISqlFunctionResolver
    {
    }
}
