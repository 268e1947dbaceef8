/*
 * Keeps process-wide, name-keyed caches of rule and folder profiling summaries, filled from the
 * profiler server API obtained through CallableFactory. The Get methods create and register an
 * entry the first time a name is asked for. ReloadStatistics copies the server's tick counts, call
 * counts and compilation times into the cached rule summaries, and Reset clears them locally and
 * on the server before reloading. The shared TimeUnit is stamped onto each new summary and pushed
 * into every cached one when it changes. Brick summaries are never cached and are rebuilt from the
 * server on each request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalroNor.ServerAPI.Profiler;
using CyroTix.Server.Network.Lib.Callable;

namespace ZalroNor.Profiler
{
    public class DataManagementProfilerStatistics
    {
        /// <summary>
        /// Rule summaries keyed by rule name; code here only adds entries, so the same instance
        /// stays in place across Reset and reload.
        /// </summary>
        private static readonly Dictionary<string, ProfilerRuleSummary> RuleSummaries = new Dictionary<string, ProfilerRuleSummary>();
        private static readonly Dictionary<string, ProfilerFolderSummary> FolderSummaries = new Dictionary<string, ProfilerFolderSummary>();

        private static TimeUnit _timeUnit = TimeUnit.Millisecond;

        public static int RuleSummariesCount => RuleSummaries.Count;

        public static int FolderSummariesCount => FolderSummaries.Count;

        public static bool IsProfilingActive = false;

        public static void Activate() => IsProfilingActive = true;

        public static void Deactivate() => IsProfilingActive = false;

        public static string[] AvailableRuleSummaries()
        {
            return RuleSummaries.Keys.ToArray();
        }

        public static TimeUnit TimeUnit
        {
            get => _timeUnit;
            set
            {
                // Assigning the unit already in use skips the loop over every cached summary.
                if (_timeUnit != value)
                {
                    _timeUnit = value;
                    UpdateTimeUnitInRuleAndFolderSummaries();
                }
            }
        }

        public static string TimeUnitString
        {
            get
            {
                // Any unit other than micro- or millisecond is shown as seconds.
                switch (TimeUnit)
                {
                    case TimeUnit.Microsecond: return "µs";
                    case TimeUnit.Millisecond: return "ms";
                    default: return "s";
                }
            }
        }

        private static void UpdateTimeUnitInRuleAndFolderSummaries()
        {
            foreach (ProfilerRuleSummary summary in RuleSummaries.Values)
            {
                summary.TimeUnit = TimeUnit;
            }
            foreach (ProfilerFolderSummary folderSummary in FolderSummaries.Values)
            {
                folderSummary.TimeUnit = TimeUnit;
            }
        }

        public static void UpdateTimeUnitInBrickSummaries(string ruleName)
        {
            foreach (ProfilerBrickSummary s in GetProfilerBrickSummaries(ruleName))
            {
                s.TimeUnit = TimeUnit;
            }
        }

        /// <summary>
        /// Repeated calls with the same name return the same instance; a new one starts with zero
        /// counts and the current unit, and a null name makes TryGetValue throw.
        /// </summary>
        public static ProfilerRuleSummary GetProfilerRuleSummary(string ruleName)
        {
            RuleSummaries.TryGetValue(ruleName, out ProfilerRuleSummary summary);
            if (summary != null)
            {
                return summary;
            }
            summary = new ProfilerRuleSummary(ruleName, 0, 0, 0L) {TimeUnit = TimeUnit};
            RuleSummaries.Add(ruleName, summary);
            return summary;
        }

        public static List<ProfilerBrickSummary> GetProfilerBrickSummaries(string ruleName)
        {
            List<ProfilerBrickSummary> brickSummaries = new List<ProfilerBrickSummary>();

            IProfilerServerApi profilerServerAPI = CallableFactory.Call<IProfilerServerApi>();
            foreach (string brickId in profilerServerAPI.AvailableBrickProfiles(ruleName))
            {
                // Falls back to the brick id when the server has no remark for it.
                string brickRemark = profilerServerAPI.Remark(ruleName, brickId) ?? brickId;
                ProfilerBrickSummary brickSummary = new ProfilerBrickSummary(
                    ruleName, brickRemark,
                    profilerServerAPI.CallCount(ruleName, brickId),
                    profilerServerAPI.TotalElapsedTicks(ruleName, brickId)
                ) {TimeUnit = TimeUnit};
                brickSummaries.Add(brickSummary);
            }
            return brickSummaries;
        }

        public static ProfilerFolderSummary GetProfilerFolderSummary(string folderName)
        {
            FolderSummaries.TryGetValue(folderName, out ProfilerFolderSummary summary);
            if (summary != null)
            {
                return summary;
            }
            summary = new ProfilerFolderSummary(folderName) {TimeUnit = TimeUnit};
            FolderSummaries.Add(folderName, summary);
            return summary;
        }

        /// <summary>
        /// Local summaries are reset first, then the server counters, and the reload then writes
        /// the fresh server values back into the same cached objects.
        /// </summary>
        public static void Reset()
        {
            foreach (ProfilerRuleSummary s in RuleSummaries.Values)
            {
                s.Reset();
            }
            CallableFactory.Call<IProfilerServerApi>().ResetStatistics();
            ReloadStatistics();
        }

        public static void ReloadStatistics()
        {
            IProfilerServerApi profilerServerAPI = CallableFactory.Call<IProfilerServerApi>();
            // Rules the server reports but that are not cached yet get a summary created here,
            // while cached rules it no longer lists keep their last values.
            foreach (string ruleName in profilerServerAPI.AvailableRuleProfiles())
            {
                ProfilerRuleSummary summary = GetProfilerRuleSummary(ruleName);
                summary.TotalElapsedTicks = profilerServerAPI.TotalElapsedTicks(ruleName);
                summary.CallCount = profilerServerAPI.CallCount(ruleName);
                summary.CompilationTimeTicks = profilerServerAPI.CompilationTime(ruleName);
            }
        }

        public static string RuleSummaryString()
        {
            // An empty cache yields an empty string, not null.
            if (RuleSummaries.Count == 0)
            {
                return "";
            }
            StringBuilder outputLines = new StringBuilder();

            // Writes one line per rule, for example "RuleA: " followed by that summary's ToString,
            // in dictionary enumeration order.
            foreach (string ruleName in RuleSummaries.Keys)
            {
                RuleSummaries.TryGetValue(ruleName, out ProfilerRuleSummary s);
                outputLines.Append(ruleName);
                outputLines.Append(": ");
                outputLines.AppendLine(s.ToString());
            }

            return outputLines.ToString();
        }
    }
}
