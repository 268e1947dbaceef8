using System;
using System.Diagnostics;
using CyroTix.Framework.Logging;

namespace CyroTix.Toolkit.Util.Performance
{
	/// <summary>
	/// Measures the time of a block (<c>using (new AppWatch(...))</c>): on dispose the elapsed ticks are added to the time
	/// counter and the count counter goes up by one; with a message, the message and the elapsed milliseconds are logged.
	/// </summary>
	public sealed class AppWatch : IDisposable
	{
		private readonly AppCounter _timeCounter;
		private readonly AppCounter _countCounter;
		private readonly string _message;
		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
		private bool _disposed;

		/// <summary>
		/// Starts the measurement.
		/// </summary>
		/// <param name="timeCounter">counter the elapsed ticks are added to</param>
		/// <param name="countCounter">counter of the measurements</param>
		/// <param name="message">logged with the elapsed time when given</param>
		public AppWatch(AppCounter timeCounter, AppCounter countCounter, string message = null)
		{
			_timeCounter = timeCounter;
			_countCounter = countCounter;
			_message = message;
		}

		/// <summary>
		/// Ticks elapsed since the start.
		/// </summary>
		public long ElapsedTicks => _stopwatch.ElapsedTicks;

		/// <summary>
		/// Ends the measurement and books it (once).
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_stopwatch.Stop();

			AppStatistics.Book(_timeCounter, _stopwatch.ElapsedTicks);
			AppStatistics.Increment(_countCounter);

			if (_message != null)
				LogWrapper.Write(_message + _stopwatch.ElapsedMilliseconds + " ms", LogCategories.Performance);
		}
	}
}
