/*
 * An operand holding a formula text, which Copy returns unchanged whatever DefDb or origin is
 * given.
 */
using System;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand;

namespace CyroTix.Restricts.FilterOperand.Impl
{
    [Serializable]
    public class FilterFormulaOperand : FilterOperandAdapter
    {
        public FilterFormulaOperand() : base() { }

        public FilterFormulaOperand(string value) : base(NodeIdent.FilterFormulaOperand, NodeType.Token, value) { }

        public override FilterOperandAdapter Copy(DefLib.Access.Db.DefDb defdb, DefLib.Common.Enum.UTransFieldOrigin origin = DefLib.Common.Enum.UTransFieldOrigin.Current, bool returnColumnName = false)
        {
            return new FilterFormulaOperand(Value);
        }
    }
}
