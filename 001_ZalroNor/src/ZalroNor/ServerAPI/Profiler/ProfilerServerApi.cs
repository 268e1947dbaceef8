/*
 * Exposes profiling statistics kept in the process-wide ServerProfilerStatistics instance. Update
 * calls record rule and brick figures. Query calls read counts, ticks, compile times and remarks
 * back by rule and brick name. EnableProfiler switches profiling; a real change is also pushed to
 * the client API, mirrored in ProfilerClientApi.ProfilerRunning, and followed by clearing the
 * runtime cache. ProfilerServerApiMockUp implements the same interface by forwarding through an
 * IProxy.
 */
using ZalroNor.Profiler;
using ZalroNor.ServerAPI;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.RemoteTable;
using CyroTix.Vfm.Common.Profiler;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Framework.Unity;


namespace ZalroNor.ServerAPI.Profiler
{
	/// <inheritdoc/>
	public class ProfilerServerApi : IProfilerServerApi
	{
        /// <inheritdoc/>
		public void UpdateRuleCallStatistics(string ruleName, long callCount, long totalElapsedTicks, long compilationTime = 0,
            string callSite = null)
		{
			// When omitted, compilationTime and callSite default to 0 and null.
			ZalroNor.Profiler.ServerProfilerStatistics.Instance().UpdateRuleSummary(ruleName, callCount, totalElapsedTicks, compilationTime, callSite);
		}

            /// <inheritdoc/>
		public void UpdateBrickExecutionStatistics(string ruleName, string brickName, long callCount, long totalElapsedTicks,
            string remarks = null)
		{
			// Brick figures are recorded under their rule name, with an optional remark that
			// Remark reads back.
			ZalroNor.Profiler.ServerProfilerStatistics.Instance().UpdateBrickSummary(ruleName, brickName, callCount, totalElapsedTicks, remarks);
		}
       
		/// <inheritdoc/>
		public void ResetStatistics() 
		{
			ZalroNor.Profiler.ServerProfilerStatistics.Instance().Reset();
		}

                /// <inheritdoc/>
		public string[] AvailableRuleProfiles()
		{
			return ZalroNor.Profiler.ServerProfilerStatistics.Instance().AvailableRuleSummaries();
		}

		/// <inheritdoc/>
		public string[] AvailableBrickProfiles(string ruleName)
		{
			return ZalroNor.Profiler.ServerProfilerStatistics.Instance().AvailableBrickSummaries(ruleName);
		}

		   /// <inheritdoc/>
		public long CallCount(string ruleName, string brickName = null)
		{			
			if(brickName != null)
			{
				// A non-null brick name selects the brick summary, and null selects the rule
				// summary. For example, CallCount("R1") reads rule R1, while CallCount("R1", "B2")
				// reads brick B2 inside R1.
				return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerBrickSummary(ruleName, brickName).CallCount;
			}
			else
			{
				return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerRuleSummary(ruleName).CallCount;
			}
		}

		   /// <inheritdoc/>
		public long TotalElapsedTicks(string ruleName, string brickName = null)
		{
			if (brickName != null)
			{
				// The same choice as in CallCount applies: a brick name selects the brick
				// summary's ticks, and null selects the rule's ticks.
				return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerBrickSummary(ruleName, brickName).TotalElapsedTicks;
			}
			else
			{
				return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerRuleSummary(ruleName).TotalElapsedTicks;
			}
		}

		/// <inheritdoc/>
		public long CompilationTime(string ruleName)
		{
			// Compilation time is kept per rule only, so no brick name is taken.
			return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerRuleSummary(ruleName).CompilationTimeTicks;
		}

		   /// <inheritdoc/>
		public string Remark(string ruleName, string brickName)
		{
			// A null rule or brick name returns null before any summary lookup.
			if (ruleName == null || brickName == null)
				return null;
			return ZalroNor.Profiler.ServerProfilerStatistics.Instance().GetProfilerBrickSummary(ruleName, brickName).Remark;
		}

		  /// <inheritdoc/>
		public bool ProfilerEnabled()
        {
			return ZalroNor.Profiler.ServerProfilerStatistics.Instance().IsProfilingActive;
		}

		/// <inheritdoc/>
		public void EnableProfiler(bool enable)
		{
			var profilerServerStatistics = ZalroNor.Profiler.ServerProfilerStatistics.Instance();
			// Only a real change acts. Setting the current value again skips the client
			// notification and the cache clearing.
			if (profilerServerStatistics.IsProfilingActive != enable)
			{
				ZalroNor.Profiler.ServerProfilerStatistics.Instance().IsProfilingActive = enable;

				// The flag is already set at this point, so the value read back from
				// profilerServerStatistics and sent to the client is the new one.
				var manager = AppCommunicationClientWrapper.GetCaller<IProfilerClientApi>();
				manager.ProfilerEnabled(profilerServerStatistics.IsProfilingActive);
				ProfilerClientApi.ProfilerRunning = profilerServerStatistics.IsProfilingActive;

				// The default runtime's cache is cleared on every toggle, in both directions,
				// after both flags agree.
				AppRuntimeFactory.Instance().ClearCache(true);
			}
		}
	}

	/// <summary>
	/// Each call becomes a FakeInvoke with the method name and its arguments, and the long, bool
	/// and array results are cast back from the returned object.
	/// </summary>
	public class ProfilerServerApiMockUp : IProfilerServerApi
	{
        private IProxy _proxy;
        public ProfilerServerApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void UpdateRuleCallStatistics(string ruleName, long callCount, long totalElapsedTicks, long compilationTime, string callSite)
        {
            _proxy.FakeInvoke(nameof(UpdateRuleCallStatistics), ruleName, callCount, totalElapsedTicks, compilationTime, callSite);
        }

        public void UpdateBrickExecutionStatistics(string ruleName, string brickName, long callCount, long totalElapsedTicks, string remarks)
        {
            _proxy.FakeInvoke(nameof(UpdateBrickExecutionStatistics), ruleName, brickName, callCount, totalElapsedTicks, remarks);
        }

        public void ResetStatistics()
        {
            _proxy.FakeInvoke(nameof(ResetStatistics));
        }

        public long CallCount(string ruleName, string brickName)
        {
            return (long)_proxy.FakeInvoke(nameof(CallCount), ruleName, brickName);
        }

        public long TotalElapsedTicks(string ruleName, string brickName)
        {
            return (long)_proxy.FakeInvoke(nameof(TotalElapsedTicks), ruleName, brickName);
        }

        public long CompilationTime(string ruleName)
        {
            return (long)_proxy.FakeInvoke(nameof(CompilationTime), ruleName);
        }

        public string Remark(string ruleName, string brickName)
        {
            return (string)_proxy.FakeInvoke(nameof(Remark), ruleName, brickName);
        }

        public string[] AvailableRuleProfiles()
        {
            return (string[])_proxy.FakeInvoke(nameof(AvailableRuleProfiles));
        }

        public string[] AvailableBrickProfiles(string ruleName)
        {
            return (string[])_proxy.FakeInvoke(nameof(AvailableBrickProfiles), ruleName);
        }

        public bool ProfilerEnabled()
        {
            return (bool)_proxy.FakeInvoke(nameof(ProfilerEnabled));
        }

        public void EnableProfiler(bool enable)
        {
            _proxy.FakeInvoke(nameof(EnableProfiler), enable);
        }
	}
}
