using System;
using System.Linq;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class describes a literal block, which basically contains only a value.
    /// </summary>
    /// <seealso cref="CyroTix.Process.Lib.Interpreter.Blocks.BlockAdapter" />
	public sealed class LiteralBlock : BlockAdapter
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="LiteralBlock"/> class.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <param name="props">The literal properties.</param>
        public LiteralBlock(object val, IBlockProperty[] props) : base(props)
        {
            this.Value = val;
        }

        /// <summary>
        /// Gets or sets the literal value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
		public object Value {get; set;}

        /// <summary>
        /// Gets the source for this block and all inner blocks.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public override string Source
        {
            get { var sb = new ScriptBuilder(); this.GetFormatedSource(sb, true); return sb.ToString(); }
        }
        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            // Each numeric type gets a suffix (f, d, l, c) with invariant culture so it parses
            // back as the same type.
            if (Value is string)
            {
                ScriptWriterHelper.WriteString(sb, Value as string);
            }
            else if(Value == null)
            {
                sb.Append("null");
            }
            else if (Value is bool)
            {
                bool boolVal = (bool)Value;
                sb.Append(boolVal ? "true" : "false");
            }
            else if (Value is float)
            {
                float floatVal = (float)Value;
                sb.Append(floatVal.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f");
            }
            else if (Value is double)
            {
                double doubleVal = (double)Value;
                // Doubles are written in round-trip format, so 1.23456 becomes "1.23456d". The parser
                // reads no exponent, so a value written with one (1E-05) is written out in full.
                string doubleText = doubleVal.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                if (doubleText.Contains("E"))
                    doubleText = doubleVal.ToString("0." + new string('#', 340), System.Globalization.CultureInfo.InvariantCulture);
                sb.Append(doubleText + "d");
            }
            else if (Value is long)
            {
                long longValue = (long)Value;
                sb.Append(longValue.ToString(System.Globalization.CultureInfo.InvariantCulture) + "l");
            }
            else if (Value is decimal)
            {
                decimal decimalValue = (decimal)Value;
                sb.Append(decimalValue.ToString(System.Globalization.CultureInfo.InvariantCulture) + "c");
            }
            else
            {
                // Other types, for example int, are written by the builder without a suffix.
                sb.Append(Value);
            }
        }

        /// <inheritdoc />
        public bool Equals(BlockAdapter other)
        {
            if(!(other is LiteralBlock literalOther))
                return false;

            if (Value == null)
                return Value == literalOther.Value;

            if (!Value.Equals(literalOther.Value))
                return false;

            return true;
        }
    }
}
