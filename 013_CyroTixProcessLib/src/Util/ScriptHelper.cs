/*
 * Static helpers for rule scripts and rule ids. They walk and validate parsed script block trees,
 * resolve and split type names, save and restore rule parameters around a call, and split rule ids
 * of the form "<packageId>.<path>.<name>". PushArgs and PopArgs work as a pair on the same
 * parameter context: PushArgs returns exactly the dictionary PopArgs needs to restore the earlier
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.Framework.TypeMapping;
using CyroTix.Package.Server;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;
using CyroTix.Toolkit.Consts;

namespace CyroTix.Process.Lib.Util {
    public static class ScriptHelper {
        public const string Processpath = "Packages";

        /// <summary>
        /// Walks the block tree depth-first with an explicit stack, so deep trees do not grow the
        /// call stack. Each block is passed to the callback before its children are pushed.
        /// Arguments are pushed last and therefore visited before a script's Root or a let's body
        /// and variables.
        /// </summary>
        public static void TraverseBlockStructure(BlockAdapter block, Action<BlockAdapter> blockCallback) {
            Stack<BlockAdapter> toTraverse = new Stack<BlockAdapter>();
            toTraverse.Push(block);
            do {
                BlockAdapter curr = toTraverse.Pop();
                blockCallback(curr);
                {
                    ScriptBlock currScript = curr as ScriptBlock;
                    if (currScript != null) {
                        if (currScript.Root != null) {
                            toTraverse.Push(currScript.Root);
                        }
                    }
                    else {
                        LetBlock currLet = curr as LetBlock;
                        if (currLet != null) {
                            if (currLet.Body != null) {
                                toTraverse.Push(currLet.Body);
                            }
                            if (currLet.Variables != null) {
                                foreach (var variable in currLet.Variables) {
                                    // Variable values are pushed without a null check, so the
                                    // callback can receive null here. The null-conditional on
                                    // Arguments below lets the walk continue past such entries.
                                    toTraverse.Push(variable.Item3);
                                }
                            }
                        }
                    }
                }
                foreach (BlockAdapter argument in curr?.Arguments ?? new BlockAdapter[0]) {
                    toTraverse.Push(argument);
                }
            } while (toTraverse.Count > 0);
        }

        /// <summary>
        /// Parses the source and throws ArgumentException at the first problem found. For a
        /// top-level script block, its return type and every declared argument type must resolve.
        /// Then, anywhere in the tree, every type literal must resolve, and every argument
        /// reference must name an argument declared by that top-level script block.
        /// </summary>
        public static void CheckScriptSource(string source) {
            BlockAdapter adapter = ScriptParser.ParseScript(source, false);
            {
                ScriptBlock scriptBlock = adapter as ScriptBlock;
                if (scriptBlock != null) {
                    if (scriptBlock.Return.Value == null) {
                        throw new ArgumentException("the return type: " + scriptBlock.Return.Source + " could not be resolved");
                    }
                    foreach (KeyValuePair<string, ScriptArgumentBlock> scriptArgument in scriptBlock.ScriptArguments) {
                        if (scriptArgument.Value.ArgumentType.Value == null) {
                            throw new ArgumentException("the argument type: " + scriptArgument.Value.ArgumentType.Source + " could not be resolved");
                        }
                    }
                }
                TraverseBlockStructure(adapter, curr => {
                    TypeLiteralBlock typeLiteral = curr as TypeLiteralBlock;
                    if (typeLiteral != null) {
                        if (typeLiteral.Value == null) {
                            throw new ArgumentException("the argument type: " + typeLiteral.Source + " could not be resolved");
                        }
                    }
                    else {
                        StartArgumentBlock startArgument = curr as StartArgumentBlock;
                        if (startArgument != null) {
                            // An argument reference is rejected both when the parsed root is not a
                            // script block and when the name is undeclared; both cases use the
                            // same message.
                            if (scriptBlock == null) {
                                throw new ArgumentException("argument: " + startArgument.Source + " without script block found");
                            }
                            if (!scriptBlock.ScriptArguments.ContainsKey(startArgument.ArgumentName)) {
                                throw new ArgumentException("argument: " + startArgument.Source + " without script block found");
                            }
                        }
                    }
                });
            }
        }
        


        /// <summary>
        /// Tries three resolutions in order: the raw name, the name completed by FullTypeMapper,
        /// and the remote-to-local wave formatter mapping. It returns null when none of them
        /// resolves, since Type.GetType returns null for unknown names.
        /// </summary>
        public static Type ResolveType(string typeName) {
            var ret = Type.GetType(typeName);
            if (ret != null) {
                return ret;
            }
            
            ret = Type.GetType(new FullTypeMapper().Map(typeName));
            if (ret != null) {
                return ret;
            }
            
            return Type.GetType(WaveFormatterTypeMapper.Map(typeName, TypeMappingDirection.RemoteToLocal));
        }
        /// <summary>
        /// Splits a filtered type name at commas outside square brackets. For example, "List`1[[X,
        /// Y]], mscorlib" gives "List`1[[X, Y]]" and "mscorlib". The scan stops at the first
        /// whitespace or unmatched ']' found at depth zero, and everything from the last split
        /// point to the end of the string becomes the final element.
        /// </summary>
        public static string[] SplitTypeName(string type) {
        
            type = TypeMapperAdapter.Filter(type);
        
            List<string> buffer = new List<string>();
        
            var pos = 0;
            var currBufferStart = 0;
            int bracketPos = 0;
            while (pos < type.Length && (bracketPos > 0 || (type[pos] != ' ' && type[pos] != '\r' && type[pos] != '\n' && type[pos] != '\t' && type[pos] != ']'))) {
                char curr = type[pos++];
                if (curr == '[') {
                    bracketPos++;
                }
                else if (bracketPos > 0 && curr == ']') {
                    bracketPos--;
                } else if(bracketPos == 0 && curr == ',') {
                    // pos has already moved past the comma, so the extra -1 leaves the comma out
                    // of the piece.
                    buffer.Add(type.Substring(currBufferStart,pos-currBufferStart-1).Trim());
                    currBufferStart = pos;
                }
            }
            buffer.Add(type.Substring(currBufferStart, type.Length - currBufferStart).Trim());
            return buffer.ToArray();
        }

        public static object ExecuteRule(IAppContext env, string ruleName, params KeyValuePair<string,object>[] arguments ) {
            throw new NotImplementedException("not implemented yet in pcl");
        }

        /// <summary>
        /// Creates the rule parameter context if it is missing. For each argument, it records the
        /// current value under that key (null if none), removes it, then adds the new value. The
        /// returned dictionary of previous values must be passed to PopArgs afterwards on the same
        /// context.
        /// </summary>
        public static Dictionary<string, object> PushArgs(IAppContext env, KeyValuePair<string,object>[] arguments) {
            Dictionary<string,object> builder = new Dictionary<string, object>();
            
            ParameterContext paramList = env.Find(RuleArgNames.RuleParameters) as ParameterContext;
            if (paramList == null) {
                paramList = new ParameterContext();
                env.Add(paramList, RuleArgNames.RuleParameters);
            }
            for (int i = 0; i < arguments.Length; i++) {
                object curr;
                if ((curr = paramList.Find(arguments[i].Key)) != null) {
                    builder[arguments[i].Key] = curr;
                    paramList.Remove(arguments[i].Key);
                }
                else {
                    builder.Add(arguments[i].Key,null);
                }
                paramList.Add(arguments[i].Value, arguments[i].Key);
            }
            return builder;
        }

        /// <summary>
        /// Restores values saved by PushArgs. Each pushed key is removed, and its previous value is
        /// re-added only if it was non-null. The direct cast needs the parameter context that
        /// PushArgs created.
        /// </summary>
        public static void PopArgs(IAppContext env, Dictionary<string, object> pushed) {
            ParameterContext paramList = (ParameterContext) env.Find(RuleArgNames.RuleParameters);
            foreach (var curr in pushed) {
                if (paramList.ContainsKey(curr.Key)) {
                    paramList.Remove(curr.Key);
                }
                if (curr.Value != null) {
                    paramList.Add(curr.Value, curr.Key);
                }
            }
        }

        /// <summary>
        /// The greedy prefix makes the capture take the text after the last dot, e.g.
        /// "12.Folder.Rule" gives "Rule". With no dot there is no match, and the empty group value
        /// is returned.
        /// </summary>
        public static Regex RuleNameRegex = new Regex(@".*\.([^\.]*)", RegexOptions.Compiled);
        /// <summary>
        /// Captures everything before the last dot, e.g. "12.Folder.Rule" gives "12.Folder". An id
        /// without a dot gives an empty string.
        /// </summary>
        public static Regex RulePathRegex = new Regex(@"(.*)\.[^\.]*", RegexOptions.Compiled);

        public static string GetRulePath(string fullNs) {
            return RulePathRegex.Match(fullNs).Groups[1].Value;
        }

        public static string GetRuleName(string fullNs) {
            return RuleNameRegex.Match(fullNs).Groups[1].Value;
        }

        /// <summary>
        /// Inserts "\Process" before the first dot, e.g. "Pkg.Sub" gives "Pkg\Process.Sub", or
        /// appends it when there is no dot.
        /// </summary>
        public static string MakeRealDirectoryPath(string packagePath) {
            int firstDot = packagePath.IndexOf('.');
            if (firstDot == -1) {
                return packagePath + "\\Process";
            }
            return packagePath.Insert(firstDot, "\\Process");
        }

        public static string ProcessPath(string installId = null) {
            throw new NotImplementedException("not implemented yet");
        }

        /// <summary>
        /// Group 1 is the leading digits and group 2 is everything after the first dot that follows
        /// them, e.g. "12.Folder.Rule" gives 12 and "Folder.Rule".
        /// </summary>
        public static Regex  PackageIdRegex = new Regex("^([0-9]+)\\.(.*)",RegexOptions.Compiled);

        public static int PackageIdFromRuleId(String ruleId) {
            Match m = PackageIdRegex.Match(ruleId);
            if (m.Success) {
                // Int32.Parse throws OverflowException when the digit run is too large for an int.
                return Int32.Parse(m.Groups[1].Value);
            }
            throw new ArgumentException("unable to extract packageid from: " + ruleId);
        }

        public static string RuleIdWithoutPackageId(string ruleId) {
            Match m = PackageIdRegex.Match(ruleId);
            if (m.Success) {
                return m.Groups[2].Value;
            }
            throw new ArgumentException("rule has the wrong format: " + ruleId);
        }
        private static readonly FullTypeMapper FullTypeMapper = new FullTypeMapper();


        public static List<Tuple<string, string>> FindBrickUsages(string brickName) {
            return null;
        }
    }
}
