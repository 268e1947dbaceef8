/*
 * Resolves an XQuery meta function with two arguments, a column name and a query argument. The
 * result is a field expression whose ColumnName node holds the trimmed column identifier, a dot
 * token and the node from CreateXQueryFunctionNode.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class XQueryFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public XQueryFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount != 2)
                throw new MetaInformationException("Die XQuery-Funktion erfordert 2 Argummente");
            // The FieldExpr > ColumnName > Ident nesting is the same as in the XExist, XModify and
            // XValue resolvers; only the method node appended after the dot differs.
            Node node1 = new Node(NodeIdent.FieldExpr);
            Node node2 = new Node(NodeIdent.ColumnName);
            Node node3 = new Node(NodeIdent.Ident);
            node3.AddChild(NodeIdent.IdentToken, lhSqlFunction[0].Trim());
            node2.AddChild(node3);
            node2.AddChild(NodeIdent.DotToken, ".");
            Node node4 = Structure.CreateXQueryFunctionNode(lhSqlFunction[1]);
            node2.AddChild(node4);
            node1.AddChild(node2);
            return node1;
        }
    }
}
