/*
 * Renders a reference to a script argument as @ followed by its name. Names that are not simple
 * identifiers are quoted and escaped.
 */
using System.Text.RegularExpressions;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    public sealed class StartArgumentBlock : BlockAdapter
    {
        /// <summary>
        /// Leading characters must be letters or underscores, and the rest letters or digits.
        /// "count2" and "a_b" match, while "a1_b" and "2x" do not.
        /// </summary>
        public static readonly Regex AsciiRegex = new Regex(@"^[A-Za-z_]+[A-Za-z0-9]*$",RegexOptions.Compiled);
        public StartArgumentBlock(string argName, IBlockProperty[] props) : base(props)
        {
            ArgumentName = argName;
        }

        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append("@");
            // A name such as "my arg" that fails the pattern is written as @"my arg".
            if (AsciiRegex.IsMatch(ArgumentName))
            {
                sb.Append(ArgumentName);
            }
            else
            {
                sb.Append(FormatEscapedArgumentName(ArgumentName));
            }
        }

        /// <summary>
        /// Uses an ordinal, case-sensitive name comparison.
        /// </summary>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is StartArgumentBlock rhs)) return false;
            return ArgumentName.Equals(rhs.ArgumentName);
        }

        public string ArgumentName { get; private set; }

        public override string Source
        {
            get
            {
                ScriptBuilder sb = new ScriptBuilder();
                GetFormatedSource(sb, true);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Backslashes are escaped before quotes, so the backslash added in front of a quote is not
        /// doubled: a"b becomes "a\"b".
        /// </summary>
        public static string FormatEscapedArgumentName(string argName)
        {
            return $"\"{argName.Replace("\\", "\\\\").Replace("\"", "\\\"")}\"";
        }
       }
}
