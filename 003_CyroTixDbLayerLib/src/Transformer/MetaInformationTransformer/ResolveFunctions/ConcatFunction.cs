/*
 * Joins every argument of a Concat meta function into the name of a single field expression node.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class ConcatFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public ConcatFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount < 2)
                throw new MetaInformationException("Die Concat-Funktion erfordert mindestens 2 Arguments");
            // Arguments are appended with no separator, and one trailing space is added, so "a"
            // and "b" give "ab ".
            string str = "";
            for (int index = 0; index <= lhSqlFunction.ArgumentsCount - 1; ++index)
                str += lhSqlFunction[index];
            string name = str + " ";
            return Structure.CreateFieldExprNode(name, null, null);
        }
    }
}
