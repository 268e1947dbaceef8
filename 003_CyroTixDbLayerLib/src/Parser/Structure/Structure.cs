/*
 * Builds SQL syntax-tree fragments as Node objects whose token children hold the literal SQL text
 * in the order it appears, for example AVG, "(", an argument subtree, ")". Closing tokens and
 * identifiers usually carry a trailing space so that adjacent words stay apart. Some builders wrap
 * their result in a FieldExpr so it can sit in a select list; others return the bare function or
 * statement node for the caller to place. The CONVERT argument builders produce only the inner
 * type/value/style list, which CreateConvertStmt then wraps. CreateIsNullFunctionNode and
 * CreateValueNode parse caller text by prefixing "Select " and running it through a db layer
 * created from the current thread's security token, so that token must be available.
 */
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.Framework;
using CyroTix.Framework.Session;
using CyroTix.Framework.Utils;
using System;

namespace CyroTix.DbLayer.Lib.Parser.Structure
{
    public static class Structure
    {
        #region StatementStructures
        /// <summary>
        /// Style number written as the last CONVERT argument by the date, datetime and nvarchar
        /// builders whenever no other style is supplied.
        /// </summary>
        internal const string DbDateStyle = "102";

        /// <summary>
        /// AVG Constructor
        /// </summary>
        /// <param name="node">field</param>
        public static Node CreateAvgFunctionNode(INode node)
        {
            // Children go in SQL order: AVG ( field ). The closing bracket has no trailing space,
            // unlike most builders here, and the node is returned unwrapped, not inside a
            // FieldExpr.
            var avgFunctionNode = new Node(NodeIdent.AvgFunction);
            avgFunctionNode.AddChild(NodeIdent.AvgToken, "AVG");
            avgFunctionNode.AddChild(NodeIdent.OpeningBracketToken, "(");
            avgFunctionNode.AddChild(node);
            avgFunctionNode.AddChild(NodeIdent.ClosingBracketToken, ")");

            return avgFunctionNode;
        }

        /// <summary>
        /// Same shape as the AVG builder: SUM ( node ) with no trailing space, returned as a bare
        /// SumFunction node for the caller to place.
        /// </summary>
        public static Node CreateSumFunctionNode(INode node)
        {
            var sumFunctionNode = new Node(NodeIdent.SumFunction);
            sumFunctionNode.AddChild(NodeIdent.SumToken, "SUM");
            sumFunctionNode.AddChild(NodeIdent.OpeningBracketToken, "(");
            sumFunctionNode.AddChild(node);
            sumFunctionNode.AddChild(NodeIdent.ClosingBracketToken, ")");

            return sumFunctionNode;
        }

        public static Node CreateCastFunctionNode(INode castArgumentNode, INode dataTpyeToken)
        {
            // The result is FieldExpr > CastFunction. The argument sits under CastArgument and the
            // type token under CastTarget > DataType. With a column x and a type token INT, the
            // tokens read CAST(x AS INT) .
            var fieldExpressionNode = new Node(NodeIdent.FieldExpr);
            var castFunctionNode = new Node(NodeIdent.CastFunction);
            castFunctionNode.AddChild(NodeIdent.CastToken, "CAST");
            castFunctionNode.AddChild(NodeIdent.OpeningBracketToken, "(");
            var castArgumentExpressionNode = new Node(NodeIdent.CastArgument);
            castArgumentExpressionNode.AddChild(castArgumentNode);
            castFunctionNode.AddChild(castArgumentExpressionNode);
            // The AS token carries a space on both sides because neither the argument subtree nor
            // the type token is guaranteed to end or start with one.
            castFunctionNode.AddChild(NodeIdent.AsToken, " AS ");
            var castTargetNode = new Node(NodeIdent.CastTarget);
            var dataTypeNode = new Node(NodeIdent.DataType);
            dataTypeNode.AddChild(dataTpyeToken);
            castTargetNode.AddChild(dataTypeNode);
            castFunctionNode.AddChild(castTargetNode);
            castFunctionNode.AddChild(NodeIdent.ClosingBracketToken, ") ");
            fieldExpressionNode.AddChild(castFunctionNode);

            return fieldExpressionNode;
        }

