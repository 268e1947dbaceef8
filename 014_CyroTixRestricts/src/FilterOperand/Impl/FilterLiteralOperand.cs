/*
 * An operand holding a literal value. Strings are quoted, integers are formatted, and already
 * formatted text can be taken as it is.
 */
using System;
using System.Globalization;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Restricts.FilterOperand;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Restricts.FilterOperand.Impl
{
    [Serializable]
    public class FilterLiteralOperand : FilterOperandAdapter
    {
        public FilterLiteralOperand() : base() { }

        /// <summary>
        /// The string is passed through Sqlify and then wrapped in single quotes.
        /// </summary>
        public FilterLiteralOperand(string value) : base(NodeIdent.FilterLiteralOperand, NodeType.Token, string.Format("'{0}'", value.Sqlify())) { }

        /// <summary>
        /// InvariantCulture keeps the number free of culture-specific formatting.
        /// </summary>
        public FilterLiteralOperand(int value) : base(NodeIdent.FilterLiteralOperand, NodeType.Token, value.ToString(CultureInfo.InvariantCulture)) { }

        public FilterLiteralOperand(string value, bool dum) : base(NodeIdent.FilterLiteralOperand, NodeType.Token, value) { }

        public override FilterOperandAdapter Copy(DefLib.Access.Db.DefDb defdb, DefLib.Common.Enum.UTransFieldOrigin origin = DefLib.Common.Enum.UTransFieldOrigin.Current, bool returnColumnName = false)
        {
            // The dum overload stores Value unchanged, so a value that is already quoted is not
            // quoted a second time.
            return new FilterLiteralOperand(Value, true);
        }
    }
}
