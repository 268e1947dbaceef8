/*
 * Rewrites an MS SQL statement so that each table matching a restriction is replaced by a filtered
 * subselect. AddRestrictions parses the text, GetRestrictions pairs each table-name node with its
 * restriction (merging several restrictions for one table), AddRestriction overwrites those nodes
 * in place, and the tree is regenerated as SQL. Failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.MsSql.Generated;
using CyroTix.Framework.Logging;

namespace CyroTix.DbLayer.Lib.Restricts
{
    public class Restricts
    {
        public string AddRestrictions(string sql, List<RestrictInfo> restrictInfos)
        {
            try
            {
                // Parse must run before Structure is read, since GetRestrictions walks the tree it
                // builds.
                var parser = new Parser.MsSql.Generated.Parser(new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(sql))));
                parser.Parse();

                var restrictions = GetRestrictions(parser.Structure, restrictInfos);

                foreach (var ri in restrictions)
                {
                    // Nodes are changed in place, so the GenerateValue call below emits the
                    // rewritten text.
                    AddRestriction(ri.Key, ri.Value);
                }

                return parser.Structure.GenerateValue();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to addRestrictions");
                throw;
            }
        }

        private static void AddRestriction(INode table, RestrictInfo restriction)
        {
            table.Type = NodeType.Token;
            // For TableName Orders, ColumnName Tenant, operator =, Value 5 and an empty
            // SingleDbRestriction, this yields "(SELECT * FROM Orders Orders_RESTR WHERE Tenant =
            // 5)"; a non-empty SingleDbRestriction needs its own leading space.
            var value = string.Format("(SELECT * FROM {0} {0}_RESTR WHERE {1} {2} {3}{4})",
               restriction.TableName, restriction.ColumnName, restriction.ResOperator, restriction.Value, restriction.SingleDbRestriction);
            // With no alias, the table name is appended as one, giving "(...) Orders", so outer
            // references to Orders still resolve.
            if (table.GetSibling(NodeIdent.TableAlias) == null)
            {
                value += " ";
                value += restriction.TableName;
            }

            table.Value = value;
        }

        private static IEnumerable<INode> GetTables(INode node)
        {
            if (!CheckConstraints(node))
            {
                // Null marks a create, drop or alter statement; GetRestrictions then returns an
                // empty dictionary and the SQL is regenerated unchanged.
                return null;
            }
            return node.GetNodes(NodeIdent.TblExpr).Select(tblExprNode => tblExprNode.GetChild(NodeIdent.TableName)).ToList();
        }

        private static Dictionary<INode, RestrictInfo> GetRestrictions(INode node, IEnumerable<RestrictInfo> restrictInfos)
        {
            var dic = new Dictionary<INode, RestrictInfo>();
            var noderesult = GetTables(node);
            if (noderesult == null)
            {
                return dic;
            }
            foreach (var nodenorm in noderesult)
            {
                foreach (RestrictInfo ris in restrictInfos)
                {
                    // Names match after trimming and ignoring case, so one table node can match
                    // several entries.
                    if (nodenorm.GetChild(NodeIdent.IdentToken).Value.Trim().Equals(ris.TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        // A further restriction on the same table is AND-ed to the ones before it,
                        // all in the table's one subselect.
                        RestrictInfo before;
                        // With Tenant = 5 then Active = 1, this yields ColumnName "(Tenant" and
                        // SingleDbRestriction ") AND (Active = 1)", so the WHERE reads "(Tenant =
                        // 5) AND (Active = 1)".
                        dic[nodenorm] = !dic.TryGetValue(nodenorm, out before) ? ris : new RestrictInfo
                        {
                            TableName = before.TableName, ColumnName = "(" + before.ColumnName, ResOperator = before.ResOperator, Value = before.Value,
                            SingleDbRestriction = before.SingleDbRestriction + ") AND (" + ris.ColumnName + " " + ris.ResOperator + " " + ris.Value + ris.SingleDbRestriction + ")"
                        };
                    }
                }
            }
            return dic;
        }

        private static bool CheckConstraints(INode node)
        {
            // Only direct children of the given node are checked.
            return
                !node.ChildExists(NodeIdent.CreateTableStmt) &&
                !node.ChildExists(NodeIdent.CreateViewStmt) &&
                !node.ChildExists(NodeIdent.DropTableStmt) &&
                !node.ChildExists(NodeIdent.DropViewStmt) &&
                !node.ChildExists(NodeIdent.AlterStmt);
        }
    }
}