        public static Node CreateIsNullFunctionNode(INode nodeToCheck, string valueIfNull)
        {
            // The result nests as FieldExpr > ColumnFunctionExpr > IsNullFunction, and its
            // children read ISNULL(checked,fallback) .
            var fieldExpr = new Node(NodeIdent.FieldExpr);
            var columnFuncExpr = new Node(NodeIdent.ColumnFunctionExpr);
            var isNullFunction = new Node(NodeIdent.IsNullFunction);
            isNullFunction.AddChild(new Node(NodeIdent.IsNullToken, "ISNULL"));
            isNullFunction.AddChild(NodeIdent.OpeningBracketToken, "(");
            isNullFunction.AddChild(nodeToCheck);
            isNullFunction.AddChild(NodeIdent.CommaToken, ",");

            // valueIfNull is raw SQL, not a literal. It is parsed as "Select " + valueIfNull, and
            // the first FieldExpr of that tree becomes the second argument. The caller must
            // therefore quote strings itself, e.g. pass "'none'" or "0".
            var dblayer = Layer.DbLayer.CreateDbLayer(SecurityToken.FromThread().InstallId, DbTypes.MsSql, "TestDb");
            var fieldExpression = dblayer.GetNodeStructure("Select " + valueIfNull, null).GetDescendant(NodeIdent.FieldExpr);

            isNullFunction.AddChild(fieldExpression);
            isNullFunction.AddChild(NodeIdent.ClosingBracketToken, ") ");
            columnFuncExpr.AddChild(isNullFunction);
            fieldExpr.AddChild(columnFuncExpr);

            return fieldExpr;
        }

        public static Node CreateConvertDateTimeStmt(INode valueNode)
        {
            // Holds only the argument list DATETIME,value,102. Passing this node to
            // CreateConvertStmt yields CONVERT(DATETIME,value,102) .
            var convertDateTimeNode = new Node(NodeIdent.ConvertDateTimeStmt);
            convertDateTimeNode.AddChild(NodeIdent.DateTimeToken, "DATETIME");
            convertDateTimeNode.AddChild(NodeIdent.CommaToken, ",");
            convertDateTimeNode.AddChild(valueNode);
            convertDateTimeNode.AddChild(NodeIdent.CommaToken, ",");
            convertDateTimeNode.AddChild(NodeIdent.NumberToken, DbDateStyle);

            return convertDateTimeNode;
        }

        public static Node CreateConvertDateStmt(INode valueNode)
        {
            // Same as the datetime builder but with DATE as the target type. Its output also needs
            // CreateConvertStmt around it.
            var convertDateNode = new Node(NodeIdent.ConvertDateStmt);
            convertDateNode.AddChild(NodeIdent.DateToken, "DATE");
            convertDateNode.AddChild(NodeIdent.CommaToken, ",");
            convertDateNode.AddChild(valueNode);
            convertDateNode.AddChild(NodeIdent.CommaToken, ",");
            convertDateNode.AddChild(NodeIdent.NumberToken, DbDateStyle);

            return convertDateNode;
        }

        public static Node CreateConvertVarCharStmt(INode valueNode)
        {
            // Argument list for a conversion to NVARCHAR. It is also wrapped by CreateConvertStmt.
            var convertStringNode = new Node(NodeIdent.ConvertNVarCharStmt);
            convertStringNode.AddChild(NodeIdent.DateTimeToken, "NVARCHAR");
            convertStringNode.AddChild(NodeIdent.CommaToken, ",");
            convertStringNode.AddChild(valueNode);
            convertStringNode.AddChild(NodeIdent.CommaToken, ",");
            // A value node with exactly ten children is treated as carrying its own style in child
            // 8. That value becomes the CONVERT style, and children 8 and 7 are removed from the
            // value node (which is already attached above). Removing index 8 before index 7 keeps
            // index 7 pointing at the intended child. Any other child count gets the default
            // style.
            if (valueNode.ChildNodes.Count == 10)
            {
                var styleParam = valueNode[8].Value;
                valueNode.RemoveChild(valueNode[8]);
                valueNode.RemoveChild(valueNode[7]);
                convertStringNode.AddChild(NodeIdent.NumberToken, styleParam);
            }
            else
            {
                convertStringNode.AddChild(NodeIdent.NumberToken, DbDateStyle);
            }
            

            return convertStringNode;
        }

