/*
 * Records call counts and elapsed ticks for each rule and each brick, then reads them back by rule
 * and brick name. Statistics can be reset, the profiled rules and their bricks listed, and
 * profiling switched on or off.
 */
namespace ZalroNor.ServerAPI.Profiler
{
    public interface IProfilerServerApi
    {
        /// <summary>
        /// Only rule updates carry compilation time and call site; brick updates carry an optional
        /// remark instead.
        /// </summary>
        void UpdateRuleCallStatistics(string ruleName, long callCount, long totalElapsedTicks, long compilationTime = 0, string callSite = null);
        void UpdateBrickExecutionStatistics(string ruleName, string brickName, long callCount, long totalElapsedTicks, string remarks = null);
        void ResetStatistics();
        long CallCount(string ruleName, string brickName = null);
        long TotalElapsedTicks(string ruleName, string brickName = null);
        long CompilationTime(string ruleName);
        string Remark(string ruleName, string brickName);

        string[] AvailableRuleProfiles();
        string[] AvailableBrickProfiles(string ruleName);
        
        bool ProfilerEnabled();
        void EnableProfiler(bool enable);
    }
}
