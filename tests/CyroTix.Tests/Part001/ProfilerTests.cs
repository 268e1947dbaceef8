using System;
using System.Linq;
using Xunit;
using ZalroNor.Profiler;

namespace CyroTix.Tests.Part001
{
    public class ProfilerTests
    {
        [Fact]
        public void ExecutionUnitCountsOneCallAcrossNestedRuleCalls()
        {
            var statistics = new ExecutionUnitStatistics();
            var unit = new ExecutionUnit("rule", statistics);

            // Entering again while paused for a nested rule call belongs to the same call, so this
            // Enter/Leave pair counts once.
            unit.Enter();
            unit.PauseForRuleCall();
            unit.Enter();
            unit.ResumeAfterReturnFromRuleCall();
            unit.Leave();

            Assert.Equal(1, statistics.CallCount);
            Assert.True(statistics.TotalElapsedTicks >= 0);
        }

        [Fact]
        public void FinishedRulesAndBricksReachTheServerStatistics()
        {
            // ServerProfilerStatistics.Instance() is shared and keeps summaries between tests, so
            // rule names are made unique.
            string outer = "outer_" + Guid.NewGuid();
            string inner = "inner_" + Guid.NewGuid();
            var stack = new ProfilerCallStack();

            // Only this first Enter passes compilation ticks and a call site; the nested
            // Enter(inner) passes neither.
            stack.Enter(outer, 7, "site");
            stack.EnterBrick(outer, "brick1", "Brick one");
            stack.Enter(inner);
            Assert.Equal(inner, stack.TopMostRuleName());
            stack.Leave();
            stack.LeaveBrick(outer, "brick1", "Brick one");
            stack.Leave();

            Assert.True(stack.Empty);
            var statistics = ServerProfilerStatistics.Instance();
            Assert.Contains(outer, statistics.AvailableRuleSummaries());
            Assert.Equal(1, statistics.GetProfilerRuleSummary(outer).CallCount);
            Assert.Equal(7, statistics.GetProfilerRuleSummary(outer).CompilationTimeTicks);
            Assert.Equal("site", statistics.GetProfilerRuleSummary(outer).CallSite);
            Assert.Equal(1, statistics.GetProfilerRuleSummary(inner).CallCount);
            Assert.Equal(new[] { "brick1" }, statistics.AvailableBrickSummaries(outer));
            Assert.Equal("Brick one", statistics.GetProfilerBrickSummary(outer, "brick1").Remark);
        }

        [Fact]
        public void LeavingABrickThatWasNotEnteredIsIgnored()
        {
            string rule = "rule_" + Guid.NewGuid();
            var stack = new ProfilerCallStack();
            stack.Enter(rule);
            // LeaveBrick without a matching EnterBrick records no brick summary.
            stack.LeaveBrick(rule, "unknown");
            stack.Leave();

            Assert.Empty(ServerProfilerStatistics.Instance().AvailableBrickSummaries(rule));
        }

        [Fact]
        public void SummaryConvertsTicksToTheTimeUnit()
        {
            // Stopwatch.Frequency ticks make one second. That gives 1000 ms in total and 500 ms on
            // average over the 2 calls, and 1 s once the unit is switched to seconds.
            var summary = new ProfilerRuleSummary("r", 2, 0, System.Diagnostics.Stopwatch.Frequency) { TimeUnit = TimeUnit.Millisecond };

            Assert.Equal(1000d, summary.TotalElapsedTime, 3);
            Assert.Equal(500d, summary.AverageElapsedTime, 3);
            summary.TimeUnit = TimeUnit.Second;
            Assert.Equal(1d, summary.TotalElapsedTime, 6);
        }
    }
}