        public static Node CreateConvertStmt(INode convertDataTypeNode)
        {
            // Wraps one of the argument-list nodes above: CONVERT ( list ) , with a trailing space
            // after the closing bracket.
            var convertNode = new Node(NodeIdent.ConvertStmt);
            convertNode.AddChild(NodeIdent.ConvertToken, "CONVERT");
            convertNode.AddChild(NodeIdent.OpeningBracketToken, "(");
            convertNode.AddChild(convertDataTypeNode);
            convertNode.AddChild(NodeIdent.ClosingBracketToken, ") ");

            return convertNode;
        }

        public static Node CreateTableExprNode(string tableName, string tableAlias = null)
        {
            // The alias is added only when it is non-null. An empty string still produces an alias
            // node, unlike the field builder below, which checks IsNullOrEmpty.
            var node = new Node(NodeIdent.TblExpr);
            node.AddChild(CreateTableNameNode(tableName));
            if(tableAlias != null) node.AddChild(CreateTableAliasNode(tableAlias));
            return node;
        }

        public static Node CreateTableNameNode(string tableName)
        {
            // The name is used verbatim, with no brackets or quoting, plus a trailing space. For
            // example, "Orders" gives the token "Orders ".
            var tableNameNode = new Node(NodeIdent.TableName);
            var tableNameIdent = new Node(NodeIdent.Ident);
            tableNameIdent.AddChild(NodeIdent.IdentToken, tableName + " ");
            tableNameNode.AddChild(tableNameIdent);
            return tableNameNode;
        }

        public static Node CreateStringLiteralNode(string str)
        {
            // Doubles each embedded single quote and wraps the result in quotes with a trailing
            // space, so it's becomes 'it''s' . str must not be null, since Replace is called on
            // it.
            return new Node(NodeIdent.QuotedStringToken, "'" + str.Replace("'", "''") + "' ");
        }

        public static Node CreateTableAliasNode(string tableAlias)
        {
            // Same shape as the table name node, but tagged TableAlias, so the text is the alias
            // plus a trailing space.
            var tableNameNode = new Node(NodeIdent.TableAlias);
            var tableNameIdent = new Node(NodeIdent.Ident);
            tableNameIdent.AddChild(NodeIdent.IdentToken, tableAlias + " ");
            tableNameNode.AddChild(tableNameIdent);
            return tableNameNode;
        }

        public static Node CreateTableNamePrefixNode(string tableName)
        {
            // No trailing space is added here, because callers follow the prefix directly with a
            // dot token.
            var tableNamePrefix = new Node(NodeIdent.TableNamePrefix);
            var tableNameIdent = new Node(NodeIdent.Ident);
            tableNameIdent.AddChild(NodeIdent.IdentToken, tableName);
            tableNamePrefix.AddChild(tableNameIdent);
            return tableNamePrefix;
        }

        public static Node CreateFieldExprNode(string columnName, string tableNamePrefix = null, string columnAlias = null)
        {
            // The result reads [prefix.]column [AS alias]. For example, ("Id", "t", "Key") gives
            // t.Id AS Key . The AS part is added only for a non-empty alias.
            var node = new Node(NodeIdent.FieldExpr);
            node.AddChild(CreateColumnNameNode(columnName, tableNamePrefix));
            if (!string.IsNullOrEmpty(columnAlias))
            {
                node.AddChild(NodeIdent.AsToken, "AS ");
                node.AddChild(CreateColumnAliasNode(columnAlias));
            }

            return node;
        }

        public static Node CreateColumnNameNode(string columnName, string tableNamePrefix = null)
        {
            var columnNameNode = new Node(NodeIdent.ColumnName);
            // The prefix is trimmed and any square brackets are removed, so " [t]" becomes t. The
            // column name itself is left untouched and gets a trailing space.
            if (!string.IsNullOrEmpty(tableNamePrefix))
            {
                tableNamePrefix = tableNamePrefix.Trim().Replace("[", "").Replace("]", "");
                columnNameNode.AddChild(CreateTableNamePrefixNode(tableNamePrefix));
                columnNameNode.AddChild(NodeIdent.DotToken, ".");
            }
            var columnNameIdent = new Node(NodeIdent.Ident);
            columnNameIdent.AddChild(NodeIdent.IdentToken, columnName + " ");
            columnNameNode.AddChild(columnNameIdent);
            return columnNameNode;
        }

