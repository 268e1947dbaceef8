using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZalroNor.Profiler
{
    /// <summary>
    /// The rules (and their running bricks) one thread is executing, innermost on top. A rule's
    /// time excludes the rules it calls; each finished rule and brick is added to
    /// ServerProfilerStatistics.
    /// </summary>
    public class ProfilerCallStack : IEnumerable<ProfilerCallStack.Entry>
    {
        /// <summary>
        /// One running rule.
        /// </summary>
        public class Entry
        {
            internal readonly Stack<Tuple<string, Stopwatch>> Bricks = new Stack<Tuple<string, Stopwatch>>();

            public Entry(ExecutionUnit executionUnit, long compileTimeTicks, string callSite)
            {
                ExecutionUnit = executionUnit;
                CompileTimeTicks = compileTimeTicks;
                CallSite = callSite;
            }

            public ExecutionUnit ExecutionUnit { get; private set; }
            public long CompileTimeTicks { get; private set; }
            public string CallSite { get; private set; }
        }

        private readonly Stack<Entry> _entries = new Stack<Entry>();

        public bool Empty => _entries.Count == 0;

        public bool NotEmpty => _entries.Count != 0;

        /// <summary>
        /// Name of the innermost running rule, null when the stack is empty.
        /// </summary>
        public string TopMostRuleName()
        {
            return Empty ? null : _entries.Peek().ExecutionUnit.RuleName;
        }

        /// <summary>
        /// Pauses the calling rule's timing and starts the called rule's.
        /// </summary>
        public void Enter(string ruleName, long compileTimeTicks = 0, string callSite = null)
        {
            if (NotEmpty)
            {
                _entries.Peek().ExecutionUnit.PauseForRuleCall();
            }
            var unit = new ExecutionUnit(ruleName, new ExecutionUnitStatistics());
            _entries.Push(new Entry(unit, compileTimeTicks, callSite));
            unit.Enter();
        }

        /// <summary>
        /// Ends the innermost rule, records it and resumes the calling rule's timing.
        /// </summary>
        public void Leave()
        {
            Entry entry = _entries.Pop();
            entry.ExecutionUnit.Leave();
            ExecutionUnitStatistics statistics = entry.ExecutionUnit.Statistics;
            ServerProfilerStatistics.Instance().UpdateRuleSummary(entry.ExecutionUnit.RuleName, statistics.CallCount,
                statistics.TotalElapsedTicks, entry.CompileTimeTicks, entry.CallSite);
            if (NotEmpty)
            {
                _entries.Peek().ExecutionUnit.ResumeAfterReturnFromRuleCall();
            }
        }

        /// <summary>
        /// Starts timing a brick of the innermost rule.
        /// </summary>
        public void EnterBrick(string scriptId, string functionIdentifier, string displayName = null)
        {
            if (Empty)
            {
                return;
            }
            _entries.Peek().Bricks.Push(Tuple.Create(functionIdentifier, Stopwatch.StartNew()));
        }

        /// <summary>
        /// Ends timing the brick and records it; a brick that was not entered is ignored.
        /// </summary>
        public void LeaveBrick(string scriptId, string functionIdentifier, string displayName = null)
        {
            if (Empty)
            {
                return;
            }
            Stack<Tuple<string, Stopwatch>> bricks = _entries.Peek().Bricks;
            if (bricks.Count == 0 || bricks.Peek().Item1 != functionIdentifier)
            {
                return;
            }
            Stopwatch stopwatch = bricks.Pop().Item2;
            stopwatch.Stop();
            ServerProfilerStatistics.Instance().UpdateBrickSummary(scriptId, functionIdentifier, 1, stopwatch.ElapsedTicks, displayName);
        }

        public IEnumerator<Entry> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
