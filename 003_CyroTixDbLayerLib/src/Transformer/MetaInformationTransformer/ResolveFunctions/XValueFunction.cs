/*
 * Resolves an XValue meta function with three arguments into a field expression. Its ColumnName
 * node holds the trimmed column identifier, a dot token and the node CreateXPathValueFunctionNode
 * builds from the second and third arguments.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class XValueFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public XValueFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount != 3)
                throw new MetaInformationException("Die XValue-Funktion erfordert 3 Argummente");
            Node node1 = new Node(NodeIdent.FieldExpr);
            Node node2 = new Node(NodeIdent.ColumnName);
            Node node3 = new Node(NodeIdent.Ident);
            node3.AddChild(NodeIdent.IdentToken, lhSqlFunction[0].Trim());
            node2.AddChild(node3);
            node2.AddChild(NodeIdent.DotToken, ".");
            // Every single quote is removed from the third argument before use, so "'int'" becomes
            // "int". The second argument is passed on unchanged.
            Node node4 = Structure.CreateXPathValueFunctionNode(lhSqlFunction[1], lhSqlFunction[2].Replace("'", ""));
            node2.AddChild(node4);
            node1.AddChild(node2);
            return node1;
        }
    }
}
