using System.IO;
using CyroTix.Toolkit.Consts;
using Xunit;
using ZalroNor.Context.Impl;
using ZalroNor.Debugger;

namespace CyroTix.Tests.Part001
{
    /// <summary>
    /// The debugger's snapshot of a rule context (SerializableAppContext) and the value conversion it uses.
    /// </summary>
    public class DebugSnapshotTests
    {
        [Fact]
        public void SnapshotCopiesValuesAndParametersButNotDebuggerEntries()
        {
            var parameters = new ParameterContext();
            parameters.Add(5, "count");
            parameters.Add(null, "empty");
            var inner = new DictionaryAppContext();
            inner.Add("inner", RuleArgNames.RuleName);
            inner.Add("de", RuleArgNames.Locale);
            var context = new DictionaryAppContext();
            context.Add("outer", RuleArgNames.RuleName);
            context.Add(parameters, RuleArgNames.RuleParameters);
            context.Add("history", RuleArgNames.DebuggerCallStack);
            context.Add((object)null, RuleArgNames.PackageId);
            // Include merges the inner context into the outer one. On a shared key the outer value
            // wins, so RuleName stays "outer" and only Locale comes from the inner context.
            context.Include(inner);

            // The second argument appears in the snapshot as the ServerSide entry.
            var snapshot = new SerializableAppContext(context, true);

            Assert.Equal("outer", snapshot.Values[RuleArgNames.RuleName]);
            Assert.Equal("de", snapshot.Values[RuleArgNames.Locale]);
            // A null value is written as the text "NULL", both here and in ParameterValues.
            Assert.Equal("NULL", snapshot.Values[RuleArgNames.PackageId]);
            Assert.Equal(true, snapshot.Values[RuleArgNames.ServerSide]);
            // The debugger call stack is left out, and the parameter context is flattened into
            // ParameterValues instead of being kept as a Values entry.
            Assert.False(snapshot.Values.ContainsKey(RuleArgNames.DebuggerCallStack));
            Assert.False(snapshot.Values.ContainsKey(RuleArgNames.RuleParameters));
            Assert.Equal(5, snapshot.ParameterValues["count"]);
            Assert.Equal("NULL", snapshot.ParameterValues["empty"]);
        }

        [Fact]
        public void ValuesThatCannotTravelAreReplacedByTheirTypeName()
        {
            var writer = new StringWriter();

            // A StringWriter is not kept as a value; the container holds its type name instead. An
            // int passes through unchanged.
            var container = AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(null, null, writer, writer.GetType());

            Assert.Equal(typeof(StringWriter).ToString(), container.SerializeableDebugValue);
            Assert.Equal(42, AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(null, null, 42, typeof(int)).SerializeableDebugValue);
        }
    }
}
