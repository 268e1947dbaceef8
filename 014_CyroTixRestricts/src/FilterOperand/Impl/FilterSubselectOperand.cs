/*
 * An operand holding a subselect, kept in a form that begins with a space and is enclosed in
 * parentheses.
 */
using System;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand;

namespace CyroTix.Restricts.FilterOperand.Impl
{
    [Serializable]
    public class FilterSubselectOperand : FilterOperandAdapter
    {
        public FilterSubselectOperand() : base() { }

        public FilterSubselectOperand(string value)
            : base(NodeIdent.FilterSubselectOperand, NodeType.Token, value.ToUpper().Replace(" ", "").StartsWith("(SELECT") ? " " + value.Trim() : " (" + value.Trim() + ")") { }

        public override FilterOperandAdapter Copy(DefLib.Access.Db.DefDb defdb, DefLib.Common.Enum.UTransFieldOrigin origin = DefLib.Common.Enum.UTransFieldOrigin.Current, bool returnColumnName = false)
        {
            return new FilterSubselectOperand(Value);
        }
    }
}
