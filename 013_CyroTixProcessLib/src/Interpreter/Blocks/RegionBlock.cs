using System;
using System.Linq;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class describes a region block, which contains a block that is visually group 
    /// together and can be folded in scripting interfaces.
    /// </summary>
    /// <seealso cref="CyroTix.Process.Lib.Interpreter.Blocks.BlockAdapter" />
	public sealed class RegionBlock : BlockAdapter {
        /// <summary>
        /// Gets or sets a value indicating whether this region is collapsed.
        /// </summary>
        /// <value>
        /// <c>true</c> if collapsed; otherwise, <c>false</c>.
        /// </value>
        public bool Collapsed { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegionBlock"/> class.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="inner">The inner block.</param>
        /// <param name="props">The properties of the region block.</param>
        public RegionBlock(LiteralBlock comment, BlockAdapter inner, IBlockProperty[] props) : base(props) {
            this.Comment = comment;
            this.Inner = inner;
        }

        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted) {
            sb.Append("{");
            // "{+" marks a collapsed region and "{-" an expanded one.
            if (Collapsed)
            {
                sb.Append("+");
            }
            else
            {
                sb.Append("-");
            }

            
            sb.Append("region ");

            // Comment must not be null; a region always needs its comment literal.
            Comment.GetFormatedSource(sb, formatted);

            using (sb.CreateBlock(false))
            {
                sb.AppendLine("");
                if (this.Inner != null)
                    this.Inner.GetFormatedSource(sb, formatted);
            }
            sb.Append("}");
        }
        /// <inheritdoc />
        /// <seealso cref="CyroTix.Process.Lib.Interpreter.Blocks.BlockAdapter" />
        public bool Equals(BlockAdapter other)
        {
            if (!(other is RegionBlock otherRegion))
                return false;

            // Inner blocks are not compared, only the collapsed state and the comment.
            if (Collapsed != otherRegion.Collapsed)
                return false;

            if (!Comment.Equals(otherRegion.Comment))
                return false;

            return true;
        }
        /// <summary>
        /// Gets or sets the comment of the region block.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public LiteralBlock Comment { get; set; }

        /// <summary>
        /// Gets or sets the inner block.
        /// </summary>
        /// <value>
        /// The inner block.
        /// </value>
        public BlockAdapter Inner { get; set; }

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
    }
}
