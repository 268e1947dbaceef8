using System.Collections.Generic;
using System.Runtime.Serialization;
using CyroTix.Process.Lib.Cache;
using Xunit;

namespace CyroTix.Tests.Part013
{
    public class ScriptCacheTests
    {
        private static ScriptCache NewCache(params (string id, string src)[] scripts)
        {
            var dict = new Dictionary<string, string>();
            foreach (var s in scripts)
                dict.Add(s.id, s.src);
            // The installation id is "inst" and there are no server libraries.
            return new ScriptCache("inst", dict, new Dictionary<string, ServerLibDefinition>());
        }

        [Fact]
        public void HashDependsOnContentNotOrder()
        {
            var ab = NewCache(("a", "[A]"), ("b", "[B]"));
            // Same scripts added in another order.
            var ba = NewCache(("b", "[B]"), ("a", "[A]"));
            var changed = NewCache(("a", "[A]"), ("b", "[C]"));

            // The hash depends only on ids and sources, not on insertion order.
            Assert.Equal(ab.Hash, ba.Hash);
            Assert.NotEqual(ab.Hash, changed.Hash);
        }

        [Fact]
        public void LoadLowercasesTheIdButResolveDoesNot()
        {
            var cache = NewCache(("myscript", "[Add 1 2]"));

            // Load lowercases the id, so scripts must be stored under lowercase ids to be found.
            var source = cache.Load("MyScript");
            Assert.NotNull(source);
            // Resolve matches the id exactly, so the mixed-case id is not found.
            Assert.Null(cache.Resolve("MyScript"));
            Assert.Equal("[Add 1 2]", cache.Resolve("myscript"));
            Assert.Null(cache.Load("other"));
        }

        [Fact]
        public void SerializedCacheKeepsItsScripts()
        {
            var cache = NewCache(("a", "[A]"), ("b", "[B]"));
            // GetObjectData and the serialization constructor are called directly, without a
            // formatter.
            var info = new SerializationInfo(typeof(ScriptCache), new FormatterConverter());
            cache.GetObjectData(info, new StreamingContext());

            var back = new ScriptCache(info, new StreamingContext());

            Assert.Equal(new[] { "a", "b" }, back.ScriptList);
            Assert.Equal("[B]", back.Resolve("b"));
            // The restored cache must give the same hash as the original.
            Assert.Equal(cache.Hash, back.Hash);
            Assert.Empty(back.ServerLibs);
        }
    }
}
