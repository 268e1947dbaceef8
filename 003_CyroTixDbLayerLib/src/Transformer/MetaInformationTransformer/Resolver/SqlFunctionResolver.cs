/*
 * Base class for named SQL function resolvers: the name is stored lowercased at construction, and
 * each subclass turns a parsed SqlFunction into a node tree in Eval.
 */
using CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    public abstract class SqlFunctionResolver : ISqlFunctionResolver
    {
        public string Name { get; set; }

        protected SqlFunctionResolver(string name)
        {
            Name = name.ToLower();
        }

        public abstract Node Eval(SqlFunction lhSqlFunction);
    }
}
