/*
 * A serializable (int, int?, bool) tuple with a web-client sync flag that
 * ResetSyncWithWebClientFlag clears. The parameterless constructor gives (0, 0, false). HashCode
 * XORs the three items' hash codes, and a null Item2 adds 0 because an empty Nullable hashes to 0.
 */
using System;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Util.IChangedHelper
{
	[Serializable]
	public class RuleAllocationWrapper : Tuple<int, int?, bool>, ISyncWithWebClient
	{
		public RuleAllocationWrapper() : base(0, 0, false) {}

		public RuleAllocationWrapper(int item1, int? item2, bool item3) : base(item1, item2, item3) {}

		public RuleAllocationWrapper(Tuple<int, int?, bool> compound) : base(compound.Item1, compound.Item2, compound.Item3) {}

		private bool _syncWithWebClient = false;

		public void ResetSyncWithWebClientFlag()
		{
			_syncWithWebClient = false;
		}

		public bool SyncWithWebClient { get { return _syncWithWebClient; } set { _syncWithWebClient = value; } }

		public int HashCode { get { return Item1.GetHashCode() ^ Item2.GetHashCode() ^ Item3.GetHashCode(); } }
	}
}
