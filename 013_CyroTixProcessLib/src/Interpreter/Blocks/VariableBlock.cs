/*
 * A variable reference in a script, stored and rendered verbatim with its leading $.
 */
namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    public sealed class VariableBlock : BlockAdapter
    {
        public VariableBlock(string variableName, IBlockProperty[] props) : base(props)
        {
            // Names must start with $, so "$total" passes and "total" throws ArgumentException. An
            // empty string fails earlier, with IndexOutOfRangeException from the index.
            if (variableName[0] != '$')
            {
                throw new System.ArgumentException("variable names have to start with $");
            }
            Name = variableName;
        }

        public string Name { get; set; }

        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append(Name);
        }

        /// <summary>
        /// Equal only when the names match exactly, case included.
        /// </summary>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is VariableBlock rhs)) return false;
            return Name == rhs.Name;
        }

        public override string Source
        {
            get
            {
                ScriptBuilder sb = new ScriptBuilder();
                GetFormatedSource(sb, true);
                return sb.ToString();
            }
        }
    }
}
