/*
 * Outcome of a call, holding an exception and a return value; CacheInvoke treats a non-null
 * Exception as failure and skips caching.
 */
using System;

namespace CyroTix.Server.Network.Lib.Callable
{
	public class MethodReturnValue
	{
		public MethodReturnValue(Exception exception, object returnValue)
		{
			Exception = exception;
			ReturnValue = returnValue;
		}

		public object ReturnValue { get; set; }
		public Exception Exception { get; set; }

		public int OutArgCount { get; set; }

		public object[] OutArgs { get; set; }
	}
}
