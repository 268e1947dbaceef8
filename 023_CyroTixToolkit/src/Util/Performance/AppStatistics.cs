using System;
using System.Collections.Concurrent;

namespace CyroTix.Toolkit.Util.Performance
{
	/// <summary>
	/// Application-wide performance figures: the <see cref="AppCounter"/> values and the rule the current thread runs.
	/// </summary>
	public static class AppStatistics
	{
		private static readonly ConcurrentDictionary<AppCounter, long> Counters = new ConcurrentDictionary<AppCounter, long>();

		[ThreadStatic]
		private static string _currentRule;

		[ThreadStatic]
		private static string _clientRule;

		/// <summary>
		/// When the application was loaded.
		/// </summary>
		public static DateTime ApplicationLoadedDateTime { get; } = DateTime.Now;

		/// <summary>
		/// The rule the current thread executes (sent along with server calls).
		/// </summary>
		public static string CurrentRule
		{
			get { return _currentRule; }
			set { _currentRule = value; }
		}

		/// <summary>
		/// On the server: the client rule that caused the call the current thread handles.
		/// </summary>
		public static string ClientRule
		{
			get { return _clientRule; }
			set { _clientRule = value; }
		}

		/// <summary>
		/// Adds the amount to the counter.
		/// </summary>
		public static void Book(AppCounter counter, long amount)
		{
			if (counter == AppCounter.None)
				return;
			Counters.AddOrUpdate(counter, amount, (_, v) => v + amount);
		}

		/// <summary>
		/// Adds one to the counter.
		/// </summary>
		public static void Increment(AppCounter counter)
		{
			Book(counter, 1);
		}

		/// <summary>
		/// Current value of the counter.
		/// </summary>
		public static long Get(AppCounter counter)
		{
			long value;
			return Counters.TryGetValue(counter, out value) ? value : 0;
		}

		/// <summary>
		/// Current value of the counter with the name; 0 for an unknown name.
		/// </summary>
		public static long GetLong(string name)
		{
			AppCounter counter;
			return Enum.TryParse(name, out counter) ? Get(counter) : 0;
		}

		/// <summary>
		/// Books a server call: waiting time, one call, bytes sent and received.
		/// </summary>
		public static void AddRemoteCall(string method, long elapsedTicks, long bytesSent, long bytesReceived)
		{
			Book(AppCounter.WaitForServerTime, elapsedTicks);
			Increment(AppCounter.WaitForServerCounter);
			Book(AppCounter.BytesSend, bytesSent);
			Book(AppCounter.BytesRecv, bytesReceived);
		}

		/// <summary>
		/// Books the loading of state tables: time and number loaded.
		/// </summary>
		public static void AddStateTableRetrieveCount(long elapsedTicks, int count)
		{
			Book(AppCounter.StateTableRetrieveTime, elapsedTicks);
			Book(AppCounter.StateTableRetrieveCount, count);
		}
	}
}
