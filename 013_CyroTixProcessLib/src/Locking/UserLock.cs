/*
 * Holds a lock identified by a type and an identifier. Equality and hashing both use one combined
 * string built in the constructor.
 */
using System;
using System.Xml.Serialization;

using CyroTix.Framework.Serialization;

namespace CyroTix.Process.Lib.Locking
{
	[Serializable]
	public sealed class UserLock
	{
		public LockType LockType { get; private set; }

		public string Identifier { get; private set; }

		private readonly string _lockValue;

		public UserLock(LockType type, string identifier)
		{
			LockType = type;
			Identifier = identifier;
			// A null identifier and an empty one both give "<type>_", so such locks compare equal.
			_lockValue = LockType + "_" + Identifier;
		}

		public override bool Equals(object obj)
		{
			var thatLock = obj as UserLock;
			return thatLock != null
				? _lockValue.Equals(thatLock._lockValue)
				: base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return _lockValue.GetHashCode();
		}
	}
}
