using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DbLayer.Lib.Parser.Structure
{
    /// <summary>
    /// A meta function call of the form #Name(arg1, arg2, ...)# as the parser builds it (LHSQLExpr
    /// node): the function name and its arguments as text, ready for an ISqlFunctionResolver.
    /// </summary>
    public class SqlFunction
    {
        /// <summary>
        /// Function name as written (resolvers compare it lower-cased).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The arguments as text, trimmed, in call order. Resolvers may remove entries.
        /// </summary>
        public List<string> Arguments { get; private set; }

        public int ArgumentsCount
        {
            get { return Arguments.Count; }
        }

        public string this[int i]
        {
            get { return Arguments[i]; }
        }

        public SqlFunction(string name, IEnumerable<string> arguments)
        {
            Name = name;
            Arguments = new List<string>(arguments);
        }

        /// <summary>
        /// Reads name and arguments from an LHSQLExpr node: the LHSQLFunctionIdent child gives the
        /// name, the LHSQLFunctionArgs child the arguments, split at its top-level comma tokens.
        /// </summary>
        public SqlFunction(INode lhsqlExpr)
        {
            var ident = lhsqlExpr.Ident == NodeIdent.LHSQLFunctionIdent ? lhsqlExpr : lhsqlExpr.GetDescendant(NodeIdent.LHSQLFunctionIdent);
            Name = ident == null ? string.Empty : Text(ident);
            Arguments = new List<string>();

            var args = lhsqlExpr.GetDescendant(NodeIdent.LHSQLFunctionArgs);
            if (args == null)
                return;
            var current = new List<INode>();
            foreach (var child in args.ChildNodes)
            {
                if (child.Ident == NodeIdent.CommaToken)
                {
                    Arguments.Add(Join(current));
                    current.Clear();
                }
                else
                    current.Add(child);
            }
            if (current.Count > 0 || Arguments.Count > 0)
                Arguments.Add(Join(current));
        }

        static string Text(INode node)
        {
            return (node.Type == NodeType.Token ? node.Value : node.GenerateValue()).Trim();
        }

        static string Join(IEnumerable<INode> nodes)
        {
            return string.Concat(nodes.Select(n => n.Type == NodeType.Token ? n.Value : n.GenerateValue())).Trim();
        }
    }
}
