using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents a lambda call block.
    /// </summary>
    public sealed class LambdaBlock : BlockAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LambdaBlock"/> class.
        /// </summary>
        /// <param name="definitions">The lambda definitions.</param>
        /// <param name="comments">The lambda comments.</param>
        /// <param name="evalBlock">The lambda block.</param>
        /// <param name="props">The lambda properties.</param>
        public LambdaBlock(List<string> definitions, List<string> comments, BlockAdapter evalBlock, IBlockProperty[] props) : base(props)
        {
            this.Eval = evalBlock;
            this.Definitions = definitions;
            this.Comments = comments;
        }

        /// <summary>
        /// Gets or sets the eval function.
        /// </summary>
        /// <value>
        /// The eval function.
        /// </value>
        public BlockAdapter Eval { get; set; }

        /// <summary>
        /// The variable definitions of the lambda block.
        /// </summary>
        public List<string> Definitions { get; private set; }

        /// <summary>
        /// The comments of the variable definitions of the lambda block.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public List<string> Comments { get; private set; }

        /// <summary>
        /// Gets the index of the given variable declaration
        /// </summary>
        /// <param name="varName">The variable name.</param>
        /// <returns>The index of the given variable declaration.</returns>
        public int GetIndexOf(string varName)
        {
            return Definitions.IndexOf(varName);
        }

        /// <summary>
        /// Binds the lambda arguments in a new scope and returns the result, which is currently always <c>null</c>.
        /// </summary>
        /// <param name="env">The environment in which the lambda will be executed.</param>
        /// <param name="arguments">The lambda arguments.</param>
        /// <returns>The result of the lambda evaluation.</returns>
        public object EvaluateLambda(IAppContext env, object[] arguments)
        {
            int index = 0;
            Dictionary<string, object> varTable = new Dictionary<string, object>();
            foreach (var definition in Definitions)
            {
                // Arguments are bound by position to Definitions; fewer arguments than definitions
                // throws IndexOutOfRangeException.
                varTable[definition] = arguments[index++];
            }

            Scope scope = new Scope(null, varTable);
            // The scope is pushed before the body and popped in finally, so the stack stays
            // balanced even if evaluation throws.
            ScriptInterpreter.ScopeStack.Push(scope);
            try
            {
                return null;
            }
            finally
            {
                ScriptInterpreter.ScopeStack.Pop();
            }
        }

        /// <inheritdoc />
        public bool Equals(BlockAdapter other) {
            if (!(other is LambdaBlock otherLambda))
                return false;

            return this.Definitions.SequenceEqual(otherLambda.Definitions)
                && string.Equals(this.Eval?.Source, otherLambda.Eval?.Source);
        }

        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append("[");

            sb.Append("|");
            string insert = "";
            for(int i = 0; i < this.Definitions.Count; ++i)
            {
                var def = Definitions[i];
                // Comments must have at least as many entries as Definitions, since they are
                // indexed in step.
                var comment = Comments[i];

                sb.Append(insert);
                sb.Append(def);

                if (!string.IsNullOrEmpty(comment))
                {
                    sb.Append(" ");
                    ScriptWriterHelper.WriteString(sb, comment);
                }

                insert = ", ";
            }
            // Output shape is "[|a \"comment\", b| -> body]".
            sb.Append("| -> ");
            
            this.Eval?.GetFormatedSource(sb, formatted);

            sb.Append("]");
        }
        /// <inheritdoc />
        public override string Source
        {
            get { var sb = new ScriptBuilder(); this.GetFormatedSource(sb, true); return sb.ToString(); }
        }
    }
}
