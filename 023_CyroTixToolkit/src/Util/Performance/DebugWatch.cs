using System;
using System.Diagnostics;
using CyroTix.Framework.Logging;

namespace CyroTix.Toolkit.Util.Performance
{
	/// <summary>
	/// Times a block (<c>using (new DebugWatch("..."))</c>) and logs the message with the elapsed milliseconds when disposed.
	/// </summary>
	public sealed class DebugWatch : IDisposable
	{
		private readonly string _message;
		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
		private bool _disposed;

		/// <summary>
		/// Starts the measurement.
		/// </summary>
		/// <param name="message">what is timed</param>
		public DebugWatch(string message)
		{
			_message = message;
		}

		/// <summary>
		/// Logs the message and the elapsed time (once).
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_stopwatch.Stop();
			LogWrapper.Write(_message + " took: " + _stopwatch.ElapsedMilliseconds + " ms", LogCategories.Performance);
		}
	}
}
