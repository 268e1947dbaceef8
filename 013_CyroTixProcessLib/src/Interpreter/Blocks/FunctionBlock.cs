using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// This class represents a function call.
    /// </summary>
    public class FunctionBlock : BlockAdapter
    {
        /// <summary>
        /// The disable function name.
        /// </summary>
        public const string DisableFunction = "BaseApiDefinition_Disable";

        /// <summary>
        /// The sequence function name.
        /// </summary>
        public const string InternNameSequenceFunction = "BaseApiDefinition_Sequence";

        /// <summary>
        /// The sequence function short name.
        /// </summary>
        public const string SequenceFunction = ">";

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlock"/> class.
        /// </summary>
        /// <param name="function">The function name.</param>
        /// <param name="props">The function properties.</param>
        public FunctionBlock(string function, IBlockProperty[] props) : base(props)
        {
            FunctionName = function;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlock"/> class.
        /// </summary>
        /// <param name="function">The function name.</param>
        /// <param name="arguments">The function arguments.</param>
        /// <param name="props">The function properties.</param>
        public FunctionBlock(string function, BlockAdapter[] arguments, IBlockProperty[] props) : this(function, props)
        {
            Arguments = arguments;
        }


        /// <summary>
        /// Gets or sets a value indicating whether the block result will be merged 
        /// with the result of the last executed block.
        /// </summary>
        /// <value><c>true</c> if the block is combined; otherwise, <c>false</c>.</value>
        public bool Combined { get; set; }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <value>
        /// The name of the function.
        /// </value>
        public string FunctionName { get; private set; }

        /// <summary>
        /// This method gets the source for this block and all inner blocks.
        /// </summary>
        /// <param name="sb">The script builder used to generate the script.</param>
        /// <param name="formatted">If set to <c>true</c> format the script as good as possible with tabs and new lines otherwise compress the script as much as possible.</param>
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {

            // Parentheses mark a block whose result is combined with the previous block, brackets
            // a plain call.
            if (Combined)
            {
                sb.Append("(");
            }
            else
            {
                sb.Append("[");
            }

            sb.Append(FunctionName);

            if (Arguments != null)
            {
                // All-literal or variable arguments stay on one line even when formatting.
                bool allLiterals = true;
                for (int j = 0; j < Arguments.Length; j++) {
                    if (!(Arguments[j] is LiteralBlock) && !(Arguments[j] is VariableBlock)) {
                        allLiterals = false;
                        break;
                    }
                }
                using (sb.CreateBlock(!formatted))
                {
                    for (int i = 0; i < Arguments.Length; i++)
                    {
                        // Compact output or simple arguments use a space, otherwise each argument
                        // starts on a new line.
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

        /// <summary>
        /// Determines whether the specified block equals this function block.
        /// </summary>
        /// <param name="other">The other block.</param>
        /// <returns><c>true</c> if the blocks are equal; otherwise <c>false</c>.</returns>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is FunctionBlock otherFunction))
                return false;

            if (FunctionName != otherFunction.FunctionName)
                return false;

            if (Combined != otherFunction.Combined)
                return false;

            if (Arguments == null)
                return otherFunction.Arguments == null;

            if (otherFunction.Arguments == null || Arguments.Length != otherFunction.Arguments.Length)
                return false;

            for (int i = 0; i < Arguments.Length; i++)
            {
                var thisArgument = Arguments[i];
                var otherArgument = otherFunction.Arguments[i];
                if (!ScriptWriterHelper.EqualValue(thisArgument, otherArgument))
                    return false;
            }

            return true;
        }
        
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
        
        /// <summary>
        /// The default namespaces
        /// </summary>
        public static readonly Dictionary<string, string> DefaultNamespaces = new Dictionary<string, string>() {
            {"DefLibApi", "def"},
            {"BaseApiDefinition", "base"},
            {"StringAPI", "str"},
            {"VFMAPI", "vfm"},
            {"AppNavApi", "nav"},
            {"LhStateTableApi", "record"},
            {"XmlApi", "xml"},
            {"RibbonExtrasApi", "rbextra"},
            {"CardBricks", "card"},
            {"CatalogDialogApi", "cdlg"},
            {"SeriesDialogApi", "serdlg"},
            {"ObjectSelectorDialogApi", "oseldlg"},
            {"MessageBoxApi", "msgbox"},
            {"PrintCardWindowApi", "pcw"},
            {"RibbonSearchBoxApi", "rsb"},
            {"LhNavApi", "navi"},
        };

        /// <summary>
        /// The reverse default namespaces
        /// </summary>
        public static readonly Dictionary<string, string> ReverseDefaultNamespaces = DefaultNamespaces.ToDictionary(x => x.Value, y => y.Key);

        /// <summary>
        /// Unshortens the name of the call.
        /// </summary>
        /// <param name="callName">The call name.</param>
        /// <returns>Returns the unshortened function name.</returns>
        public static string UnshortenCall(string callName)
        {
            // ">" is the short form of the sequence function.
            if (callName.Trim() == ">")
                return InternNameSequenceFunction;

            // Only text before the first dot is mapped and only the part after it is kept, so
            // "str.Concat" becomes "StringAPI_Concat" and further dots are dropped.
            var splitted = callName.Split(new[] { '.' });
            if (splitted.Length <= 1)
                return callName;
            var namespaceshortened = splitted[0];
            if (ReverseDefaultNamespaces.TryGetValue(namespaceshortened, out var fullNamespace))
                return fullNamespace + "_" + splitted[1];
            return callName;
        }

        /// <summary>
        /// Shortens the name of the call.
        /// </summary>
        /// <param name="callName">The call name.</param>
        /// <returns>Returns the shortened function name.</returns>
        public static string ShortenCall(string callName)
        {
            // Splits on the first underscore only for the prefix, so "StringAPI_Concat" becomes
            // "str.Concat"; text after a second underscore is dropped.
            var splitted = callName.Split(new[] {'_'});
            if (splitted.Length <= 1)
                return callName;
            var namespaceFull = splitted[0];
            if (DefaultNamespaces.TryGetValue(namespaceFull, out var shortenedNamespace))
                return shortenedNamespace + "." + splitted[1];
            return callName;
        }
    }
}
