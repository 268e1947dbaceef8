/*
 * Tests the rule debugger in four areas: the SerializableAppContext snapshot of a rule context,
 * the conversion that swaps a value unable to travel for its type name, breakpoints added by
 * concurrent threads, and the halting of rule threads at a breakpoint. Private members such as
 * SetBreakpointCollection, SetBreakPoint, ContinueExecution and _breakPointDictionary are reached
 * by reflection, so renaming them breaks these tests only at run time. The halting test replaces
 * the global Unity container through UnityBase.Reinit so that the debugger's remote calls land on
 * the local DebuggerClient, and it restores the container in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Toolkit.Consts;
using Unity;
using Unity.Lifetime;
using Xunit;
using ZalroNor.Context.Impl;
using ZalroNor.Debugger;
using ZalroNor.ServerAPI.Debugger;

namespace CyroTix.Tests.Part001
{
    /// <summary>
    /// The debugger's snapshot of a rule context (SerializableAppContext) and the value conversion it uses, and the
    /// halts of rule threads at breakpoints.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class DebugSnapshotTests
    {
        [Fact]
        public void SnapshotCopiesValuesAndParametersButNotDebuggerEntries()
        {
            // The parameter context holds one real value and one null, so ParameterValues must
            // show both the copied value and the null replacement.
            var parameters = new ParameterContext();
            parameters.Add(5, "count");
            parameters.Add(null, "empty");
            // The inner context is included into the outer one. Its Locale must reach the
            // snapshot, while its RuleName "inner" loses to the outer "outer".
            var inner = new DictionaryAppContext();
            inner.Add("inner", RuleArgNames.RuleName);
            inner.Add("de", RuleArgNames.Locale);
            var context = new DictionaryAppContext();
            context.Add("outer", RuleArgNames.RuleName);
            context.Add(parameters, RuleArgNames.RuleParameters);
            // A debugger entry that the snapshot has to leave out.
            context.Add("history", RuleArgNames.DebuggerCallStack);
            // A null entry, expected back as the string "NULL" rather than as a missing key.
            context.Add((object)null, RuleArgNames.PackageId);
            context.Include(inner);

            // Passing true here shows up as ServerSide = true among the snapshot's values.
            var snapshot = new SerializableAppContext(context, true);

            Assert.Equal("outer", snapshot.Values[RuleArgNames.RuleName]);
            Assert.Equal("de", snapshot.Values[RuleArgNames.Locale]);
            Assert.Equal("NULL", snapshot.Values[RuleArgNames.PackageId]);
            Assert.Equal(true, snapshot.Values[RuleArgNames.ServerSide]);
            // RuleParameters is not kept as one value; its entries are flattened into
            // ParameterValues instead.
            Assert.False(snapshot.Values.ContainsKey(RuleArgNames.DebuggerCallStack));
            Assert.False(snapshot.Values.ContainsKey(RuleArgNames.RuleParameters));
            Assert.Equal(5, snapshot.ParameterValues["count"]);
            Assert.Equal("NULL", snapshot.ParameterValues["empty"]);
        }

        [Fact]
        public void ValuesThatCannotTravelAreReplacedByTheirTypeName()
        {
            // The test treats a StringWriter as a value that cannot travel, so only its type name
            // comes back; the int 42 comes back unchanged.
            var writer = new StringWriter();

            var container = AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(null, null, writer, writer.GetType());

            Assert.Equal(typeof(StringWriter).ToString(), container.SerializeableDebugValue);
            Assert.Equal(42, AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(null, null, 42, typeof(int)).SerializeableDebugValue);
        }

        [Fact]
        public void BreakpointsSetByCallsAtOnce_AreAllKept()
        {
            var debugger = new AppRuntimeDebugger("inst1", null);
            // Registers an empty breakpoint collection for "dm" before any thread adds to it.
            typeof(AppRuntimeDebugger).GetMethod("SetBreakpointCollection", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(debugger, new object[] { "dm", new Dictionary<string, List<int>>() });
            var setBreakPoint = typeof(AppRuntimeDebugger).GetMethod("SetBreakPoint", BindingFlags.NonPublic | BindingFlags.Instance);
            // The barrier holds all four threads until each has arrived, so their SetBreakPoint
            // calls overlap as much as possible.
            var start = new Barrier(4);
            // Four calls at once, each on its own thread, set 20000 breakpoints each.
            var calls = Enumerable.Range(0, 4).Select(call => Task.Factory.StartNew(() =>
            {
                start.SignalAndWait();
                // Keys have the form "call.i", for example "2.19999", so no two threads share a
                // key and 4 × 20000 = 80000 distinct entries are expected; any insert lost to a
                // race lowers the count.
                for (var i = 0; i < 20000; i++)
                    setBreakPoint.Invoke(debugger, new object[] { "dm", call + "." + i, 1 });
            }, TaskCreationOptions.LongRunning)).ToArray();

            Task.WaitAll(calls);

            // The private dictionary is keyed by debugger user and then by rule id.
            var breakpoints = (Dictionary<string, Dictionary<string, List<int>>>)typeof(AppRuntimeDebugger)
                .GetField("_breakPointDictionary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(debugger);
            Assert.Equal(80000, breakpoints["dm"].Count);
        }

        /// <summary>
        /// The debugger's side of the calls: reports each halt.
        /// </summary>
        private sealed class DebuggerClient : IDebuggerCommunicationApi
        {
            /// <summary>
            /// Halts is locked because BreakpointReached runs on the rule threads. Halted is
            /// released once per halt so the test can wait for one.
            /// </summary>
            public readonly List<BreakPointInformationSet> Halts = new List<BreakPointInformationSet>();
            public readonly SemaphoreSlim Halted = new SemaphoreSlim(0);
            /// <summary>
            /// The only member the test expects to be called. Every other member throws
            /// NotSupportedException, so an unexpected call surfaces as an error.
            /// </summary>
            public void BreakpointReached(string installid, BreakPointInformationSet infoSet) { lock (Halts) Halts.Add(infoSet); Halted.Release(); }
            public Dictionary<string, string> GetCurrentClaimedUsers(string installId) => throw new NotSupportedException();
            public void ReleaseClaim(string installId, string claimedUser) => throw new NotSupportedException();
            public DebugStatusInformationSet RequestDirectDebugModusStatusFromServer(string installId) => throw new NotSupportedException();
            public void RegisterNewDebugger(string installid, string dmUserName) => throw new NotSupportedException();
            public void UnregisterDebugger(string installid, string dmUserName) => throw new NotSupportedException();
            public Dictionary<string, string> RequestDebuggerIds(string installid) => throw new NotSupportedException();
            public void SendDebugMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, string message) => throw new NotSupportedException();
            public void KillDebugger(string installid, string debuggerDmUserName) => throw new NotSupportedException();
            public void KillAllDebuggers(string installid) => throw new NotSupportedException();
            public bool ClaimUserforDebugging(string installId, string waveUserName, string dmUserLogin, string dmMachineName) => throw new NotSupportedException();
            public void SendExceptionWarning(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, int brickId, string debuggerId, List<string> messages) => throw new NotSupportedException();
            public void SendForceStopDebugModus(string installId, DebugStatusInformationSet infoSet) => throw new NotSupportedException();
            public DebugStatusInformationSet RequestFullDebugStatusSet(string installId, string userName) => throw new NotSupportedException();
            public Dictionary<string, string> RequestThreadDebuggerCollection(string installId) => throw new NotSupportedException();
            public void OpenRuleInEditor(string installId, string ruleId) => throw new NotSupportedException();
        }

        [Fact]
        public void SecondThreadAtABreakpointWhileOneIsHalted_LeavesTheHaltedOneForContinue()
        {
            var client = new DebuggerClient();
            var container = new UnityContainer();
            // OneProxyTable wraps the client, so the debugger's remote calls through
            // IClientRemoteCallTable reach it.
            container.RegisterInstance<IClientRemoteCallTable>(new CyroTix.Tests.Part021.OneProxyTable(client));
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
            // Replaces the global container for the whole process; the finally block's Reinit()
            // without arguments undoes this.
            UnityBase.Reinit(container);
            var debugger = new AppRuntimeDebugger("inst1", null);
            try
            {
                // The debugger "dm" debugs the user "debuggee" and has a breakpoint on brick 4 of the rule "7.rule".
                debugger.HandleThreadDebuggerDictionary(new Dictionary<string, string> { { "debuggee", "dm" } });
                // Marks "dm" as debugging and sets its watched bricks to null, so only the
                // breakpoint collection below decides a halt.
                debugger.IsInDebugModus["dm"] = true;
                debugger.SetWatchedBricksCollection("dm", null);
                typeof(AppRuntimeDebugger).GetMethod("SetBreakpointCollection", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(debugger, new object[] { "dm", new Dictionary<string, List<int>> { { "7.rule", new List<int> { 4 } } } });
                // Each rule thread binds a token for the user "debuggee", whom the dictionary
                // above maps to "dm", and then checks brick 4 of "7.rule". Background threads keep
                // a halt that never ends from holding the test process open.
                Thread RuleThread() => new Thread(() =>
                {
                    using (new SecurityToken("debuggee", "inst1", 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                        LHCurrencies.Euro, LHCurrencies.Euro, "1").Bind())
                        debugger.CheckIfHaltExecution("7.rule", 4, "", 1, typeof(int), new DictionaryAppContext());
                }) { IsBackground = true };

                var first = RuleThread();
                first.Start();
                // Waits up to ten seconds for the first thread to report its halt.
                Assert.True(client.Halted.Wait(10000));
                var second = RuleThread();
                second.Start();

                // The second thread has to finish on its own while the first is still halted. If
                // it halted too, Join would time out.
                Assert.True(second.Join(10000));
                // ContinueExecution for "dm" releases the first, still halted thread.
                typeof(AppRuntimeDebugger).GetMethod("ContinueExecution", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(debugger, new object[] { "dm" });
                Assert.True(first.Join(10000));
                // Only the first thread's halt was reported; the second thread's pass was not.
                Assert.Single(client.Halts);
            }
            finally
            {
                // Clears the user-to-debugger mapping so that rule threads in later tests do not
                // halt.
                debugger.HandleThreadDebuggerDictionary(new Dictionary<string, string>());
                UnityBase.Reinit();
            }
        }
    }
}
