using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Transformer;
using CyroTix.Restricts.Exceptions;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.Manager;
using CyroTix.Toolkit.Session;
using CyroTix.DbLayer.Lib.Parser.Structure;
using RestrictionSet = CyroTix.Toolkit.Session.RestrictionSet;

namespace CyroTix.Restricts.Restriction
{
    /// <summary>
    /// muss das document unberührt lassen wenn die optoions leer sind
    /// use cases: selct all from xy where abc -> (select all from xy where abc)
    ///            select all from xy, anz where xy.id = anz.x_id and abc -> (select all from xy where abc), anz where xy.id = anz.x_id and abc
    ///            select all from xy where abc and select all from sl where dms and ... -> (select all from xy where abc) and (select all from sl where dms) and ...
    ///            select all, .... from blub, (select all .. from blob where abc) as blob, ...
    /// </summary>
    public class RestrictionTransformer : ITransformer
    {
        private readonly RestrictionManager _restrictionManager;

        // ## Konstruktion #############################################
        #region Konstruktion
        public RestrictionTransformer(RestrictionManager restrictionManager)
        {
            if (restrictionManager == null)
            {
                throw new ArgumentNullException("restrictionManager");
            }

            _restrictionManager = restrictionManager;
        }
        #endregion

        // ## Interface ITransformer #############################################
        #region Interface ITransformer

        /// <summary>
        /// Basiert die Struktur auf einem SelectStmt, DeleteStmt bzw UpdateStmt wird die zuvor festgesetzte Restriktion mit aufgenommmen.
        /// Ein UpdateStmt basiert immer nur auf eine Tabelle. Restriktionen dürfen Updates in der Datenbank nur durch die vorhandenen Attributbestimmung beschränken.
        /// </summary>
        /// <param name="structure">SqlStmt mit der Struktur der DBLayer-Grammatik.</param>
        /// <param name="args">muss vom Typ restriction option sein.</param>
        /// <returns>Das originale oder ein angepasstes SQLStmt.</returns>
        public INode Transform(INode structure, Object args)
        {
            // Any args that are not a non-empty RestrictionSet leave the structure untouched and
            // return it unchanged.
            var restrictionOptions = args as RestrictionSet;

            if (restrictionOptions == null || restrictionOptions.Count == 0)
            {
                return structure;
            }

            // Each statement goes through all three transforms; each returns at once unless its
            // own statement kind is present.
            foreach (INode sqlStmt in structure[0].GetChilds(NodeIdent.SQLStmt))
            {
                // Statements with UNION, GROUP BY, ORDER BY, LIMIT or MINUS are passed over
                // unrestricted. The grammar puts these clauses into the statement itself.
                if (!CheckConstraints(sqlStmt[0]))
                {
                    continue;
                }

                TransformSelectStmt(sqlStmt, restrictionOptions);
                TransformUpdateStmt(sqlStmt, restrictionOptions);
                TransformDeleteStmt(sqlStmt, restrictionOptions);
            }

            return structure;
        }

        #endregion

        // ## Tranformationen #############################################
        #region Tranformationen

        #region Hilfsmethoden
        public INode TransformSelectStmt(INode sqlStmt, RestrictionSet restrictionOptions)
        {
            if (!sqlStmt.ChildExists(NodeIdent.SelectStmt))
            {
                return sqlStmt;
            }

            SortedList<INode, FilterOperationAdapter> restrictionsToApply;
            // Select keeps mandator restrictions; update and delete drop them.
            var tables = GetTables(sqlStmt, true, restrictionOptions, out restrictionsToApply);

            // tabellen die sich in der liste des zu ändernden wiederfinden werden nun tatsächlich in der struktur verändert
            foreach (KeyValuePair<INode, FilterOperationAdapter> pair in restrictionsToApply)
            {
                // Only table nodes whose key matches a restriction are rewritten, each in place as
                // a filtered subselect.
                foreach (KeyValuePair<INode, String> table in tables.Where(x => x.Key == pair.Key))
                {
                    AddSelectRestriction(table.Key, restrictionsToApply[table.Key]);
                }
            }

            return sqlStmt;
        }

        public INode TransformUpdateStmt(INode sqlStmt, RestrictionSet restrictionOptions)
        {
            if (!sqlStmt.ChildExists(NodeIdent.UpdateStmt))
            {
                return sqlStmt;
            }

            SortedList<INode, FilterOperationAdapter> restrictionsToApply;
            // Update and delete add the filter to the statement's WHERE clause instead of wrapping
            // tables.
            var tables = GetTables(sqlStmt, false, restrictionOptions, out restrictionsToApply);

            // tabellen die sich in der liste des zu ändernden wiederfinden werden nun tatsächlich in der struktur verändert
            AddWhereRestrictions(sqlStmt, restrictionsToApply, tables);

            return sqlStmt;
        }

        public INode TransformDeleteStmt(INode sqlStmt, RestrictionSet restrictionOptions)
        {
            if (!sqlStmt.ChildExists(NodeIdent.DeleteStmt))
            {
                return sqlStmt;
            }

            SortedList<INode, FilterOperationAdapter> restrictionsToApply;
            var tables = GetTables(sqlStmt, false, restrictionOptions, out restrictionsToApply);

            // tabellen die sich in der liste des zu ändernden wiederfinden werden nun tatsächlich in der struktur verändert
            AddWhereRestrictions(sqlStmt, restrictionsToApply, tables);

            return sqlStmt;
        }

