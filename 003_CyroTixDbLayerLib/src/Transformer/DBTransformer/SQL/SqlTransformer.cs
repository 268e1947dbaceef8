/*
 * Rewrites a parsed SQL node tree in place into Transact-SQL forms such as ISNULL, CAST, CONVERT,
 * TOP, ROW_NUMBER, LTRIM/RTRIM and N-prefixed literals. Each overridden hook finds every node of
 * one kind with GetNodes, builds a replacement with the Structure factory and copies its Ident,
 * Type and children into the found node, so the parent keeps the same child object. The LIMIT path
 * is the largest: it sets the limit node to an offset and a count, adds Z/CZ key columns to nested
 * selects, and builds a ROW_NUMBER ordering from ORDER BY, GROUP BY and aggregate fields. It then
 * wraps the query text and reparses it into the tree. The class has no fields of its own, and the
 * helpers only pass the same select and ORDER BY nodes along, so the order of their calls decides
 * which columns and aliases later steps can see.
 */
using System.Linq;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using Structure = CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer.SQL
{
    public class SqlTransformer : DbTransformerAdapter, ITransformer
    {
        public SqlTransformer(string installId) : base(installId)
        {
        }

        /// <summary>
        /// Turns AVG(x) into AVG(ISNULL(x, 0)). With this, rows where x is NULL count as zero in
        /// the average instead of being ignored. Child index 2 is the part cloned as the argument.
        /// </summary>
        protected override void TransformAvg(INode transInfo)
        {
            var avgFuncNodes = new System.Collections.Generic.List<INode>();
            transInfo.GetNodes(NodeIdent.AvgFunction, avgFuncNodes);
            foreach (var avgFuncNode in avgFuncNodes)
            {
                var newAvgNode =
                    Structure.Structure.CreateAvgFunctionNode(
                        Structure.Structure.CreateIsNullFunctionNode((Node) avgFuncNode[2].Clone(), "0"));
                // Copying the fields instead of swapping nodes leaves the parent's child list
                // untouched.
                avgFuncNode.Type = newAvgNode.Type;
                avgFuncNode.Ident = newAvgNode.Ident;
                avgFuncNode.ChildNodes = newAvgNode.ChildNodes;
            }
        }

        /// <summary>
        /// Turns SUM(x) into SUM(CAST(x AS FLOAT)), so the sum is computed as FLOAT rather than in
        /// the argument's own type. The found node is then rewritten in place, like in
        /// TransformAvg.
        /// </summary>
        protected override void TransformSum(INode transInfo)
        {
            foreach (var sumFuncNode in transInfo.GetNodes(NodeIdent.SumFunction))
            {
                var newSumNode = Structure.Structure.CreateSumFunctionNode(
                    Structure.Structure.CreateCastFunctionNode(
                        (Node) sumFuncNode[2].Clone(),
                        new Node(NodeIdent.FloatToken, "FLOAT")
                    ));
                newSumNode.Parent = sumFuncNode;
                sumFuncNode.Ident = newSumNode.Ident;
                sumFuncNode.Type = newSumNode.Type;
                sumFuncNode.ChildNodes = newSumNode.ChildNodes;
            }
        }

        /// <summary>
        /// Only CONVERT date-time nodes that lie inside a ConvertStmt are handled; the scan is
        /// delegated per statement.
        /// </summary>
        protected override void TransformConvert(INode transInfo)
        {
            foreach (var convStmtNode in transInfo.GetNodes(NodeIdent.ConvertStmt))
            {
                TransformConvertDateTime(convStmtNode);
            }
        }

        /// <summary>
        /// Appends ", 102" as an extra argument to each CONVERT date-time node below the given
        /// node.
        /// </summary>
        private void TransformConvertDateTime(INode transInfo)
        {
            foreach (var convStmtNode in transInfo.GetNodes(NodeIdent.ConvertDateTimeStmt))
            {
                // A node that already has four or more children is left alone. This keeps an
                // explicit extra argument from being doubled, and a node reached again through a
                // second enclosing ConvertStmt is not extended twice.
                if (convStmtNode.ChildsCount < 4)
                {
                    convStmtNode.AddChild(NodeIdent.CommaToken, ",");
                    convStmtNode.AddChild(NodeIdent.NumberToken, "102");
                }
            }
        }

        /// <summary>
        /// Only DATE nodes whose first child is a quoted string or a date column are wrapped in a
        /// CONVERT date statement; any other first child leaves the node as it was.
        /// </summary>
        protected override void TransformDate(INode transInfo)
        {
            foreach (var dateNode in transInfo.GetNodes(NodeIdent.Date))
            {
                if (dateNode[0].Ident == NodeIdent.QuotedStringToken | dateNode[0].Ident == NodeIdent.DateColumn)
                {
                    var newDateNode = Structure.Structure.CreateConvertStmt(
                        Structure.Structure.CreateConvertDateStmt((Node)dateNode[0].Clone()));
                    dateNode.Ident = newDateNode.Ident;
                    dateNode.Type = newDateNode.Type;
                    dateNode.ChildNodes = newDateNode.ChildNodes;
                }
            }

        }

        /// <summary>
        /// The whole DATEADD node is cloned before wrapping. The original node then receives the
        /// new children, and without the clone it would end up containing itself.
        /// </summary>
        protected override void TransformDateAdd(INode transInfo)
        {
            foreach (var dateNode in transInfo.GetNodes(NodeIdent.DateAddFunction))
            {
                var newDateNode = Structure.Structure.CreateConvertStmt(
                    Structure.Structure.CreateConvertVarCharStmt((Node)dateNode.Clone()));
                dateNode.Ident = newDateNode.Ident;
                dateNode.Type = newDateNode.Type;
                dateNode.ChildNodes = newDateNode.ChildNodes;
            }

        }

        /// <summary>
        /// Same in-place wrapping as TransformDateAdd, applied to GETDATE nodes, so the value comes
        /// out through a CONVERT to VARCHAR.
        /// </summary>
        protected override void TransformGetDate(INode transInfo)
        {
            foreach (var getDateNode in transInfo.GetNodes(NodeIdent.GetDateFunction))
            {
                var newGetDateNode = Structure.Structure.CreateConvertStmt(
                    Structure.Structure.CreateConvertVarCharStmt((Node)getDateNode.Clone()));
                getDateNode.Ident = newGetDateNode.Ident;
                getDateNode.Type = newGetDateNode.Type;
                getDateNode.ChildNodes = newGetDateNode.ChildNodes;
            }
        }

        /// <summary>
        /// Emulates LIMIT with TOP and ROW_NUMBER. For LIMIT 10 the query becomes SELECT TOP(10) *
        /// FROM (SELECT ROW_NUMBER() OVER (ORDER BY ...) rowNumber, * FROM (inner) rownumber)
        /// topalias WHERE rowNumber &gt;= 0 ORDER BY rowNumber ASC.
        /// </summary>
        protected void TransformLimitStmtNew(INode transInfo)
        {
            foreach (var limitStmt in transInfo.GetNodes(NodeIdent.LimitStmt))
            {
                // The limit node is detached first so that the inner query text generated later no
                // longer contains it.
                limitStmt.Parent.RemoveChild(limitStmt);
                // After this call, child 2 of the limit node is the offset and child 4 is the
                // count; the string below reads them by those indexes.
                TransformLimitStmtToTopStmt(limitStmt);
                // Selects are handled in reverse GetNodes order, so a select that comes later in
                // that order gets its Z columns first. An earlier one can then copy them from its
                // nested field list.
                var selectStmtsReversed = limitStmt.GetParentRecursive(NodeIdent.SQLStmt)
                    .GetNodes(NodeIdent.SelectStmt).Cast<Node>().Reverse().ToList();
                if (selectStmtsReversed.Count == 0)
                    continue;
                foreach (var selectStmt in selectStmtsReversed)
                {
                    TransformSubSelectStmtsForLimitStmt(selectStmt);
                }
                // The last entry of the reversed list, the first select GetNodes found, is the one
                // that gets wrapped.
                var topASTValue = selectStmtsReversed[selectStmtsReversed.Count - 1];
                // Read after the sub-select pass on purpose, so the Z columns added there are also
                // part of the ROW_NUMBER ordering.
                var zNodes = topASTValue.GetDescendant(NodeIdent.FieldExprList).GetNodes(NodeIdent.ZColumn);
                var orderByExpr = TransformOrderByExprForLimitStmt(topASTValue, zNodes);
                // The right side is evaluated before the assignment, so GenerateValue still yields
                // the inner query, now without its ORDER BY. That ordering moves into OVER(),
                // because T-SQL rejects ORDER BY inside a derived table without TOP.
                topASTValue.Value =
                    "SELECT TOP(" + limitStmt[4].Value +
                    ") * FROM (SELECT ROW_NUMBER() OVER (" + orderByExpr.GenerateValue() +
                    ") rowNumber, * FROM (" + topASTValue.GenerateValue() + ") rownumber) topalias WHERE rowNumber >= " +
                    limitStmt[2].Value + " ORDER BY rowNumber ASC";
                // Reparses the generated text and replaces the whole tree, so later steps see the
                // rewritten query as ordinary nodes instead of a raw Value string.
                transInfo.ChildNodes = DbTransformChain.GenerateTransInfo(topASTValue.Value, true).ChildNodes;
            }
        }

        /// <summary>
        /// Exposes a key column of each table in the select. A table named Orders with alias o adds
        /// the column o.Z named [o.Z]; a table named V_Items without an alias adds V_Items.CZ. A
        /// derived table aliased sub re-exposes its inner o.Z as sub.[o.Z] named [sub.o.Z].
        /// </summary>
        private void TransformSubSelectStmtsForLimitStmt(INode selectStmt)
        {
            if (SkipSelectStmt(selectStmt))
                return;
            var fieldExprList = selectStmt.GetChild(NodeIdent.FieldExprList);
            // This scans all TblExpr descendants, not just direct children, and each one is
            // checked against the skip rules on its own.
            var selectColumnNodes = selectStmt.GetNodes(NodeIdent.TblExpr);
            for (var tblExprId = 0; tblExprId < selectColumnNodes.Count; tblExprId++)
            {
                var selectColumnNode = selectColumnNodes[tblExprId];
                if (SkipSelectStmt(selectColumnNode))
                    continue;
                selectColumnNode.Ident = NodeIdent.SQL;
                // Brackets are stripped so the name can be re-quoted in a uniform way when the
                // column and alias text is built.
                var tbName = selectColumnNode.GetChild(NodeIdent.TableName)?.GenerateValue().Trim().Replace("[", "")
                    .Replace("]", "");
                var tblAlias = selectColumnNode.GetChild(NodeIdent.TableAlias)?.GenerateValue().Trim().Replace("[", "")
                    .Replace("]", "");
                string columnName;
                if (tbName != null)
                {
                    var zColumnNameStart = "Z";
                    if (tbName.StartsWith("V_"))
                    {
                        zColumnNameStart = "CZ";
                    }
                    // The alias wins over the table name when both exist, because only the alias
                    // is valid as a qualifier once it is declared.
                    columnName = (tblAlias ?? tbName.Trim()) + "." + zColumnNameStart;
                    fieldExprList.AddChild(NodeIdent.CommaToken, ", ");
                    fieldExprList.AddChild(NodeIdent.ZColumn, columnName ?? "");
                    fieldExprList.AddChild(NodeIdent.ColumnAlias, " [" + columnName + "] ");
                }
                else
                {
                    // With no table name, the table expression is treated as a derived table. Its
                    // qualifier comes from an enclosing TableAlias, and its ZColumns are read from
                    // its own nested field list.
                    tblAlias = selectColumnNode.GetParentRecursive(NodeIdent.TableAlias)?.GenerateValue().Trim()
                        .Replace("[", "").Replace("]", "");
                    var zColumns = selectColumnNode
                        .GetDescendant(NodeIdent.FieldExprList)
                        ?.GetNodes(NodeIdent.ZColumn);
                    if (zColumns != null)
                        foreach (var zColumn in zColumns)
                        {
                            // Reads Value, not GenerateValue, so only the ZColumn node's own text
                            // is used, with brackets stripped before re-quoting.
                            columnName = zColumn.Value.Replace("[", "").Replace("]", "") ?? "";
                            fieldExprList.AddChild(NodeIdent.CommaToken, ", ");
                            fieldExprList.AddChild(NodeIdent.ZColumn, tblAlias + ".[" + columnName + "]");
                            fieldExprList.AddChild(NodeIdent.ColumnAlias, " [" + tblAlias + "." + columnName + "] ");
                        }
                }
            }
        }

        /// <summary>
        /// A select is left without extra columns when it is grouped, sits inside an IN (...) list,
        /// or it or an enclosing select has an aggregate in its field list. A plain extra column
        /// would not be valid SQL in those places.
        /// </summary>
        private bool SkipSelectStmt(INode selectStmt)
        {
            if (selectStmt.GetChild(NodeIdent.GroupByExpr) != null) return true;
            if (selectStmt.GetParentRecursive(NodeIdent.InExpr) != null) return true;
            if (CheckForAggregateFunctionRecursive(selectStmt) != null) return true;
            return false;
        }

        /// <summary>
        /// Builds the ORDER BY used inside ROW_NUMBER() OVER and detaches it from the select. Since
        /// OVER sees only the derived table's output names, each ordering field is rewritten to a
        /// column alias that the select list is made to expose.
        /// </summary>
        private static INode TransformOrderByExprForLimitStmt(Node selectStmt, System.Collections.Generic.List<INode> zNodes)
        {
            var orderByExpr = selectStmt.GetChild(NodeIdent.OrderByExpr);
            // A new ORDER BY is not attached to the select. If nothing gets added, only the key
            // columns end up ordering the rows.
            if (orderByExpr == null)
            {
                orderByExpr = new Node(NodeIdent.OrderByExpr);
                orderByExpr.ChildNodes.Add(new Node(NodeIdent.OrderByToken, " ORDER BY "));
            }

            // add group by fields to order by
            TransformGroupByFieldsToOrderByFields(selectStmt, orderByExpr);

            // add aggregate functions (count, sum, avg) to order by fields
            TransformAggregateFunctionsToOrderByFields(selectStmt, orderByExpr);
            // Evaluates to either an empty string or the alias plus a dot, for example "o.", ready
            // to prefix a bare column name.
            var tableAlias = orderByExpr.GetSibling(NodeIdent.FromExpr)?.GetDescendant(NodeIdent.TableAlias)?.GenerateValue();
            tableAlias = string.IsNullOrEmpty(tableAlias) ? "" : tableAlias.Trim() + ".";
            foreach (var orderByfieldExpr in orderByExpr.GetChilds(NodeIdent.FieldExpr))
            {
                var fieldExprList = selectStmt.GetChild(NodeIdent.FieldExprList);
                // Matches a select item whose text is the ordering field, starts with it followed
                // by a space, or ends with a space and then the field. So ORDER BY price finds
                // either "price [p]" or "x price".
                var fieldExpr = fieldExprList.ChildNodes.FirstOrDefault(item =>
                    item.GenerateValue().Trim().StartsWith(orderByfieldExpr.GenerateValue().Trim() + " ") ||
                    item.GenerateValue().Trim().EndsWith(" " + orderByfieldExpr.GenerateValue().Trim()) ||
                    item.GenerateValue().Trim().Equals(orderByfieldExpr.GenerateValue().Trim()));

                // Descends into nested field lists until a match is found or no deeper list
                // exists. If no match is found, the new field is added to the deepest list
                // searched.
                while (fieldExpr == null && fieldExprList.ChildExists(NodeIdent.FieldExprList))
                {
                    fieldExprList = fieldExprList.GetChild(NodeIdent.FieldExprList);
                    fieldExpr = fieldExprList.ChildNodes.FirstOrDefault(item =>
                        item.GenerateValue().Trim().StartsWith(orderByfieldExpr.GenerateValue().Trim() + " ") ||
                        item.GenerateValue().Trim().EndsWith(" " + orderByfieldExpr.GenerateValue().Trim()) ||
                        item.GenerateValue().Trim().Equals(orderByfieldExpr.GenerateValue().Trim()));
                }

                if (fieldExpr == null)
                {
                    // The alias prefix is dropped when the ORDER BY already contains a table
                    // prefix or the field is not a plain column name. Because tableAlias itself is
                    // overwritten, every later field in this loop also gets no prefix.
                    if (orderByExpr.GetDescendant(NodeIdent.TableNamePrefix) != null ||
                        !orderByfieldExpr.ChildExists(NodeIdent.ColumnName))
                    {
                        tableAlias = "";
                    }

                    fieldExpr = new Node(NodeIdent.FieldExpr);
                    fieldExpr.ChildNodes.Add(new Node(NodeIdent.ColumnName,
                        tableAlias + orderByfieldExpr.GenerateValue().Trim()));
                    fieldExprList.AddChild(new Node(NodeIdent.CommaToken, ", "));
                    fieldExprList.AddChild(fieldExpr);
                }

                // The alias may be the found node itself or a child of it, and nested FieldExprs
                // are searched down to the first alias.
                var columnAlias = fieldExpr.Ident == NodeIdent.ColumnAlias
                    ? fieldExpr
                    : fieldExpr.GetChild(NodeIdent.ColumnAlias);
                while (columnAlias == null && fieldExpr.ChildExists(NodeIdent.FieldExpr))
                {
                    fieldExpr = fieldExpr.GetChild(NodeIdent.FieldExpr);
                    columnAlias = fieldExpr.Ident == NodeIdent.ColumnAlias
                        ? fieldExpr
                        : fieldExpr.GetChild(NodeIdent.ColumnAlias);
                }

                // For an unaliased "price" this adds " [price] ", so the select outputs a column
                // named price.
                if (columnAlias == null)
                {
                    columnAlias = new Node(NodeIdent.ColumnAlias, " [" + fieldExpr.GenerateValue().Trim() + "] ");
                    fieldExpr.ChildNodes.Add(columnAlias);
                }

                // The same alias node object becomes the whole ordering entry, so the ORDER BY and
                // the select list name the same output column.
                orderByfieldExpr.ChildNodes.Clear();
                orderByfieldExpr.ChildNodes.Add(columnAlias);
            }
            // add comma token unless only the ORDER BY token is present
            if (orderByExpr.ChildNodes.LastOrDefault()?.Ident != NodeIdent.OrderByToken)
                orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
            // Removed before aliases are added to the select list, so the walk below sees only
            // select fields and the ORDER BY is not generated into the inner query text.
            selectStmt.RemoveChild(orderByExpr);
            // Every non-star field gets a name, because the outer SELECT ..., * FROM (...) needs
            // every column of the derived table to be named.
            TransformFieldExprListForLimitStmt(selectStmt);
            selectStmt.RemoveChild(orderByExpr);
            // add ZColumn to order by fields
            foreach (var node in zNodes)
            {
                orderByExpr.AddChild(new Node(NodeIdent.ColumnName, "[" + node.Value.Replace("[", "").Replace("]", "") + "]"));
                orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
            }
            // Drops the trailing comma, which is either the last key column's comma or the one
            // added above. When only the ORDER BY token is left, there is nothing to drop.
            if (orderByExpr.ChildNodes.Count >= 2)
                orderByExpr.ChildNodes.RemoveAt(orderByExpr.ChildNodes.Count - 1);
            // prefix ordering tokens with a space
            foreach (var descOrAscNode in orderByExpr.GetNodes(NodeIdent.AscToken).Union(orderByExpr.GetNodes(NodeIdent.DescToken)))
            {
                descOrAscNode.Value = " " + descOrAscNode.Value;
            }
            return orderByExpr;
        }

        /// <summary>
        /// Gives every non-star field of the top-level list an alias built from its own text;
        /// COUNT(*) becomes "COUNT(*) [COUNT(*)]". Fields that already have an alias at any nested
        /// level are kept.
        /// </summary>
        private static void TransformFieldExprListForLimitStmt(Node selectStmt)
        {
            // add an ColumnAlias to each FieldExpr which hasn't ColumnAlias included
            foreach (var child in selectStmt.GetChild(NodeIdent.FieldExprList).GetChilds(NodeIdent.FieldExpr))
            {
                var fieldExpr = child;
                if (fieldExpr.GenerateValue().Trim() == "*")
                    continue;
                var columnAlias = fieldExpr.Ident == NodeIdent.ColumnAlias
                    ? fieldExpr
                    : fieldExpr.GetChild(NodeIdent.ColumnAlias);
                while (columnAlias == null && fieldExpr.ChildExists(NodeIdent.FieldExpr))
                {
                    fieldExpr = fieldExpr.GetChild(NodeIdent.FieldExpr);
                    columnAlias = fieldExpr.Ident == NodeIdent.ColumnAlias
                        ? fieldExpr
                        : fieldExpr.GetChild(NodeIdent.ColumnAlias);
                }

                if (columnAlias == null)
                {
                    columnAlias = new Node(NodeIdent.ColumnAlias, " [" + fieldExpr.GenerateValue().Trim() + "] ");
                    fieldExpr.ChildNodes.Add(columnAlias);
                }
            }
        }

        /// <summary>
        /// Appends each GROUP BY field to the ORDER BY unless it is already there by text or by its
        /// select-list alias. Fields inside a function expression are skipped.
        /// </summary>
        private static void TransformGroupByFieldsToOrderByFields(Node selectStmt, INode orderByExpr)
        {
            var groupByExpr = selectStmt.GetChild(NodeIdent.GroupByExpr);
            if (groupByExpr == null)
                return;
            foreach (var groupByFieldExpr in groupByExpr.GetNodes(NodeIdent.FieldExpr))
            {
                if (groupByFieldExpr.GetParentRecursive(NodeIdent.ColumnFunctionExpr) != null)
                    continue;
                if (orderByExpr.ChildNodes.Any(item => item.GenerateValue().Trim() == groupByFieldExpr.GenerateValue().Trim()))
                    continue;
                var columnName = selectStmt.GetChild(NodeIdent.FieldExprList).GetNodes(NodeIdent.ColumnName)
                    .FirstOrDefault(item => item.GenerateValue().Trim() == groupByFieldExpr.GenerateValue().Trim());
                var columnAlias = columnName?.GetSibling(NodeIdent.ColumnAlias);
                if (columnAlias != null && orderByExpr.ChildNodes.Any(item =>
                        item.GenerateValue().Trim() == columnAlias.GenerateValue().Trim()))
                    continue;
                // A comma is added only when something other than the ORDER BY token or a comma
                // comes last, so separators never double.
                if (orderByExpr.ChildNodes.LastOrDefault()?.Ident != NodeIdent.OrderByToken)
                {
                    if (orderByExpr.ChildNodes.LastOrDefault()?.Ident != NodeIdent.CommaToken)
                    {
                        orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
                    }
                }
                // A clone is added because the original field stays in the GROUP BY clause.
                orderByExpr.AddChild((INode)groupByFieldExpr.Clone());
                orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
            }
            // Leaves no trailing comma, so a later caller can rely on the list ending in a field
            // or in the ORDER BY token.
            if (orderByExpr.ChildNodes.LastOrDefault()?.Ident == NodeIdent.CommaToken)
                orderByExpr.ChildNodes.RemoveAt(orderByExpr.ChildNodes.Count - 1);
        }

        /// <summary>
        /// For an ungrouped select with an aggregate in its own field list or in an enclosing
        /// select's, the aggregate text is appended as one more ordering field. Grouped selects are
        /// left to TransformGroupByFieldsToOrderByFields.
        /// </summary>
        private static void TransformAggregateFunctionsToOrderByFields(Node selectStmt, INode orderByExpr)
        {
            var aggregateFunction = CheckForAggregateFunctionRecursive(selectStmt);
            if (aggregateFunction == null)
                return;
            if (selectStmt.GetChild(NodeIdent.GroupByExpr) != null)
                return;
            if (orderByExpr.ChildNodes.Any(item =>
                    item.GenerateValue().Trim() == aggregateFunction.GenerateValue().Trim()))
                return;
            var columnName = selectStmt.GetChild(NodeIdent.FieldExprList).GetNodes(NodeIdent.ColumnName)
                .FirstOrDefault(item => item.GenerateValue().Trim() == aggregateFunction.GenerateValue().Trim());
            var columnAlias = columnName?.GetSibling(NodeIdent.ColumnAlias);
            if (columnAlias != null && orderByExpr.ChildNodes.Any(item =>
                    item.GenerateValue().Trim() == columnAlias.GenerateValue().Trim()))
                return;
            if (orderByExpr.ChildNodes.LastOrDefault()?.Ident != NodeIdent.OrderByToken)
            {
                if (orderByExpr.ChildNodes.LastOrDefault()?.Ident != NodeIdent.CommaToken)
                {
                    orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
                }
            }
            orderByExpr.AddChild(Structure.Structure.CreateFieldExprNode(aggregateFunction.GenerateValue(), null,
                null));
            orderByExpr.AddChild(NodeIdent.CommaToken, ", ");
            // This undoes the comma added just above, so the net change is one field without a
            // trailing separator.
            if (orderByExpr.ChildNodes.LastOrDefault()?.Ident == NodeIdent.CommaToken)
                orderByExpr.ChildNodes.RemoveAt(orderByExpr.ChildNodes.Count - 1);
        }

        /// <summary>
        /// Only the select's FieldExprList child is searched, with the general aggregate kind
        /// first, then SUM, then AVG; the first one found is returned. A null node or a missing
        /// list gives null.
        /// </summary>
        private static INode GetAggregateFunction(INode selectStmt)
        {
            var aggregateFunction = selectStmt?.GetChild(NodeIdent.FieldExprList)
                ?.GetDescendant(NodeIdent.AggregateFunctions);
            aggregateFunction = aggregateFunction ??
                                selectStmt?.GetChild(NodeIdent.FieldExprList)?.GetDescendant(NodeIdent.SumFunction);
            aggregateFunction = aggregateFunction ??
                                selectStmt?.GetChild(NodeIdent.FieldExprList)?.GetDescendant(NodeIdent.AvgFunction);
            return aggregateFunction;
        }

        /// <summary>
        /// Walks up through the enclosing SelectStmts and returns the first aggregate found. A node
        /// without a FieldExprList child, such as a TblExpr, is judged only by its ancestors.
        /// </summary>
        private static INode CheckForAggregateFunctionRecursive(INode selectStmt)
        {
            var aggregateFunction = GetAggregateFunction(selectStmt);
            if (aggregateFunction != null)
                return aggregateFunction;

            var parentSelectStmt = selectStmt.GetParentRecursive(NodeIdent.SelectStmt);
            if (parentSelectStmt != null)
                return CheckForAggregateFunctionRecursive(parentSelectStmt);

            return null;
        }

        /// <summary>
        /// A four-child LIMIT has "0" and a comma inserted at index 2. Its old child 2 moves to
        /// index 4, so LIMIT 10 reads as offset 0, count 10. Any other shape is left unchanged.
        /// </summary>
        private static void TransformLimitStmtToTopStmt(INode curNode)
        {
            if (curNode.Ident != NodeIdent.LimitStmt)
                return;
            if (curNode.ChildNodes.Count != 4)
                return;

            // Inserting the comma first and then the number at the same index puts "0" before ",".
            curNode.ChildNodes.Insert(2, new Node(NodeIdent.CommaToken, ","));
            curNode.ChildNodes.Insert(2, new Node(NodeIdent.NumberToken, "0"));
        }

        protected override void TransformLimitStmt(INode transInfo)
        {
            TransformLimitStmtNew(transInfo);
        }

        /// <summary>
        /// Rewrites TRIM(x) as LTRIM(RTRIM(x)) in place, using child index 2 as x. The closing
        /// bracket carries a trailing space so the next token stays separated.
        /// </summary>
        protected override void TransformTrim(INode transInfo)
        {
            foreach (var trimFunctionNode in transInfo.GetNodes(NodeIdent.TrimFunction))
            {
                var newLtrimNode = new Node(NodeIdent.LtrimFunction);
                newLtrimNode.AddChild(NodeIdent.LtrimToken, "LTRIM");
                newLtrimNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                var newRtrimNode = new Node(NodeIdent.RtrimFunction);
                newRtrimNode.AddChild(NodeIdent.RtrimToken, "RTRIM");
                newRtrimNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                newRtrimNode.AddChild((Node)trimFunctionNode[2].Clone());
                newRtrimNode.AddChild(NodeIdent.ClosingBracketToken, ")");
                newLtrimNode.AddChild(newRtrimNode);
                newLtrimNode.AddChild(NodeIdent.ClosingBracketToken, ") ");
                trimFunctionNode.Ident = newLtrimNode.Ident;
                trimFunctionNode.Type = newLtrimNode.Type;
                trimFunctionNode.ChildNodes = newLtrimNode.ChildNodes;
            }
        }

        /// <summary>
        /// Puts N before each quoted string value, which makes it a Unicode literal in T-SQL, for
        /// example 'abc' becomes N'abc'.
        /// </summary>
        protected override void TransformValueToUniCodeValue(INode transInfo)
        {
            foreach (var valueNode in transInfo.GetNodes(NodeIdent.Value))
            {
                // The prefix check keeps a second pass from adding another N, and values that are
                // not quoted strings are skipped.
                if (valueNode.GetChild(NodeIdent.UniCodePrefixToken) == null &&
                    valueNode.GetChild(NodeIdent.QuotedStringToken) != null)
                    valueNode.ChildNodes.Insert(0, new Node(NodeIdent.UniCodePrefixToken, "N"));
            }
        }
    }
}
