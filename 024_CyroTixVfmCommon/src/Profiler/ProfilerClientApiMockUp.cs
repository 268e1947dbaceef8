/*
 * Implements IProfilerClientApi by forwarding ProfilerEnabled by name, with its flag as the single
 * argument, to the proxy's FakeInvoke.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Vfm.Common.Profiler
{
    public class ProfilerClientApiMockUp : IProfilerClientApi
    {
        private readonly IProxy _proxy;

        public ProfilerClientApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ProfilerEnabled(bool enable)
        {
            _proxy.FakeInvoke("ProfilerEnabled", new object[] { enable });
        }
    }
}