        public static Node CreateColumnAliasNode(string columnAlias)
        {
            // Plain, unbracketed alias identifier with a trailing space, used by the field,
            // ROW_NUMBER and DENSE_RANK builders.
            var columnAliasNode = new Node(NodeIdent.ColumnAlias);
            var columnAliasIdent = new Node(NodeIdent.Ident);
            columnAliasIdent.AddChild(NodeIdent.IdentToken, columnAlias + " ");
            columnAliasNode.AddChild(columnAliasIdent);
            return columnAliasNode;
        }

        public static Node CreateEnclosedColumnNameNode(string columnName, string tableNamePrefix = null)
        {
            // Existing brackets and surrounding spaces are stripped first so that the brackets
            // added below are not doubled. For example, " [Name] " becomes [Name] .
            columnName = columnName.Trim().Replace("[", "").Replace("]", "");
            var columnNameNode = new Node(NodeIdent.ColumnName);
            var columnNameIdent = new Node(NodeIdent.Ident);
            var columnNameEnclosedIdent = new Node(NodeIdent.EnclosedIdent);
            columnNameEnclosedIdent.AddChild(NodeIdent.OpeningBracketToken, "[");
            // With a prefix, the prefix and the dot precede the brackets, giving T.[Col].
            if (!string.IsNullOrEmpty(tableNamePrefix))
            {
                tableNamePrefix = tableNamePrefix.Trim().Replace("[", "").Replace("]", "");
                columnNameNode.AddChild(CreateTableNamePrefixNode(tableNamePrefix));
                columnNameNode.AddChild(NodeIdent.DotToken, ".");
            }
            columnNameEnclosedIdent.AddChild(NodeIdent.IdentToken, columnName);
            columnNameEnclosedIdent.AddChild(NodeIdent.ClosingBracketToken, "] ");
            columnNameIdent.AddChild(columnNameEnclosedIdent);
            columnNameNode.AddChild(columnNameIdent);
            return columnNameNode;
        }

        public static Node CreateEnclosedColumnAliasNode(string columnName)
        {
            columnName = columnName.Trim().Replace("[", "").Replace("]", "");
            // Bracketed alias built the same way as the enclosed column name: brackets are
            // stripped, then the text is re-enclosed as [alias] with a trailing space.
            var columnAliasNode = new Node(NodeIdent.ColumnAlias);
            var columnAliasIdent = new Node(NodeIdent.Ident);
            var columnAliasEnclosedIdent = new Node(NodeIdent.EnclosedIdent);
            columnAliasEnclosedIdent.AddChild(NodeIdent.OpeningBracketToken, "[");
            columnAliasEnclosedIdent.AddChild(NodeIdent.IdentToken, columnName);
            columnAliasEnclosedIdent.AddChild(NodeIdent.ClosingBracketToken, "] ");
            columnAliasIdent.AddChild(columnAliasEnclosedIdent);
            columnAliasNode.AddChild(columnAliasIdent);
            return columnAliasNode;
        }

        public static Node CreateTopExprNode(INode numberNode)
        {
            // Produces TOP(n) , where numberNode supplies n inside a TopConstraint node.
            var topExpr = new Node(NodeIdent.TopExpr);
            topExpr.AddChild(NodeIdent.TopExpr, "TOP");
            topExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            var topConstraint = new Node(NodeIdent.TopConstraint);
            topConstraint.AddChild(numberNode);
            topExpr.AddChild(topConstraint);
            topExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            return topExpr;
        }

        public static Node CreateRowNumberExpr(INode orderByExprNode, string rowNumberExprAlias = null)
        {
            // Produces ROW_NUMBER() OVER (order) AS alias inside a FieldExpr. The caller's node
            // supplies everything inside the OVER brackets, including the ORDER BY keyword if one
            // is wanted.
            var fieldExpressionNode = new Node(NodeIdent.FieldExpr);
            var rowNumberExpr = new Node(NodeIdent.RowNumberExpr);
            rowNumberExpr.AddChild(NodeIdent.RowNumberToken, "ROW_NUMBER");
            rowNumberExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            rowNumberExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            rowNumberExpr.AddChild(NodeIdent.OverToken, "OVER ");
            rowNumberExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            rowNumberExpr.AddChild(orderByExprNode);
            rowNumberExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            fieldExpressionNode.AddChild(rowNumberExpr);
            if (!string.IsNullOrEmpty(rowNumberExprAlias))
            {
                fieldExpressionNode.AddChild(NodeIdent.AsToken, "AS ");
                fieldExpressionNode.AddChild(CreateColumnAliasNode(rowNumberExprAlias));
            }

            return fieldExpressionNode;
        }

