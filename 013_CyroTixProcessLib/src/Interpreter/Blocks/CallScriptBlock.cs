namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents the call of a script block, that may or may not contain further scripts.
    /// </summary>
    public sealed class CallScriptBlock : FunctionBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CallScriptBlock"/> class.
        /// </summary>
        /// <param name="scriptId">The script identifier.</param>
        /// <param name="properties">The script properties.</param>
        public CallScriptBlock(string scriptId, IBlockProperty[] properties) : base("ExecuteRule_" + scriptId, properties)
        {
            // FunctionName is "ExecuteRule_" plus the id, but the source text is written as
            // CallScript with the quoted id instead.
            this.ScriptId = scriptId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CallScriptBlock"/> class.
        /// </summary>
        /// <param name="scriptId">The script identifier.</param>
        /// <param name="arguments">The script arguments.</param>
        /// <param name="properties">The script properties.</param>
        public CallScriptBlock(string scriptId, BlockAdapter[] arguments, IBlockProperty[] properties) : base("ExecuteRule_" + scriptId, arguments, properties)
        {
            this.ScriptId = scriptId;
        }

        /// <summary>
        /// Gets the scriptId of this script block.
        /// </summary>
        /// <value>
        /// The script identifier.
        /// </value>
        public string ScriptId { get; private set; }

        /// <summary>
        /// This method gets the source for this block and all inner blocks.
        /// </summary>
        /// <param name="sb">The script builder used to generate the script.</param>
        /// <param name="formatted">If set to <c>true</c> format the script as good as possible with tabs and new lines otherwise compress the script as much as possible.</param>
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            // Parentheses mark a combined call, brackets a plain one, as in FunctionBlock.
            if (Combined)
            {
                sb.Append("(");
            }
            else
            {
                sb.Append("[");
            }
            sb.Append("CallScript");
            sb.Append(" ");
            sb.Append("\"");
            sb.Append(ScriptId);
            sb.Append("\"");

            if (Arguments != null)
            {
                sb.Append(" ");
                // When every argument is a literal or variable the arguments stay on one line even
                // in formatted mode.
                bool allLiterals = true;
                for (int j = 0; j < Arguments.Length; j++) {
                    if (!(Arguments[j] is LiteralBlock) && !(Arguments[j] is VariableBlock)) {
                        allLiterals = false;
                        break;
                    }
                }
                // The block is created with !formatted, mirroring FunctionBlock's argument layout.
                using (sb.CreateBlock(!formatted))
                {
                    for (int i = 0; i < Arguments.Length; i++)
                    {
                        if (!formatted || allLiterals)
                        {
                            sb.Append(" ");
                        }
                        else
                        {
                            sb.AppendLine("");
                        }

                        var a = Arguments[i];
                        if (a != null)
                            a.GetFormatedSource(sb, formatted);
                        else
                            sb.AppendLine("null");
                    }
                }
            }

            if (Combined)
            {
                sb.Append(")");
            }
            else
            {
                sb.Append("]");
            }
        }
    }
}
