using CyroTix.Toolkit.Strings;
using Xunit;

namespace CyroTix.Tests.Part023
{
    public class VariableParserTests
    {
        [Fact]
        public void SequenceDefinition_ReplacesClientTableAndClientKey_AndKeepsTheDigitRun()
        {
            var calls = 0;
            var def = VariableParser.ParseSequenceDefinition("{ClientKey}-{client}/{Table}-####{x}{ClientKey}", 7, 126, () => { calls++; return "HQ"; });

            Assert.Equal("HQ-7/126-####{x}HQ", def);
            // {ClientKey} appears twice, but the client key is fetched only once.
            Assert.Equal(1, calls);
        }

        [Fact]
        public void SequenceDefinition_WithoutClientKey_DoesNotReadTheClient()
        {
            // The delegate throws, so the test fails if the client key is read; the unclosed "{"
            // at the end stays as it is.
            var def = VariableParser.ParseSequenceDefinition("A{Table}-###{", 1, 5, () => throw new System.InvalidOperationException());

            Assert.Equal("A5-###{", def);
        }
    }
}
