using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents a let block.
    /// </summary>
    public sealed class LetBlock : BlockAdapter
    {
        /// <summary>
        /// The look up table for resolving variable names to their positions
        /// </summary>
        private readonly Dictionary<string, int> _lookUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="LetBlock"/> class.
        /// </summary>
        /// <param name="variables">The list of let variables.</param>
        /// <param name="func">The let function.</param>
        /// <param name="props">The let properties.</param>
        public LetBlock(List<Tuple<string, string, BlockAdapter>> variables, BlockAdapter func, IBlockProperty[] props) : base(props)
        {
            Body = func;
            Variables = variables;

            var inc = 0;
            _lookUp = new Dictionary<string, int>();
            // A duplicate name keeps the index of its last occurrence, so lookups resolve to the
            // later binding.
            foreach (var var in variables)
            {
                _lookUp[var.Item1] = inc;
                ++inc;
            }
        }

        /// <summary>
        /// Gets or sets the body of the let block.
        /// </summary>
        /// <value>
        /// The body.
        /// </value>
        public BlockAdapter Body { get; set; }

        /// <summary>
        /// Gets the variables of the let block.
        /// </summary>
        /// <value>
        /// The variables.
        /// </value>
        public List<Tuple<string, string, BlockAdapter>> Variables {get;}

        /// <summary>
        /// Resolves the variables.
        /// </summary>
        /// <param name="varName">The variable name.</param>
        /// <returns>The BlockAdapter of the variable.</returns>
        public BlockAdapter ResolveVariable(string varName)
        {
            if (_lookUp.TryGetValue(varName, out var position))
            {
                return Variables[position].Item3;
            }

            return null;
        }

        /// <summary>
        /// Gets the position of the given variable.
        /// </summary>
        /// <param name="varName">The variable name.</param>
        /// <returns>The variable position or -1 if the variable does not exist.</returns>
        public int ResolveVariablePosition(string varName)
        {
            if (_lookUp.TryGetValue(varName, out var pos))
            {
                return pos;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether the specified variable exists in the let block.
        /// </summary>
        /// <param name="varName">The variable name.</param>
        /// <returns><c>true</c> if the variable exists; otherwise <c>false</c>.</returns>
        public bool ExistsVariable(string varName)
        {
            if (_lookUp.TryGetValue(varName, out var pos))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public bool Equals(BlockAdapter other)
        {
            var otherLet = other as LetBlock;
            if (Variables.Count != otherLet?.Variables.Count)
                return false;

            for (int i = 0; i < Variables.Count; i++)
            {
                var thisValue = Variables[i];
                var otherValue = otherLet.Variables[i];
                if (thisValue.Item1 != otherValue.Item1)
                    return false;
                if (thisValue.Item2?.Equals(otherValue.Item2) == false)
                    return false;
                if (thisValue.Item3 == null ? otherValue.Item3 != null : !thisValue.Item3.Equals(otherValue.Item3))
                    return false;
            }

            return this.Body == null ? otherLet.Body == null : this.Body.Equals(otherLet.Body);
        }

        /// <inheritdoc />
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append("[|");
            string insert = "";
            foreach (var entry in Variables)
            {
                sb.Append(insert);
                // Every variable after the first starts on a new line, indented one step deeper
                // than the first.
                if (insert == ",")
                    sb.AppendLine("");
                sb.Append(entry.Item1);

                if (!string.IsNullOrEmpty(entry.Item2))
                {
                    sb.Append(" ");
                    ScriptWriterHelper.WriteString(sb, entry.Item2);
                }

                sb.Append(" = ");
                // A variable with a null value block throws here; every tuple needs Item3.
                entry.Item3.GetFormatedSource(sb, formatted);

                if (insert == "")
                {
                    insert = ",";
                    sb.IncreaseIndent();
                }
            }
            // Undo the indent added after the first variable, only when at least one was written.
            if (insert == ",")
                sb.DecreaseIndent();

            sb.Append("| -> ");
            // The body goes on its own line inside an indented block.
            using (sb.CreateBlock(false))
            {
                sb.AppendLine("");
                this.Body?.GetFormatedSource(sb, formatted);
            }
            sb.Append("]");
        }

        /// <inheritdoc />
        public override string Source
        {
            get { var sb = new ScriptBuilder(); this.GetFormatedSource(sb, true); return sb.ToString(); }
        }
    }
}
