/*
 * Represents a whole parsed script: an optional header comment, named arguments, a return type,
 * the body root, and blocks left outside the script. It regenerates script text from these parts
 * and compares two scripts structurally. BuildOrFill turns the header tags and arguments into
 * ScriptProperties.
 */
using System.Collections.Generic;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Packages;


namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    public sealed class ScriptBlock : BlockAdapter
    {
        public ScriptBlock(CommentBlock meta, 
            Dictionary<string, ScriptArgumentBlock> scriptArguments, 
            TypeLiteralBlock returnType,
            BlockAdapter root, BlockAdapter[] unattached = null, IBlockProperty[] props = null) : base(props)
        {
            Meta = meta;
            ScriptArguments = scriptArguments;
            Root = root;
            Return = returnType;
            // Without unattached blocks the field stays null, and rendering checks for that.
            if (unattached != null)
            {
                _unattached = unattached;
            }
        }

        /// <summary>
        /// Writes the header, then "[!Script [", the arguments separated by single spaces, "] ",
        /// the return type, a space, the root and "]". The return type is always rendered
        /// unformatted. Arguments A and B with return R and root BODY give [!Script [A B] R BODY].
        /// Unattached blocks follow, each after a space, and a null entry still adds its space.
        /// </summary>
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            if (Meta != null)
            {
                Meta.GetFormatedSource(sb, formatted);
            }
            sb.Append("[!Script [");
            string spacer = "";
            foreach (var argument in ScriptArguments)
            {
                sb.Append(spacer);
                argument.Value.GetFormatedSource(sb, formatted);
                spacer = " ";
            }
            sb.Append("] ");
            Return.GetFormatedSource(sb, false);
            sb.Append(" ");
            Root.GetFormatedSource(sb, formatted);
            sb.Append("]");
            if (_unattached != null && _unattached.Length>0)
            {
                foreach (var unattached in _unattached)
                {
                    sb.Append(" ");
                    unattached?.GetFormatedSource(sb, formatted);
                }
            }
        }

        /// <summary>
        /// Compares the return type, the argument count, and each argument by name and CompareTo,
        /// then the root. The header comment and unattached blocks play no part, so scripts that
        /// differ only in metadata compare equal.
        /// </summary>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is ScriptBlock rhs)) return false;
            if (!Return.Equals(rhs.Return)) return false;
            if (ScriptArguments.Count!=rhs.ScriptArguments.Count) return false;
            foreach (string key in ScriptArguments.Keys)
            {
                ScriptArgumentBlock lArg = ScriptArguments[key];
                // Returns false if the other script has the same number of arguments but a
                // different name.
                if (!rhs.ScriptArguments.TryGetValue(key, out ScriptArgumentBlock rArg)) return false;
                if (lArg.CompareTo(rArg) != 0) return false;
            }
            return Root.Equals((object)rhs.Root);
        }
        public override string Source
        {
            get
            {
                ScriptBuilder sb=new ScriptBuilder();
                GetFormatedSource(sb, true);
                return sb.ToString();
            }
        }
        public CommentBlock Meta { get; private set; }
        public BlockAdapter Root { get; private set; }

        /// <summary>
        /// Fills the given properties or a new instance. The header tags author, displayname,
        /// summary, desc and libid are copied only when a header exists. If ScriptArguments is
        /// null, the method returns before touching props.ScriptArguments and leaves any earlier
        /// list in place; otherwise that list is replaced.
        /// </summary>
        public ScriptProperties BuildOrFill(ScriptProperties props)
        {
            props = props ?? new ScriptProperties();
            props.ScriptResultType = Return.Value;
            if (Meta != null)
            {
                props.Author = Meta.GetCommentValue("author");
                props.DisplayNameForBrick = Meta.GetCommentValue("displayname");
                props.MultiSummary = Meta.GetMultiLangStringValue("summary");
                props.MultiDescription = Meta.GetMultiLangStringValue("desc");
                props.UniqueScriptId = Meta.GetCommentValue("libid");
            }
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            if (ScriptArguments == null) return props;
            foreach (string key in ScriptArguments.Keys)
            {
                ScriptArgumentBlock arg = ScriptArguments[key];
                // Each argument's description comes from the header's arg tag for that name and is
                // cast to a plain string; without that tag it stays null.
                MultiLangString description = Meta?.GetMultiLangStringValue("arg", key);
                arguments.Add(new ScriptArgument(key, arg.ArgumentType.Value, description != null ? (string)description : null, arg.IsOptional));
            }
            props.ScriptArguments = arguments;
            return props;
        }

        private readonly BlockAdapter[] _unattached;

        public BlockAdapter[] Unattached
        {
            get
            {
                return _unattached;
            }
        }

        public TypeLiteralBlock Return { get; private set; }

        public Dictionary<string, ScriptArgumentBlock> ScriptArguments { get; private set; }
    }
}
