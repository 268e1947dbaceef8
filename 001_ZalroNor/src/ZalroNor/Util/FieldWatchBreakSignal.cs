/*
 * Serializable holder for one settable boolean, FieldWatchBreakpointReached.
 */
using System;
using System.Xml.Serialization;

namespace ZalroNor.Util
{
	[Serializable]
	public class FieldWatchBreakSignal
	{
		public bool FieldWatchBreakpointReached { get; set; }
	}
}
