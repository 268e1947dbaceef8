/*
 * Times a rule execution with a stopwatch and reports the result to a shared statistics object.
 * Enter counts a call only the first time for each instance and starts timing, and Pause and
 * Resume stop and restart the watch so time spent in nested rule calls is left out. Leave stops
 * the watch and adds its accumulated ticks.
 */
using System.Diagnostics;

namespace ZalroNor.Profiler
{
    public class ExecutionUnit
    {
        public ExecutionUnit(string ruleName, ExecutionUnitStatistics statistics)
        {
            this.RuleName = ruleName;
            this.Statistics = statistics;
        }

        public string RuleName { get; private set; }

        private bool _atRuleEntrance = true;

        [System.NonSerialized] Stopwatch stopwatch = new Stopwatch();

        private long elapsedTicks = -1L;

        public void Enter()
        {
            // Later Enter calls on the same instance restart timing without counting again.
            if (_atRuleEntrance)
            {
                this.Statistics.IncrementCallCount();
                _atRuleEntrance = false;
            }
            this.stopwatch.Start();
        }

        public void PauseForRuleCall()
        {
            this.stopwatch.Stop();
        }

        public void ResumeAfterReturnFromRuleCall()
        {
            this.stopwatch.Start();
        }

        public void Leave()
        {
            this.stopwatch.Stop();
            // The stopwatch is never reset, so for example 300 ticks before a nested call plus 200
            // after it adds 500.
            this.elapsedTicks = this.stopwatch.ElapsedTicks;
            this.Statistics.AddMeasuredTickCount(this.elapsedTicks);
        }

        public ExecutionUnitStatistics Statistics { get; private set; }
    }
}
