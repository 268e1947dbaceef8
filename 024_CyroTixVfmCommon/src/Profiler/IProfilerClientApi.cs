namespace CyroTix.Vfm.Common.Profiler
{
    /// <summary>
    /// The client side of the profiler: the server tells it whether profiling runs
    /// (call table entry "CyroTix.Vfm.Common.Profiler.IProfilerClientApi", call "ProfilerEnabled").
    /// </summary>
    public interface IProfilerClientApi
    {
        void ProfilerEnabled(bool enable);
    }
}
