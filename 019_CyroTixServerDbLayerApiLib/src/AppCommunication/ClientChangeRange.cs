/*
 * Client-side change range that keeps no logic of its own for most edits: each operation forwards
 * the shared InstanceId to the server through IChangeRangeApi, and the server returns its change
 * range or a result wrapping one. Replace then copies that server state into this object,
 * including the modification containers, deletions, modified records, old DB values, save errors
 * and lock flags. Callers therefore read the local containers only after the matching server call
 * has returned. For staff records, Check, CheckAndSetIsCardChanged and RemoveChangeRangesAndCheck
 * also run a local password-guideline check, and its message is merged in after the server state
 * has been adopted. Three constructors cover a server-side clone, a new client range and
 * deserialization, and GetObjectData adds DataOptions to the base serialized data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Principal;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
	/// <summary>
	/// second problem:
	/// changes are spread over serveral savehandler (@see SaveHandler).
	/// every handler has its own changerange. So every handler must
	/// synchronize his changerange with its server counterpart.
	/// more over, records are created at the client.
	/// after they were saved and commited after save, they exist on the
	/// server too, so a changerange for a created record is also to
	/// synchronize. This leads to a client ChangeRange which describes
	/// all changes which must be send to server, which ensure every thing
	/// is synchronised.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("[ChangeRange(UniqueId={InstanceId})]")]
	public class ClientChangeRange : ChangeRangeAdapter, IClientChangeRange
	{
		/// <summary>
		/// this constructor is used for the deserialization
		/// </summary>
		internal ClientChangeRange()
		{
		}

		/// <summary>
		/// this constructor should be used for a clone on the server 
		/// the session where the parameter is tied to should be set to null.
		/// otherwise the underlying session is tied to the client session.
		/// this constructor also copies not all values of the cloned range.
		/// concrete: it does not copy the SaveErrors property.
		/// </summary>
		public ClientChangeRange(ChangeRangeAdapter cloneMe, bool addMessages = true)
		{
			// The whole clone runs inside the AppWatch scope, which is disposed when the using
			// block ends, so whatever it books on the two counters spans every copy step below.
			using (new AppWatch(AppCounter.ChangeRangeCloneTime, AppCounter.ChangeRangeCloneCounter))
			{
				// Stored so the clone state survives serialization through the clone bit that the
				// deserialization constructor reads back.
				_isClone = true;
				// Keeping the source's InstanceId makes every later server call from the clone
				// address the same server range; data context and session are shared references,
				// not copies.
				InstanceId = cloneMe.InstanceId;
				_dataContext = cloneMe._dataContext;
				_session = cloneMe._session;

				// Each source container becomes a new ChangeContainer built from it, keyed by a
				// fresh GlobalKey made from that container's record key (the lambda parameter
				// named key is the container). ToDictionary throws if two containers produce equal
				// keys.
				ModifiedRecordsCollection.ModificationContainers = cloneMe.ModifiedRecordsCollection.ModificationContainers.Values.ToDictionary(key => new GlobalKey(key.Record.Key), value => new ChangeContainer(value));
				// Unlike the modifications, the deletion dictionary is new but holds the same
				// DeletionContainer instances as the source.
				_deletionContainers = cloneMe._deletionContainers.Values.ToDictionary(key => new GlobalKey(key.Record.Key), value => value);
				ModifiedRecordsCollection.ModifiedRecords = cloneMe.Records.ToList();
				// Messages are dropped only on the clone's new containers, so the source range
				// keeps its messages when addMessages is false.
				foreach (ChangeContainer container in ModifiedRecordsCollection.ModificationContainers.Values)
				{
					if (!addMessages)
					{
						container.Messages = null;
					}
				}


				// A fresh dictionary is created first so SyncDataOptions merges the source options
				// into this clone's own instance.
				DataOptions = new Dictionary<GlobalKey, Dictionary<string, object>>();
				SyncDataOptions(cloneMe.DataOptions);

				SyncDbValues(cloneMe.DbOldValues);

				// Lock priority and the obtained flag are carried over so the clone does not try
				// to lock again for the same range.
				LockPriority = cloneMe.LockPriority;
				LockObtained = cloneMe.LockObtained;
			}
		}

		/// <summary>
		/// this constructor is the standard constructor for the client side.
		/// it creates new change range with new instance id. this should be used
		/// on the client side only.
		/// </summary>
		public ClientChangeRange(IDataContext dataContext, IApiSession session, LockPriority lockPriority)
		{
			// The data context and session are passed on to server calls such as Create and Check;
			// Replace later overwrites the session with whatever its caller supplies.
			_dataContext = dataContext;
			_session = session;
			LockPriority = lockPriority;
		}

		public ClientChangeRange(SerializationInfo info, StreamingContext context)
		{
			// The single-letter keys must match those written during serialization; this class's
			// GetObjectData writes only "f" itself. SerializationInfo.GetValue throws if a key is
			// missing.
			_dataContext = info.GetValue("b", typeof(IDataContext)) as IDataContext;
			ModifiedRecordsCollection.ModificationContainers = info.GetValue("c", typeof(Dictionary<GlobalKey, ChangeContainer>)) as Dictionary<GlobalKey, ChangeContainer>;
			_deletionContainers = info.GetValue("d", typeof(Dictionary<GlobalKey, DeletionContainer>)) as Dictionary<GlobalKey, DeletionContainer>;
			// Save errors are restored here, whereas the cloning constructor leaves them out.
			_saveErrors = info.GetValue("e", typeof(List<SysError>)) as List<SysError>;
			DataOptions = info.GetValue("f", typeof(Dictionary<GlobalKey, Dictionary<string, object>>)) as Dictionary<GlobalKey, Dictionary<string, object>>;
			DbOldValues = info.GetValue("j", typeof(Dictionary<GlobalKey, Dictionary<int, object>>)) as Dictionary<GlobalKey, Dictionary<int, object>>;
			_instanceId = (Guid)info.GetValue("g", typeof(Guid));

			//boolean field handling via bitvector
			var b = info.GetByte("a");
			// Each flag is one bit of the byte "a": with a byte of 0b0000_0101 and a mask of
			// 0b0000_0100 the AND equals the mask, so the flag is true; a mask of 0b0000_0010
			// gives 0 and false.
			LockObtained = (b & LockObtainedBit) == LockObtainedBit;
			IsInCommitting = (b & IsInCommittingBit) == IsInCommittingBit;
			IsInSaveContext = (b & IsInSaveContextBit) == IsInSaveContextBit;
			IsBroken = (b & IsBrokenBit) == IsBrokenBit;
			IsDead = (b & IsDeadBit) == IsDeadBit;
			UtransListChanged = (b & UTransListChangedBit) == UTransListChangedBit;

			// The enum travels as its underlying int under "h" and is cast back here.
			LockPriority = (LockPriority)info.GetInt32("h");
			_isClone = (b & CloneBit) == CloneBit;
			_disposed = (b & DisposedBit) == DisposedBit;

			// The affected-record list is not kept on the object; only its count is booked in the
			// statistics. A null entry fails the pattern match and books nothing.
			if (info.GetValue("i", typeof(IList<StateTableReader>)) is IList<StateTableReader> affectedRecords)
			{
				long count = affectedRecords.Count;
				AppStatistics.Book(AppCounter.AffectedRecords, count);
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base data is written first, then DataOptions is added under "f", the key the
			// deserialization constructor reads.
			base.GetObjectData(info, context);

			info.AddValue("f", DataOptions);
		}

		public override bool ReorderUtranses(int utransTableNo, StateTableKey otransKey)
		{
			// The reordering happens entirely on the server; the returned range replaces local
			// state, and the method reports true whatever the server changed.
			var changeRange = CallableFactory.Call<IChangeRangeApi>().ReorderUtranses(InstanceId, utransTableNo, otransKey);
			Replace(changeRange, null, true);

			return true;
		}

		public override ChangeContainer AddMessage(IRecord record, int fId, FieldCheckMessage message)
		{
			// CheckAccess runs before the server call, so a failing access check leaves both sides
			// untouched.
			CheckAccess();
			var container = CallableFactory.Call<IChangeRangeApi>().AddErrorMessage(InstanceId, record.Key, fId, message);
			// A null container from the server means nothing was added; local state stays as it
			// was.
			if (container == null) return null;
			var gk = new GlobalKey(record.Key);
			var sr = container.Record as StateTableReader;
			// Only containers whose record is a StateTableReader can be stored in
			// ModifiedRecordsCollection, so other containers are returned without being merged
			// locally.
			if (sr == null)
			{
				return container;
			}

			// New keys go through Add so the record is also listed among the modified records;
			// existing keys only swap the container.
			if (!ModifiedRecordsCollection.ModificationContainers.ContainsKey(gk))
			{
				ModifiedRecordsCollection.Add(gk, container, sr);
			}
			else
			{
				ModifiedRecordsCollection.ModificationContainers[gk] = container;
			}

			return container;
		}

		public override ChangeContainer AddMessage(StateTableReader record, FieldCheckMessage fieldCheckMessage)
		{
			CheckAccess();
			// Same merge as the other overload, but the server's AddMessage takes the message
			// without a field id.
			var container = CallableFactory.Call<IChangeRangeApi>().AddMessage(InstanceId, record.Key, fieldCheckMessage);
			if (container == null) return null;
			var gk = new GlobalKey(record.Key);
			var sr = container.Record as StateTableReader;
			if (sr == null)
			{
				return container;
			}

			if (!ModifiedRecordsCollection.ModificationContainers.ContainsKey(gk))
			{
				ModifiedRecordsCollection.Add(gk, container, sr);
			}
			else
			{
				ModifiedRecordsCollection.ModificationContainers[gk] = container;
			}

			return container;
		}

		#region Not tested remote calls
		public override ChangeContainer AddModification(IApiSession session, StateTableReader record, Dictionary<int, FieldValueWithBeforeValue> recordModifications, bool isCreated = false)
		{
			// Modifications are only created server-side; the client reaches them through Check,
			// Sync and the other forwarding calls.
			throw new NotSupportedException("only a ServerChangeRange can add modifications");
		}
		#endregion

		public override DeletionContainer AddToDeletions(StateTableReader record)
		{
			// No CheckAccess and no Replace here: only the returned deletion container is merged,
			// and a record being deleted loses any local modification container.
			var container = CallableFactory.Call<IChangeRangeApi>().AddToDeletions(InstanceId, record.Key);
			if (container == null) return null;
			var gk = new GlobalKey(record.Key);
			if (ModifiedRecordsCollection.ModificationContainers.ContainsKey(gk)) ModifiedRecordsCollection.Remove(gk);
			DeletionContainers[gk] = container;

			return container;
		}

		public override StateTableReader AddUTransParent(int defDbTableNo, StateTableTransReader parent,
			StateTableReader transRecord, int position, int mandantId, IApiSession session,
			RestrictionSet restrictionOptions = null)
		{
			// Rejects changes while the range is committing outside a save context; the same guard
			// opens most mutating methods here, before any server call is made.
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			CheckAccess();

			var res = CallableFactory.Call<IChangeRangeApi>().AddUTransParent(InstanceId, defDbTableNo, parent.Key, transRecord.Key,
				position, mandantId, _dataContext, session, restrictionOptions);
			// Replace runs before the record is returned, so the caller already sees the new
			// utrans parent in this range's containers.
			Replace(res.ChangeRange, session, true);
			return res.Record;
		}

		public override void AddUTransParent(StateTableTransReader otrans, StateTableUTransReader utransToAdd,
			IApiSession session, RestrictionSet restrictionOptions)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			// DefGuard checks that the otrans table is the otrans table of utransToAdd's table
			// before the server links them.
			DefGuard.IsOTrans("otrans should be the otrans table of utransToAdd", otrans.Key.DefDbTableNo, utransToAdd.Key.DefDbTableNo);
			var changeRange = CallableFactory.Call<IChangeRangeApi>().LinkUTransToOTrans(InstanceId, otrans.Key, utransToAdd.Key, session, restrictionOptions);
			Replace(changeRange, session, true);
		}

		public override bool CheckAndSetIsCardChanged(IApiSession session, IRecord record, bool checkUniqueFields, RestrictionSet restrictionOptions,
			IEnumerable<IRecord> records, bool isCardChangedFlag, bool commitChangesIfError = true, bool forceCheckRecord = false, params FieldValue[] values)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			if (record == null) throw new ArgumentNullException("record");
			// A lock is requested only when values are actually being set and the range does not
			// yet hold one; a plain check without values never locks.
			if (values != null && values.Any() && !LockObtained)
				Locking(this, record as StateTableReader, session);

			#region Passwort- und Expireprüfung

			FieldCheckMessage passwordMessage = null;

			// The password rules run for staff records when a new password is supplied or the
			// stored one is empty. An empty stored password with no new value is checked as the
			// empty string, so a configured minimum length produces a message.
			if (record.Key.DefDbTableNo == NamedTables.ObjStaff && values != null)
			{
				var password = values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword);
				var userType = values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalUserType);
				if (password != null || string.IsNullOrEmpty(record.Value<string>(this, record.Key.DefDb().FieldsFId((int)FKenns.PersonalPassword), session)))
					passwordMessage = CheckPasswordGuideLines(record, password != null ? password.Value : "", userType);

				// Hashing happens after the guideline check: the check needs the plain text, while
				// the server receives the hashed value through the same FieldValue object.
				if (!string.IsNullOrEmpty(password?.Value?.ToString()))
				{
					password.Value = CyroTix.Toolkit.Util.Util.ComputeHash(password.Value.ToString());
				}
			}
			#endregion

			// Timestamps of the related records go to the server; a null records argument sends an
			// empty list.
			List<KeyTimeStamp> timestamps = new List<KeyTimeStamp>();
			if (records != null)
			{
				foreach (IRecord item in records)
				{
					timestamps.Add(new KeyTimeStamp(item, this, session));
				}
			}

			var res = CallableFactory.Call<IChangeRangeApi>().CheckAndSetIsCardChanged(InstanceId, new KeyTimeStamp(record, this, session), session, _dataContext, checkUniqueFields,
				restrictionOptions, timestamps, isCardChangedFlag, commitChangesIfError, forceCheckRecord, "", CallSource.Client, values);
			// The local password message is handled after Replace because Replace swaps in the
			// server's containers and would discard a message added earlier.
			Replace(res.ChangeRange, session, true);

			if (record.Key.DefDbTableNo == NamedTables.ObjStaff)
			{
				// RemoveMessage clears any earlier password message locally and on the server, so
				// a stale guideline failure does not outlive a corrected password.
				RemoveMessage(record, (int)FKenns.PersonalPassword);
			}

			if (passwordMessage != null)
			{
				AddMessage(record, (int)FKenns.PersonalPassword, passwordMessage);
			}

			// The early return covers a failed guideline check, non-staff records and calls
			// without values; in these cases nothing else is adjusted.
			if (passwordMessage != null || record.Key.DefDbTableNo != NamedTables.ObjStaff || values == null)
			{
				return res.Status;
			}

			// If we lose the password, we should refresh the state of the server ChangeRange
			if (values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword) == null)
			{
				return res.Status;
			}

			var gk = new GlobalKey(record);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(gk, out ChangeContainer container))
			{
				return res.Status;
			}

			// A new password that passed the guidelines has any password message removed from the
			// local container only; the server is not called here.
			container.Messages?.Remove((int)FKenns.PersonalPassword);

			return res.Status;
		}

		public override bool Check(IApiSession session, StateTableReader record, bool checkUniqueFields, RestrictionSet restrictionOptions,
			bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", params FieldValue[] values)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			if (record == null) throw new ArgumentNullException("record");
			// Same flow as CheckAndSetIsCardChanged for a single record, except that the rule name
			// is also passed to Locking and to the server.
			if (values != null && values.Any() && !LockObtained)
				Locking(this, record, session, rulename);

			#region Passwort- und Expireprüfung
			FieldCheckMessage passwordMessage = null;

			if (record.Key.DefDbTableNo == NamedTables.ObjStaff && values != null)
			{
				var password = values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword);
				var userType = values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalUserType);
				if (password != null || string.IsNullOrEmpty(record.Value<string>(this, FKenns.PersonalPassword, session)))
					passwordMessage = CheckPasswordGuideLines(record, password != null ? password.Value : "", userType);

				if (!string.IsNullOrEmpty(password?.Value?.ToString()))
				{
					password.Value = CyroTix.Toolkit.Util.Util.ComputeHash(password.Value.ToString());
				}
			}

			#endregion
			
			var res = CallableFactory.Call<IChangeRangeApi>().Check(InstanceId, new KeyTimeStamp(record, this, session), session,
				_dataContext, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, rulename, CallSource.Client, values);
			Replace(res.ChangeRange, session, true);

			if (record.Key.DefDbTableNo == NamedTables.ObjStaff)
			{
				RemoveMessage(record, (int)FKenns.PersonalPassword);
			}

			if (passwordMessage != null)
			{
				AddMessage(record, (int)FKenns.PersonalPassword, passwordMessage);
			}

			if (passwordMessage != null || record.Key.DefDbTableNo != NamedTables.ObjStaff || values == null)
			{
				return res.Status;
			}

			// If we lose the password, we should refresh the state of the server ChangeRange
			if (values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword) == null)
			{
				return res.Status;
			}

			var gk = new GlobalKey(record);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(gk, out ChangeContainer container))
			{
				return res.Status;
			}

			container.Messages?.Remove((int)FKenns.PersonalPassword);

			return res.Status;
		}

		public void SyncModifications()
		{
			// Pulls the complete server range and adopts it, discarding local container state.
			var ch = CallableFactory.Call<IChangeRangeApi>().GetServerChangeRange(InstanceId);
			Replace(ch, null, true);
		}
		public override bool CheckModificationsState(StateTableReader record)
		{
			// The server decides the status; the local range is refreshed from the range it
			// returns.
			var result = CallableFactory.Call<IChangeRangeApi>().CheckModificationsState(InstanceId, record.Key);
			Replace(result.ChangeRange, null, true);

			return result.Status;
		}

		public override StateTableReader[] Clear()
		{
			// The records cleared on the server are returned to the caller after the local state
			// has been replaced.
			var result = CallableFactory.Call<IChangeRangeApi>().Clear(InstanceId);
			Replace(result.ChangeRange, null, true);

			return result.Records;
		}

		public override StateTableReader[] ClearWithDbOldValues()
		{
			var result = CallableFactory.Call<IChangeRangeApi>().ClearWithDbOldValues(InstanceId);
			Replace(result.ChangeRange, null, true);

			return result.Records;
		}

		public override void ClearAndDispose()
		{
			// No Replace follows, so local containers keep their last state after the server range
			// is cleared and disposed.
			CallableFactory.Call<IChangeRangeApi>().ClearAndDispose(InstanceId);
		}

		public override void Commit(ref StateTableReader rec, IApiSession session, bool updateOldDbValues, RestrictionSet restrictionOptions)
		{
			// The commit happens on the server; the local range then takes over the committed
			// state.
			var result = CallableFactory.Call<IChangeRangeApi>().Commit(InstanceId, rec.Key, session, updateOldDbValues, restrictionOptions);
			Replace(result.ChangeRange, session, true);
		}

		public override void CommitUnmodified(IApiSession session, RestrictionSet restrictionOptions)
		{
			var changeRange = CallableFactory.Call<IChangeRangeApi>().CommitUnmodified(InstanceId, session, restrictionOptions);
			Replace(changeRange, session, true);
		}

		public override StateTableReader Create(DefDb defDb, IApiSession session, StateTableReader parent = null,
			string pcName = null, string pcUserName = null, Guid? newRecordId = null,
			StateTableReader predecessor = null, StateTableObjCatReader ifUTransObjCatParent = null,
			StateTableReader ifDoubleSidedOtherParent = null, Guid? utransUniqueId = null,
			Guid? ifUtransChildTransGuid = null, RestrictionSet restrictionOptions = null, int? clientId = null)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

			var result = CallableFactory.Call<IChangeRangeApi>().Create(InstanceId, defDb.TableNo, session,
				_dataContext,
				parent != null ? parent.Key : (StateTableKey)null,
				pcName, pcUserName, newRecordId,
				predecessor != null ? predecessor.Key : null,
				ifUTransObjCatParent != null ? ifUTransObjCatParent.Key : (StateTableKey)null,
				ifDoubleSidedOtherParent != null ? ifDoubleSidedOtherParent.Key : (StateTableKey)null, utransUniqueId,
				ifUtransChildTransGuid, restrictionOptions, clientId, CallSource.Client);

			Replace(result.ChangeRange, session, true);

			return result.Record;
		}

		public override StateTableReader CreateTransLinkRecord(DefDb defDb, IApiSession session, IRecord successor, StateTableReader parent = null,
			string pcName = null, string pcUserName = null, StateTableReader predecessor = null, RestrictionSet restrictionOptions = null, int? clientId = null)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

			var result = CallableFactory.Call<IChangeRangeApi>().CreateTransLinkRecord(InstanceId, defDb.TableNo, successor.Key, session,
				_dataContext, parent?.Key, pcName,
				pcUserName, predecessor != null ? predecessor.Key : (StateTableKey)null,
				restrictionOptions, clientId);

			Replace(result.ChangeRange, session, true);
			return result.Record;
		}

		public override bool DeleteLink(IApiSession session, RestrictionSet restrictions, Guid predecessorGuid, int predecessorDefno,
			Guid successorGuid, int successorDefno)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

			var result = CallableFactory.Call<IChangeRangeApi>().DeleteLink(InstanceId, session, restrictions, predecessorGuid, predecessorDefno, successorGuid, successorDefno);
			Replace(result.ChangeRange, session, true);

			return result.Status;
		}

		public override void Delete(IApiSession session, RestrictionSet restrictionOptions, bool isTransBasisTrans, params StateTableReader[] records)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

			CheckAccess();

			// One timestamp per record is built in input order; an empty records array sends an
			// empty array to the server.
			var keyTimeStamps = new KeyTimeStamp[records.Length];
			for (var i = 0; i < records.Length; i++)
			{
				var r = records[i];
				keyTimeStamps[i] = new KeyTimeStamp(r, this, session);
			}

			var result = CallableFactory.Call<IChangeRangeApi>().Delete(InstanceId, session, restrictionOptions, CallSource.Client, keyTimeStamps);
			Replace(result, session, true);
		}

		public override void Dispose()
		{
			// The disposed flag is set only after the server call returns, so an exception there
			// leaves the range marked as not disposed.
			CallableFactory.Call<IChangeRangeApi>().Dispose(InstanceId);
			_disposed = true;
		}

		public override bool Save(IApiSession session, RestrictionSet restrictionOptions, bool callOriginatedFromClient = false)
		{
			// Delegates to the overload below without PC name or user name; a null result, which
			// local errors produce, counts as failure.
			IReaderState<ApiCallResult> readerState = Save(null, null, restrictionOptions);
			return readerState != null && readerState.Result == ApiCallResult.Success;
		}

		public override IReaderState<ApiCallResult> Save(string pcName = null, string pcUserName = null, 
			RestrictionSet restrictionOptions = null, bool clearChangeRange = true)
		{
			// Existing local errors stop the save before any server call, and null is returned
			// instead of a status.
			if (GetHasError()) return null;

			var keys = Records.Select(r => r.Key).ToArray();
			var result = CallableFactory.Call<IChangeRangeApi>().SaveChangeRange(InstanceId, keys, _dataContext, true, pcName, pcUserName, restrictionOptions, clearChangeRange);
			// The full state is adopted only when the server reports Success; on failure Replace
			// copies just save errors, lock and dead flags, so local modifications remain for
			// another attempt.
			Replace(result.ChangeRange, null, result.Status.Payload == ApiCallResult.Success);

			return result.Status;
		}

		public override bool Move(StateTableTransReader trans, StateTableObjCatReader newParent, IApiSession session, RestrictionSet restrictionOptions)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			CheckAccess();

			var transKTS = new KeyTimeStamp(trans, this, session);
			var parentKTS = new KeyTimeStamp(newParent, this, session);
			var res = CallableFactory.Call<IChangeRangeApi>().MoveTrans(InstanceId, session, restrictionOptions, transKTS, parentKTS);

			Replace(res.ChangeRange, session, true);

			return res.Status;
		}

		public override void SetChanges(
			Dictionary<GlobalKey, ChangeContainer> updates,
			Dictionary<GlobalKey, DeletionContainer> deletions,
			bool addMessages = true)
		{
			var ch = CallableFactory.Call<IChangeRangeApi>().SetChanges(InstanceId, updates, deletions, addMessages);
			Replace(ch, null, true);
		}

		public override void SetIsCardChanged(IRecord record, bool flag)
		{
			var ch = CallableFactory.Call<IChangeRangeApi>().SetIsCardChange(InstanceId, record.Key, flag);
			Replace(ch, null, true);
		}
		public override void SetIsCardChanged(IEnumerable<IRecord> records, bool flag)
		{
			var ch = CallableFactory.Call<IChangeRangeApi>().SetMultipleIsCardChange(InstanceId, records.Select(r => r.Key).ToList(), flag);
			Replace(ch, null, true);
		}

		public override void SetOption(int packageId, string key, object value, IRecord record)
		{
			// dieser check ist nur erforderlich, weil die fesetzung von Optionen vom Client
			// nicht per API geschieht. wird sie einmal auf Server verschoben, dann kann
			// dieser Code ersatzlos entfallen.
			if (value != null && !(value is string) && !TypeUtil.IsValueType(value.GetType()))
			{
				SaveErrors.Add(new SysError(new Exception(), 100417, LangHelper.T("6724#Ungültiger Wert: {0}", value), ""));
				return;
			}
			// A null record sends a null timestamp, setting the option without tying it to a
			// record.
			var recordKTS = record != null ? new KeyTimeStamp(record, this) : null;
			var ch = CallableFactory.Call<IChangeRangeApi>().SetOption(InstanceId, packageId, key, value, recordKTS);
			Replace(ch, null, true);
		}

		public override void SetOptions(Dictionary<GlobalKey, Dictionary<string, object>> options)
		{
			foreach (var option in options)
			{
				// dieser check ist nur erforderlich, weil die fesetzung von Optionen vom Client
				// nicht per API geschieht. wird sie einmal auf Server verschoben, dann kann
				// dieser Code ersatzlos entfallen.
				var toDelete = new List<string>();
				foreach (var key in option.Value)
				{
					if (key.Value != null && !(key.Value is string) && !TypeUtil.IsValueType(key.Value.GetType()))
					{
						toDelete.Add(key.Key);
					}
				}
				foreach (var key in toDelete)
				{
					SaveErrors.Add(new SysError(new Exception(), 100417, LangHelper.T("6724#Ungültiger Wert: {0}", option.Value[key]), ""));
					option.Value.Remove(key);
				}
			}
			var ch = CallableFactory.Call<IChangeRangeApi>().SetOptions(InstanceId, options);
			Replace(ch, null, true);
		}

		public override void SetValueImplicit(StateTableReader record, IApiSession session, params FieldValue[] values)
		{
			var res = CallableFactory.Call<IChangeRangeApi>().SetValuesImplicit(InstanceId, record.Key, session, values);
			Replace(res, session, true);
		}

		internal override void Sync(StateTableReader record, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
		{
			// A null record makes Sync a no-op with no server call.
			if (record == null)
			{
				return;
			}
			var ch = CallableFactory.Call<IChangeRangeApi>().Sync(InstanceId, new KeyTimeStamp(record, this, session), vals, session);
			Replace(ch, session, true);
		}
		internal override void SyncModifications(IEnumerable<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>> changes, IApiSession session, ulong changeId = UInt64.MaxValue)
		{
			var lst = new List<SyncChange>();
			// An input that is already an IList is enumerated directly; anything else is
			// materialized once with ToList so it is not enumerated twice.
			foreach (var item in changes as IList<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>> ?? changes.ToList())
			{
				lst.Add(new SyncChange { TimeStamp = new KeyTimeStamp(item.Key, this, session), Changes = item.Value });
			}

			var ch = CallableFactory.Call<IChangeRangeApi>().SyncModifications(InstanceId, lst, session, changeId);
			Replace(ch, session, true);
		}
		public override void SyncNewMessages(
			IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages)
		{
			// Null or empty input skips the server round trip.
			if (newMessages == null || newMessages.Count == 0)
			{
				return;
			}
			var ch = CallableFactory.Call<IChangeRangeApi>().SyncNewMessages(InstanceId, newMessages);
			Replace(ch, null, true);
		}

		public void Replace(ChangeRangeAdapter crSource, IApiSession session, bool successed = true)
		{
			// Replacing with itself or with null is ignored; in the null case the session is not
			// changed either.
			if (this == crSource || crSource == null)
				return;
			// The session is overwritten even with null, which many callers pass.
			_session = session;
			if (successed)
			{
				// Container dictionaries and lists are taken by reference, so this range and
				// crSource share them afterwards.
				ModifiedRecordsCollection.ModificationContainers = crSource.ModifiedRecordsCollection.ModificationContainers;
				_deletionContainers = crSource._deletionContainers;

				ModifiedRecordsCollection.ModifiedRecords = crSource.ModifiedRecordsCollection.ModifiedRecords;

				DbOldValues = crSource.DbOldValues;
				AffectedRecords = crSource.AffectedRecords;
				UtransListChanged = crSource.UtransListChanged;	
			}
			// These fields are adopted even after a failed call, so server errors and lock state
			// are always visible on the client.
			SaveErrors = crSource.SaveErrors;
			LockObtained = crSource.LockObtained;
			// The source is marked broken after its state has been handed over to this range.
			crSource.IsBroken = true;
			IsDead = crSource.IsDead;
		}

		private FieldCheckMessage CheckPasswordGuideLines(IRecord record, object newValue, FieldValue newUserType)
		{
			DefDb db = record.Key.DefDb();
			// A user type in the incoming values wins over the stored one.
			object userType = newUserType != null ? newUserType.Value : record.Value<string>(this, record.Key.DefDb().FieldsFId((int)FKenns.PersonalUserType));

			// check if the user type is standard or interface.
			// only those are subject to check the password guidelines.
			TermEntry[] standardAndInterface = new TermEntry[] {
				SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Personal", LHLangs.German),
				SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Interface", LHLangs.German),
			};

			// Only the user types in the two configured term entries are subject to the rules; a
			// null user type skips all checks.
			if (userType == null || !standardAndInterface.Any(x => x.IsInList(userType.ToString())))
			{
				return null;
			}

			// Check if the password folicy is active
			if (!CallableFactory.Call<IRightsApi>().PasswordPolicyActive(record.Value<string>(this, db.FieldsFId((FKenns)5)), SecurityToken.FromThread().InstallId))
			{
				return null;
			}

			Field passwordField = db.FieldsFId((int)FKenns.PersonalPassword);

			string password = newValue != null ? newValue.ToString() : "";

			// 1) Check the password length
			int minLength = SvoAccessManager.Instance()[0].IntEntry("Security.RightsManagement.MinimumPasswordLength", null, 0);
			var pwLength = password.Length;
			if (!(minLength == 0 || pwLength >= minLength))
			{
				return new FieldCheckMessage(true, 10004, passwordField, LangHelper.T("6218#Personal-Passwort-Länge mindestens {0} Zeichen", minLength) + passwordField.Name + " (" + db.Name + ")");
			}

			// 2) Check if the password contains the loginname
			if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PreventLoginName"))
			{
				var username = record.Value<string>(this, db.FieldsFId((FKenns)18545));
				// The comparison ignores case: login "user1" and password "MyUser1pw" fail.
				if (!string.IsNullOrEmpty(username) && password.ToLower().Contains(username.ToLower()))
				{
					return new FieldCheckMessage(true, 10004, passwordField, LangHelper.T("7616#Das Passwort darf nicht den Loginnamen enthalten.") + passwordField.Name + " (" + db.Name + ")");
				}
			}

			// 3) Check if the password contains words of the black list
			// The format of the list is "<word>;<word>;<word>"
			string blackList = SvoAccessManager.Instance()[0].StringEntry("Security.RightsManagement.PwBlackList", LHLangs.German);
			if (!string.IsNullOrEmpty(blackList))
			{
				// Empty segments are dropped, so "abc;;qwerty" yields the two terms "abc" and
				// "qwerty"; the first term contained in the password, ignoring case, is reported.
				string[] list = blackList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var item in list)
				{
					if (password.ToLower().Contains(item.ToLower()))
					{
						return new FieldCheckMessage(true, 10004, passwordField, LangHelper.T("8908#Das Passwort darf nicht den Begriff '{0}' enthalten.", item) + passwordField.Name + " (" + db.Name + ")");
					}
				}
			}

			// 4) Check password complexity

			// The user should only select what is really necessary
			if (!SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PwComplexity"))
			{
				return null;
			}

			Dictionary<string, bool> complexityConditions = new Dictionary<string, bool>();

			// Each rule is a regex search for at least one character of its class, keyed by its
			// localized description for the message.
			complexityConditions.Add(LangHelper.T("7607#Großbuchstaben von A bis Z"), System.Text.RegularExpressions.Regex.IsMatch(password, "[A-Z]+"));
			complexityConditions.Add(LangHelper.T("7608#Kleinbuchstaben von a bis z"), System.Text.RegularExpressions.Regex.IsMatch(password, "[a-z]+"));
			complexityConditions.Add(LangHelper.T("7609#Ziffern von 0 bis 9"), System.Text.RegularExpressions.Regex.IsMatch(password, "[0-9]+"));
			complexityConditions.Add(LangHelper.T("7610#Mindestens ein Sonderzeichen (z.b. !, $, #, %)"), System.Text.RegularExpressions.Regex.IsMatch(password, @"[-~!=@#§$%&^*()_+{}:|""?`;',./[\]]+"));

			string failedConditions = "";
			// A message is returned only when a second failing condition is reached, and it names
			// the earlier failing one. "Abcdefg1" fails only the special-character rule and
			// returns null; "abcdefg" fails upper case, digits and special characters and returns
			// a message naming the first failure met.
			foreach (var item in complexityConditions.Where(kvp => kvp.Value == false))
			{
				if (failedConditions != "")
				{
					return new FieldCheckMessage(true, 10004, passwordField, LangHelper.T("7615#Das Passwort entspricht nicht den Komplexitätsrichtlinien. Bedingung {0} nicht erfüllt.", failedConditions) + passwordField.Name + " (" + db.Name + ")");
				}
				failedConditions = item.Key;
			}
			return null;
		}

		public void RemoveMessage(IRecord record, int fId)
		{
			try
			{
				CheckAccess();
				// Without a local container for the record there is nothing to remove and the
				// server is not called.
				if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out ChangeContainer container))
				{
					return;
				}

				// remove returns true if the value is removed from the dictionary.
				if (container.Messages?.Remove(fId) ?? false)
				{
					CallableFactory.Call<IChangeRangeApi>().RemoveMessage(InstanceId, record.Key, fId);
				}
			}
			catch (Exception exception)
			{
				// Any failure, including one from CheckAccess, is logged and swallowed, so callers
				// continue as if the removal succeeded.
				LogWrapper.LogException(exception, "error while removing message");
			}
		}

		public void RemoveChangeRangesAndCheck(IApiSession session, List<Guid> changeRangesToRemove, IRecord record, RestrictionSet restrictionOptions)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			if (record == null) throw new ArgumentNullException("record");

			FieldCheckMessage passwordMessage = null;

			// Here the guideline check runs only when the stored password is empty, and it checks
			// the empty string.
			if (record.Key.DefDbTableNo == NamedTables.ObjStaff &&
				string.IsNullOrEmpty(record.Value<string>(this, DefUtils.Field(NamedTables.ObjStaff, (int)FKenns.PersonalPassword), session)))
			{
				passwordMessage = CheckPasswordGuideLines(record, "", null);
			}

			// The server drops the listed change ranges and checks the record within this range;
			// the returned state replaces the local one.
			var changeRange = CallableFactory.Call<IChangeRangeApi>().ClearOldAndCheckNewRecord(changeRangesToRemove, InstanceId, new KeyTimeStamp(record, this, session), restrictionOptions, session);
			Replace(changeRange.ChangeRange, session, true);

			if (record.Key.DefDbTableNo == NamedTables.ObjStaff)
			{
				RemoveMessage(record, (int)FKenns.PersonalPassword);
			}

			if (passwordMessage != null)
			{
				AddMessage(record, (int)FKenns.PersonalPassword, passwordMessage);
			}

			// Unlike Check, there are no incoming values, so for staff records without a guideline
			// failure any local password message is removed at the end.
			if (passwordMessage != null || record.Key.DefDbTableNo != NamedTables.ObjStaff)
			{
				return;
			}

			var gk = new GlobalKey(record);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(gk, out ChangeContainer container))
			{
				return;
			}

			container.Messages?.Remove((int)FKenns.PersonalPassword);
		}

		public override void ClearLocks()
		{
			// Lock state is cleared on the server; Replace copies the returned LockObtained flag,
			// which then governs whether the next check locks again.
			var changeRange = CallableFactory.Call<IChangeRangeApi>().ClearLocks(InstanceId);
			Replace(changeRange, null, true);
		}
	}
}
