/*
 * Resolves an XModify meta function with three arguments, a column, a path and a new value. The
 * result is a field expression whose ColumnName node holds the trimmed column identifier, a dot
 * token and a modify node carrying a replace-value statement.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class XModifyFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public XModifyFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction lhSqlFunction)
        {
            if (lhSqlFunction.ArgumentsCount != 3)
                throw new MetaInformationException("Die XModify-Funktion erfordert 3 Argummente");
            Node node1 = new Node(NodeIdent.FieldExpr);
            Node node2 = new Node(NodeIdent.ColumnName);
            Node node3 = new Node(NodeIdent.Ident);
            node3.AddChild(NodeIdent.IdentToken, lhSqlFunction[0].Trim());
            node2.AddChild(node3);
            node2.AddChild(NodeIdent.DotToken, ".");
            // The statement is wrapped in single quotes as one string, so path "/a/text()" and
            // value "x" give 'replace value of /a/text() with "x"'. Both arguments are inserted
            // exactly as given.
            Node node4 = Structure.CreateXPathModifyFunctionNode(string.Format("'replace value of {0} with \"{1}\"'", lhSqlFunction[1], lhSqlFunction[2]));
            node2.AddChild(node4);
            node1.AddChild(node2);
            return node1;
        }
    }
}
