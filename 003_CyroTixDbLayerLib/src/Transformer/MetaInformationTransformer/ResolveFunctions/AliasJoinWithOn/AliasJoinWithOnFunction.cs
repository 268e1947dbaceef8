/*
 * Turns a join function into a join statement node, where the arguments carry table numbers, table
 * aliases and a quoted ON condition. Eval checks the argument count, and GenerateJoinInfos builds
 * one join info per table pair. The base GenerateJoinStmt then produces the result.
 * ClreateClosedFieldExprNode parses the ON text of one join info into a column, operator, column
 * node. It overwrites the shared LeftDefTable and RightDefTable fields on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinWithOn
{
    internal class AliasJoinWithOnFunction : JoinWithOnFunction
    {


        public AliasJoinWithOnFunction(string name)
            : base(name)
        {
        }


        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            // A fresh list is assigned on every call, so join infos from an earlier Eval on the
            // same instance are dropped.
            this.ListOfJoinInfos = new List<IJoinInfo>();

            // The first five arguments form the first join and go in order to the five-parameter
            // GenerateJoinInfo overload; arguments 0 and 2 must parse as integers, or int.Parse
            // throws FormatException.
            this.GenerateJoinInfo(int.Parse(lhSqlFunction[0]), lhSqlFunction[1],
                int.Parse(lhSqlFunction[2]), lhSqlFunction[3], lhSqlFunction[4]);

            // Each further join starts from argument i, so it reuses the second table number and
            // alias of the previous group. Trace with 8 arguments: the bound is 8 - 3 = 5, so i =
            // 2 passes and uses arguments 2, 3, 5, 6 and 7, then i = 5 stops. With 5 arguments the
            // loop never runs.
            for (int i = 2; i < lhSqlFunction.ArgumentsCount - 1 - 2; i += 3)
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[i]), lhSqlFunction[i + 1],
                    int.Parse(lhSqlFunction[i + 3]), lhSqlFunction[i + 4], lhSqlFunction[i + 5]);
            }
        }

        /// <summary>
        /// Accepts counts of at least 5 that leave remainder 2 modulo 3, such as 5, 8 or 11; any
        /// other count ends in FunctionArgumentException carrying the function name.
        /// </summary>
        public override Node Eval(SqlFunction lhSqlFunction)
        {
            // Nur Hierarchie-Einstellungen
            if ((lhSqlFunction.ArgumentsCount >= 5 + 1) && (lhSqlFunction.ArgumentsCount % 3 == 0))
            {
                // Runs only for counts of 6, 9, 12 and so on, before the join count check below.
                this.SetHiraFromArguments(lhSqlFunction);
            }

            // Join-Info
            if ((lhSqlFunction.ArgumentsCount >= 4 + 1) && (lhSqlFunction.ArgumentsCount % 3 == 2))
            {
                this.GenerateJoinInfos(lhSqlFunction);

                return base.GenerateJoinStmt();
            }
            else
            {
                throw new FunctionArgumentException(this.Name);
            }
        }

        protected override Node ClreateClosedFieldExprNode(IJoinInfo joinInfo)
        {
            // Looks up both tables by number in the DefDbWorld table collection and stores them in
            // the instance fields, replacing the tables of any previous join info.
            this.LeftDefTable = DefDbWorld.CreateDefDbWorld().Tables[joinInfo.LeftTableNr];
            this.RightDefTable = DefDbWorld.CreateDefDbWorld().Tables[joinInfo.RightTableNr];

            // Matches quoted text of the form alias.column, operator, alias.column with the right
            // alias directly after the operator. For example, 'a.id=b.ref' gives LeftTblColumn id,
            // compareOp = and RightTblColumn ref. The aliases go into the pattern as given. Longer
            // operators are listed before their prefixes (IS NOT before IS, >= before >, == before
            // =), so the longer one is tried first at each position.
            Regex r = new Regex("'(?<LeftTableAlias>" + joinInfo.LeftTableAlias + @")[.](?<LeftTblColumn>.+?)(?<compareOp>IS NOT|IS|>=|<=|!=|<>|==|=|>|<)(?<RightTableAlias>" + joinInfo.RightTableAlias + @")[.](?<RightTblColumn>.+)'");

            MatchCollection onStmtMatches = r.Matches(joinInfo.OnStmt);

            Node leftNode = null;
            Node rightNode = null;
            Node operatorNode = null;

            // Only a single match is used; zero or several matches leave leftNode and rightNode
            // null, so the check below throws MetaInformationException.
            if (onStmtMatches.Count == 1)
            {
                Match match = onStmtMatches[0];

                // Column names are compared by exact, case-sensitive string equality against the
                // fields defined for each table.
                if (this.LeftDefTable.Fields.FirstOrDefault(item => item.ColumnName == match.Groups["LeftTblColumn"].Value) == null)
                {
                    throw new ColumnNotExistsException(this.LeftDefTable.TableNo, int.Parse(match.Groups["LeftTblColumn"].Value));
                }

                if (this.RightDefTable.Fields.FirstOrDefault(item => item.ColumnName == match.Groups["RightTblColumn"].Value) == null)
                {
                    throw new ColumnNotExistsException(this.RightDefTable.TableNo, int.Parse(match.Groups["RightTblColumn"].Value));
                }

                leftNode = Structure.CreateColumnNameNode(match.Groups["LeftTblColumn"].Value, joinInfo.LeftTableAlias);
                rightNode = Structure.CreateColumnNameNode(match.Groups["RightTblColumn"].Value, joinInfo.RightTableAlias);

                operatorNode = new Node(NodeIdent.CompareOps);

                // The regex can capture only the operators listed here, so every match reaches a
                // case; IS NOT becomes two separate tokens.
                switch (match.Groups["compareOp"].Value)
                {
                    case "IS":
                        operatorNode.AddChild(NodeIdent.IsToken, "IS ");

                        break;
                    case "IS NOT":
                        operatorNode.AddChild(NodeIdent.IsToken, "IS ");
                        operatorNode.AddChild(NodeIdent.NotToken, "NOT ");

                        break;
                    case ">=":
                        operatorNode.AddChild(NodeIdent.GreaterEqualThanToken, ">= ");

                        break;
                    case "<=":
                        operatorNode.AddChild(NodeIdent.LessEqualThanToken, "<= ");

                        break;
                    case "!=":
                        operatorNode.AddChild(NodeIdent.NotEqualToken, "!= ");

                        break;
                    case "<>":
                        operatorNode.AddChild(NodeIdent.NotEqual2Token, "<> ");

                        break;
                    case "=":
                        operatorNode.AddChild(NodeIdent.EqualToken, "= ");

                        break;
                    case "==":
                        operatorNode.AddChild(NodeIdent.EqualToken, "=");
                        operatorNode.AddChild(NodeIdent.EqualToken, "= ");

                        break;
                }
            }

            // The result is a three-child ClosedFieldExpr node in left column, operator, right
            // column order.
            if ((leftNode != null) && (rightNode != null) && (operatorNode.ChildNodes.Count > 0))
            {
                Node stmtNode = new Node(NodeIdent.ClosedFieldExpr);

                stmtNode.AddChild(leftNode);
                stmtNode.AddChild(operatorNode);
                stmtNode.AddChild(rightNode);

                return stmtNode;
            }
            else
            {
                throw new MetaInformationException("Error in JoinWithOnFunction. Please check syntax !!!");
            }
        }
    }
}
