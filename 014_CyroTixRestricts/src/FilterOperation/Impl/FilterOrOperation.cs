/*
 * Represents an OR between two operands, rendered through an operator node whose text is " OR ",
 * and copies itself recursively. The bracket counts are kept in properties so Copy can rebuild the
 * same number of bracket tokens, plus one pair when asked.
 */
using System;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.FilterOperand;

namespace CyroTix.Restricts.FilterOperation.Impl
{
    [Serializable]
    public class FilterOrOperation : FilterOperationAdapter
    {
        /// <summary>
        /// Kept alongside the bracket tokens in the child list because Copy needs the counts; e.g.
        /// CloseBrackets 2 copied with bracket true yields three closing tokens.
        /// </summary>
        public int OpenBrackets { get; set; }
        public int CloseBrackets { get; set; }

        public FilterOrOperation()
        {
        }

        public FilterOrOperation(FilterOperandAdapter leftOperant, FilterOperandAdapter rightOperant, int openBrackets, int closeBrackets)
            : base(NodeIdent.FilterOrOperation, NodeType.Expression, leftOperant, new Node(NodeIdent.FilterOrOparator, " OR "), rightOperant, openBrackets, closeBrackets)
        {
            OpenBrackets = openBrackets;
            CloseBrackets = closeBrackets;
        }

        public FilterOrOperation(FilterOperandAdapter leftOperant, FilterOperandAdapter rightOperant) : this(leftOperant, rightOperant, 0, 0)
        {
        }

        /// <summary>
        /// Both operands are copied with the same settings, so the whole subtree below this node is
        /// copied too.
        /// </summary>
        public override FilterOperationAdapter Copy(bool bracket, DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.None, bool returnColumnName = false)
        {
            return new FilterOrOperation(LeftOperand.Copy(defdb, origin, returnColumnName), RightOperand.Copy(defdb, origin, returnColumnName), bracket ? OpenBrackets + 1 : OpenBrackets, bracket ? CloseBrackets + 1 : CloseBrackets);
        }

        /// <summary>
        /// The operand-level copy never adds brackets.
        /// </summary>
        public override FilterOperandAdapter Copy(DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.None, bool returnColumnName = false)
        {
            return Copy(false, defdb, origin, returnColumnName);
        }
    }
}