        /// <summary>
        /// Throws when any row fails the clause, e.g. 10 rows with only 8 passing raises
        /// ValueCheckException carrying the verbose text.
        /// </summary>
        public static void CheckDataTableValues(DataTable datatable, string restrictionclause, string restrictionclauseVerbose)
        {
            var result1 = datatable.Rows.Count;
            var result2 = datatable.Select(restrictionclause).Length;

            if (result1 != result2)
            {
                throw new ValueCheckException(restrictionclauseVerbose);
            }
        }

        #endregion
        #region Hilfsmethoden private

        private List<KeyValuePair<INode, String>> GetTables(INode structure, Boolean select, RestrictionSet restrictionOptions, out SortedList<INode, FilterOperationAdapter> restrictionsToApply)
        {
            if (!select)
            {
                // Works on a clone, so the caller's set keeps its mandator restrictions.
                restrictionOptions = restrictionOptions.CloneAndRemoveMandatorRestrictions();
            }

            // zu überschründende tabellen aus der struktur holen
            List<KeyValuePair<INode, String>> tables = GetTables(structure).Where(node => node != null)
                                                                           .Select(
                                                                               node =>
                                                                               new KeyValuePair<INode, String>(node,
                                                                                                               node.GenerateValue()
                                                                                                                   .Replace("[", "")
                                                                                                                   .Replace("]", "")
                                                                                                                   .Trim())).ToList();

            // Names have brackets and spaces removed first, so "[xy] " is matched as "xy".
            restrictionsToApply = _restrictionManager.RestrictionsToApply(tables.ToArray(), restrictionOptions, true);

            return tables;
        }
        // ## Methoden #############################################
        #region Methoden

        private static void AddWhereRestrictions(INode structure, SortedList<INode, FilterOperationAdapter> restrictionsToApply, List<KeyValuePair<INode, String>> tables)
        {
            // tabellen die sich in der liste des zu ändernden wiederfinden werden nun tatsächlich in der struktur verändert
            foreach (KeyValuePair<INode, FilterOperationAdapter> pair in restrictionsToApply)
            {
                foreach (KeyValuePair<INode, String> table in tables.Where(x => x.Key == pair.Key))
                {
                    // A statement touching several restricted tables gets one AND-ed filter per
                    // match.
                    AddWhereRestriction(structure, restrictionsToApply[table.Key]);
                }
            }
        }

        private static IEnumerable<INode> GetTables(INode node)
        {
            // Table expressions without a tableIdent child yield null, which the caller filters
            // out.
            IEnumerable<INode> tblExpr = node.GetNodes(NodeIdent.TblExpr);
            IEnumerable<INode> tables = tblExpr.Select(tblExprNode => tblExprNode.GetChild(NodeIdent.TableName));

            return tables.ToList();
        }

        private static Boolean CheckConstraints(INode node)
        {
            return !node.ChildExists(NodeIdent.UnionExpr) && // UNION
                   !node.ChildExists(NodeIdent.GroupByExpr) && // GROUP BY
                   !node.ChildExists(NodeIdent.OrderByExpr) && // ORDER BY
                   !node.ChildExists(NodeIdent.LimitStmt) && // LIMIT
                   !node.ChildExists(NodeIdent.MinusToken); // MINUS
        }

        private static void AddSelectRestriction(INode table, INode filterOperation)
        {
            table.Type = NodeType.Token;

            // E.g. table xy with filter a=1 becomes "(SELECT * FROM xy WHERE a=1 ) xy", keeping
            // the name usable as an alias.
            var sb = new StringBuilder(String.Format("(SELECT * FROM {0} WHERE {1} ) ", table.GenerateValue().Trim(), filterOperation.GenerateValue()));

            // The name is only appended as an alias when no explicit table sibling exists.
            if (table.GetSibling(NodeIdent.TableAlias) == null)
            {
                sb.Append(" ");
                sb.Append(table.GenerateValue());
            }

            table.Value = sb.ToString();
        }

        private static void AddWhereRestriction(INode sqlStmt, INode filterOperation)
        {
            if (sqlStmt[0].GetDescendant(NodeIdent.WhereExpr) != null)
            {
                INode whereClause = sqlStmt[0].GetDescendant(NodeIdent.WhereExpr);

                // The existing condition is wrapped in parentheses before AND, so an OR in it
                // cannot bypass the filter.
                whereClause.ChildNodes.Insert(0, new Node(NodeIdent.OpeningBracketToken, "("));
                whereClause.AddChild(new Node(NodeIdent.ClosingBracketToken, ")"));

                whereClause.AddChild(NodeIdent.AndToken, " AND ");
                whereClause.AddChild(filterOperation);
            }
            else
            {
                // Without a WHERE clause a new one is appended holding just the filter.
                var whereClause = new Node(NodeIdent.WhereExpr);
                whereClause.AddChild(NodeIdent.WhereToken, " WHERE ");
                whereClause.AddChild(filterOperation);

                sqlStmt.AddChild(whereClause);
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
