using System;
using System.Collections.Generic;
using System.Text;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Packages;
using Xunit;

namespace CyroTix.Tests.Part013
{
    public class ProcessLibTests
    {
        [Fact]
        public void FolderPropertiesSurviveTheXmlRoundTrip()
        {
            var props = new ScriptFolderProperties
            {
                IsReadOnly = true, IsOverride = true, Scope = ScriptFolderScope.Mobile,
                Type = ScriptType.User, IsStructuralFolder = true
            };

            // The properties go through their string form and are read back.
            var back = ScriptFolderProperties.CreateProperties(ScriptFolderProperties.CreatePropertiesString(props));

            Assert.True(back.IsReadOnly);
            Assert.True(back.IsOverride);
            Assert.Equal(ScriptFolderScope.Mobile, back.Scope);
            Assert.Equal(ScriptType.User, back.Type);
            Assert.True(back.IsStructuralFolder);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<no xml")]
        public void BadFolderPropertiesGiveDefaults(string content)
        {
            var props = ScriptFolderProperties.CreateProperties(content);

            Assert.NotNull(props);
            Assert.False(props.IsReadOnly);
            Assert.Equal(ScriptFolderScope.GUI, props.Scope);
        }

        [Fact]
        public void FolderCloneKeepsReadOnlyOverrideAndScope()
        {
            var clone = (ScriptFolderProperties)new ScriptFolderProperties
                { IsReadOnly = true, IsOverride = true, Scope = ScriptFolderScope.Server }.Clone();

            Assert.True(clone.IsReadOnly);
            Assert.True(clone.IsOverride);
            Assert.Equal(ScriptFolderScope.Server, clone.Scope);
        }

        /// <summary>
        /// The segment after Root decides the scope: Card gives GUI, Data gives Server, Import
        /// gives None.
        /// </summary>
        [Theory]
        [InlineData("Root.Card.X", ScriptFolderScope.GUI)]
        [InlineData("Root.Data", ScriptFolderScope.Server)]
        [InlineData("Root.Import", ScriptFolderScope.None)]
        public void FolderScopeComesFromTheFirstNamespaceSegment(string name, ScriptFolderScope expected)
        {
            Assert.Equal(expected, ScriptFolderProperties.GenerateScopeFromNamespace(name));
        }

        [Theory]
        [InlineData("Root")]
        [InlineData("Root.Import.Sub")]
        [InlineData("Root.Unknown")]
        public void FolderScopeIsOpenOtherwise(string name)
        {
            Assert.Null(ScriptFolderProperties.GenerateScopeFromNamespace(name));
        }

        [Fact]
        public void ChildScriptScopeFollowsTheFolderScope()
        {
            Assert.Equal(ScriptScope.Always, new ScriptFolderProperties { Scope = ScriptFolderScope.Always }.GetChildScriptScope());
            // A value outside the enum throws rather than falling back to a default.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ScriptFolderProperties { Scope = (ScriptFolderScope)9 }.GetChildScriptScope());
        }

        [Fact]
        public void ScriptStringsAreEscaped()
        {
            var sb = new StringBuilder();

            ScriptWriterHelper.WriteString(sb, "a\\b \"q\"\r\nc\nd");

            // Backslash and quote are escaped, and CR LF is written as \r\n. A lone LF stays a raw
            // newline.
            Assert.Equal("\"a\\\\b \\\"q\\\"\\r\\nc\nd\"", sb.ToString());
        }

        [Fact]
        public void InnerScopesShadowOuterOnes()
        {
            var outer = new Scope(new Dictionary<string, string> { { "f", "Outer.F" }, { "g", "Outer.G" } },
                new Dictionary<string, object> { { "x", 1 }, { "y", 2 } });
            var inner = new Scope(new Dictionary<string, string> { { "f", "Inner.F" } },
                new Dictionary<string, object> { { "x", 10 } });
            // Later entries are inner scopes and are searched first. A name missing there falls
            // through to outer ones.
            var stack = new ScopeStack { outer, inner };

            Assert.Equal("Inner.F", stack.ResolveFunction("f"));
            Assert.Equal("Outer.G", stack.ResolveFunction("g"));
            Assert.Null(stack.ResolveFunction("h"));
            Assert.Equal(10, stack.Resolve("x"));

            // Set changes the existing variable in whichever scope holds it.
            stack.Set("y", 5);
            Assert.Equal(5, stack.Resolve("y"));
            Assert.Throws<ArgumentException>(() => stack.Resolve("z"));
            // Unknown names throw on both read and write. Set never creates a variable.
            Assert.Throws<ArgumentException>(() => stack.Set("z", 1));
        }
    }
}
