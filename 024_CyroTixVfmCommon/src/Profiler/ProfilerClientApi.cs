/*
 * Handles the profiler on/off switch. The optional static ProfilerEnabledEvent subscriber is
 * notified first, and the new state is then stored in ProfilerRunning.
 */
namespace CyroTix.Vfm.Common.Profiler
{
    public class ProfilerClientApi : IProfilerClientApi
    {
        public delegate void ProfilerEnabledDelegate(bool enabled);
        public static ProfilerEnabledDelegate ProfilerEnabledEvent;
        /// <summary>
        /// Saves the current state of the profiler
        /// </summary>
        public static bool ProfilerRunning { get; set; }

        public void ProfilerEnabled(bool enable)
        {
            if (ProfilerEnabledEvent != null)
                ProfilerEnabledEvent.Invoke(enable);

            ProfilerRunning = enable;
        }
    }
}
