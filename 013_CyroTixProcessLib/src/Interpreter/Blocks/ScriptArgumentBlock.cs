using System;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents an argument definition.
    /// </summary>
    /// <seealso cref="CyroTix.Process.Lib.Interpreter.Blocks.BlockAdapter" />
    /// <seealso cref="System.IComparable" />
    public class ScriptArgumentBlock : BlockAdapter, IComparable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptArgumentBlock" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="argumentType">Type of the argument.</param>
        /// <param name="isOptional">if set to <c>true</c> [is optional].</param>
        /// <param name="props">The properties.</param>
        public ScriptArgumentBlock(string name, TypeLiteralBlock argumentType, bool isOptional, IBlockProperty[] props) :
            base(props)
        {
            ArgumentName = name;
            ArgumentType = argumentType;
            IsOptional = isOptional;
        }


        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append("[");
            
            sb.Append("@");
            // Names matching AsciiRegex are written bare; others go through
            // FormatEscapedArgumentName.
            if (StartArgumentBlock.AsciiRegex.IsMatch(ArgumentName))
            {
                sb.Append(ArgumentName);
            }
            else
            {
                sb.Append(StartArgumentBlock.FormatEscapedArgumentName(ArgumentName));
            }

            sb.Append(" ");
            ArgumentType.GetFormatedSource(sb, formatted);

            if (IsOptional)
            {
                // An optional argument is marked by a trailing true after the type.
                sb.Append(" ");
                sb.Append("true");
            }

            sb.Append("]");
        }
        /// <summary>
        /// Gets the source for this block and all inner blocks.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public override string Source { get; }

        /// <summary>
        /// Gets the type of the argument.
        /// </summary>
        /// <value>
        /// The type of the argument.
        /// </value>
        public TypeLiteralBlock ArgumentType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is optional.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is optional; otherwise, <c>false</c>.
        /// </value>
        public bool IsOptional { get; private set; }

        /// <summary>
        /// Gets the name of the argument.
        /// </summary>
        /// <value>
        /// The name of the argument.
        /// </value>
        public string ArgumentName { get; private set; }

        /// <inheritdoc />
        public int CompareTo(object obj)
        {
            // Any non-argument object sorts before this one; names compare ordinally, so case
            // matters.
            if (!(obj is ScriptArgumentBlock other))
                return 1;
            return string.Compare(ArgumentName, other.ArgumentName, StringComparison.Ordinal);
        }
    }
}