        public static Node CreateDenseRankExpr(INode orderByExprNode, string rowNumberExprAlias = null)
        {
            // Identical in structure to the ROW_NUMBER builder, but with DENSE_RANK. The alias
            // parameter works the same way despite its name.
            var fieldExpressionNode = new Node(NodeIdent.FieldExpr);
            var denseRankExpr = new Node(NodeIdent.DenseRankExpr);
            denseRankExpr.AddChild(NodeIdent.DenseRankToken, "DENSE_RANK");
            denseRankExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            denseRankExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            denseRankExpr.AddChild(NodeIdent.OverToken, "OVER ");
            denseRankExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            denseRankExpr.AddChild(orderByExprNode);
            denseRankExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            fieldExpressionNode.AddChild(denseRankExpr);
            if (!string.IsNullOrEmpty(rowNumberExprAlias))
            {
                fieldExpressionNode.AddChild(NodeIdent.AsToken, "AS ");
                fieldExpressionNode.AddChild(CreateColumnAliasNode(rowNumberExprAlias));
            }

            return fieldExpressionNode;
        }

        public static Node CreateSubSelectStmtNode(INode selectStmtNode, string subSelectAlias = null)
        {
            // Wraps a select statement as a derived table: FromExpr( "(", FromExpr > TblExpr >
            // SubSelect > statement, ") ", optional alias ). The alias is added only when
            // non-empty.
            var fromExpr = new Node(NodeIdent.FromExpr);
            fromExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
            var fromSubExpr = new Node(NodeIdent.FromExpr);
            var tblExpr = new Node(NodeIdent.TblExpr);
            var subSelect = new Node(NodeIdent.SubSelect);
            subSelect.AddChild(selectStmtNode);
            tblExpr.AddChild(subSelect);
            fromSubExpr.AddChild(tblExpr);
            fromExpr.AddChild(fromSubExpr);
            fromExpr.AddChild(NodeIdent.ClosingBracketToken, ") ");
            if (!string.IsNullOrEmpty(subSelectAlias))
            {
                fromExpr.AddChild(CreateTableAliasNode(subSelectAlias));
            }

            return fromExpr;
        }

        public static Node CreateValueNode(string value)
        {
            var fieldExpressionNode = new Node(NodeIdent.FieldExpr);
            // The layer here comes from UnityDbLayerFactory rather than the explicit MsSql layer
            // used by the ISNULL builder. The value is parsed as "Select " + value, and the first
            // Value descendant of the result is used.
            var dblayer = UnityDbLayerFactory.Create(SecurityToken.FromThread().InstallId);
            INode valueNode = dblayer.GetNodeStructure("Select "+value, null).GetDescendant(NodeIdent.Value);
            // If parsing yields no Value node, the raw text becomes the node value unchanged.
            // Either way a space token is appended to that node before it is wrapped.
            valueNode = valueNode ?? new Node(NodeIdent.Value, value);
            valueNode.AddChild(NodeIdent.SpaceToken, " ");
            fieldExpressionNode.AddChild(valueNode);
            return fieldExpressionNode;
        }

        public static Node CreateScopeIdentityStmtNode(string ident = null)
        {
            // Produces SCOPE_IDENTITY() , optionally followed by [ident] . Unlike the enclosed
            // column builders, ident is not stripped of existing brackets.
            var fieldExpressionNode = new Node(NodeIdent.FieldExpr);
            var scopeIdentityStmt = new Node(NodeIdent.ScopeIdentityStmt);
            scopeIdentityStmt.AddChild(NodeIdent.ScopeIdentityToken, "SCOPE_IDENTITY");
            scopeIdentityStmt.AddChild(NodeIdent.OpeningBracketToken, "(");
            scopeIdentityStmt.AddChild(NodeIdent.ClosingBracketToken,") ");
            if(ident != null)
            {
                var identIdent = new Node(NodeIdent.Ident);
                var enclosedIdent = new Node(NodeIdent.EnclosedIdent);
                enclosedIdent.AddChild(NodeIdent.OpeningBracketToken, "[");
                enclosedIdent.AddChild(NodeIdent.IdentToken, ident);
                enclosedIdent.AddChild(NodeIdent.ClosingBracketToken, "] ");
                identIdent.AddChild(enclosedIdent);
                scopeIdentityStmt.AddChild(identIdent);
            }
            fieldExpressionNode.AddChild(scopeIdentityStmt);
            return fieldExpressionNode;
        }

