using System;
using System.Diagnostics;
using CyroTix.Framework.Logging;

namespace CyroTix.Toolkit.Util.Performance
{
	/// <summary>
	/// Measures one dispatched call (<c>using (new CallWatch(type, method))</c>) and logs its duration on dispose.
	/// </summary>
	public sealed class CallWatch : IDisposable
	{
		private readonly string _call;
		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

		public CallWatch(string typeName, string methodName)
		{
			_call = typeName + "." + methodName;
		}

		public void Dispose()
		{
			_stopwatch.Stop();
			LogWrapper.Write(_call + ": " + _stopwatch.ElapsedMilliseconds + " ms", LogCategories.Performance);
		}
	}
}
