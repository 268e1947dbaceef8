using System.Collections.Generic;
using System.Linq;

namespace ZalroNor.Profiler
{
    /// <summary>
    /// The server's rule and brick profiles; ProfilerServerApi hands them to the clients, the
    /// runtime's call stacks (ProfilerCallStack) add to them.
    /// </summary>
    public class ServerProfilerStatistics
    {
        private static readonly ServerProfilerStatistics _instance = new ServerProfilerStatistics();

        /// <summary>
        /// This one lock guards both dictionaries and every counter change made through this class,
        /// including the compound += updates below.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Dictionary<string, ProfilerRuleSummary> _ruleSummaries = new Dictionary<string, ProfilerRuleSummary>();
        private readonly Dictionary<string, Dictionary<string, ProfilerBrickSummary>> _brickSummaries = new Dictionary<string, Dictionary<string, ProfilerBrickSummary>>();

        public static ServerProfilerStatistics Instance()
        {
            return _instance;
        }

        public bool IsProfilingActive { get; set; }

        /// <summary>
        /// Adds the figures of finished calls to the rule's profile.
        /// </summary>
        public void UpdateRuleSummary(string ruleName, long callCount, long totalElapsedTicks, long compilationTime = 0, string callSite = null)
        {
            lock (_lock)
            {
                // GetProfilerRuleSummary takes _lock again; C# locks are reentrant on the owning
                // thread, so this nested lock does not block.
                ProfilerRuleSummary summary = GetProfilerRuleSummary(ruleName);
                // The stored summary object is changed in place, so a summary a caller got earlier
                // also shows these additions.
                summary.CallCount += callCount;
                summary.TotalElapsedTicks += totalElapsedTicks;
                summary.CompilationTimeTicks += compilationTime;
                // A null callSite keeps the call site recorded before. A non-null one replaces it,
                // so the last caller to pass one wins.
                if (callSite != null)
                {
                    summary.CallSite = callSite;
                }
            }
        }

        /// <summary>
        /// Adds the figures of finished brick executions to the brick's profile in the rule.
        /// </summary>
        public void UpdateBrickSummary(string ruleName, string brickName, long callCount, long totalElapsedTicks, string remarks = null)
        {
            lock (_lock)
            {
                ProfilerBrickSummary summary = GetProfilerBrickSummary(ruleName, brickName);
                summary.CallCount += callCount;
                summary.TotalElapsedTicks += totalElapsedTicks;
                if (remarks != null)
                {
                    summary.Remark = remarks;
                }
            }
        }

        public void Reset()
        {
            lock (_lock)
            {
                // Summaries handed out before a reset keep their figures but are no longer stored.
                // The next update for a rule starts again from zero.
                _ruleSummaries.Clear();
                _brickSummaries.Clear();
            }
        }

        public string[] AvailableRuleSummaries()
        {
            lock (_lock)
            {
                // The keys are copied inside the lock, so the caller can walk the array while
                // other threads add rules.
                return _ruleSummaries.Keys.ToArray();
            }
        }

        public string[] AvailableBrickSummaries(string ruleName)
        {
            lock (_lock)
            {
                Dictionary<string, ProfilerBrickSummary> bricks;
                // Unlike GetProfilerBrickSummary, an unknown rule here yields an empty array and
                // adds nothing.
                return _brickSummaries.TryGetValue(ruleName, out bricks) ? bricks.Keys.ToArray() : new string[0];
            }
        }

        /// <summary>
        /// The rule's profile; an unknown rule gets an empty one.
        /// </summary>
        public ProfilerRuleSummary GetProfilerRuleSummary(string ruleName)
        {
            lock (_lock)
            {
                ProfilerRuleSummary summary;
                if (!_ruleSummaries.TryGetValue(ruleName, out summary))
                {
                    summary = new ProfilerRuleSummary(ruleName, 0, 0, 0L);
                    _ruleSummaries.Add(ruleName, summary);
                }
                return summary;
            }
        }

        /// <summary>
        /// The brick's profile in the rule; an unknown brick gets an empty one, without remark.
        /// </summary>
        public ProfilerBrickSummary GetProfilerBrickSummary(string ruleName, string brickName)
        {
            lock (_lock)
            {
                Dictionary<string, ProfilerBrickSummary> bricks;
                if (!_brickSummaries.TryGetValue(ruleName, out bricks))
                {
                    bricks = new Dictionary<string, ProfilerBrickSummary>();
                    _brickSummaries.Add(ruleName, bricks);
                }
                ProfilerBrickSummary summary;
                if (!bricks.TryGetValue(brickName, out summary))
                {
                    summary = new ProfilerBrickSummary(ruleName, null, 0, 0L);
                    bricks.Add(brickName, summary);
                }
                return summary;
            }
        }
    }
}
