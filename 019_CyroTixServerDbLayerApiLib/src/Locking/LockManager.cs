/*
 * Keeps a process-wide table of record locks. Each lock carries a priority, a change range and the
 * owning session's secret. Two reverse indexes, one by session secret and one by change range, let
 * all locks of one session or change range be found and dropped together. Every read and write of
 * the three dictionaries happens under _listLock, and nested calls such as TransferLock into
 * RemoveLock and AcquireLock re-enter the same monitor. AcquireLock grants, refuses or takes over
 * a lock according to priority. RemoveLock is the single-record path that keeps all three
 * structures consistent. Locks of a session are cleared when its security token is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Locking;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Server.DbLayer.Api.Lib.Locking
{
	public class LockManager
    {
        #region Static Fields and Constants

		//	Singletons
        private static readonly object InstanceLock = new object();
        /// <summary>
        /// Created on the first access to Instance and never replaced afterwards.
        /// </summary>
        private static LockManager _instance;
        #endregion Static Fields and Constants


		#region Private Fields

        private readonly object _listLock = new object();

        /// <summary>
        /// Primary map from each locked record to its single current lock.
        /// </summary>
        private readonly Dictionary<StateTableKey, LockResult>      _lockList = new Dictionary<StateTableKey, LockResult>();
		/// <summary>
		/// Keyed by session secret. An empty set is removed rather than kept.
		/// </summary>
		private readonly Dictionary<Guid, HashSet<StateTableKey>>   _lockListBySecurityToken = new Dictionary<Guid, HashSet<StateTableKey>>();
		/// <summary>
		/// Keyed by change range id. TransferLock and ReleaseLockForChangeRange use it to find
		/// every record of a range.
		/// </summary>
		private readonly Dictionary<Guid, HashSet<StateTableKey>>   _lockListByChangeRange = new Dictionary<Guid, HashSet<StateTableKey>>();

		#endregion Private Fields

		public LockManager()
        {
            // Construction in a client process throws, so a LockManager can only be created when
            // CallableFactory.IsClient is false.
            if (CallableFactory.IsClient)
                throw new ArgumentException("LockManager may only exist within the lanrono Server");
            // When a security token is removed, every lock still recorded for that session is
            // released through ClearLockListFor.
            SecurityTokenManager.OnTokenRemoved += (authenticator, token) =>
            {
                ClearLockListFor(token);
            };
        }

        #region Public Properties

        /// <summary>
        /// LOCKING: LockManager Singleton
        /// </summary>
        public static LockManager Instance
        {
            get
            {
                // Creation happens under InstanceLock, so concurrent first calls build only one
                // instance.
                lock (InstanceLock)
                    return _instance ?? (_instance = new LockManager());
            }
        }
        #endregion Public Properties

		#region Public Methods 

		public bool AlreadyLocked(Guid changeRangeGuid, StateTableKey key)
        {
            return AlreadyLocked(changeRangeGuid, key, out LockResult existingLock);
        }

		/// <summary>
		/// True only when the existing lock belongs to the given change range; a lock held by
		/// another change range returns false but is still passed out. Reads _lockList under
		/// _listLock.
		/// </summary>
		public bool AlreadyLocked(Guid changeRangeGuid, StateTableKey key, out LockResult existingLock)
        {
            lock (_listLock)
                _lockList.TryGetValue(key, out existingLock);
            if (existingLock != null && existingLock.ChangeRangeUniqueId == changeRangeGuid)
                return true;
            return false;
        }

        /// <summary>
        /// A null result means the calling session now holds the lock, or already held it in this
        /// change range. A non-null result is the blocking lock held elsewhere.
        /// </summary>
        public LockResult AcquireLock(Guid lockChangeRange, StateTableKey recordToLock, LockPriority lockPriority)
		{
			// The owner is taken from the current thread's token, so the lock belongs to whoever
			// runs this call, including when it runs from TransferLock.
			var securityTokenGuid = SecurityToken.FromThread().Secret;

			lock (_listLock)
			{
				if (_lockList.TryGetValue(recordToLock, out var existingLock))
				{
                    // Case: record is already claimed by this session and CR
					if ( existingLock.SessionUniqueId == securityTokenGuid
						&& existingLock.ChangeRangeUniqueId == lockChangeRange)
					{
						// Re-locking by the same session and change range changes nothing and
						// reports success.
						return null;
					}
					// Case: CR with higher/equal priority
					if ((int)existingLock.LockPriority >= (int)lockPriority)
					{
						// An existing lock whose priority value is equal to or above the request
						// wins. For example, an equal-priority request from another change range,
						// or from the same session in a different range, gets the existing lock
						// back.
						return existingLock;
					}
					// Case: CR with lower priority
                    RemoveLock(recordToLock);
                    // The lower-priority lock has just been taken out of all three structures by
                    // RemoveLock, so the record is reassigned below as if free.
                    LockLogWrapper.Write
                    (
                        $"lock removed on record with TblNo: {recordToLock.DefDbTableNo} and UniqueId: {recordToLock.UniqueId}. ChangeRange Id: {lockChangeRange}"
                    );
				}
				// Case: no CR claims record 
				_lockList[recordToLock] = new LockResult(lockPriority, lockChangeRange, securityTokenGuid, SecurityToken.FromThread().UserId , DateTime.Now);

				// Registers the record in the session index and then in the change range index,
				// creating each set on its first lock.
				if (!_lockListBySecurityToken.TryGetValue(securityTokenGuid, out var securityTokenValues))
				{
					securityTokenValues = new HashSet<StateTableKey>();
					_lockListBySecurityToken[securityTokenGuid] = securityTokenValues;
				}

				if (!securityTokenValues.Contains(recordToLock))
				{
					securityTokenValues.Add(recordToLock);
				}

				if (!_lockListByChangeRange.TryGetValue(lockChangeRange, out var changeRangeValues))
				{
					changeRangeValues = new HashSet<StateTableKey>();
					_lockListByChangeRange[lockChangeRange] = changeRangeValues;
				}

				if (!changeRangeValues.Contains(recordToLock))
				{
					changeRangeValues.Add(recordToLock);
				}

                return null;
			}
		}

        public bool ReleaseLock(StateTableKey key)
        {
            // Returns false when the record was not locked. It does not check which session or
            // change range owns the lock.
            return RemoveLock(key);
        }

        /// <summary>
        /// LOCKING: TransferLock
        /// releases all locks of the old CR and acquires them again for the new CR with print priority.
        /// </summary>
        public void TransferLock(Guid crOld, Guid crNew)
        {
            // Because the monitor is reentrant, the whole transfer happens inside one hold of
            // _listLock and is atomic to other threads.
            lock (_listLock)
            {
                if (!_lockListByChangeRange.ContainsKey(crOld))
                    return;

                // ToArray copies the keys because RemoveLock shrinks the set and drops it once it
                // is empty. Each record is free after RemoveLock, so AcquireLock takes its no-lock
                // path, and the new lock belongs to the calling thread's session.
                foreach (var key in _lockListByChangeRange[crOld].ToArray())
                {
                    RemoveLock(key);
                    AcquireLock(crNew, key, LockPriority.Print);
                }
            }
        }

        /// <summary>
        /// LOCKING: Release all Locks associated with the current ChangeRange. 
        /// </summary>
        public void ReleaseLockForChangeRange(Guid crId)
		{
			// Each record is removed from the index of the session that holds it; empty session
			// sets are removed.
			var securityToken = SecurityToken.FromThread();

			lock (_listLock)
			{
				var securityTokenGuid = securityToken.Secret;

				if (!_lockListByChangeRange.ContainsKey(crId))
					return;

				// The set is not modified during the loop because records leave _lockList and the
				// session index directly rather than through RemoveLock. The whole change range
				// entry is dropped after the loop.
				foreach (var record in _lockListByChangeRange[crId])
				{
					// If the record has no entry in _lockList, the caller's own session is assumed
					// to be its owner.
					var ownerGuid = _lockList.TryGetValue(record, out var recordLock) ? recordLock.SessionUniqueId : securityTokenGuid;
					_lockList.Remove(record);
                    LockLogWrapper.Write($"all locks removed for ChangeRange Id: {crId}");

					if (_lockListBySecurityToken.TryGetValue(ownerGuid, out var ownerSet))
					{
						ownerSet.Remove(record);
						if (ownerSet.Count == 0)
							_lockListBySecurityToken.Remove(ownerGuid);
					}
				}

				if (_lockListBySecurityToken.ContainsKey(securityTokenGuid)
					&& _lockListBySecurityToken[securityTokenGuid].Count == 0)
				{
					_lockListBySecurityToken.Remove(securityTokenGuid);
				}

				_lockListByChangeRange.Remove(crId);
			}
		}

        /// <summary>
        /// LOCKING: Private helper method for removing a single "recordToRemove" from all lock data structures.
        /// </summary>
        private bool RemoveLock(StateTableKey recordToRemove)
		{
			lock (_listLock)
			{
				// An unlocked record returns false and leaves both indexes untouched.
				if (!_lockList.ContainsKey(recordToRemove))
					return false;

				var lockResult = _lockList[recordToRemove];
				_lockList.Remove(recordToRemove);

				// A session or change range set emptied by this removal is dropped, so neither
				// index keeps empty sets.
				if (_lockListBySecurityToken.TryGetValue(lockResult.SessionUniqueId, out var securityGuidSet))
				{
					securityGuidSet.Remove(recordToRemove);

					if (securityGuidSet.Count == 0)
						_lockListBySecurityToken.Remove(lockResult.SessionUniqueId);
				}

				if (_lockListByChangeRange.TryGetValue(lockResult.ChangeRangeUniqueId, out var changeRangeSet))
				{
					changeRangeSet.Remove(recordToRemove);

					if (changeRangeSet.Count == 0)
						_lockListByChangeRange.Remove(lockResult.ChangeRangeUniqueId);
				}

				return true;
			}
		}

        public void ClearLockListFor(SecurityToken securityToken)
		{
			lock (_listLock)
			{
				if (!_lockListBySecurityToken.TryGetValue(securityToken.Secret, out var keys))
					return;

				// The keys are copied because each RemoveLock removes from this set and may remove
				// the set from the index.
				foreach (var key in new HashSet<StateTableKey>(keys))
				{
					RemoveLock(key);
				}
			}
		}

		public ChangeRangeLockInfo[] GetAllLocksByChangeRange()
		{
			lock (_listLock)
			{
				// The sets are copied into arrays under the lock, so later lock changes do not
				// alter the returned data.
				return _lockListByChangeRange.Select(x => new ChangeRangeLockInfo
				{
					ChangeRangeId = x.Key,
					LockedRecords = x.Value.ToArray()
				})
				.ToArray();
			}
		}

		public Tuple<Guid, StateTableKey[]>[] GetAllLocksBySecurityToken()
		{
			lock (_listLock)
			{
				return _lockListBySecurityToken.Select(x =>
						new Tuple<Guid, StateTableKey[]>(x.Key, x.Value.ToArray())
				)
				.ToArray();
			}
		}

		public Tuple<StateTableKey, LockResult>[] GetAllLocks()
		{
			lock (_listLock)
			{
				return _lockList.Select(x => new Tuple<StateTableKey, LockResult>(x.Key, x.Value)).ToArray();
			}
		}

        /// <summary>
        /// Returns a copy taken under _listLock, and null when the calling session holds no locks.
        /// </summary>
        public HashSet<StateTableKey> GetUserLockList()
        {
            lock (_listLock)
            {
                _lockListBySecurityToken.TryGetValue(SecurityToken.FromThread().Secret, out var result);
                return result == null ? null : new HashSet<StateTableKey>(result);
            }
        }

		#endregion Public Methods 
	}
}
