/*
 * Resolves a Table meta function into a table expression node, optionally with an alias, for the
 * table definition found in DefDbWorld by table number.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class TableFunction : SqlFunctionResolver, ITableExprResolver
    {
        public TableFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction metaInformationFunction)
        {
            int argumentsCount = metaInformationFunction.ArgumentsCount;
            if (argumentsCount == 1)
                return this.CallFunction(metaInformationFunction[0]);
            if (argumentsCount == 2)
                return this.CallFunction(metaInformationFunction[0], metaInformationFunction[1]);
            // Zero arguments or more than two throw a plain System.Exception, not
            // MetaInformationException.
            throw new System.Exception("Die Table-Funktion muss mindestens 1 Parameter und maximal 2 Parameter aufweisen !!!");
        }

        /// <summary>
        /// An alias given as the text "null" is treated as no alias. A table number missing from
        /// DefDbWorld throws DefNotExistsException, and non-numeric text throws FormatException
        /// from int.Parse.
        /// </summary>
        private Node CallFunction(string tblNr, string tableAlias = null)
        {
            if (tableAlias == "null")
                tableAlias = null;
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(int.Parse(tblNr), out defDb))
                throw new DefNotExistsException(int.Parse(tblNr));
            return Structure.CreateTableExprNode(defDb.DbTable, tableAlias);
        }
    }
}
