namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System.Collections.Generic;

    using ResolveFunctions;

    using CyroTix.DbLayer.Lib.Parser;
    using CyroTix.DbLayer.Lib.Parser.Structure;

    /// <summary>
    /// The update stmt transformer: drops the assignments of an UPDATE's SET list whose column
    /// function names a column the table definitions do not know, as InsertStmtTransformer does
    /// for the field list of an INSERT.
    /// </summary>
    public class UpdateStmtTransformer : ITransformer
    {
        /// <summary>
        /// The transform.
        /// </summary>
        /// <param name="node">
        /// The node.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// The node.
        /// </returns>
        public INode Transform(INode node, object args)
        {
            TransformUpdateStmt(node);
            return node;
        }

        /// <summary>
        /// The SET list holds FieldExprValue items (column = value) separated by comma tokens.
        /// </summary>
        private static void TransformUpdateStmt(INode transInfo)
        {
            foreach (var updateStmt in transInfo.GetNodes(NodeIdent.UpdateStmt))
            {
                var assignments = updateStmt.GetChilds(NodeIdent.FieldExprValue);
                var toRemove = new List<INode>();
                foreach (var assignment in assignments)
                {
                    // The column is the first child of the assignment.
                    var lhss = assignment[0].GetDescendant(NodeIdent.LHSQLExpr);
                    if (lhss == null || lhss.GetDescendant(NodeIdent.ColumnToken) == null)
                        continue;

                    var colFunc = new ColumnFunction("Column");
                    try
                    {
                        colFunc.Eval(new SqlFunction(lhss));
                    }
                    catch
                    {
                        toRemove.Add(assignment);
                    }
                }

                // At least one assignment stays, so the statement keeps its SET list.
                if (toRemove.Count == assignments.Count)
                    toRemove.RemoveAt(toRemove.Count - 1);

                foreach (var assignment in toRemove)
                {
                    // The first assignment drops the comma after it, any other the comma before it.
                    // A blank stands in for them, as the text after the last one may have carried
                    // the only blank before the next keyword.
                    var pos = updateStmt.ChildNodes.IndexOf(assignment);
                    var sep = updateStmt.ChildNodes[pos - 1].Ident == NodeIdent.CommaToken ? updateStmt[pos - 1] : updateStmt[pos + 1];
                    updateStmt.ChildNodes.Insert(pos, new Node(NodeIdent.IdentToken, " "));
                    updateStmt.RemoveChild(sep);
                    updateStmt.RemoveChild(assignment);
                }
            }
        }
    }
}
