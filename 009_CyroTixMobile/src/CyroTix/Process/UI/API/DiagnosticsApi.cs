/*
 * Gives scripts diagnostics and logging hooks through a stateless singleton. Each server-status
 * query first checks that the current user holds the global Administrator right. Without it the
 * query returns -1; with it the value comes from the admin API's server status. The logging
 * methods return the message they were given, so a script can wrap a value in a log call and still
 * use that value. Several members are fixed stubs: one throws, some return a constant, and one
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Process.UI.API
{
	public sealed class DiagnosticsApi : IDiagnosticsApiScripting
	{
		public static readonly IDiagnosticsApiScripting Instance = new DiagnosticsApi();

		public object MeasurePerformancePlaceHolderLog(IAppContext env)
		{
			throw new NotImplementedException("NIN");
		}

		/// <summary>
		/// The Stopwatch stops only if the delegate finishes, but the finally block logs the
		/// elapsed time either way, and any exception still propagates. If modificationsTree is not
		/// a Func&lt;object&gt;, nothing runs and a near-zero time is logged. On normal completion
		/// it returns true.
		/// </summary>
		public bool MeasurePerformance(IAppContext env, string message, object modificationsTree)
		{
			var sw = new Stopwatch();
			sw.Start();
			try
			{
				(modificationsTree as Func<object>)?.Invoke();
				sw.Stop();
			}
			finally
			{
				DebugLog.Log(env, LogCategories.Debug, "Performance", message + " took: " + sw.ElapsedMilliseconds + " ms");
			}
			return true;
		}

		public long AppStatisticsLong(IAppContext env, string name)
		{
			return AppStatistics.GetLong(name);
		}

		public bool IsWebClient(IAppContext env)
		{
			return false;
		}

		public object ThrowException(IAppContext env, string msg)
		{
			throw new ArgumentException(msg);
		}

		public int ServerSessionCount(IAppContext env)
		{
			// Every Server* query repeats this pattern. A non-administrator gets -1, so callers
			// can't tell an access refusal from a real value by type alone.
			return RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.Administrator)
				? CallableFactory.Call<IAdminApi>().ServerStatus().ChangeRangeSessionCount
				: -1;
		}

		public int ServerUserCount(IAppContext env)
		{
			return RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.Administrator)
				? CallableFactory.Call<IAdminApi>().ServerStatus().ChannelCount
				: -1;
		}

		public long ServerMemoryUsage(IAppContext env)
		{
			return RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.Administrator)
				? CallableFactory.Call<IAdminApi>().ServerStatus().PrivateMemorySize64
				: -1;
		}

		public int ServerThreadCount(IAppContext env)
		{
			return RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.Administrator)
				? CallableFactory.Call<IAdminApi>().ServerStatus().ThreadCount
				: -1;
		}

		public string ServerDebugMessage(IAppContext env, string msg)
		{
			return msg;
		}

		public long MemoryUsage(IAppContext env)
		{
			// Passing true to GC.GetTotalMemory forces a garbage collection before reading, so
			// this call can pause the process.
			return RightsSettings.GetRightSettings().CheckGlobalRight(GlobalRights.Administrator)
				? GC.GetTotalMemory(true)
				: -1;
		}

		public object Break(IAppContext env)
		{
			return null;
		}

		public object DebugLogInfo(IAppContext env, string message)
		{
			// The message is passed as the argument to a "{0}" template, and the method name
			// becomes the log source.
			DebugLog.Log(env, LogCategories.Debug, nameof(DebugLogInfo), "{0}", message);
			return message;
		}

		public object DebugLogWarning(IAppContext env, string message)
		{
			DebugLog.Log(env, LogCategories.Warning, nameof(DebugLogWarning), "{0}", message);
			return message;
		}

		public object DebugLogError(IAppContext env, string message)
		{
			DebugLog.Log(env, LogCategories.Error, nameof(DebugLogError), "{0}", message);
			return message;
		}

		public object LogInfo(IAppContext env, string message)
		{
			// LogInfo writes under the Debug category, not Info.
			LogWrapper.Write(message, LogCategories.Debug);
			return message;
		}

		public object LogWarning(IAppContext env, string message)
		{
			LogWrapper.Write(message, LogCategories.Warning);
			return message;
		}

		public object LogError(IAppContext env, string message)
		{
			LogWrapper.Write(message, LogCategories.Error);
			return message;
		}

		public bool IsOnServer(IAppContext env)
		{
			// True only when CallableFactory reports that this process is not a client.
			return CallableFactory.IsClient == false;
		}

		public IList<string> TriggerList(IAppContext env)
		{
			return new List<string>();
		}

		public bool IsClientTrigger(IAppContext env, string rule)
		{
			return true;
		}
	}
}
