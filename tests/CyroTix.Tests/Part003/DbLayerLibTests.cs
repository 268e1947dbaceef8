using System.Collections.Generic;
using System.IO;
using System.Text;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Extensions;
using CyroTix.DbLayer.Lib.Parser.MsSql.Generated;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
using Xunit;

namespace CyroTix.Tests.Part003
{
    public class ScannerTests
    {
        /// <summary>
        /// The loop treats a token of kind 0 as the end of the input.
        /// </summary>
        static List<string> Scan(string sql)
        {
            // The scanner reads bytes, so the text is passed UTF-8 encoded; the tests below check
            // that non-ASCII identifiers survive.
            var scanner = new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(sql)));
            var vals = new List<string>();
            for (var t = scanner.Scan(); t.kind != 0; t = scanner.Scan())
                vals.Add(t.val);
            return vals;
        }

        [Fact]
        public void Scan_SplitsStatementIntoTokens_KeepingCase()
        {
            // Keywords and identifiers keep their case, and the comma is a token of its own.
            Assert.Equal(new[] { "SELECT", "Name", ",", "Id", "FROM", "T_Db", "WHERE", "Id", "=", "5" },
                Scan("SELECT Name, Id FROM T_Db WHERE Id = 5"));
        }

        [Fact]
        public void Scan_DecodesUtf8Identifiers()
        {
            var vals = Scan("SELECT größe FROM t");
            Assert.Contains("größe", vals);
        }

        [Fact]
        public void Scanner_KeepsWholeStatementText()
        {
            var scanner = new Scanner(new MemoryStream(Encoding.UTF8.GetBytes("SELECT ä FROM t")));
            Assert.Equal("SELECT ä FROM t", scanner.SQLStatement);
        }

        [Fact]
        public void ParserError_PutsCaretUnderColumn()
        {
            // Column 4 puts three spaces before the caret. The message lines are: index 2 the
            // source text, 3 the caret, 4 the error text.
            var lines = new ParserError(1, 4, "invalid Date", "abc def").Message.Replace("\r", "").Split('\n');
            Assert.Equal("abc def", lines[2]);
            Assert.Equal("   ^", lines[3]);
            Assert.Equal("invalid Date", lines[4]);
        }
    }

    public class SqlFunctionTests
    {
        [Fact]
        public void FromLhsqlNode_ReadsNameAndCommaSeparatedArguments()
        {
            // A hand-built tree: a function ident node holding the name, and an args node holding
            // values separated by comma tokens.
            var expr = new Node(NodeIdent.LHSQLExpr);
            var ident = new Node(NodeIdent.LHSQLFunctionIdent);
            ident.AddChild(new Node(NodeIdent.ColumnToken, "Column") { Type = NodeType.Token });
            var args = new Node(NodeIdent.LHSQLFunctionArgs);
            args.AddChild(new Node(NodeIdent.Value, "12") { Type = NodeType.Token });
            args.AddChild(new Node(NodeIdent.CommaToken, ",") { Type = NodeType.Token });
            // The leading space is trimmed from the argument, as f[1] shows.
            args.AddChild(new Node(NodeIdent.Value, " 3") { Type = NodeType.Token });
            expr.AddChild(ident);
            expr.AddChild(args);

            var f = new SqlFunction(expr);

            Assert.Equal("Column", f.Name);
            // Comma tokens are not counted as arguments.
            Assert.Equal(2, f.ArgumentsCount);
            Assert.Equal("12", f[0]);
            Assert.Equal("3", f[1]);
        }
    }

    public class JoinConstraintTests
    {
        [Fact]
        public void Container_FirstApplyingResolverWins_AndMayReplaceTheDescription()
        {
            // Resolvers are tried in order and the first that applies wins, so the third one,
            // which would set WRONG, is never reached.
            var configured = new JoinInfo { LeftTableName = "A", RightTableName = "B", JoinType = "LEFT" };
            var container = new JoinConstraintResolverContainer();
            int delegateCalls = 0;
            // Returning false passes the description on to the next resolver.
            container.Add(new DelegateBasedJoinConstraintResolver(j => { delegateCalls++; return false; }));
            container.Add(new SimpleJoinConstraintResovler(configured));
            container.Add(new DelegateBasedJoinConstraintResolver(j => { j.JoinType = "WRONG"; return true; }));

            // The simple resolver matches on the table names and returns its configured JoinInfo
            // object, not the one passed in.
            var result = container.Resolve(new JoinInfo { LeftTableName = "A", RightTableName = "B" });

            Assert.Same(configured, result);
            Assert.Equal("LEFT", result.JoinType);
            Assert.Equal(1, delegateCalls);
        }

        [Fact]
        public void Container_UnresolvedDescriptionComesBackUnchanged()
        {
            var container = new JoinConstraintResolverContainer();
            container.Add(new SimpleJoinConstraintResovler(new JoinInfo { LeftTableName = "A", RightTableName = "B" }));
            var info = new JoinInfo { LeftTableName = "A", RightTableName = "C" };
            // When no resolver applies, the same object comes back.
            Assert.Same(info, container.Resolve(info));
        }

        [Fact]
        public void Add_WithBefore_InsertsInFront()
        {
            var container = new JoinConstraintResolverContainer();
            var order = new List<string>();
            var last = new DelegateBasedJoinConstraintResolver(j => { order.Add("last"); return false; });
            container.Add(last);
            // The second argument inserts the new resolver in front of last.
            container.Add(new DelegateBasedJoinConstraintResolver(j => { order.Add("first"); return false; }), last);
            container.Resolve(new JoinInfo());
            Assert.Equal(new[] { "first", "last" }, order);
        }
    }

    public class CompareOperatorTests
    {
        [Fact]
        public void GetCompareOperator_MatchesNameAttributeIgnoringCaseAndSpaces()
        {
            // Case and spaces are ignored when matching the name attribute.
            Assert.Equal(CompareOperators.NotLike, " not like ".GetCompareOperator());
            Assert.Equal(CompareOperators.NumberOfCharsRegexNumberOfChars, "NumberOfChars Regex NumberOfChars".GetCompareOperator());
        }

        [Fact]
        public void GetNameAttribute_GivesSqlText()
        {
            // The name attribute holds the operator's SQL text.
            Assert.Equal(">=", CompareOperators.GreaterThanOrEqual.GetNameAttribute());
        }
    }
}
