using System.Collections.Generic;
using Xunit;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part001
{
    public class ContextTests
    {
        [Fact]
        public void LetStackInnerLevelShadowsOuterLevel()
        {
            var let = new LetStackContext();
            let.AddLevel();
            let.Add("x", 1);
            let.Add("y", "outer");
            // The new level starts with x = 2, which shadows x = 1 below it until the level is
            // removed.
            let.AddLevel(new Dictionary<string, object> { { "x", 2 } });

            Assert.Equal(2, let.Find("x"));
            Assert.Equal("outer", let.Find<string>("y"));

            Assert.True(let.RemoveLevel());
            Assert.Equal(1, let.Find("x"));
        }

        [Fact]
        public void LetStackKeepsItsBottomLevel()
        {
            var let = new LetStackContext();
            let.AddLevel();
            let.Add("x", 1);

            // Removing the last level is refused with false, and its values stay.
            Assert.False(let.RemoveLevel());
            Assert.Equal(1, let.Find("x"));
            Assert.Null(let.Find("missing"));
        }

        [Fact]
        public void LetStackTypedFindSkipsValuesOfOtherTypes()
        {
            var let = new LetStackContext();
            let.AddLevel();
            let.Add("x", "text");
            let.AddLevel();
            let.Add("x", 5);

            // Typed Find passes over the inner int 5 to reach the string. With no double anywhere,
            // it gives 0.
            Assert.Equal("text", let.Find<string>("x"));
            Assert.Equal(0, let.Find<double>("x"));
        }

        [Fact]
        public void ParameterContextOverwritesAndCopies()
        {
            var p = new ParameterContext();
            p.Add(1, "a");
            p.Add(2, "a");

            Assert.Equal(2, p.Find("a"));
            Assert.Null(p.Find("b"));

            // ToDictionary returns a copy, so changing it leaves the context's value at 2.
            var copy = p.ToDictionary();
            copy["a"] = 3;
            Assert.Equal(2, p.Find("a"));

            p.Remove("a");
            Assert.False(p.ContainsKey("a"));
        }
    }
}
