using System.Threading;

namespace ZalroNor.Profiler
{
    /// <summary>
    /// Call count and measured Stopwatch ticks of one ExecutionUnit.
    /// </summary>
    public class ExecutionUnitStatistics
    {
        private long _callCount;
        private long _totalElapsedTicks;

        public long CallCount => Interlocked.Read(ref _callCount);

        /// <summary>
        /// Sum of the Stopwatch ticks added by AddMeasuredTickCount.
        /// </summary>
        public long TotalElapsedTicks => Interlocked.Read(ref _totalElapsedTicks);

        public void IncrementCallCount()
        {
            Interlocked.Increment(ref _callCount);
        }

        public void AddMeasuredTickCount(long ticks)
        {
            Interlocked.Add(ref _totalElapsedTicks, ticks);
        }
    }
}
