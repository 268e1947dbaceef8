namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System.Collections.Generic;

    using ResolveFunctions;

    using CyroTix.DbLayer.Lib.Parser;
    using CyroTix.DbLayer.Lib.Parser.Structure;

    /// <summary>
    /// The insert stmt transformer.
    /// </summary>
    public class InsertStmtTransformer : ITransformer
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
            // Rewrites the tree in place. The same node instance is returned, and args is not
            // used.
            TransformInsertStmt(node);
            return node;
        }

        /// <summary>
        /// The transform insert stmt.
        /// </summary>
        /// <param name="transInfo">
        /// The trans info.
        /// </param>
        private static void TransformInsertStmt(INode transInfo)
        {
            // The returns below leave the whole method on the first insert that lacks a field
            // list, value list or column token. Later insert statements in the same tree are then
            // left untouched.
            foreach (var insertStmt in transInfo.GetNodes(NodeIdent.InsertStmt))
            {
                var fieldExprList = insertStmt.GetChild(NodeIdent.FieldExprList);
                if (fieldExprList == null)
                {
                    return;
                }

                var valueList = insertStmt.GetChild(NodeIdent.ValueList);
                if (valueList == null)
                {
                    return;
                }

                var fieldPosToRemove = new List<INode>();
                foreach (var fieldExpr in fieldExprList.GetChilds(NodeIdent.FieldExpr))
                {
                    var lhss = fieldExpr.GetDescendant(NodeIdent.LHSQLExpr);
                    if (lhss != null)
                    {
                        var lhs = lhss.GetDescendant(NodeIdent.ColumnToken);
                        if (lhs == null)
                        {
                            return;
                        }

                        // Fields whose column lookup throws are treated as absent from the table
                        // definitions and are collected for removal. Any exception counts, not
                        // just a missing column.
                        var colFunc = new ColumnFunction("Column");
                        try
                        {
                            colFunc.Eval(new SqlFunction(lhss));
                        }
                        catch
                        {
                            fieldPosToRemove.Add(fieldExpr);
                        }
                    }
                }

                // Removal happens after the scan so the child list is not changed while it is
                // enumerated. Positions are re-read for each field, because earlier removals shift
                // them.
                foreach (var exprToRemove in fieldPosToRemove)
                {
                    var pos = fieldExprList.ChildNodes.IndexOf(exprToRemove);
                    // The field and value lists alternate item and separator. The first item drops
                    // the separator after it, if any, and any other item drops the one before it. Example:
                    // for "a , b , c", removing b (index 2) also removes the comma at index 1.
                    var sepToRemove = pos == 0 ? (fieldExprList.ChildNodes.Count > 1 ? fieldExprList[pos + 1] : null) : fieldExprList[pos - 1];
                    if (sepToRemove != null)
                    {
                        fieldExprList.RemoveChild(sepToRemove);
                    }
                    fieldExprList.RemoveChild(exprToRemove);
                    // The value list is assumed to mirror the field list's layout, so the same
                    // index picks the matching value and separator. The value is fetched before
                    // the separator is removed, so the index is still valid.
                    sepToRemove = pos == 0 ? (valueList.ChildNodes.Count > 1 ? valueList[pos + 1] : null) : valueList[pos - 1];
                    var valToRemove = valueList[pos];
                    if (sepToRemove != null)
                    {
                        valueList.RemoveChild(sepToRemove);
                    }
                    valueList.RemoveChild(valToRemove);
                }
            }
        }
    }
}