        public static Node CreateXQueryFunctionNode(string xPathStmt)
        {
            // Every single quote is removed, not doubled, before the text is wrapped in quotes.
            // For example, /a[@b='c'] becomes '/a[@b=c]'. The result reads query('...') .
            xPathStmt = string.Format("'{0}'", xPathStmt.Replace("'", ""));
            var xQueryFunction = new Node(NodeIdent.XPathQueryFunction);
            xQueryFunction.AddChild(NodeIdent.XPathQueryToken, "query");
            xQueryFunction.AddChild(NodeIdent.OpeningBracketToken, "(");
            var xQueryExpr = new Node(NodeIdent.XPathStmt);
            xQueryExpr.AddChild(NodeIdent.QuotedStringToken, xPathStmt);
            xQueryFunction.AddChild(xQueryExpr);
            xQueryFunction.AddChild(NodeIdent.ClosingBracketToken, ") ");

            return xQueryFunction;
        }

        public static Node CreateXPathModifyFunctionNode(string xPathStmt)
        {
            // Same quote handling as the query builder, producing modify('...') .
            xPathStmt = string.Format("'{0}'", xPathStmt.Replace("'", ""));
            var xPathFunction = new Node(NodeIdent.XPathModifyFunction);
            xPathFunction.AddChild(NodeIdent.XPathExistToken, "modify");
            xPathFunction.AddChild(NodeIdent.OpeningBracketToken, "(");
            var xQueryExpr = new Node(NodeIdent.XPathStmt);
            xQueryExpr.AddChild(NodeIdent.QuotedStringToken, xPathStmt);
            xPathFunction.AddChild(xQueryExpr);
            xPathFunction.AddChild(NodeIdent.ClosingBracketToken, ") ");

            return xPathFunction;
        }

        public static Node CreateXPathExistFunctionNode(string xPathStmt)
        {
            // Same quote handling, producing exist('...') .
            xPathStmt = string.Format("'{0}'", xPathStmt.Replace("'", ""));
            var xPathFunction = new Node(NodeIdent.XPathExistFunction);
            xPathFunction.AddChild(NodeIdent.XPathExistToken, "exist");
            xPathFunction.AddChild(NodeIdent.OpeningBracketToken, "(");
            var xQueryExpr = new Node(NodeIdent.XPathStmt);
            xQueryExpr.AddChild(NodeIdent.QuotedStringToken, xPathStmt);
            xPathFunction.AddChild(xQueryExpr);
            xPathFunction.AddChild(NodeIdent.ClosingBracketToken, ") ");

            return xPathFunction;
        }

        public static Node CreateXPathValueFunctionNode(string xQuery, string sqlType)
        {
            // Both arguments lose their single quotes and are re-quoted separately. The result
            // reads value('xquery','type') , with each argument in its own XPathStmt node.
            xQuery = string.Format("'{0}'", xQuery.Replace("'", ""));
            sqlType = string.Format("'{0}'", sqlType.Replace("'", ""));
            var xPathFunction = new Node(NodeIdent.XPathValueFunction);
            xPathFunction.AddChild(NodeIdent.XPathValueToken, "value");
            xPathFunction.AddChild(NodeIdent.OpeningBracketToken, "(");
            var xQueryExpr = new Node(NodeIdent.XPathStmt);
            xQueryExpr.AddChild(NodeIdent.QuotedStringToken, xQuery);
            xPathFunction.AddChild(xQueryExpr);
            xPathFunction.AddChild(NodeIdent.CommaToken, ",");
            var sqlTypeExpr = new Node(NodeIdent.XPathStmt);
            sqlTypeExpr.AddChild(NodeIdent.QuotedStringToken, sqlType);
            xPathFunction.AddChild(sqlTypeExpr);
            xPathFunction.AddChild(NodeIdent.ClosingBracketToken, ") ");

            return xPathFunction;
        }
        #endregion
    }
}
