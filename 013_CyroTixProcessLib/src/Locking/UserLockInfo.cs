/*
 * Records which user holds a lock and when it was taken. The parameterless constructor leaves User
 * null and LockTime at DateTime's default.
 */
using System;
using System.Xml.Serialization;

using CyroTix.Framework.Serialization;

namespace CyroTix.Process.Lib.Locking
{
	[LanronoSerializable]
	public sealed class UserLockInfo
	{
		public string User { get; private set; }

		public DateTime LockTime { get; private set; }

		public UserLockInfo()
		{}

		public UserLockInfo(string user, DateTime lockTime)
		{
			User = user;
			LockTime = lockTime;
		}
	}
}
