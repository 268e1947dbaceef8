using System;
using System.Linq;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using CyroTix.Process.Lib.Util;
using Xunit;

namespace CyroTix.Tests.Part013
{
    public class ScriptParserTests
    {
        /// <summary>
        /// Writes the block's source; formatted adds line breaks and indentation.
        /// </summary>
        private static string Write(BlockAdapter block, bool formatted)
        {
            var sb = new ScriptBuilder();
            block.GetFormatedSource(sb, formatted);
            return sb.ToString();
        }

        /// <summary>
        /// The cases cover literal suffixes, let blocks, regions, and a script header followed by a
        /// further call.
        /// </summary>
        [Theory]
        [InlineData("[Add 1 (Mul 2.5d 3l) [Concat \"a\\\"b\" null true $x]]")]
        [InlineData("[|$a = 1,\r\n\t$b \"c\" = [Add 1 2]| -> \r\n\t[Map [|$x \"item\", $y| -> [Add $x $y]]]]")]
        [InlineData("{+region \"r\"\r\n\t[CallScript \"abc\"  1.5c 2f]}")]
        [InlineData("[!Script [[@a #\"System.Int32\"] [@\"b c\" #\"System.String\" true]] #\"System.Int32\" [Add @a 1]] [Foo 1]")]
        public void WrittenSourceParsesBackToTheSameSource(string source)
        {
            // The compact form is normalized first. Input spacing can differ from what the writer
            // produces, so the first write is not compared with the source.
            var compact = Write(ScriptParser.ParseScript(source, false), false);

            // Writing compact must be a fixed point once normalized.
            Assert.Equal(compact, Write(ScriptParser.ParseScript(compact, false), false));
            var formatted = Write(ScriptParser.ParseScript(compact, false), true);
            // Formatted output must parse back to the same compact source.
            Assert.Equal(compact, Write(ScriptParser.ParseScript(formatted, false), false));
        }

        [Fact]
        public void LiteralsKeepTheirTypes()
        {
            // Parentheses mark a combined call. The suffixes l, f, d and c give long, float,
            // double and decimal, and no suffix gives int.
            var call = (FunctionBlock)ScriptParser.ParseScript("(F 1 2l 1.5f 1.5d 1.5c -3 \"s\" false)", false);

            Assert.True(call.Combined);
            Assert.Equal("F", call.FunctionName);
            Assert.Equal(new object[] { 1, 2L, 1.5f, 1.5d, 1.5m, -3, "s", false },
                call.Arguments.Cast<LiteralBlock>().Select(l => l.Value).ToArray());
        }

        [Fact]
        public void ScriptHeaderAndArgumentsFillTheProperties()
        {
            // The header comment carries key/value entries, and BuildOrFill takes Author from
            // them.
            var meta = new CommentBlock("// script\r\n", null);
            meta.SetCommentValue("author", "Jo");
            var source = meta.Comment + "\r\n[!Script [[@count #\"System.Int32\" true]] #\"System.String\" [ToText @count]]";

            var script = (ScriptBlock)ScriptParser.ParseScript(source, false);
            // With null, BuildOrFill creates new properties.
            var props = script.BuildOrFill(null);

            Assert.Equal("Jo", props.Author);
            Assert.Equal(typeof(string), props.ScriptResultType);
            var argument = Assert.Single(props.ScriptArguments);
            Assert.Equal("count", argument.Name);
            Assert.True(argument.IsOptional);
            var start = (StartArgumentBlock)script.Root.Arguments[0];
            // Source positions count from the start of the whole text, header included.
            Assert.Equal(source.IndexOf("@count]", StringComparison.Ordinal), start.GetProperty<SourceInformation>().Start);
        }

        [Fact]
        public void DoublesAreWrittenSoTheyParseBackToTheSameValue()
        {
            // Values with many digits or small magnitude must keep their exact double value
            // through writing.
            var written = Write(ScriptParser.ParseScript("(F 1.23456d 0.00001d)", false), false);

            var back = (FunctionBlock)ScriptParser.ParseScript(written, false);
            Assert.Equal(new object[] { 1.23456d, 0.00001d }, back.Arguments.Cast<LiteralBlock>().Select(l => l.Value).ToArray());
        }

        [Fact]
        public void ScriptArgumentsFillThePropertiesWithoutAHeader()
        {
            var script = (ScriptBlock)ScriptParser.ParseScript("[!Script [[@count #\"System.Int32\"]] #\"System.Int32\" @count]", false);

            Assert.Equal("count", Assert.Single(script.BuildOrFill(null).ScriptArguments).Name);
        }

        [Fact]
        public void CommentValuesKeepTheirBlankLines()
        {
            var meta = new CommentBlock("// script\r\n", null);
            meta.SetCommentValue("desc", "a\r\n\r\nb");

            Assert.Equal("a\r\n\r\nb", meta.GetCommentValue("desc"));
        }

        [Theory]
        [InlineData("[Add 1\n 2")]
        [InlineData("[Add 1] [Add 2]")]
        [InlineData("[Add x]")]
        [InlineData("[|$a = 1, $b| -> $a]")]
        public void BadSourceIsASyntaxError(string source)
        {
            Assert.Throws<ScriptSyntaxException>(() => ScriptParser.ParseScript(source, false));
        }

        [Theory]
        [InlineData("[Add @a 1]")]
        [InlineData("[!Script [[@a #\"System.Int32\"]] #\"System.Int32\" [Add @b 1]]")]
        [InlineData("[!Script [] #\"No.Such.Type\" 1]")]
        public void ScriptCheckRejectsUndeclaredArgumentsAndUnknownTypes(string source)
        {
            Assert.Throws<ArgumentException>(() => ScriptHelper.CheckScriptSource(source));
        }

        [Fact]
        public void ScriptCheckAcceptsAValidScript()
        {
            // Passing means no exception is thrown.
            ScriptHelper.CheckScriptSource("[!Script [[@a #\"System.Int32\"]] #\"System.Int32\" [Add @a 1]]");
        }
    }
}
