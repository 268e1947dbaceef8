/*
 * Keeps a change range's pending state consistent as records are moved, committed, flagged with
 * messages, locked and deleted. Two maps keyed by GlobalKey hold that state:
 * ModifiedRecordsCollection.ModificationContainers for changed or created records and
 * _deletionContainers for records being or already deleted, with UTransCache updated alongside. A
 * record leaves the modification map when it enters deletion. MoveToDeletings marks it Deleting
 * after locking it and removing its DMS links, and MoveToDeletions later marks it Deletion.
 * Locking goes through the change-range API, and the returned range is merged back through Insert,
 * as is the result of Move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Locking;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Locking;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
	public abstract partial class ChangeRangeAdapter : IDisposable, ISerializable, IDebugValue, ISyncWithWebClient, IChangeRange, IDeserializationCallback
	{
		/// <summary>
		/// Refuses to run while committing outside a save context. Otherwise it delegates to
		/// InternalMoveTrans and merges the returned payload into this range through Insert
		/// whatever the result was, so partial changes are kept even when the method returns false.
		/// </summary>
		public virtual bool Move(StateTableTransReader trans, StateTableObjCatReader newParent, IApiSession session, RestrictionSet restrictionOptions)
		{
			if (IsInCommitting && !IsInSaveContext)
			{
				throw new Exception("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!".T());
			}
			IReaderState<ChangeRangeAdapter> changeRangeAdapter = CallableFactory.Call<IRecordApi>().InternalMoveTrans(this, trans, newParent, session, restrictionOptions);
			Insert(changeRangeAdapter.Payload, session, restrictionOptions);
			return changeRangeAdapter.Result == ApiCallResult.Success;
		}

		/// <summary>
		/// Commits only records whose pending changes touch nothing but plain internal fields. The
		/// first loop collects them and the second commits them, so Commit and RemoveModification
		/// run only after the enumeration of Records has finished.
		/// </summary>
		public virtual void CommitUnmodified(IApiSession session, RestrictionSet restrictionOptions)
		{
			List<StateTableReader> list = new List<StateTableReader>();
			foreach (StateTableReader record in Records)
			{
				GlobalKey key = new GlobalKey(record.Key);
				ChangeContainer container;
				if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out container) && container.Modifications.Count != 0)
				{
					bool onlyInternalFields = true;
					DefDb defDb = record.Key.DefDb();
					foreach (int fId in container.Modifications.Keys)
					{
						Field field = defDb.FieldsFId(fId);
						// A field missing from the definition (null) counts as a real change and
						// stops the check. For example, changes to an internal field plus
						// TimeStamp leave the record uncommitted because TimeStamp is excluded.
						if (!(field != null && field.IsInternal && !field.IsMultiLang && fId != (int)FKenns.TimeStamp && fId != 20005))
						{
							onlyInternalFields = false;
							break;
						}
					}
					if (onlyInternalFields)
					{
						list.Add(record);
					}
				}
			}
			foreach (StateTableReader item in list)
			{
				StateTableReader commitRecord = item;
				// An UTrans record is committed only if its trans counterpart also has a container
				// whose changes are all internal and not TimeStamp. A counterpart without a
				// container skips the record.
				if (item.Type == StateTableType.UTrans)
				{
					StateTableTransReader stateTableTransReader = ((StateTableUTransReader)item).AsTrans(this, session, restrictionOptions);
					if (stateTableTransReader == null)
					{
						throw new Exception("5803#Die Child-Bewegung der Unterbewegung darf nicht null sein!".T());
					}
					GlobalKey transKey = new GlobalKey(stateTableTransReader.Key);
					ChangeContainer transContainer;
					if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(transKey, out transContainer) || transContainer.Modifications.Any((KeyValuePair<int, FieldValueWithBeforeValue> m) => !stateTableTransReader.Key.DefDb().FieldsFId(m.Key).IsInternal || m.Key == (int)FKenns.TimeStamp))
					{
						continue;
					}
				}
				// Commit takes the record by ref and may replace commitRecord, so the modification
				// is removed using the original item.
				Commit(ref commitRecord, session, false, restrictionOptions);
				RemoveModification(item);
			}
		}

		/// <summary>
		/// Merges per-key options into DataOptions. For an existing key, entries are overwritten or
		/// added and the others kept: {a:1,b:2} merged with {b:3,c:4} gives {a:1,b:3,c:4}. A new
		/// key stores a copy of the inner dictionary, not the caller's instance.
		/// </summary>
		public virtual void SetOptions(Dictionary<GlobalKey, Dictionary<string, object>> options)
		{
			using (new AppWatch(AppCounter.DataOptionsSetTime, AppCounter.DataOptionsSetCounter))
			{
				foreach (KeyValuePair<GlobalKey, Dictionary<string, object>> item in options.ToArray())
				{
					if (DataOptions.TryGetValue(item.Key, out var value))
					{
						KeyValuePair<string, object>[] array = item.Value.ToArray();
						for (int i = 0; i < array.Length; i++)
						{
							KeyValuePair<string, object> keyValuePair = array[i];
							value[keyValuePair.Key] = keyValuePair.Value;
						}
					}
					else
					{
						DataOptions.Add(item.Key, item.Value.ToDictionary((KeyValuePair<string, object> k) => k.Key, (KeyValuePair<string, object> k) => k.Value));
					}
				}
			}
		}

		/// <summary>
		/// Builds a debug snapshot. Deleted entries appear only when their record is a
		/// StateTableReader, and mirror transactions are skipped. Link records are reported as
		/// predecessor/successor pairs, where either side may be null. Other records map field id
		/// to a debug view of the value and its before-value.
		/// </summary>
		public IDebugViewModel GetDebugViewModel(object env)
		{
			List<DebugIRecordViewModel> deletedRecords = new List<DebugIRecordViewModel>();
			foreach (DeletionContainer value in _deletionContainers.Values)
			{
				if (value.Record is StateTableReader stateTableReader)
				{
					deletedRecords.Add(stateTableReader.GetSmallDebugViewModel(env));
				}
			}
			List<Tuple<DebugIRecordViewModel, DebugIRecordViewModel>> links = new List<Tuple<DebugIRecordViewModel, DebugIRecordViewModel>>();
			Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>> modifiedRecords = new Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>>();
			foreach (ChangeContainer container in ModifiedRecordsCollection.ModificationContainers.Values)
			{
				if (container.Record.IsMirrorTrans)
				{
					continue;
				}
				if (container.Record is StateTableLinkReader stateTableLinkReader)
				{
					StateTableTransReader predecessor = stateTableLinkReader.GetPredecessor(this, _session);
					StateTableTransReader successor = stateTableLinkReader.GetSuccessor(this, _session);
					links.Add(new Tuple<DebugIRecordViewModel, DebugIRecordViewModel>(predecessor?.GetSmallDebugViewModel(env), successor?.GetSmallDebugViewModel(env)));
					continue;
				}
				Dictionary<int, FieldValueWithBeforeValue> modifications = container.Modifications;
				Func<KeyValuePair<int, FieldValueWithBeforeValue>, int> keySelector = (KeyValuePair<int, FieldValueWithBeforeValue> keyValuePair) => keyValuePair.Key;
				Dictionary<int, DebugFieldValueWithBeforeValueViewModel> debugModifications = modifications.ToDictionary(keySelector, (KeyValuePair<int, FieldValueWithBeforeValue> keyValuePair) => keyValuePair.Value.GetDebugViewModel(env) as DebugFieldValueWithBeforeValueViewModel);
				if (container.Record is StateTableReader modifiedRecord)
				{
					modifiedRecords.Add(modifiedRecord.GetSmallDebugViewModel(env), debugModifications);
				}
			}
			// Unlike the small views above, every record in Records gets its full debug view
			// model.
			List<DebugIRecordViewModel> source = Records.Select((StateTableReader record) => record.GetDebugViewModel(env) as DebugIRecordViewModel).ToList();
			List<object> saveErrors = SaveErrors.Cast<object>().ToList();
			return new DebugChangeRangeViewModel(deletedRecords, HasChanges, GetHasErrorDebug(), GetHasWarningDebug(), links, modifiedRecords, source, saveErrors);
		}

		/// <summary>
		/// Once IsBroken is set, every guarded member throws before touching state.
		/// </summary>
		protected void CheckAccess()
		{
			if (IsBroken)
			{
				throw new AccessViolationException("ChangeRange is broken and cannot be used anymore");
			}
		}

		/// <summary>
		/// Stores one message per field id, and a later message for the same FId replaces the
		/// earlier one. A new container is registered in both ModifiedRecordsCollection and
		/// UTransCache, as other additions here do.
		/// </summary>
		public virtual ChangeContainer AddMessage(StateTableReader record, FieldCheckMessage fieldCheckMessage)
		{
			CheckAccess();
			// Messages for a mirroring transaction are stored under its main side's key, so both
			// sides share one container.
			if (record is StateTableTransReader stateTableTransReader && stateTableTransReader.KeyDefDb.IsMirroringTrans)
			{
				record = stateTableTransReader.MainSide;
			}
			GlobalKey key = new GlobalKey(record.Key);
			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var value))
			{
				value = new ChangeContainer(record)
				{
					Messages = new Dictionary<int, FieldCheckMessage> {
						{
							fieldCheckMessage.FId,
							fieldCheckMessage
						}
					}
				};
				ModifiedRecordsCollection.Add(key, value, record);
				UTransCache.Add(this, record);
			}
			else
			{
				// Messages can be null, for example after SetChanges with addMessages false, so it
				// is created on demand.
				if (value.Messages == null)
				{
					value.Messages = new Dictionary<int, FieldCheckMessage>();
				}
				if (value.Messages.ContainsKey(fieldCheckMessage.FId))
				{
					value.Messages[fieldCheckMessage.FId] = fieldCheckMessage;
				}
				else
				{
					value.Messages.Add(fieldCheckMessage.FId, fieldCheckMessage);
				}
			}
			return value;
		}

		/// <summary>
		/// Resets to empty dictionaries rather than null, so GetMessagesInternal afterwards still
		/// lists every container, each with an empty set.
		/// </summary>
		public void ClearMessages()
		{
			foreach (ChangeContainer value in ModifiedRecordsCollection.ModificationContainers.Values)
			{
				value.Messages = new Dictionary<int, FieldCheckMessage>();
			}
		}

		/// <summary>
		/// Returns the containers' own message dictionaries rather than copies, so changes to the
		/// result reach the containers. Containers whose Messages is null are left out.
		/// </summary>
		public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> GetMessagesInternal()
		{
			Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> dictionary = new Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>>();
			foreach (KeyValuePair<GlobalKey, ChangeContainer> modificationContainer in ModifiedRecordsCollection.ModificationContainers)
			{
				if (modificationContainer.Value.Messages != null)
				{
					dictionary.Add(modificationContainer.Key, modificationContainer.Value.Messages);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// The shared stack is created lazily on the first push.
		/// </summary>
		public static void PushChangeRange(ChangeRangeAdapter cr)
		{
			if (_saveContextStack == null)
			{
				_saveContextStack = new Stack<ChangeRangeAdapter>();
			}
			_saveContextStack.Push(cr);
		}

		/// <summary>
		/// Returns null when nothing was pushed or the stack is empty, instead of throwing.
		/// </summary>
		public static ChangeRangeAdapter PopChangeRange()
		{
			if (_saveContextStack == null || _saveContextStack.Count == 0)
			{
				return null;
			}
			return _saveContextStack.Pop();
		}

		/// <summary>
		/// Returns false, with a log line, when the record is scheduled for deletion or already
		/// deleted. A record not created in this session passes unchanged. A newly created record
		/// is marked Created on its deletion container if it has one that is not yet marked.
		/// Otherwise it gets a change container with Created set, and an existing container is left
		/// as it is.
		/// </summary>
		public virtual bool CheckModificationsState(StateTableReader record)
		{
			if (_deletionContainers.TryGetValue(new GlobalKey(record.Key), out var deletionContainer))
			{
				if (deletionContainer.Deleting)
				{
					LogWrapper.Write("Record scheduled to be deleted " + record.Key.UniqueId);
					return false;
				}
				if (deletionContainer.Deletion)
				{
					LogWrapper.Write("Record already deleted " + record.Key.UniqueId);
					return false;
				}
			}
			if (!WasRecordCreated(record, _session))
			{
				return true;
			}
			if (deletionContainer != null && !deletionContainer.Created)
			{
				deletionContainer.Created = true;
			}
			else
			{
				GlobalKey key = new GlobalKey(record.Key);
				if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var changeContainer))
				{
					changeContainer = new ChangeContainer(record)
					{
						Created = true
					};
					ModifiedRecordsCollection.Add(key, changeContainer, record);
				}
				UTransCache.Add(this, record);
			}
			return true;
		}

		/// <summary>
		/// Handles three cases. A modified record moves its container into the deletion map,
		/// carrying Created and Locked over, and gets RemoveWithoutUnlock. A record already in the
		/// deletion map keeps its container and stops here if Deletion is set. A new record gets a
		/// fresh deletion container and is locked. In the modified and new cases, and for an
		/// existing container without Deleting, DMS links are removed and Deleting is set, so a
		/// repeated call does no more work.
		/// </summary>
		internal void MoveToDeletings(IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			bool wasDeletion = false;
			bool deleting = false;
			bool wasModified = false;
			GlobalKey key = new GlobalKey(record.Key);
			DeletionContainer deletionContainer;
			if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var changeContainer))
			{
				wasModified = true;
				ModifiedRecordsCollection.Remove(key);
				UTransCache.Remove(this, record);
				deletionContainer = new DeletionContainer(changeContainer.Record)
				{
					Created = changeContainer.Created,
					Deleting = false,
					Deletion = true,
					Locked = changeContainer.Locked
				};
				_deletionContainers.Add(key, deletionContainer);
			}
			else if (_deletionContainers.TryGetValue(key, out deletionContainer))
			{
				deleting = deletionContainer.Deleting;
				wasDeletion = deletionContainer.Deletion;
			}
			else
			{
				deletionContainer = new DeletionContainer(record);
				_deletionContainers.Add(key, deletionContainer);
				UTransCache.Remove(this, record);
			}
			if (wasDeletion)
			{
				return;
			}
			if (wasModified)
			{
				RemoveWithoutUnlock(record);
			}
			// The deletion container is already in the map, so Locking sees its Locked flag.
			// Modified records are not locked again here.
			if (!wasModified && !deleting)
			{
				Locking(this, record, session);
			}
			if (!deleting)
			{
				DeleteDmsLinksOfRecord(session, record, restrictionOptions);
				deletionContainer.Deleting = true;
			}
		}

		/// <summary>
		/// Every path ends with Deletion true and Deleting false. Unlike MoveToDeletings, it
		/// neither locks nor removes DMS links.
		/// </summary>
		internal void MoveToDeletions(StateTableReader record)
		{
			bool wasDeletion = false;
			GlobalKey key = new GlobalKey(record.Key);
			DeletionContainer deletionContainer;
			if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var changeContainer))
			{
				ModifiedRecordsCollection.Remove(key);
				UTransCache.Remove(this, record);
				deletionContainer = new DeletionContainer(changeContainer.Record)
				{
					Created = changeContainer.Created,
					Deleting = false,
					Deletion = true,
					Locked = changeContainer.Locked
				};
				_deletionContainers.Add(key, deletionContainer);
			}
			else if (_deletionContainers.TryGetValue(key, out deletionContainer))
			{
				_ = deletionContainer.Deleting;
				wasDeletion = deletionContainer.Deletion;
			}
			else
			{
				deletionContainer = new DeletionContainer(record)
				{
					Deletion = true
				};
				_deletionContainers.Add(key, deletionContainer);
				UTransCache.Remove(this, record);
			}
			if (!wasDeletion)
			{
				deletionContainer.Deletion = true;
			}
			deletionContainer.Deleting = false;
		}

		/// <summary>
		/// Only object, catalog, trans and UTrans records can have DMS links. It finds TransDmsLink
		/// records whose parent table is ObjDms and whose assigned Guid equals this record's
		/// UniqueId, and deletes each one through Delete. A null result means there is nothing to
		/// do.
		/// </summary>
		private void DeleteDmsLinksOfRecord(IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			if (record.Type != StateTableType.Object && record.Type != StateTableType.Catalog && record.Type != StateTableType.Trans && record.Type != StateTableType.UTrans)
			{
				return;
			}
			StateTableReader[] array = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(NamedTables.TransDmsLink, NamedTables.ObjDms, null, new SqlArgSet { new FIdArg(FKenns.ParentTableNo, NamedTables.ObjDms, null, false), new FIdArg(FKenns.DmsLinkZugeordGuid, record.ValueType<Guid>(this, record.Key.DefDbTableNo.Field(FKenns.UniqueId), null), null, false) }, null, session, restrictionOptions);
			if (array == null)
			{
				return;
			}
			foreach (StateTableReader dmsLink in array)
			{
				Delete(session, restrictionOptions, false, dmsLink);
			}
		}

		/// <summary>
		/// Does nothing for null arguments or when the record's container is already Locked. The ||
		/// stops at a found change container, so the deletion map is checked only when there is
		/// none.
		/// </summary>
		public static void Locking(ChangeRangeAdapter changeRange, StateTableReader record, IApiSession session, string rulename = "")
		{
			if (changeRange == null || record == null)
			{
				return;
			}
			DeletionContainer deletionContainer = null;
			GlobalKey key = new GlobalKey(record.Key);
			if (changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var changeContainer) || changeRange._deletionContainers.TryGetValue(key, out deletionContainer))
			{
				if (changeContainer != null && changeContainer.Locked)
				{
					return;
				}
				if (deletionContainer != null && deletionContainer.Locked)
				{
					return;
				}
			}
			if (changeRange.IsDead)
			{
				// A saved (dead) range cannot take new locks, and the rule name is appended to
				// help trace the caller.
				throw new Exception("5976#Dieser ChangeRange wurde bereits gespeichert und darf nicht wiederverwendet werden!".T() + (string.IsNullOrEmpty(rulename) ? "" : (" Rule: " + rulename)));
			}
			try
			{
				// Sends the record's current timestamp with the lock request. The range returned
				// by the API is merged back into this one.
				ChangeRangeAdapter lockedChangeRange = CallableFactory.Call<IChangeRangeApi>().Locking(changeRange.InstanceId, record.Key, record.GetTimeStamp(changeRange, session), session, rulename);
				changeRange.Insert(lockedChangeRange, session, null);
			}
			catch (LockingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new LockingException(ex.Message);
			}
		}

		/// <summary>
		/// Releases every lock LockManager holds under this range's InstanceId.
		/// </summary>
		public virtual void ClearLocks()
		{
			LockLogWrapper.Write("locks from ChangeRange " + InstanceId + " cleared");
			LockManager.Instance.ReleaseLockForChangeRange(InstanceId);
		}

		/// <summary>
		/// Adopts the given dictionaries directly as the new state and rebuilds the modified-record
		/// index from them. It clears UTransCache without refilling it. With addMessages false,
		/// every container's Messages becomes null, so GetMessagesInternal then returns nothing.
		/// </summary>
		public virtual void SetChanges(Dictionary<GlobalKey, ChangeContainer> modifications, Dictionary<GlobalKey, DeletionContainer> deletions, bool addMessages = true)
		{
			ModifiedRecordsCollection.ModificationContainers = modifications;
			_deletionContainers = deletions;
			ModifiedRecordsCollection.ClearModifiedRecords();
			ModifiedRecordsCollection.RebuildModifiedRecords();
			UTransCache.Clear();
			if (!addMessages)
			{
				foreach (ChangeContainer value in ModifiedRecordsCollection.ModificationContainers.Values)
				{
					value.Messages = null;
				}
			}
		}
	}
}
