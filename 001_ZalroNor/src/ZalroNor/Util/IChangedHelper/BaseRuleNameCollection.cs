/*
 * A serializable list of rule names with a web-client sync flag that callers set and
 * ResetSyncWithWebClientFlag clears. HashCode XORs the names' hash codes, so order does not
 * matter, a name present twice cancels out, and an empty list gives 0.
 */
using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Util.IChangedHelper
{
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
	public class BaseRuleNameCollection : List<string>, ISyncWithWebClient
	{
		public BaseRuleNameCollection(IEnumerable<string> collection) : base(collection) { }

		private bool _syncWithWebClient = false;

		public void ResetSyncWithWebClientFlag()
		{
			_syncWithWebClient = false;
		}

		public bool SyncWithWebClient { get { return _syncWithWebClient; } set { _syncWithWebClient = value; } }

		public int HashCode
		{
			get
			{
				var retVar = 0;
				foreach (var s in this)
				{
					retVar = retVar ^ s.GetHashCode();
				}
				return retVar;
			}
		}
	}
}
