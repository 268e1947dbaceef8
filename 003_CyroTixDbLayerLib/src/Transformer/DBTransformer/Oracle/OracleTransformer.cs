/*
 * Rewrites a parsed SQL syntax tree from T-SQL style constructs (GETDATE, ISNULL, DATEADD, TOP,
 * CONVERT, IDENTITY and the like) into Oracle syntax, with one protected override per construct.
 * Each override takes a subtree node and collects the descendants of one NodeIdent kind through
 * GetNodes. It then edits their tokens, throws for a construct it does not translate, or builds a
 * replacement Node and copies that node's Ident, Type and ChildNodes onto the found node, so the
 * node keeps its place under its parent. Argument subtrees are usually cloned before they go into
 * new trees, and many rewrites pick children by position, for example DATEADD's unit, amount and
 * date at 2, 4 and 6, so they depend on the parser's child layout. The shared inputs are the tree
 * itself and inherited members such as DbDateFormat, TransformDateFormat and TransformFunction.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.DBTransformer.Oracle
{
    /// <summary>
    /// Marked not COM-visible, so COM clients do not see this type even when the assembly exposes
    /// others.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class OracleTransformer : DbTransformerAdapter, ITransformer
    {
        #region Public Constructors

        /// <summary>
        /// Only forwards installId to the base; the class has no fields of its own, so every
        /// override works only on the tree and on inherited members.
        /// </summary>
        public OracleTransformer(string installId) : base(installId)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Translates nothing: it only rejects the bitwise AND operator by throwing
        /// OperatorNotSupportedException at the first match.
        /// </summary>
        protected override void TransformBitwiseAnd(INode transInfo)
        {
            foreach (INode fieldExpr in transInfo.GetNodes(NodeIdent.FieldExpr))
            {
                // A match is a FieldExpr with at least three children whose second child is an
                // ArithOps holding exactly one child, a BitwiseAndToken; an ArithOps with any
                // other content is not matched.
                if (fieldExpr.ChildsCount >= 3
                    && fieldExpr.ChildNodes[1].Ident == NodeIdent.ArithOps
                    && fieldExpr.ChildNodes[1].ChildsCount == 1
                    && fieldExpr.ChildNodes[1].ChildNodes[0].Ident == NodeIdent.BitwiseAndToken)
                    throw new OperatorNotSupportedException("& (bitwise and)");
            }
        }

        /// <summary>
        /// Same check as TransformBitwiseAnd, applied to the bitwise OR token.
        /// </summary>
        protected override void TransformBitwiseOr(INode transInfo)
        {
            foreach (INode fieldExpr in transInfo.GetNodes(NodeIdent.FieldExpr))
            {
                if (fieldExpr.ChildsCount >= 3
                    && fieldExpr.ChildNodes[1].Ident == NodeIdent.ArithOps
                    && fieldExpr.ChildNodes[1].ChildsCount == 1
                    && fieldExpr.ChildNodes[1].ChildNodes[0].Ident == NodeIdent.BitwiseOrToken)
                    throw new OperatorNotSupportedException("| (bitwise or)");
            }
        }

        /// <summary>
        /// Rewrites AVG(x) to
        /// TRIM(TO_CHAR(AVG(TO_NUMBER(NVL(x,'0.00'),'9999999999990.9999')),'9999999999990D9999','NLS_NUMERIC_CHARACTERS=''.,''')).
        /// Null values therefore count as zero, and the average comes back as trimmed text whose
        /// decimal separator is a period whatever the session settings are.
        /// </summary>
        protected override void TransformAvg(INode transInfo)
        {
            var avgNodes = new List<INode>();
            // All matches are gathered into the list before any is rewritten, so the AVG node
            // created inside each replacement is never picked up and wrapped a second time.
            transInfo.GetNodes(NodeIdent.AvgFunction, avgNodes);

            foreach (INode avgNode in avgNodes)
            {
                // The five calls are created from the outside in (TRIM, TO_CHAR, AVG, TO_NUMBER,
                // NVL) and are nested below from the inside out, each getting its closing bracket
                // only after its inner call has been added.
                var node1 = new Node(NodeIdent.TrimFunction);
                node1.AddChild(NodeIdent.TrimToken, "TRIM");
                node1.AddChild(NodeIdent.OpeningBracketToken, "(");

                var node2 = new Node(NodeIdent.ToCharFunction);
                node2.AddChild(NodeIdent.ToCharToken, "TO_CHAR");
                node2.AddChild(NodeIdent.OpeningBracketToken, "(");

                var node3 = new Node(NodeIdent.AvgFunction);
                node3.AddChild(NodeIdent.AvgToken, "AVG");
                node3.AddChild(NodeIdent.OpeningBracketToken, "(");

                var node4 = new Node(NodeIdent.ToNumberFunction);
                node4.AddChild(NodeIdent.ToNumberToken, "TO_NUMBER");
                node4.AddChild(NodeIdent.OpeningBracketToken, "(");

                var node5 = new Node(NodeIdent.NvlFunction);
                node5.AddChild(NodeIdent.NvlToken, "NVL");
                node5.AddChild(NodeIdent.OpeningBracketToken, "(");
                // Child 2 of the AVG node is its argument; it is cloned so that the new tree does
                // not share a node with the subtree being replaced.
                node5.AddChild(avgNode.ChildNodes[2].Clone() as Node);
                node5.AddChild(NodeIdent.CommaToken, ",");
                var n1 = new Node(NodeIdent.FieldExpr);
                var n2 = new Node(NodeIdent.Value);
                n2.AddChild(NodeIdent.QuotedStringToken, "'0.00'");
                n1.AddChild(n2);
                node5.AddChild(n1);
                node5.AddChild(NodeIdent.ClosingBracketToken, ")");
                // NVL goes into TO_NUMBER, TO_NUMBER into AVG, AVG into TO_CHAR and TO_CHAR into
                // TRIM, each followed by its own format arguments.
                node4.AddChild(node5);
                node4.AddChild(NodeIdent.CommaToken, ",");
                var n3 = new Node(NodeIdent.FieldExpr);
                var n4 = new Node(NodeIdent.Value);
                n4.AddChild(NodeIdent.QuotedStringToken, "'9999999999990.9999'");
                n3.AddChild(n4);
                node4.AddChild(n3);
                node4.AddChild(NodeIdent.ClosingBracketToken, ")");
                node3.AddChild(node4);
                node3.AddChild(NodeIdent.ClosingBracketToken, ")");
                node2.AddChild(node3);
                node2.AddChild(NodeIdent.CommaToken, ",");
                var n5 = new Node(NodeIdent.FieldExpr);
                var n6 = new Node(NodeIdent.Value);
                n6.AddChild(NodeIdent.QuotedStringToken, "'9999999999990D9999'");
                n5.AddChild(n6);
                node2.AddChild(n5);
                node2.AddChild(new Node(NodeIdent.CommaToken, ","));
                var n7 = new Node(NodeIdent.Value);
                n7.AddChild(NodeIdent.QuotedStringToken, "'NLS_NUMERIC_CHARACTERS=''.,'''");
                node2.AddChild(n7);
                node2.AddChild(NodeIdent.ClosingBracketToken, ")");
                node1.AddChild(node2);
                node1.AddChild(NodeIdent.ClosingBracketToken, ")");
                // The AVG node takes over the TRIM node's kind, type and children, so its parent's
                // reference to it stays valid and now leads to the whole wrapped expression.
                avgNode.Ident = node1.Ident;
                avgNode.Type = node1.Type;
                avgNode.ChildNodes = node1.ChildNodes;
            }
        }

        /// <summary>
        /// CEILING(x) becomes CEIL(x); TransformFunction receives the source kind, the target
        /// function and token kinds, and the new keyword.
        /// </summary>
        protected override void TransformCeiling(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.CeilingFunction, NodeIdent.CeilFunction, NodeIdent.CeilToken,
                "CEIL");
        }

        /// <summary>
        /// Any % token anywhere in the subtree throws on the first loop pass, so the loop never
        /// reaches a second element.
        /// </summary>
        protected override void TransformModulo(INode transInfo)
        {
            foreach (INode moduloNode in transInfo.GetNodes(NodeIdent.ModuloToken))
                throw new OperatorNotSupportedException("% (modulo)");
        }

        protected override void TransformChar(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.CharFunction, NodeIdent.ChrFunction, NodeIdent.ChrToken,
                "CHR");
        }

        /// <summary>
        /// CHARINDEX takes the text being searched for first, while INSTR takes it second, so
        /// children 2 and 4 trade places: CHARINDEX('x', name, 3) becomes INSTR(name,'x',3).
        /// </summary>
        protected override void TransformCharIndex(INode transInfo)
        {
            foreach (INode charIndexFuncNode in transInfo.GetNodes(NodeIdent.CharIndexFunction))
            {
                var instrNode = new Node(NodeIdent.InStrFunction);
                instrNode.AddChild(NodeIdent.InStrToken, "INSTR");
                instrNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                instrNode.AddChild(charIndexFuncNode[4].Clone() as Node);
                instrNode.AddChild(NodeIdent.CommaToken, ",");
                instrNode.AddChild(charIndexFuncNode[2].Clone() as Node);
                // The start position is optional; when GetChild returns null, INSTR gets only two
                // arguments.
                var startPosNode = charIndexFuncNode.GetChild(NodeIdent.CharIndexStartPos);
                if (startPosNode != null)
                {
                    instrNode.AddChild(NodeIdent.CommaToken, ",");
                    instrNode.AddChild(startPosNode.Clone() as Node);
                }

                instrNode.AddChild(NodeIdent.ClosingBracketToken, ")");

                charIndexFuncNode.Ident = instrNode.Ident;
                charIndexFuncNode.Type = instrNode.Type;
                charIndexFuncNode.ChildNodes = instrNode.ChildNodes;
            }
        }

        /// <summary>
        /// Drops the CLUSTERED and NONCLUSTERED keywords from their parent nodes and leaves the
        /// rest of the index or constraint definition as it is.
        /// </summary>
        protected override void TransformClusteredIndex(INode transInfo)
        {
            foreach (INode node in transInfo.GetNodes(NodeIdent.ClusteredToken))
                node.Parent.RemoveChild(node);

            foreach (INode node in transInfo.GetNodes(NodeIdent.NonClusteredToken))
                node.Parent.RemoveChild(node);
        }

        /// <summary>
        /// Each CONVERT statement is passed to five helpers in turn, and each helper searches only
        /// inside that statement for its own target-type kind, so a statement is rewritten by
        /// whichever helper matches its inner node.
        /// </summary>
        protected override void TransformConvert(INode transInfo)
        {
            foreach (INode convertNode in transInfo.GetNodes(NodeIdent.ConvertStmt))
            {
                TransformDateTimeToVarCharStmt(convertNode);
                TransformConvertToDateTimeStmt(convertNode);
                TransformConvertToIntStmt(convertNode);
                TransformConvertToBigIntStmt(convertNode);
                TransformConvertToNumberStmt(convertNode);
            }
        }

        /// <summary>
        /// CONVERT to NVARCHAR with a style number becomes TO_NCHAR(expr, format), where the format
        /// text comes from TransformDateFormat for that style.
        /// </summary>
        private void TransformDateTimeToVarCharStmt(INode transInfo)
        {
            foreach (INode varchar in transInfo.GetNodes(NodeIdent.ConvertNVarCharStmt))
            {
                // The keyword token is created with the ToCharFunction kind and the text TO_NCHAR.
                var node0 = new Node(NodeIdent.ToCharFunction);
                node0.AddChild(NodeIdent.ToCharFunction, "TO_NCHAR");
                node0.AddChild(NodeIdent.OpeningBracketToken, "(");
                node0.AddChild(varchar[2].Clone() as Node);
                node0.AddChild(NodeIdent.CommaToken, ",");
                var node1 = new Node(NodeIdent.FieldExpr);
                var node2 = new Node(NodeIdent.Value);
                // The first token of child 6 holds the style number; int.Parse throws
                // FormatException when that token is not a plain integer.
                var node3 = new Node(NodeIdent.QuotedStringToken,
                    TransformDateFormat(transInfo, int.Parse(varchar[6][0].Value)));
                node2.AddChild(node3);
                node1.AddChild(node2);
                node0.AddChild(node1);
                node0.AddChild(NodeIdent.ClosingBracketToken, ")");
                varchar.Ident = node0.Ident;
                varchar.Type = node0.Type;
                varchar.ChildNodes = node0.ChildNodes;
            }
        }

        /// <summary>
        /// CONVERT to DATETIME becomes TO_DATE(expr, 'fmt'), where fmt is the inherited
        /// DbDateFormat wrapped in single quotes.
        /// </summary>
        private void TransformConvertToDateTimeStmt(INode transInfo)
        {
            foreach (INode datetime in transInfo.GetNodes(NodeIdent.ConvertDateTimeStmt))
            {
                var node0 = new Node(NodeIdent.ToDateFunction);
                node0.AddChild(NodeIdent.ToDateToken, "TO_DATE");
                node0.AddChild(NodeIdent.OpeningBracketToken, "(");
                node0.AddChild(datetime[2].Clone() as Node);
                node0.AddChild(NodeIdent.CommaToken, ",");
                var node1 = new Node(NodeIdent.FieldExpr);
                var node2 = new Node(NodeIdent.Value);
                var node3 = new Node(NodeIdent.QuotedStringToken, $"'{DbDateFormat}'");
                node2.AddChild(node3);
                node1.AddChild(node2);
                node0.AddChild(node1);
                node0.AddChild(NodeIdent.ClosingBracketToken, ")");
                datetime.Ident = node0.Ident;
                datetime.Type = node0.Type;
                datetime.ChildNodes = node0.ChildNodes;
            }
        }

        /// <summary>
        /// CONVERT to INT becomes TO_NUMBER(expr) with no format mask.
        /// </summary>
        private void TransformConvertToIntStmt(INode transInfo)
        {
            foreach (INode intStmt in transInfo.GetNodes(NodeIdent.ConvertIntStmt))
            {
                var node0 = new Node(NodeIdent.ToNumberFunction);
                node0.AddChild(NodeIdent.ToNumberToken, "TO_NUMBER");
                node0.AddChild(NodeIdent.OpeningBracketToken, "(");
                node0.AddChild(intStmt[2].Clone() as Node);
                node0.AddChild(NodeIdent.ClosingBracketToken, ")");
                intStmt.Ident = node0.Ident;
                intStmt.Type = node0.Type;
                intStmt.ChildNodes = node0.ChildNodes;
            }
        }

        /// <summary>
        /// Builds the same TO_NUMBER(expr) form as the INT helper and searches for the same
        /// ConvertIntStmt kind.
        /// </summary>
        private void TransformConvertToBigIntStmt(INode transInfo)
        {
            foreach (INode intStmt in transInfo.GetNodes(NodeIdent.ConvertIntStmt))
            {
                var node0 = new Node(NodeIdent.ToNumberFunction);
                node0.AddChild(NodeIdent.ToNumberToken, "TO_NUMBER");
                node0.AddChild(NodeIdent.OpeningBracketToken, "(");
                node0.AddChild(intStmt[2].Clone() as Node);
                node0.AddChild(NodeIdent.ClosingBracketToken, ")");
                intStmt.Ident = node0.Ident;
                intStmt.Type = node0.Type;
                intStmt.ChildNodes = node0.ChildNodes;
            }
        }

        /// <summary>
        /// CONVERT to DECIMAL becomes TO_NUMBER(expr, '99999999990.9999'); here the converted
        /// expression sits at child 7 rather than child 2.
        /// </summary>
        private void TransformConvertToNumberStmt(INode transInfo)
        {
            foreach (INode intStmt in transInfo.GetNodes(NodeIdent.ConvertDecimalStmt))
            {
                var node0 = new Node(NodeIdent.ToNumberFunction);
                node0.AddChild(NodeIdent.ToNumberToken, "TO_NUMBER");
                node0.AddChild(NodeIdent.OpeningBracketToken, "(");
                node0.AddChild(intStmt[7].Clone() as Node);
                node0.AddChild(NodeIdent.CommaToken, ",");
                var node1 = new Node(NodeIdent.FieldExpr);
                var node2 = new Node(NodeIdent.Value);
                var node3 = new Node(NodeIdent.QuotedStringToken, "'99999999990.9999'");
                node2.AddChild(node3);
                node1.AddChild(node2);
                node0.AddChild(node1);
                node0.AddChild(NodeIdent.ClosingBracketToken, ")");
                intStmt.Ident = node0.Ident;
                intStmt.Type = node0.Type;
                intStmt.ChildNodes = node0.ChildNodes;
            }
        }

        /// <summary>
        /// Any DATEFIRST parameter stops the rewrite with NotImplementedException, because this
        /// class has no Oracle form for it.
        /// </summary>
        protected override void TransformDatefirstParameter(INode transInfo)
        {
            if (transInfo.GetNodes(NodeIdent.DatefirstParameter).Any()) throw new System.NotImplementedException();
        }

        /// <summary>
        /// IMAGE columns become BLOB by changing the kind and text of the token in place.
        /// </summary>
        protected override void TransformDataTypeImage(INode transInfo)
        {
            foreach (INode node in transInfo.GetNodes(NodeIdent.ImageToken))
            {
                node.Ident = NodeIdent.BlobToken;
                node.Value = "BLOB";
            }
        }

        /// <summary>
        /// A Date node becomes TO_DATE(value, 'fmt'), where value is child 0 and fmt is the
        /// inherited DbDateFormat; the format literal is added as a bare token, not wrapped in
        /// FieldExpr and Value as it is in the CONVERT helpers.
        /// </summary>
        protected override void TransformDate(INode transInfo)
        {
            foreach (INode dateFunc in transInfo.GetNodes(NodeIdent.Date))
            {
                var node = new Node(NodeIdent.ToDateFunction);
                node.AddChild(NodeIdent.ToDateToken, "TO_DATE");
                node.AddChild(NodeIdent.OpeningBracketToken, "(");
                node.AddChild(dateFunc[0].Clone() as Node);
                node.AddChild(NodeIdent.CommaToken, ",");
                node.AddChild(NodeIdent.QuotedStringToken, $"'{DbDateFormat}'");
                node.AddChild(NodeIdent.ClosingBracketToken, ")");

                dateFunc.Ident = node.Ident;
                dateFunc.Type = node.Type;
                dateFunc.ChildNodes = node.ChildNodes;
            }
        }

        /// <summary>
        /// DATEADD(unit, n, d) becomes date arithmetic inside TO_CHAR, because Oracle adds plain
        /// numbers to dates as days and adds months through ADD_MONTHS.
        /// </summary>
        protected override void TransformDateAdd(INode transInfo)
        {
            foreach (INode dateAddFunc in transInfo.GetNodes(NodeIdent.DateAddFunction))
            {
                // The TO_CHAR node built here replaces the DATEADD subtree in place.
                var node = new Node(NodeIdent.ToCharFunction);
                node.AddChild(NodeIdent.ToCharToken, "TO_CHAR");
                node.AddChild(NodeIdent.OpeningBracketToken, "(");

                // Day, hour and minute use plain addition, so DATEADD(day, 3, d) gives TO_CHAR(d +
                // (3)). Every other unit, months included, takes the ADD_MONTHS branch below.
                if (CheckDay(dateAddFunc[2][0].Value) || CheckHour(dateAddFunc[2][0].Value) ||
                    CheckMinute(dateAddFunc[2][0].Value))
                {
                    var node1 = new Node(NodeIdent.MathExpr);
                    node1.AddChild(dateAddFunc[6].Clone() as Node);

                    var node2 = new Node(NodeIdent.ArithOps);
                    node2.AddChild(NodeIdent.PlusToken, "+");
                    var node21 = new Node(NodeIdent.MathExpr);
                    node21.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node21.AddChild(dateAddFunc[4].Clone() as Node);

                    // Hour and minute turn the amount into a fraction of a day: DATEADD(hour, 6,
                    // d) gives TO_CHAR(d + (6 / 24)) and DATEADD(minute, 90, d) gives TO_CHAR(d +
                    // (90 / 1440)). node21 is rebuilt here so that it holds the division.
                    if (CheckHour(dateAddFunc[2][0].Value) || CheckMinute(dateAddFunc[2][0].Value))
                    {
                        node21 = new Node(NodeIdent.MathExpr);
                        node21.AddChild(NodeIdent.OpeningBracketToken, "(");
                        node21.AddChild(dateAddFunc[4].Clone() as Node);

                        var node212 = new Node(NodeIdent.ArithOps);
                        node212.AddChild(NodeIdent.DivideToken, "/");
                        node21.AddChild(node212);

                        var node211 = new Node(NodeIdent.FieldExpr);
                        var node2111 = new Node(NodeIdent.Value);
                        node2111.AddChild(NodeIdent.NumberToken, CheckHour(dateAddFunc[2][0].Value) ? "24" : "1440");
                        node211.AddChild(node2111);
                        node21.AddChild(node211);
                    }

                    // The plain amount and the divided amount are both closed here, before the
                    // plus operator joins them to d.
                    node21.AddChild(NodeIdent.ClosingBracketToken, ")");

                    node2.AddChild(node21);
                    node1.AddChild(node2);
                    node.AddChild(node1);
                }
                else
                {
                    // ADD_MONTHS(d, n) handles months and every unit not matched above. Years
                    // multiply n by 12, so DATEADD(year, 2, d) becomes TO_CHAR(ADD_MONTHS(d, 2 *
                    // 12), 'fmt').
                    var monthsBetween = new Node(NodeIdent.AddMonthsFunction);
                    monthsBetween.AddChild(NodeIdent.AddMonthsToken, "ADD_MONTHS");
                    monthsBetween.AddChild(NodeIdent.OpeningBracketToken, "(");
                    monthsBetween.AddChild(dateAddFunc[6].Clone() as Node);
                    monthsBetween.AddChild(NodeIdent.CommaToken, ",");

                    // n is cloned up front and is replaced only when the unit is a year.
                    Node num = dateAddFunc[4].Clone() as Node;

                    if (CheckYear(dateAddFunc[2][0].Value))
                    {
                        num = new Node(NodeIdent.FieldExpr);

                        var mathExpr = new Node(NodeIdent.MathExpr);
                        mathExpr.AddChild(dateAddFunc[4].Clone() as Node);

                        var arithOps = new Node(NodeIdent.ArithOps);
                        arithOps.AddChild(NodeIdent.MultiplyToken, "*");
                        mathExpr.AddChild(arithOps);

                        var fieldExpr = new Node(NodeIdent.FieldExpr);
                        var value = new Node(NodeIdent.Value);
                        value.AddChild(NodeIdent.NumberToken, "12");
                        fieldExpr.AddChild(value);
                        mathExpr.AddChild(fieldExpr);

                        num.AddChild(mathExpr);
                    }

                    monthsBetween.AddChild(num);
                    monthsBetween.AddChild(NodeIdent.ClosingBracketToken, ")");
                    node.AddChild(monthsBetween);
                    // Only this branch passes the inherited DbDateFormat as the second argument of
                    // TO_CHAR.
                    node.AddChild(NodeIdent.CommaToken, ",");
                    var node1 = new Node(NodeIdent.FieldExpr);
                    var node3 = new Node(NodeIdent.Value);
                    node3.AddChild(NodeIdent.QuotedStringToken, $"'{DbDateFormat}'");
                    node1.AddChild(node3);
                    node.AddChild(node1);
                }

                node.AddChild(NodeIdent.ClosingBracketToken, ")");

                dateAddFunc.Ident = node.Ident;
                dateAddFunc.Type = node.Type;
                dateAddFunc.ChildNodes = node.ChildNodes;
            }
        }

        protected override void TransformDateDiff(INode transInfo)
        {
            foreach (INode dateDiffFunc in transInfo.GetNodes(NodeIdent.DateDiffFunction))
            {
                // DATEDIFF arguments sit at index 2 (unit), 4 (start) and 6 (end). The day unit
                // becomes CEIL(end - start), year becomes EXTRACT(YEAR FROM end) - EXTRACT(YEAR
                // FROM start), and month becomes MONTHS_BETWEEN(end, start). Any other unit is
                // left unchanged.
                if (CheckDay(dateDiffFunc[2][0].Value))
                {
                    // DATEDIFF(day, a, b) becomes CEIL(b - a): subtracting two Oracle dates gives
                    // a day count that can have a fraction, and CEIL rounds it up to a whole
                    // number.
                    var node = new Node(NodeIdent.CeilFunction);
                    node.AddChild(NodeIdent.CeilToken, "CEIL");
                    node.AddChild(NodeIdent.OpeningBracketToken, "(");

                    var node1 = new Node(NodeIdent.FieldExpr);
                    var node2 = new Node(NodeIdent.MathExpr);
                    node2.AddChild(dateDiffFunc[6].Clone() as Node);
                    var node21 = new Node(NodeIdent.ArithOps);
                    node21.AddChild(NodeIdent.MinusToken, "-");
                    node2.AddChild(node21);
                    node2.AddChild(dateDiffFunc[4].Clone() as Node);
                    node1.AddChild(node2);
                    node.AddChild(node1);

                    node.AddChild(NodeIdent.ClosingBracketToken, ")");

                    dateDiffFunc.Ident = node.Ident;
                    dateDiffFunc.Type = node.Type;
                    dateDiffFunc.ChildNodes = node.ChildNodes;
                }
                else if (CheckYear(dateDiffFunc[2][0].Value))
                {
                    // Each EXTRACT call is wrapped in ColumnFunctionExpr and FieldExpr, and the
                    // two are joined by a minus ArithOps. The result counts year boundaries
                    // crossed, not whole years, so two dates one day apart on either side of a new
                    // year give 1.
                    var node = new Node(NodeIdent.MathExpr);

                    var node1 = new Node(NodeIdent.FieldExpr);
                    var node3 = new Node(NodeIdent.ColumnFunctionExpr);
                    var extractNode = new Node(NodeIdent.ExtractFunction);
                    extractNode.AddChild(NodeIdent.ExtractToken, "EXTRACT");
                    extractNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                    extractNode.AddChild(NodeIdent.YearToken, "YEAR");
                    extractNode.AddChild(NodeIdent.FromToken, " FROM ");
                    extractNode.AddChild(dateDiffFunc[6].Clone() as Node);
                    extractNode.AddChild(NodeIdent.ClosingBracketToken, ")");
                    node3.AddChild(extractNode);
                    node1.AddChild(node3);
                    node.AddChild(node1);

                    var node4 = new Node(NodeIdent.ArithOps);
                    node4.AddChild(NodeIdent.MinusToken, "-");
                    node.AddChild(node4);

                    var node5 = new Node(NodeIdent.FieldExpr);
                    var node7 = new Node(NodeIdent.ColumnFunctionExpr);
                    var extractNode1 = new Node(NodeIdent.ExtractFunction);
                    extractNode1.AddChild(NodeIdent.ExtractToken, "EXTRACT");
                    extractNode1.AddChild(NodeIdent.OpeningBracketToken, "(");
                    extractNode1.AddChild(NodeIdent.YearToken, "YEAR");
                    extractNode1.AddChild(NodeIdent.FromToken, " FROM ");
                    extractNode1.AddChild(dateDiffFunc[4].Clone() as Node);
                    extractNode1.AddChild(NodeIdent.ClosingBracketToken, ")");
                    node7.AddChild(extractNode1);
                    node5.AddChild(node7);
                    node.AddChild(node5);

                    dateDiffFunc.Ident = node.Ident;
                    dateDiffFunc.Type = node.Type;
                    dateDiffFunc.ChildNodes = node.ChildNodes;
                }
                else if (CheckMonth(dateDiffFunc[2][0].Value))
                {
                    // MONTHS_BETWEEN(b, a) can return a fraction, and it is positive when b is the
                    // later date.
                    var node = new Node(NodeIdent.MonthsBetweenFunction);
                    node.AddChild(NodeIdent.MonthsBetweenToken, "MONTHS_BETWEEN");
                    node.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node.AddChild(dateDiffFunc[6].Clone() as Node);
                    node.AddChild(NodeIdent.CommaToken, ",");
                    node.AddChild(dateDiffFunc[4].Clone() as Node);
                    node.AddChild(NodeIdent.ClosingBracketToken, ")");
                    // Any DateFormatToken inside the cloned arguments gets the fixed literal shown
                    // as its value.
                    foreach (INode dateFormatNode in node.GetNodes(NodeIdent.DateFormatToken))
                    {
                        dateFormatNode.Value = $"'YYYY.MM.SS'";
                    }

                    dateDiffFunc.Ident = node.Ident;
                    dateDiffFunc.Type = node.Type;
                    dateDiffFunc.ChildNodes = node.ChildNodes;
                }
            }
        }

        protected override void TransformDateName(INode transInfo)
        {
            // In each DATENAME call, the unit is the first token of child 2 and the date is child
            // 4.
            foreach (INode dateNameFunc in transInfo.GetNodes(NodeIdent.DateNameFunction))
            {
                // The day unit becomes EXTRACT(DAY FROM d).
                if (CheckDay(dateNameFunc[2][0].Value))
                {
                    Node node01 = new Node(NodeIdent.ExtractFunction);
                    node01.AddChild(NodeIdent.ExtractToken, "EXTRACT");
                    node01.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node01.AddChild(NodeIdent.DayToken, "DAY");
                    node01.AddChild(NodeIdent.FromToken, " FROM ");
                    node01.AddChild(dateNameFunc[4].Clone() as Node);
                    node01.AddChild(NodeIdent.ClosingBracketToken, ")");

                    dateNameFunc.Ident = node01.Ident;
                    dateNameFunc.Type = node01.Type;
                    dateNameFunc.ChildNodes = node01.ChildNodes;
                }
                else
                {
                    // Every unit except day becomes TO_CHAR(d, fmt), so DATENAME(month, d) gives
                    // TO_CHAR(d, 'MONTH'). Quarter and ISO week are recognised by their token
                    // kinds (QuarterToken, IsoWeekToken), and the other units by the Check helpers
                    // on the token text.
                    Node node = new Node(NodeIdent.ToCharFunction);
                    node.AddChild(NodeIdent.ToCharFunction, "TO_CHAR");
                    node.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node.AddChild(dateNameFunc[4].Clone() as Node);
                    node.AddChild(NodeIdent.CommaToken, ",");
                    Node node1 = new Node(NodeIdent.FieldExpr);
                    Node node11 = new Node(NodeIdent.Value);
                    // Month and weekday give the spelled-out names through the 'MONTH' and 'DAY'
                    // formats; quarter, week (ISO, as in DATEPART), hour and minute give their
                    // numbers. Year and any other unit fall back to the 'yyyy' format.
                    node11.AddChild(NodeIdent.QuotedStringToken, CheckMonth(dateNameFunc[2][0].Value)
                        ? $"'MONTH'"
                        : CheckDayOfWeek(dateNameFunc[2][0].Value) ? "'DAY'"
                        : dateNameFunc[2][0].Ident == NodeIdent.QuarterToken ? "'Q'"
                        : CheckWeekOfYear(dateNameFunc[2][0].Value) || dateNameFunc[2][0].Ident == NodeIdent.IsoWeekToken ? "'IW'"
                        : CheckHour(dateNameFunc[2][0].Value) ? "'HH24'"
                        : CheckMinute(dateNameFunc[2][0].Value) ? "'MI'"
                        : $"'yyyy'");
                    node1.AddChild(node11);
                    node.AddChild(node1);
                    node.AddChild(NodeIdent.ClosingBracketToken, ")");

                    dateNameFunc.Ident = node.Ident;
                    dateNameFunc.Type = node.Type;
                    dateNameFunc.ChildNodes = node.ChildNodes;
                }
            }
        }

        protected override void TransformDatePart(INode transInfo)
        {
            foreach (INode datePartFunc in transInfo.GetNodes(NodeIdent.DatePartFunction))
            {
                // A week unit gives TO_CHAR(d, 'IW'), so the week number comes back as text; every
                // other unit uses EXTRACT.
                if (CheckWeekOfYear(datePartFunc[2][0].Value))
                {
                    var node = new Node(NodeIdent.ToCharFunction);
                    node.AddChild(NodeIdent.ToCharToken, "TO_CHAR");
                    node.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node.AddChild(datePartFunc[4].Clone() as Node);
                    node.AddChild(NodeIdent.CommaToken, ",");
                    var node1 = new Node(NodeIdent.FieldExpr);
                    var node11 = new Node(NodeIdent.Value);
                    node11.AddChild(NodeIdent.QuotedStringToken, "'IW'");
                    node1.AddChild(node11);
                    node.AddChild(node1);
                    node.AddChild(NodeIdent.ClosingBracketToken, ")");

                    datePartFunc.Ident = node.Ident;
                    datePartFunc.Type = node.Type;
                    datePartFunc.ChildNodes = node.ChildNodes;
                }
                else
                {
                    // The unit node at child 2 is copied as it stands into EXTRACT(unit FROM d),
                    // so DATEPART(year, d) gives EXTRACT(year FROM d).
                    var node = new Node(NodeIdent.ExtractFunction);
                    node.AddChild(NodeIdent.ExtractToken, "EXTRACT");
                    node.AddChild(NodeIdent.OpeningBracketToken, "(");
                    node.AddChild(datePartFunc[2].Clone() as Node);
                    node.AddChild(NodeIdent.FromToken, " FROM ");
                    node.AddChild(datePartFunc[4].Clone() as Node);
                    node.AddChild(NodeIdent.ClosingBracketToken, ")");

                    datePartFunc.Ident = node.Ident;
                    datePartFunc.Type = node.Type;
                    datePartFunc.ChildNodes = node.ChildNodes;
                }
            }
        }

        /// <summary>
        /// Only DataType nodes whose first child's text is exactly "DATETIME" match; the string
        /// comparison is case-sensitive.
        /// </summary>
        protected override void TransformDateTime(INode transInfo)
        {
            foreach (INode node in transInfo
                .GetNodes(NodeIdent.DataType)
                .Where(item => item[0].Value == "DATETIME"))
            {
                Node newNode = new Node(NodeIdent.DataType);
                newNode.AddChild(NodeIdent.DateToken, "DATE");

                node.Ident = newNode.Ident;
                node.Type = newNode.Type;
                node.ChildNodes = newNode.ChildNodes;
            }
        }

        protected override void TransformDay(INode transInfo)
        {
            foreach (INode dayFunc in transInfo.GetNodes(NodeIdent.DayFunction))
            {
                var node = new Node(NodeIdent.ExtractFunction);
                node.AddChild(NodeIdent.ExtractToken, "EXTRACT");
                node.AddChild(NodeIdent.OpeningBracketToken, "(");
                node.AddChild(NodeIdent.DayToken, "DAY");
                node.AddChild(NodeIdent.FromToken, " FROM ");
                node.AddChild(dayFunc[2].Clone() as Node);
                node.AddChild(NodeIdent.ClosingBracketToken, ")");

                dayFunc.Ident = node.Ident;
                dayFunc.Type = node.Type;
                dayFunc.ChildNodes = node.ChildNodes;
            }
        }

        /// <summary>
        /// DOUBLE becomes DOUBLE PRECISION, matched in the same exact, case-sensitive way.
        /// </summary>
        protected override void TransformDouble(INode transInfo)
        {
            foreach (INode node in transInfo
                .GetNodes(NodeIdent.DataType)
                .Where(item => item[0].Value == "DOUBLE"))
            {
                Node newNode = new Node(NodeIdent.DataType);
                newNode.AddChild(NodeIdent.DoublePrecisionToken, "DOUBLE PRECISION");

                node.Ident = newNode.Ident;
                node.Type = newNode.Type;
                node.ChildNodes = newNode.ChildNodes;
            }
        }

        /// <summary>
        /// Unwraps an EnclosedDataType into a plain DataType. Child 1 is the inner type; when there
        /// are more than three children, children 3, 4 and 5 are appended to it. The outer node
        /// then takes the inner node's children, so children 0 and 2 drop out.
        /// </summary>
        protected override void TransformEnclosedDataType(INode transInfo)
        {
            foreach (INode enclosedDataType in transInfo.GetNodes(NodeIdent.EnclosedDataType))
            {
                if (enclosedDataType.ChildsCount > 3)
                {
                    enclosedDataType[1].AddChild(enclosedDataType[3]);
                    enclosedDataType[1].AddChild(enclosedDataType[4]);
                    enclosedDataType[1].AddChild(enclosedDataType[5]);
                }

                enclosedDataType.ChildNodes = enclosedDataType[1].ChildNodes;
                enclosedDataType.Ident = NodeIdent.DataType;
            }
        }

        /// <summary>
        /// Replaces the text of the first and last child with double quotes whatever those
        /// delimiters were, so for example [Name] comes out as "Name".
        /// </summary>
        protected override void TransformEnclosedIdent(INode transInfo)
        {
            foreach (INode encIdent in transInfo.GetNodes(NodeIdent.EnclosedIdent))
            {
                encIdent[0].Value = "\"";
                encIdent[encIdent.ChildsCount - 1].Value = "\"";
            }
        }

        /// <summary>
        /// GETDATE() becomes the SYSDATE keyword: the node's old children, brackets included, are
        /// replaced by that single token.
        /// </summary>
        protected override void TransformGetDate(INode transInfo)
        {
            foreach (INode getDateFunc in transInfo.GetNodes(NodeIdent.GetDateFunction))
            {
                var node = new Node(NodeIdent.SysDateFunction);
                node.AddChild(NodeIdent.SysDateToken, "SYSDATE");
                getDateFunc.Ident = node.Ident;
                getDateFunc.Type = node.Type;
                getDateFunc.ChildNodes = node.ChildNodes;
            }
        }

        /// <summary>
        /// INT becomes NUMBER(10), built as four separate tokens.
        /// </summary>
        protected override void TransformInt(INode transInfo)
        {
            foreach (INode node in transInfo
                .GetNodes(NodeIdent.DataType)
                .Where(item => item[0].Value == "INT"))
            {
                Node newNode = new Node(NodeIdent.DataType);
                newNode.AddChild(NodeIdent.DataTypeNumberToken, "NUMBER");
                newNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                newNode.AddChild(NodeIdent.NumberToken, "10");
                newNode.AddChild(NodeIdent.ClosingBracketToken, ")");

                node.Ident = newNode.Ident;
                node.Type = newNode.Type;
                node.ChildNodes = newNode.ChildNodes;
            }
        }

        /// <summary>
        /// INTEGER gets the same NUMBER(10) form as INT.
        /// </summary>
        protected override void TransformInteger(INode transInfo)
        {
            foreach (INode node in transInfo
                .GetNodes(NodeIdent.DataType)
                .Where(item => item[0].Value == "INTEGER"))
            {
                Node newNode = new Node(NodeIdent.DataType);
                newNode.AddChild(NodeIdent.DataTypeNumberToken, "NUMBER");
                newNode.AddChild(NodeIdent.OpeningBracketToken, "(");
                newNode.AddChild(NodeIdent.NumberToken, "10");
                newNode.AddChild(NodeIdent.ClosingBracketToken, ")");

                node.Ident = newNode.Ident;
                node.Type = newNode.Type;
                node.ChildNodes = newNode.ChildNodes;
            }
        }

        /// <summary>
        /// ISNULL(a, b) becomes NVL(a, b) through TransformFunction.
        /// </summary>
        protected override void TransformIsNull(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.IsNullFunction, NodeIdent.NVLFunction, NodeIdent.NVLToken, "NVL");
        }

        /// <summary>
        /// The IDENTITY constraint is taken out of its column definition. A sequence and a trigger
        /// are appended after the statement under transInfo, each preceded by a semicolon node,
        /// giving stmt ; CREATE SEQUENCE ... ; CREATE OR REPLACE TRIGGER ....
        /// </summary>
        protected override void TransformIdentityStmt(INode transInfo)
        {
            foreach (INode constraint in transInfo.GetNodes(NodeIdent.IdentityConstraint))
            {
                INode columnDefinitionNode = constraint.GetParentRecursive(NodeIdent.ColumnDefinition);
                columnDefinitionNode.RemoveChild(constraint);
                // The two semicolon nodes separate the appended statements from the statement and
                // from each other; each SQLStmt node carries its whole SQL text as a single value.
                transInfo.AddChild(new Node(NodeIdent.SemicolonToken, ";"));
                transInfo.AddChild(new Node(NodeIdent.SQLStmt, CreateSequenceStmt(constraint)));
                transInfo.AddChild(new Node(NodeIdent.SemicolonToken, ";"));
                transInfo.AddChild(new Node(NodeIdent.SQLStmt, CreateTriggerStmt(constraint)));
            }
        }

        /// <summary>
        /// Returns an empty string for null or for a node that is not an IdentityConstraint.
        /// Otherwise the sequence is named SEQ__&lt;table&gt;__&lt;column&gt;, using the table and
        /// column names with their quotes stripped.
        /// </summary>
        private static string CreateSequenceStmt(INode node)
        {
            string sqlStatement = "";

            if (node == null)
                return sqlStatement;

            if (node.Ident == NodeIdent.IdentityConstraint)
            {
                // The table name comes from the enclosing CREATE TABLE statement and the column
                // name from the constraint's ColumnName sibling, both as generated text.
                string tableName = node.GetParentRecursive(NodeIdent.CreateTableStmt)
                    .GetDescendant(NodeIdent.TableName).GenerateValue().Trim();
                tableName = ClearEnclosingBrackets(tableName);
                string columnName = node.GetSibling(NodeIdent.ColumnName).GenerateValue().Trim();
                columnName = ClearEnclosingBrackets(columnName);

                sqlStatement += "CREATE SEQUENCE SEQ__" + tableName + "__" + columnName + " ";
                // With arguments, child 2 is the seed and child 4 the increment, so
                // IDENTITY(100,5) on Orders.Id gives CREATE SEQUENCE SEQ__Orders__Id START WITH
                // 100 INCREMENT BY 5 NOCYCLE. A bare IDENTITY starts at 1 and steps by 1.
                if (node.ChildsCount > 1)
                {
                    sqlStatement += "START WITH " + node[2].Value + " INCREMENT BY " + node[4].Value + " NOCYCLE";
                }
                else
                {
                    sqlStatement += "START WITH 1 INCREMENT BY 1 NOCYCLE";
                }
            }

            return sqlStatement;
        }

        /// <summary>
        /// Builds the PL/SQL trigger that fills the column: before each inserted row it reads
        /// SEQ__&lt;table&gt;__&lt;column&gt;.NEXTVAL into a local variable of the column's %TYPE
        /// and assigns that to :NEW.&lt;column&gt;.
        /// </summary>
        private static string CreateTriggerStmt(INode node)
        {
            string sqlStatement = "";

            if (node == null)
                return sqlStatement;

            if (node.Ident == NodeIdent.IdentityConstraint)
            {
                string tableName = node.GetParentRecursive(NodeIdent.CreateTableStmt)
                    .GetDescendant(NodeIdent.TableName).GenerateValue().Trim();
                tableName = ClearEnclosingBrackets(tableName);
                string columnName = node.GetSibling(NodeIdent.ColumnName).GenerateValue().Trim();
                columnName = ClearEnclosingBrackets(columnName);

                // These names must match those built in CreateSequenceStmt, because the trigger
                // body calls NEXTVAL on that sequence; both methods derive them from the same
                // quote-stripped table and column names.
                sqlStatement += "CREATE OR REPLACE TRIGGER TRG__" + tableName + "__" + columnName + " ";
                sqlStatement += "BEFORE INSERT OR UPDATE ON " + tableName + " ";
                sqlStatement += "FOR EACH ROW DECLARE ICOUNTER " + tableName + "." + columnName + "%TYPE;";
                sqlStatement += "CANNOT_CHANGE_COUNTER EXCEPTION;";
                sqlStatement += "BEGIN IF INSERTING THEN SELECT SEQ__" + tableName + "__" + columnName +
                                ".NEXTVAL INTO ICOUNTER FROM DUAL;";
                sqlStatement += ":NEW." + columnName + " := ICOUNTER;";
                sqlStatement += "END IF;";
                // On update, a new value that differs from the old one raises
                // CANNOT_CHANGE_COUNTER, which the handler turns into application error -20000, so
                // the generated value cannot be changed.
                sqlStatement += "IF UPDATING THEN IF NOT (:NEW." + columnName + "=:OLD." + columnName + ") THEN RAISE CANNOT_CHANGE_COUNTER;";
                sqlStatement += "END IF;";
                sqlStatement += "END IF;";
                sqlStatement += "EXCEPTION WHEN CANNOT_CHANGE_COUNTER THEN ";
                sqlStatement += "RAISE_APPLICATION_ERROR(-20000, 'CANNOT CHANGE COUNTER VALUE');";
                // The text ends with END and no semicolon; the statements are separated by the
                // semicolon nodes that TransformIdentityStmt adds.
                sqlStatement += "END";
            }

            return sqlStatement;
        }

        /// <summary>
        /// Strips a leading double quote and then removes the last character, whatever it is. A
        /// value that does not start with a double quote, the empty string included, comes back
        /// unchanged; for example "Orders" in quotes becomes Orders.
        /// </summary>
        private static string ClearEnclosingBrackets(string value)
        {
            string s = value;
            if (s.StartsWith("\""))
            {
                s = s.Remove(0, 1);
                s = s.Remove(s.Length - 1, 1);
            }

            return s;
        }

        /// <summary>
        /// LEN(x) becomes LENGTH(x).
        /// </summary>
        protected override void TransformLen(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.LenFunction, NodeIdent.LengthFunction, NodeIdent.LengthToken,
                "LENGTH");
        }

        /// <summary>
        /// Replaces the LIMIT clause with ROWNUM filtering by wrapping the whole statement under
        /// transInfo in outer queries, built from plain tokens inserted before and after its
        /// children.
        /// </summary>
        protected override void TransformLimitStmt(INode transInfo)
        {
            foreach (INode limitNode in transInfo.GetNodes(NodeIdent.LimitStmt))
            {
                // The LIMIT node is detached first so it does not end up inside the wrapped query;
                // its children are still read below.
                limitNode.Parent.RemoveChild(limitNode);

                // Four children mean a single row count, so the statement becomes SELECT * FROM
                // (stmt) WHERE ROWNUM <= n, where n is the LIMIT's NumberToken.
                if (limitNode.ChildNodes.Count == 4)
                {
                    // Inserting at 0 to 3 places SELECT * FROM ( before the statement's own
                    // children; the tokens appended at the end close the bracket and add the
                    // filter.
                    transInfo.ChildNodes.Insert(0, new Node(NodeIdent.SelectToken, "SELECT "));
                    transInfo.ChildNodes.Insert(1, new Node(NodeIdent.StarToken, "* "));
                    transInfo.ChildNodes.Insert(2, new Node(NodeIdent.FromToken, " FROM "));
                    transInfo.ChildNodes.Insert(3, new Node(NodeIdent.OpeningBracketToken, "("));
                    transInfo.AddChild(new Node(NodeIdent.ClosingBracketToken, ")"));
                    transInfo.AddChild(new Node(NodeIdent.WhereToken, " WHERE"));
                    transInfo.AddChild(new Node(NodeIdent.RowNumberToken, " ROWNUM"));
                    transInfo.AddChild(new Node(NodeIdent.LessEqualThanToken, " <= "));
                    transInfo.AddChild(new Node(NodeIdent.NumberToken, limitNode.GetChild(NodeIdent.NumberToken).Value));
                }
                else
                {
                    // With a start and a count, the result has three levels: SELECT * FROM (SELECT
                    // ROWNUM myRowNum, <fields> FROM (stmt) [rawStmt]) WHERE myRowNum BETWEEN ....
                    // The innermost statement keeps its own nodes, with its field list turned into
                    // * below.
                    INode fieldExpr = transInfo.GetDescendant(NodeIdent.FieldExprList);
                    // starNode is non-null only when the field list contains a star.
                    INode starNode = fieldExpr.GetDescendant(NodeIdent.StarToken);

                    // Indices 0 to 10 open the outer query and then the middle query, both placed
                    // before the statement's own children.
                    transInfo.ChildNodes.Insert(0, new Node(NodeIdent.SelectToken, "SELECT "));
                    transInfo.ChildNodes.Insert(1, new Node(NodeIdent.StarToken, "* "));
                    transInfo.ChildNodes.Insert(2, new Node(NodeIdent.FromToken, "FROM "));
                    transInfo.ChildNodes.Insert(3, new Node(NodeIdent.OpeningBracketToken, "("));
                    transInfo.ChildNodes.Insert(4, new Node(NodeIdent.SelectToken, "SELECT "));

                    transInfo.ChildNodes.Insert(5, new Node(NodeIdent.RowNumberToken, "ROWNUM "));
                    transInfo.ChildNodes.Insert(6, new Node(NodeIdent.IdentToken, "myRowNum"));
                    transInfo.ChildNodes.Insert(7, new Node(NodeIdent.CommaToken, ", "));

                    // Oracle does not accept a bare * next to another select item such as ROWNUM,
                    // so the star is qualified as rawStmt.* and the innermost query is given the
                    // alias rawStmt further down.
                    if (starNode != null)
                        starNode.Value = "rawStmt.*";

                    // The field list's text is generated here, after the star is renamed and
                    // before the list itself is turned into * below, so this order is required:
                    // the middle query lists the fields and the inner query selects all columns.
                    transInfo.ChildNodes.Insert(8, new Node(NodeIdent.FieldExprList, fieldExpr.GenerateValue()));
                    transInfo.ChildNodes.Insert(9, new Node(NodeIdent.FromToken, " FROM "));
                    transInfo.ChildNodes.Insert(10, new Node(NodeIdent.OpeningBracketToken, "("));

                    transInfo.AddChild(new Node(NodeIdent.ClosingBracketToken, ")"));
                    // The alias is needed only for the rawStmt.* qualifier, so it is added only
                    // when a star was present.
                    if (starNode != null)
                        transInfo.AddChild(new Node(NodeIdent.IdentToken, " rawStmt"));
                    transInfo.AddChild(new Node(NodeIdent.ClosingBracketToken, ") "));

                    transInfo.AddChild(new Node(NodeIdent.WhereToken, "WHERE "));
                    transInfo.AddChild(new Node(NodeIdent.IdentToken, "myRowNum "));
                    transInfo.AddChild(new Node(NodeIdent.BetweenToken, "BETWEEN "));
                    // The limit's start (index 2) counts rows from 1, as in the SQL Server paging,
                    // and is the lower bound; the page ends count (index 4) rows later, a start of
                    // 0 counting as 1. For example, LIMIT(11,10) gives BETWEEN 11 AND 20.
                    transInfo.AddChild(limitNode[2]);
                    transInfo.AddChild(new Node(NodeIdent.AndToken, " AND "));
                    transInfo.AddChild(new Node(NodeIdent.IdentToken, "GREATEST("));
                    // The start value is used twice; the second use is a clone because the node at
                    // child 2 has just been placed in the tree.
                    transInfo.AddChild(limitNode[2].Clone() as Node);
                    transInfo.AddChild(new Node(NodeIdent.IdentToken, ", 1) + "));
                    transInfo.AddChild(limitNode[4]);
                    transInfo.AddChild(new Node(NodeIdent.IdentToken, " - 1"));

                    // Turning the FieldExprList into a token with the value "* " makes the
                    // innermost query select every column, so the field names in the middle query
                    // still resolve.
                    fieldExpr.Type = NodeType.Token;
                    fieldExpr.Value = "* ";
                }
            }
        }

        /// <summary>
        /// SELECT ... INTO t becomes CREATE TABLE t AS SELECT .... The INTO clause is removed from
        /// the first child of transInfo, and its target at child 1 is moved to the front between
        /// the CREATE TABLE and AS tokens.
        /// </summary>
        protected override void TransformSelectIntoStmt(INode transInfo)
        {
            foreach (INode selectInto in transInfo.GetNodes(NodeIdent.IntoExpr))
            {
                INode identExpr = selectInto[1];
                transInfo[0].RemoveChild(selectInto);
                transInfo.ChildNodes.Insert(0, new Node(NodeIdent.CreateToken, "CREATE "));
                transInfo.ChildNodes.Insert(1, new Node(NodeIdent.TableToken, "TABLE "));
                transInfo.ChildNodes.Insert(2, identExpr);
                transInfo.ChildNodes.Insert(3, new Node(NodeIdent.AsToken, "AS "));
            }
        }

        /// <summary>
        /// MONTH(d) becomes EXTRACT( MONTH  FROM d) in place. The function token is renamed, FROM
        /// is inserted at index 2, and MONTH is then inserted at the same index, pushing FROM after
        /// it: [EXTRACT, (, MONTH, FROM, d, )].
        /// </summary>
        protected override void TransformMonth(INode transInfo)
        {
            foreach (INode month in transInfo.GetNodes(NodeIdent.MonthFunction))
            {
                month.Ident = NodeIdent.ExtractFunction;

                month[0].Ident = NodeIdent.ExtractToken;
                month[0].Value = "EXTRACT";

                var node = new Node(NodeIdent.FromToken, " FROM ");
                month.ChildNodes.Insert(2, node);

                node = new Node(NodeIdent.MonthToken, " MONTH ");
                month.ChildNodes.Insert(2, node);
            }
        }

        /// <summary>
        /// Turns a SCOPE_IDENTITY call into a sequence CURRVAL reference whose first token reads
        /// SEQ_, reshaping the children by position.
        /// </summary>
        protected override void TransformScopeIdentity(INode transInfo)
        {
            foreach (INode scopeIdentityNode in transInfo.GetNodes(NodeIdent.ScopeIdentityStmt))
            {
                scopeIdentityNode.Ident = NodeIdent.CreateSequenceStmt;

                scopeIdentityNode[0].Ident = NodeIdent.SequenceToken;
                scopeIdentityNode[0].Value = "SEQ_";

                // The two RemoveAt(1) calls take out the children that were at indices 1 and 2,
                // because the list shifts after the first removal.
                scopeIdentityNode.ChildNodes.RemoveAt(1);
                scopeIdentityNode.ChildNodes.RemoveAt(1);

                // Compares the node at [1][0][2] with this node itself. When they differ, the two
                // RemoveAt calls drop the children of [1][0] that were at 0 and 2 (the second
                // index again counts after the first removal) and .CURRVAL is appended; otherwise
                // DUMMY_TABLE.CURRVAL is appended.
                if (!scopeIdentityNode[1][0][2].Equals(scopeIdentityNode))
                {
                    scopeIdentityNode[1][0].ChildNodes.RemoveAt(0);
                    scopeIdentityNode[1][0].ChildNodes.RemoveAt(1);
                    scopeIdentityNode.AddChild(new Node(NodeIdent.DotToken, "."));
                    scopeIdentityNode.AddChild(new Node(NodeIdent.CurrvalToken, "CURRVAL"));
                }
                else
                {
                    scopeIdentityNode.AddChild(new Node(NodeIdent.IdentToken, "DUMMY_TABLE"));
                    scopeIdentityNode.AddChild(new Node(NodeIdent.DotToken, "."));
                    scopeIdentityNode.AddChild(new Node(NodeIdent.CurrvalToken, "CURRVAL"));
                }

                // ClearSpaces is called after the reshaping, so it sees the final list of
                // children.
                scopeIdentityNode.ClearSpaces();
            }
        }

        /// <summary>
        /// Oracle requires a FROM clause, so a SELECT in which GetNodes finds no FromExpr gets FROM
        /// DUAL appended as its last child.
        /// </summary>
        protected override void TransformSelectWithoutFrom(INode transInfo)
        {
            foreach (INode selectNode in transInfo.GetNodes(NodeIdent.SelectStmt))
            {
                if (selectNode.GetNodes(NodeIdent.FromExpr).Count == 0)
                {
                    Node fromStmt = new Node(NodeIdent.FromDualExpr);
                    fromStmt.AddChild(NodeIdent.FromDualToken, " FROM DUAL");
                    selectNode.AddChild(fromStmt);
                }
            }
        }

        /// <summary>
        /// SMALLINT becomes NUMBER(6) by changing the first token's text; unlike INT and INTEGER,
        /// no separate bracket tokens are created.
        /// </summary>
        protected override void TransformSmallInt(INode transInfo)
        {
            foreach (INode dataTypeNode in transInfo.GetNodes(NodeIdent.DataType))
            {
                if (dataTypeNode[0].Value.Equals("SMALLINT"))
                    dataTypeNode[0].Value = "NUMBER(6)";
            }
        }

        /// <summary>
        /// STR(x) becomes TO_CHAR(x) through TransformFunction.
        /// </summary>
        protected override void TransformStr(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.StrFunction, NodeIdent.ToCharFunction, NodeIdent.ToCharToken,
                "TO_CHAR");
        }

        /// <summary>
        /// SUBSTRING becomes SUBSTR; the arguments are handed over by TransformFunction.
        /// </summary>
        protected override void TransformSubString(INode transInfo)
        {
            TransformFunction(transInfo, NodeIdent.SubStringFunction, NodeIdent.SubStrFunction, NodeIdent.SubStrToken,
                "SUBSTR");
        }

        /// <summary>
        /// Wraps SUM(x) into the same shape as AVG, but by inserting tokens into its existing child
        /// list:
        /// TRIM(TO_CHAR(SUM(TO_NUMBER(NVL(x,'0.00'),'9999999999999.9999')),'9999999999990D99','NLS_NUMERIC_CHARACTERS=''.,''')).
        /// The indices count on [SUM, (, x, )] and on every earlier insert.
        /// </summary>
        protected override void TransformSum(INode transInfo)
        {
            foreach (INode sumFunc in transInfo.GetNodes(NodeIdent.SumFunction))
            {
                sumFunc.ChildNodes.Insert(0, new Node(NodeIdent.ToCharToken, "TO_CHAR"));
                sumFunc.ChildNodes.Insert(1, new Node(NodeIdent.OpeningBracketToken, "("));

                // After the first two inserts, SUM sits at 2 and its bracket at 3, so TO_NUMBER(
                // goes in at 4 and 5 and NVL( at 6 and 7. That leaves x at 8, and the , '0.00' )
                // inserted at 9 to 11 closes NVL.
                sumFunc.ChildNodes.Insert(4, new Node(NodeIdent.ToNumberToken, "TO_NUMBER"));
                sumFunc.ChildNodes.Insert(5, new Node(NodeIdent.OpeningBracketToken, "("));

                sumFunc.ChildNodes.Insert(6, new Node(NodeIdent.NVLToken, "NVL"));
                sumFunc.ChildNodes.Insert(7, new Node(NodeIdent.OpeningBracketToken, "("));
                sumFunc.ChildNodes.Insert(9, new Node(NodeIdent.CommaToken, ","));
                sumFunc.ChildNodes.Insert(10, new Node(NodeIdent.IdentToken, "'0.00'"));
                sumFunc.ChildNodes.Insert(11, new Node(NodeIdent.ClosingBracketToken, ")"));

                // Indices 12 to 14 add the TO_NUMBER mask and close TO_NUMBER, 15 closes SUM, and
                // 16 to 19 add TO_CHAR's mask and NLS argument, which leaves the SUM node's own
                // closing bracket at 20.
                sumFunc.ChildNodes.Insert(12, new Node(NodeIdent.CommaToken, ","));
                sumFunc.ChildNodes.Insert(13, new Node(NodeIdent.IdentToken, "'9999999999999.9999'"));
                sumFunc.ChildNodes.Insert(14, new Node(NodeIdent.ClosingBracketToken, ")"));

                sumFunc.ChildNodes.Insert(15, new Node(NodeIdent.ClosingBracketToken, ")"));

                sumFunc.ChildNodes.Insert(16, new Node(NodeIdent.CommaToken, ","));
                sumFunc.ChildNodes.Insert(17, new Node(NodeIdent.IdentToken, "'9999999999990D99'"));
                sumFunc.ChildNodes.Insert(18, new Node(NodeIdent.CommaToken, ","));
                sumFunc.ChildNodes.Insert(19, new Node(NodeIdent.NlsNumbericCharToken, "'NLS_NUMERIC_CHARACTERS=''.,'''"));

                // TRIM( is inserted at the front last, shifting everything by two, so that bracket
                // moves to 22. The bracket inserted at 22 and that bracket then close TO_CHAR and
                // TRIM.
                sumFunc.ChildNodes.Insert(0, new Node(NodeIdent.TrimToken, "TRIM"));
                sumFunc.ChildNodes.Insert(1, new Node(NodeIdent.OpeningBracketToken, "("));
                sumFunc.ChildNodes.Insert(22, new Node(NodeIdent.ClosingBracketToken, ")"));
            }
        }

        /// <summary>
        /// TEXT becomes CLOB by changing the first token's text.
        /// </summary>
        protected override void TransformText(INode transInfo)
        {
            foreach (INode dataTypeNode in transInfo.GetNodes(NodeIdent.DataType))
            {
                if (dataTypeNode[0].Value.Equals("TEXT")) dataTypeNode[0].Value = "CLOB";
            }
        }

        /// <summary>
        /// Replaces TOP n with a ROWNUM condition. DISTINCT and the TOP clause are taken out of the
        /// statement first, and DISTINCT is put back at index 1, after the SELECT keyword, at the
        /// end.
        /// </summary>
        protected override void TransformTopExpr(INode transInfo)
        {
            foreach (INode selectStmt in transInfo.GetNodes(NodeIdent.SelectStmt))
            {
                if (selectStmt.ChildExists(NodeIdent.TopExpr))
                {
                    // GetChild can return null when there is no DISTINCT; the reinsert at the end
                    // checks for that.
                    INode distinct = selectStmt.GetChild(NodeIdent.DistinctToken);
                    selectStmt.RemoveChild(distinct);

                    INode topExpr = selectStmt.GetChild(NodeIdent.TopExpr);

                    // For TOP (n), removing index 1 and then index 2 drops the children that were
                    // at 1 and 3, the brackets. That leaves n at index 1 as in the unbracketed
                    // form, so topExpr[1] is the row count in both cases.
                    if (topExpr.ChildExists(NodeIdent.OpeningBracketToken))
                    {
                        topExpr.ChildNodes.RemoveAt(1);
                        topExpr.ChildNodes.RemoveAt(2);

                        topExpr.AddChild(new Node(NodeIdent.SpaceToken, " "));
                    }

                    // TOP is removed before cloning, so neither the statement nor its copy carries
                    // it.
                    selectStmt.RemoveChild(topExpr);

                    //Clone select statement
                    Node selectStmtCopy = (Node) selectStmt.Clone();

                    //Insert order by
                    var columnNames = selectStmt.GetNodes(NodeIdent.ColumnName);
                    // Only a single referenced column gets the ordered subquery. With several
                    // columns, or none but a star, the ROWNUM condition is added to the existing
                    // WHERE, or a new WHERE is created, without any ordering.
                    if (columnNames.Count == 1 && !columnNames[0].ChildExists(NodeIdent.StarToken))
                    {
                        // With one column c the statement becomes SELECT c FROM (SELECT c FROM t
                        // ORDER BY c ASC) WHERE ROWNUM <= n. The sorted copy replaces child 3, the
                        // position this code treats as the FROM clause, and the sorting inside the
                        // subquery makes ROWNUM count rows in that order.
                        INode columnNameNode = columnNames[0];

                        selectStmtCopy.AddChild(NodeIdent.OrderByToken, " ORDER BY ");
                        selectStmtCopy.AddChild(columnNameNode);
                        selectStmtCopy.AddChild(NodeIdent.AscToken, "ASC");

                        Node fromExpr = new Node(NodeIdent.FromExpr);
                        fromExpr.AddChild(NodeIdent.OpeningBracketToken, "(");
                        fromExpr.AddChild(selectStmtCopy);
                        fromExpr.AddChild(NodeIdent.ClosingBracketToken, ")");

                        selectStmt.ChildNodes[3] = fromExpr;

                        selectStmt.AddChild(NodeIdent.WhereRowNumToken, " WHERE ROWNUM ");
                        selectStmt.AddChild(NodeIdent.LessEqualThanToken, "<= ");
                        selectStmt.AddChild(topExpr[1]);
                    }
                    else
                    {
                        if (selectStmt.ChildExists(NodeIdent.WhereExpr))
                        {
                            INode whereExpr = selectStmt.GetChild(NodeIdent.WhereExpr);
                            // The existing condition is bracketed, so an OR in it does not take
                            // the ROWNUM limit into only its last branch.
                            whereExpr.ChildNodes.Insert(0, new Node(NodeIdent.OpeningBracketToken, "("));
                            whereExpr.AddChild(NodeIdent.ClosingBracketToken, ")");
                            whereExpr.AddChild(NodeIdent.AndToken, " AND ");
                            whereExpr.AddChild(NodeIdent.RowNumberToken, " ROWNUM ");
                            whereExpr.AddChild(NodeIdent.LessEqualThanToken, "<= ");
                            whereExpr.AddChild(topExpr[1]);
                        }
                        else
                        {
                            // With no WHERE clause, the filter is appended to the statement as
                            // WHERE ROWNUM <= n.
                            selectStmt.AddChild(NodeIdent.WhereRowNumToken, " WHERE ROWNUM ");
                            selectStmt.AddChild(NodeIdent.LessEqualThanToken, "<= ");
                            selectStmt.AddChild(topExpr[1]);
                        }
                    }

                    //Put distinct back to correct place
                    if (distinct != null)
                        selectStmt.ChildNodes.Insert(1, distinct);
                }
            }
        }

        /// <summary>
        /// TRIM(x) becomes LTRIM(RTRIM(x)): the first token is renamed, RTRIM and its bracket go in
        /// after the opening bracket, and a closing bracket is appended, giving [LTRIM, (, RTRIM,
        /// (, x, ), )].
        /// </summary>
        protected override void TransformTrim(INode transInfo)
        {
            foreach (INode trimNode in transInfo.GetNodes(NodeIdent.TrimFunction))
            {
                trimNode[0].Ident = NodeIdent.LtrimToken;
                trimNode[0].Value = "LTRIM";
                trimNode.ChildNodes.Insert(2, new Node(NodeIdent.RtrimToken, "RTRIM"));
                trimNode.ChildNodes.Insert(3, new Node(NodeIdent.OpeningBracketToken, "("));
                trimNode.AddChild(NodeIdent.ClosingBracketToken, ")");
                trimNode.ClearSpaces();
            }
        }

        /// <summary>
        /// A bare NVARCHAR with one child gets the fixed VARCHAR2(225). When a length is given, its
        /// token just becomes VARCHAR2 and the length tokens stay.
        /// </summary>
        protected override void TransformVarChar(INode transInfo)
        {
            foreach (INode dataTypeNode in transInfo.GetNodes(NodeIdent.DataType))
            {
                if (dataTypeNode[0].Value.Equals("NVARCHAR"))
                {
                    int dimensions = dataTypeNode.ChildsCount;

                    if (dimensions == 1)
                        dataTypeNode[0].Value = "VARCHAR2(225)";
                    else
                        dataTypeNode[0].Value = "VARCHAR2";
                }
            }
        }

        /// <summary>
        /// Oracle LIKE has only the % and _ wildcards, so bracket character classes are rejected:
        /// the check throws when the pattern text contains [ and ] with the first [ before the
        /// first ].
        /// </summary>
        protected override void TransformWildcards(INode transInfo)
        {
            foreach (INode likeExpr in transInfo.GetNodes(NodeIdent.LikeExpr))
            {
                // The & operators evaluate all three tests. With both characters present, 'a[bc]%'
                // throws while 'a]b[' passes, because its first ] comes first.
                if (likeExpr[1][0].Value.Contains("[") & likeExpr[1][0].Value.Contains("]") &
                    likeExpr[1][0].Value.IndexOf("[") < likeExpr[1][0].Value.IndexOf("]"))
                {
                    throw new WildCardNotAvailableException("'[ab]', '[^ab]', '[a-d]'");
                }
            }
        }

        /// <summary>
        /// YEAR(d) becomes EXTRACT( YEAR  FROM d) by renaming the node and its first token.
        /// </summary>
        protected override void TransformYear(INode transInfo)
        {
            foreach (INode year in transInfo.GetNodes(NodeIdent.YearFunction))
            {
                year.Ident = NodeIdent.ExtractFunction;
                year[0].Ident = NodeIdent.ExtractToken;
                year[0].Value = "EXTRACT";
                var node = new Node(NodeIdent.FromToken, " FROM ");
                // As in TransformMonth, YEAR is inserted second at the same index so it precedes
                // FROM: EXTRACT( YEAR  FROM x).
                year.ChildNodes.Insert(2, node);
                node = new Node(NodeIdent.YearToken, " YEAR ");
                year.ChildNodes.Insert(2, node);
            }
        }

        /// <summary>
        /// Oracle does not accept AS before a table alias, so each such token's text is replaced by
        /// a space, which keeps the alias separated from the table name.
        /// </summary>
        protected override void TransformTableAliasAsToken(INode transInfo)
        {
            foreach (INode tableAliasNode in transInfo.GetNodes(NodeIdent.TableAliasAsToken))
                tableAliasNode.Value = " ";
        }

        /// <summary>
        /// NEWID() becomes SYS_GUID: the node is renamed and its children are replaced by the
        /// single SYS_GUID token.
        /// </summary>
        protected override void TransformNewGuidFunction(INode transInfo)
        {
            foreach (INode newmuidFunction in transInfo.GetNodes(NodeIdent.NewIdFunction))
            {
                newmuidFunction.Ident = NodeIdent.SysGuidFunction;
                newmuidFunction.ChildNodes.Clear();
                newmuidFunction.AddChild(NodeIdent.SysGuidToken, "SYS_GUID");
            }
        }

        #endregion Protected Methods
    }
}
