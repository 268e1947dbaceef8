/*
 * Turns a single argument into a date-conversion node by parsing it as SQL and wrapping its field
 * expression in the convert statements from Structure.
 */
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using CyroTix.Framework.Session;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class ConvertToDateFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public ConvertToDateFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount != 1)
                throw new MetaInformationException("The ConvertToDate-Function requires exactly 1 argument");
            // The argument is prefixed with "SELECT " so the layer created for the current
            // thread's install id can parse it as a query. A FieldExpr descendant is then taken
            // from that tree, and a missing one is rejected.
            INode descendant = UnityDbLayerFactory.Create(SecurityToken.FromThread().InstallId, null).GetNodeStructure("SELECT " + lhSqlFunction.Arguments[0], null).GetDescendant(NodeIdent.FieldExpr);
            if (descendant == null)
                throw new MetaInformationException("The ConvertToDate-Function requires a fieldexpr as argument");
            return Structure.CreateConvertStmt(Structure.CreateConvertDateStmt(descendant));
        }
    }
}
