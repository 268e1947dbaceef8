/*
 * Keeps a stack of stop flags, one per level. Push opens a level set to false, the property reads
 * or replaces only the top flag, and Pop returns it.
 */
using System.Collections.Generic;

namespace CyroTix.AppStack.Util
{
	[System.Serializable]
	public class PackageProgressionStopper
	{
		private readonly Stack<bool> _progressionStopperStack = new Stack<bool>();

		public bool StopPackageProgression
		{
			get => ProgressionStopperStack.Count > 0 && ProgressionStopperStack.Peek();
			set
			{
				// With no level open, setting is ignored and reading yields false.
				if (ProgressionStopperStack.Count == 0)
				{
					return;
				}

				ProgressionStopperStack.Pop();
				ProgressionStopperStack.Push(value);
			}
		}

		public Stack<bool> ProgressionStopperStack => _progressionStopperStack;

		public void Push()
		{
			ProgressionStopperStack.Push(false);
		}

		public bool Pop()
		{
			return ProgressionStopperStack.Pop();
		}
	}
}
