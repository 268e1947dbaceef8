/*
 * Turns a join-with-on function call into a bracketed FROM-expression parse tree. Eval checks the
 * argument count, and GenerateJoinInfos turns the table-number and on-string arguments into one
 * JoinInfo per join, collected in ListOfJoinInfos. The inherited GenerateJoinStmt then produces
 * the result. This class overrides the hook that builds each "( left JOIN right ON ... )" node,
 * and the ON relation is parsed from the on-string against table definitions held in DefDbWorld.
 * LeftDefTable, RightDefTable and JoinInfo are shared fields that each join overwrites.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;
using CyroTix.DefLib.Access.Db;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn
{
    internal class JoinWithOnFunction: JoinFunction
    {
        public JoinWithOnFunction(string name) : base(name)
        {
        }

        protected override void GenerateJoinInfos(SqlFunction lhSqlFunction)
        {
            ListOfJoinInfos = new List<IJoinInfo>();
            GenerateJoinInfo(int.Parse(lhSqlFunction[0]), int.Parse(lhSqlFunction[1]), lhSqlFunction[2]);
            // Each later join links the previous right table to the next one; with 5 arguments, i
            // runs only as 0 and the call uses arguments 1, 3 and 4. With 3 arguments the bound is
            // -2, so the loop is skipped.
            for (int i = 0; i <= lhSqlFunction.ArgumentsCount-5; i += 2 )
            {
                GenerateJoinInfo(int.Parse(lhSqlFunction[i+1]), int.Parse(lhSqlFunction[i + 3]), lhSqlFunction[i + 4]);
            }
        }

        protected override void GenerateJoinInfo(int leftDefTblNr, int rightDefTblNr, bool rightDefTblNrIsOTrans = false)
        {
            JoinInfo = new JoinInfo();
            // Must run before the lines below, which read LeftDefTable and RightDefTable.
            CreateDefTables(leftDefTblNr, rightDefTblNr);
            JoinInfo.LeftTableJoinFields = new List<string>();
            JoinInfo.LeftTableNr = LeftDefTable.TableNo;
            JoinInfo.LeftTableName = LeftDefTable.DbTable;
            JoinInfo.RightTableJoinFields = new List<string>();
            JoinInfo.RightTableNr = RightDefTable.TableNo;
            JoinInfo.RightTableName = RightDefTable.DbTable;
            SetJoinFields("", "");
            // Joins are appended in argument order, which fixes their order in the generated
            // statement.
            ListOfJoinInfos.Add(JoinInfo);
        }

        protected override Node CreateJoinStmtNode(IJoinInfo joinInfo, Node lefTableNameNode, Node leftTableJoinColumnNode, Node rightTableNameNode,
            Node rightTableJoinColumnNode)
        {
            // Builds the tree FromExpr("(", FromExpr(left table, JoinStmt(keyword, right table,
            // "ON ", relation)), ") ").
            Node fromExprNode = new Node(NodeIdent.FromExpr);
            fromExprNode.AddChild(NodeIdent.OpeningBracketToken, "(");
            Node fromExprChildNode = new Node(NodeIdent.FromExpr);
            fromExprChildNode.AddChild(lefTableNameNode); //left table
            Node joinStmtNode = new Node(NodeIdent.JoinStmt);
            switch (JoinType)
            {
                case "INNER":
                    joinStmtNode.AddChild(NodeIdent.InnerJoinToken, "INNER JOIN ");
                    break;
                case "LEFT":
                    joinStmtNode.AddChild(NodeIdent.LeftJoinToken, "LEFT JOIN ");
                    break;
                case "RIGHT":
                    joinStmtNode.AddChild(NodeIdent.RightJoinToken, "RIGHT JOIN ");
                    break;
                // Any other JoinType, null included, yields a plain "JOIN ".
                default:
                    joinStmtNode.AddChild(NodeIdent.JoinToken, "JOIN ");    //standard join token
                    break;
            }  
            joinStmtNode.AddChild(rightTableNameNode); //right table    
            joinStmtNode.AddChild(NodeIdent.OnToken,"ON ");

            
            
            joinStmtNode.AddChild(ClreateClosedFieldExprNode(joinInfo)); //relation

            fromExprChildNode.AddChild(joinStmtNode);
            fromExprNode.AddChild(fromExprChildNode);
            fromExprNode.AddChild(NodeIdent.ClosingBracketToken, ") "); //closing bracket
            return fromExprNode;
        }

        /// <summary>
        /// Parses joinInfo.OnStmt into "leftColumn op rightColumn" and checks that both fields
        /// exist in their table definitions. It throws MetaInformationException unless exactly one
        /// relation with a known operator is found.
        /// </summary>
        protected virtual Node ClreateClosedFieldExprNode(IJoinInfo joinInfo)
        {
            LeftDefTable = DefDbWorld.CreateDefDbWorld().Tables[joinInfo.LeftTableNr];
            RightDefTable = DefDbWorld.CreateDefDbWorld().Tables[joinInfo.RightTableNr];
            // Table numbers are inserted literally. For left table 12 and right table 15,
            // "'12.3=15.7'" gives field ids 3 and 7 and the operator "=".
            Regex leftTblFkExpr = new Regex(@"'(?<LeftTableNr>"+ joinInfo.LeftTableNr+@")[.](?<LeftTblFK>(\d)+)(?<compareOp>.+)(?<RightTableNr>"+joinInfo.RightTableNr+@")[.](?<RightTblFK>(\d)+)'");
            MatchCollection matchCollection = leftTblFkExpr.Matches(joinInfo.OnStmt);
            Node leftColumnNameNode = null;
            Node rightColumnNameNode = null;
            Node compareOpsNode = null;
            // No match, or several matches, leaves the nodes null and leads to the exception at
            // the end.
            if (matchCollection.Count == 1)
            {
                Match match = matchCollection[0];

                if (LeftDefTable.FieldsFId(int.Parse(match.Groups["LeftTblFK"].Value)) == null)
                {
                    throw new ColumnNotExistsException(LeftDefTable.TableNo, int.Parse(match.Groups["LeftTblFK"].Value));
                }
                if (RightDefTable.FieldsFId(int.Parse(match.Groups["RightTblFK"].Value)) == null)
                {
                    throw new ColumnNotExistsException(RightDefTable.TableNo, int.Parse(match.Groups["RightTblFK"].Value));
                }
                leftColumnNameNode = Structure.CreateColumnNameNode(LeftDefTable.FieldsFId(int.Parse(match.Groups["LeftTblFK"].Value)).ColumnName, joinInfo.LeftTableName);
                rightColumnNameNode = Structure.CreateColumnNameNode(RightDefTable.FieldsFId(int.Parse(match.Groups["RightTblFK"].Value)).ColumnName, joinInfo.RightTableName);
                compareOpsNode = new Node(NodeIdent.CompareOps);
                // The operator is all text between the left field id and the right table number,
                // spaces included, so "'12.3 = 15.7'" matches no case. It then leaves
                // compareOpsNode empty.
                switch (match.Groups["compareOp"].Value)
                {
                    case "IS":
                        compareOpsNode.AddChild(NodeIdent.IsToken, "IS ");
                        break;
                    case "IS NOT":
                        compareOpsNode.AddChild(NodeIdent.IsToken, "IS ");
                        compareOpsNode.AddChild(NodeIdent.NotToken, "NOT ");
                        break;
                    case ">=":
                        compareOpsNode.AddChild(NodeIdent.GreaterEqualThanToken, ">= ");
                        break;
                    case "<=":
                        compareOpsNode.AddChild(NodeIdent.LessEqualThanToken, "<= ");
                        break;
                    case "!=":
                        compareOpsNode.AddChild(NodeIdent.NotEqualToken, "!= ");
                        break;
                    case "<>":
                        compareOpsNode.AddChild(NodeIdent.NotEqual2Token, "<> ");
                        break;
                    case "=":
                        compareOpsNode.AddChild(NodeIdent.EqualToken, "= ");
                        break;
                    case "==":
                        // "==" is emitted as two EqualToken children, rendering as "==".
                        compareOpsNode.AddChild(NodeIdent.EqualToken, "=");
                        compareOpsNode.AddChild(NodeIdent.EqualToken, "= ");
                        break;

                }
            }
            // When there was no match, the left-column null check short-circuits before
            // compareOpsNode, which is then null, is read.
            if (leftColumnNameNode != null && (rightColumnNameNode != null && compareOpsNode.ChildNodes.Count > 0))
            {
                Node closedFieldExpr = new Node(NodeIdent.ClosedFieldExpr);
                closedFieldExpr.AddChild(leftColumnNameNode);
                closedFieldExpr.AddChild(compareOpsNode);
                closedFieldExpr.AddChild(rightColumnNameNode);
                return closedFieldExpr;
            }
            throw new MetaInformationException("Error in JoinWithOnFunction. Please check syntax !!!");
        }


        public override CyroTix.DbLayer.Lib.Parser.Structure.Node Eval(SqlFunction lhSqlFunction)
        {
            // The count is read again after SetHiraFromArguments, so only the odd-count test below
            // decides whether a join is built.
            if (lhSqlFunction.ArgumentsCount % 2 == 0 && lhSqlFunction.ArgumentsCount >= 4)
            {
                SetHiraFromArguments(lhSqlFunction);
            }
            // Three arguments give one join, and every further pair of arguments adds one more.
            if (lhSqlFunction.ArgumentsCount % 2 == 1 && lhSqlFunction.ArgumentsCount >= 3)
            {
                GenerateJoinInfos(lhSqlFunction);
                return GenerateJoinStmt();
            }
            // Throws for any argument count the checks above do not accept.
            throw new FunctionArgumentException(Name);
        }
    }
}
