/*
 * Tracks, for profiling, a call stack of rule and brick executions per thread, keyed by the
 * session's security token plus the managed thread id. Entering a rule creates that thread's
 * ProfilerCallStack on demand and pushes onto it, and leaving pops it and drops the stack once
 * empty. Tracing stays active after the profiler stops until every stack has drained. Brick enter
 * and leave expect the enclosing rule on top of the stack. Mismatches are only reported through
 * Assert, which prints and never throws.
 */
using System.Threading;
using LHSecurityToken = CyroTix.Framework.Session.SecurityToken;
using CyroTix.Framework.Collection;
using CyroTix.Vfm.Common.Profiler;
using ZalroNor.Profiler;

namespace CyroTix.AppStack
{
    public class AppRuntimeProfiler
    {
        private bool UserEnabledProfiler
        {
            get
            {
                return ProfilerClientApi.ProfilerRunning;
            }
        }

        private string UniqueThreadKey
        {
            get
            {
                // A token T on managed thread 7 yields the key "T__7", so the same session on
                // different threads gets separate stacks.
                return LHSecurityToken.FromThread().Token + "__" + Thread.CurrentThread.ManagedThreadId;
            }
        }

        private void Assert(bool condition, string assertFailedMessage)
        {
            if (condition)
            {
                return;
            }

            // On a failed check, prints the message and then every thread's stack of rule names;
            // execution continues either way.
            System.Console.WriteLine(assertFailedMessage);
            foreach (var key in _callStacks.Keys)
            {
                ProfilerCallStack val;
                _callStacks.TryGetValue(key, out val);
                System.Console.WriteLine("== " + key + " ==");
                foreach (var execUnit in val)
                {
                    System.Console.WriteLine("   " + execUnit.ExecutionUnit.RuleName);
                }

                System.Console.WriteLine();
            }
        }

        private readonly ThreadSafeDictionary<string, ProfilerCallStack> _callStacks = new ThreadSafeDictionary<string, ProfilerCallStack>();
        /// <summary>
        /// Starts true, so rule calls are ignored until the profiler is reported running.
        /// </summary>
        private bool RuleCallTracingShutDown = true;

        internal void ProfilerEnterRule(string ruleName, long compileTimeTicks = 0, string callSite = null)
        {
            // Skips only when the profiler is off and no traced stacks remain; a rule entered
            // earlier keeps later calls traced.
            if (!UserEnabledProfiler && RuleCallTracingShutDown)
            {
                return;
            }

            _callStacks.TryGetValueOrCreate(UniqueThreadKey, () => new ProfilerCallStack())
                       .Enter(ruleName, compileTimeTicks, callSite);
            // Cleared after a traced enter so the matching leaves are still recorded if the
            // profiler stops meanwhile.
            RuleCallTracingShutDown = false;
        }

        internal void ProfilerLeaveRule(string ruleName)
        {
            if (!UserEnabledProfiler && RuleCallTracingShutDown)
            {
                return;
            }

            var threadKey = UniqueThreadKey;
            ProfilerCallStack stack;
            _callStacks.TryGetValue(threadKey, out stack);
            // A leave with no recorded enter on this thread, such as one begun before tracing
            // started, is ignored.
            if (stack == null)
            {
                return;
            }

            // The pop happens even when the names differ; the mismatch is only logged.
            Assert(stack.TopMostRuleName() == ruleName, "rule name on top of stack doesn't match the rule name we're trying to pop");
            stack.Leave();
            if (stack.Empty)
            {
                // Removing drained stacks makes Count reflect threads with open rules.
                _callStacks.RemoveSafe(threadKey);
            }

            if (_callStacks.Count == 0)
            {
                // With no open stacks left, tracing shuts down until the profiler runs again.
                RuleCallTracingShutDown = true;
            }
        }

        public void ProfilerEnterBrick(LHSecurityToken securityToken, string installId, string scriptId, System.Guid adapterId, string functionIdentifier, string displayName = null)
        {
            ProfilerCallStack stack;
            _callStacks.TryGetValue(UniqueThreadKey, out stack);
            Assert(stack != null, "call stack is null, but should have been created when or before entering the rule this brick is contained in");
            Assert(stack != null && stack.TopMostRuleName() == scriptId, "rule name on top of the stack doesn't match the name of the rule the brick is being executed in");
            // Unlike rule entry, no profiler check here; a missing stack is logged and the push is
            // skipped.
            stack?.EnterBrick(scriptId, functionIdentifier, displayName);
        }

        public void ProfilerLeaveBrick(LHSecurityToken securityToken, string installId, string scriptId, System.Guid adapterId, string functionIdentifier, string displayName = null)
        {
            ProfilerCallStack stack;
            _callStacks.TryGetValue(UniqueThreadKey, out stack);
            Assert(stack != null, "call stack is null, but should have been created when or before entering the rule this brick is contained in");
            // With the profiler off and this thread's stack empty, the leave is dropped before the
            // name check.
            if (stack != null && !UserEnabledProfiler && !stack.NotEmpty)
            {
                return;
            }

            Assert(stack != null && stack.TopMostRuleName() == scriptId, "rule name on top of the stack doesn't match the name of the rule the brick is being executed in");
            stack?.LeaveBrick(scriptId, functionIdentifier, displayName);
        }
    }
}
