using System.Diagnostics;

namespace ZalroNor.Profiler
{
    /// <summary>
    /// Call count and elapsed Stopwatch ticks of a rule or brick, shown in the chosen TimeUnit.
    /// </summary>
    public abstract class ProfilerSummary
    {
        public long CallCount { get; set; }

        /// <summary>
        /// Stopwatch ticks (see Stopwatch.Frequency), not TimeSpan ticks.
        /// </summary>
        public long TotalElapsedTicks { get; set; }

        public TimeUnit TimeUnit { get; set; } = TimeUnit.Millisecond;

        /// <summary>
        /// The total elapsed time in TimeUnit.
        /// </summary>
        public double TotalElapsedTime => ToTimeUnit(TotalElapsedTicks);

        /// <summary>
        /// The elapsed time per call in TimeUnit; 0 without calls.
        /// </summary>
        public double AverageElapsedTime => CallCount == 0 ? 0d : TotalElapsedTime / CallCount;

        protected double ToTimeUnit(long ticks)
        {
            double seconds = (double)ticks / Stopwatch.Frequency;
            switch (TimeUnit)
            {
                case TimeUnit.Microsecond: return seconds * 1000000d;
                case TimeUnit.Millisecond: return seconds * 1000d;
                default: return seconds;
            }
        }

        public virtual void Reset()
        {
            CallCount = 0;
            TotalElapsedTicks = 0;
        }

        public override string ToString()
        {
            return string.Format("{0} calls, total {1:0.###}, average {2:0.###}", CallCount, TotalElapsedTime, AverageElapsedTime);
        }
    }

    /// <summary>
    /// Profile of one rule.
    /// </summary>
    public class ProfilerRuleSummary : ProfilerSummary
    {
        public ProfilerRuleSummary(string ruleName, long callCount, long compilationTimeTicks, long totalElapsedTicks)
        {
            RuleName = ruleName;
            CallCount = callCount;
            CompilationTimeTicks = compilationTimeTicks;
            TotalElapsedTicks = totalElapsedTicks;
        }

        public string RuleName { get; private set; }

        /// <summary>
        /// Stopwatch ticks spent compiling the rule.
        /// </summary>
        public long CompilationTimeTicks { get; set; }

        /// <summary>
        /// The site (brick) the rule was last called from.
        /// </summary>
        public string CallSite { get; set; }

        public override void Reset()
        {
            base.Reset();
            CompilationTimeTicks = 0;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(", compilation {0:0.###}", ToTimeUnit(CompilationTimeTicks));
        }
    }

    /// <summary>
    /// Profile of one brick within a rule.
    /// </summary>
    public class ProfilerBrickSummary : ProfilerSummary
    {
        public ProfilerBrickSummary(string ruleName, string remark, long callCount, long totalElapsedTicks)
        {
            RuleName = ruleName;
            Remark = remark;
            CallCount = callCount;
            TotalElapsedTicks = totalElapsedTicks;
        }

        public string RuleName { get; private set; }

        /// <summary>
        /// The brick's display name or remark.
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// Profile of a rule folder.
    /// </summary>
    public class ProfilerFolderSummary : ProfilerSummary
    {
        public ProfilerFolderSummary(string folderName)
        {
            FolderName = folderName;
        }

        public string FolderName { get; private set; }
    }
}
