/*
 * Resolves a TableName meta function with one table number into a string literal holding that
 * table definition's name, looked up in DefDbWorld.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public sealed class TableNameFunction : SqlFunctionResolver, ITableExprResolver
    {
        public TableNameFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction metaInformationFunction)
        {
            int argumentsCount = metaInformationFunction.ArgumentsCount;
            if (argumentsCount != 1)
                throw new System.Exception("Die Table-Funktion muss genau 1 Parameter haben!");
            string str = metaInformationFunction[0];
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(int.Parse(str), out defDb))
                throw new DefNotExistsException(int.Parse(str));
            // The result is a string literal of the definition's Name, not the table expression
            // node that the Table function returns.
            return Structure.CreateStringLiteralNode(defDb.Name.ToString());
        }
    }
}
