/*
 * Resolves a WeekOfYear meta function into a hand-built parse tree for DATEPART(ISO_WEEK, column),
 * using the single argument as the column identifier.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class WeekOfYearFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public WeekOfYearFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction metaInformationFunction)
        {
            if (metaInformationFunction[0] == null)
                throw new MetaInformationException("Der Parameter der WeekOfYear-Funktion ist null.");
            int argumentsCount = metaInformationFunction.ArgumentsCount;
            if (argumentsCount == 1)
                return WeekOfYearFunction.CallFunction(metaInformationFunction[0]);
            throw new MetaInformationException("Die WeekOfYear-Funktion muss genau 1 Parameter aufweisen !!!");
        }

        /// <summary>
        /// Nesting is FieldExpr &gt; ColumnFunctionExpr &gt; DateFunctions &gt; DatePartFunction.
        /// Under DatePartFunction sit the DATEPART token, "(", DatePart(ISO_WEEK), ",", Date &gt;
        /// DateColumn &gt; Ident(colName) and ") ".
        /// </summary>
        private static Node CallFunction(string colName)
        {
            Node node1 = new Node(NodeIdent.FieldExpr);
            Node node2 = new Node(NodeIdent.ColumnFunctionExpr);
            Node node3 = new Node(NodeIdent.DateFunctions);
            Node node4 = new Node(NodeIdent.DatePartFunction);
            // Children are appended in sequence, and that sequence is the token order of the
            // expression, so reordering AddChild calls reorders the tokens.
            node4.AddChild(NodeIdent.DatePartToken, "DATEPART");
            node4.AddChild(NodeIdent.OpeningBracketToken, "(");
            Node node5 = new Node(NodeIdent.DatePart);
            node5.AddChild(NodeIdent.WeekToken, "ISO_WEEK");
            node4.AddChild(node5);
            node4.AddChild(NodeIdent.CommaToken, ",");
            Node node6 = new Node(NodeIdent.Date);
            Node node7 = new Node(NodeIdent.DateColumn);
            Node node8 = new Node(NodeIdent.Ident);
            node8.AddChild(NodeIdent.IdentToken, colName);
            node7.AddChild(node8);
            node6.AddChild(node7);
            node4.AddChild(node6);
            // The closing token carries a trailing space, which keeps any text that follows the
            // expression apart from it.
            node4.AddChild(NodeIdent.ClosingBracketToken, ") ");
            node3.AddChild(node4);
            node2.AddChild(node3);
            node1.AddChild(node2);
            return node1;
        }
    }
}
