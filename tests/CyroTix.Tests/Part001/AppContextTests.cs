using System.Collections.Generic;
using CyroTix.Toolkit.Consts;
using Xunit;
using ZalroNor.Context;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part001
{
    public class AppContextTests
    {
        [Fact]
        public void OwnValuesWinOverIncludedContexts()
        {
            var inner = new DictionaryAppContext();
            inner.Add(7, RuleArgNames.PackageId);
            inner.Add("inner", RuleArgNames.RuleName);
            var context = new DictionaryAppContext();
            context.Include(inner);
            // The outer RuleName is added after Include and must still win over the inner one.
            context.Add("outer", RuleArgNames.RuleName);

            Assert.Equal(7, context.Find<int>(RuleArgNames.PackageId));
            Assert.Equal("outer", context.Find(RuleArgNames.RuleName));
            bool found;
            Assert.Null(context.Find(RuleArgNames.Locale, out found));
            Assert.False(found);
            // A missing key gives the type's default from the typed Find, and null with found
            // false from the untyped one.
            Assert.Equal(0, context.Find<int>(RuleArgNames.Locale));
        }

        [Fact]
        public void IncludingTheSameContextTwiceKeepsOneEntry()
        {
            var inner = new DictionaryAppContext();
            var context = new DictionaryAppContext();
            context.Include(inner);
            // The second Include of the same instance is ignored. Null is rejected with
            // ArgumentException.
            context.Include(inner);

            Assert.Single(context.AddOns);
            Assert.Throws<System.ArgumentException>(() => context.Include(null));
        }

        [Fact]
        public void BuildAndRemoveCopiesTheTreeWithoutTheGivenKeys()
        {
            var inner = new DictionaryAppContext();
            inner.Add(1, RuleArgNames.PackageId);
            inner.Add("x", RuleArgNames.RuleName);
            var context = new DictionaryAppContext();
            context.Include(inner);
            context.Add("de", RuleArgNames.Locale);

            // The copy lacks RuleName, even the one held by the included context, while the source
            // still finds it.
            IAppContext copy = context.BuildAndRemove(RuleArgNames.RuleName);

            Assert.Equal("de", copy.Find(RuleArgNames.Locale));
            Assert.Equal(1, copy.Find(RuleArgNames.PackageId));
            Assert.Null(copy.Find(RuleArgNames.RuleName));
            Assert.Equal("x", context.Find(RuleArgNames.RuleName));
        }

        [Fact]
        public void KeyDumpListsNestedKeysSortedAndUnique()
        {
            var inner = new DictionaryAppContext();
            inner.Add(1, RuleArgNames.PackageId);
            var context = new DictionaryAppContext();
            context.Add("de", RuleArgNames.Locale);
            context.Include(inner);

            var dump = new SortedSet<string>();
            context.GetKeyDump(dump);

            Assert.Contains(RuleArgNames.Locale.ToString(), string.Join("|", dump));
            // The included context is listed in the dump as subContext[0].
            Assert.Contains("subContext[0]", string.Join("|", dump));
        }

        [Fact]
        public void CopyConstructorSharesValuesButNotLaterWrites()
        {
            var parent = new DictionaryAppContext();
            parent.Add("a", RuleArgNames.RuleName);
            var child = new DictionaryAppContext(parent);
            // Set on the copy must not reach the parent it was built from.
            child.Set(RuleArgNames.RuleName, "b");

            Assert.Equal("a", parent.Find(RuleArgNames.RuleName));
            Assert.Equal("b", child.Find(RuleArgNames.RuleName));
        }
    }
}
