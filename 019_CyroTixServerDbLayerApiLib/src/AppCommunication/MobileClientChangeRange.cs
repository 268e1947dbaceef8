namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
	using CyroTix.DefLib.Access;
	using CyroTix.DefLib.Access.Db;
	using CyroTix.DefLib.Access.Db.Impl;
	using CyroTix.DefLib.Common.Enum;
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
	using CyroTix.Toolkit.Util.Performance;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Change range used on mobile clients.
	/// These ChangeRanges have no DB connection.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("[ChangeRange(UniqueId={InstanceId})]")]
	public class MobileClientChangeRange : ChangeRangeAdapter, IClientChangeRange
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileClientChangeRange"/> class.
		/// </summary>
		public MobileClientChangeRange()
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileClientChangeRange"/> class.
		/// This is used for the ChangeRange on the server side
		/// </summary>
		/// <param name="cloneMe"></param>
		/// <param name="addMessages"></param>
		public MobileClientChangeRange(ChangeRangeAdapter cloneMe, bool addMessages = true)
		{
			// Copy constructor. Containers are rebuilt with fresh keys, deletion containers are
			// shared by reference, and the record list is copied.
			using (new AppWatch(AppCounter.ChangeRangeCloneTime, AppCounter.ChangeRangeCloneCounter))
			{
				this.InstanceId = cloneMe.InstanceId;
				this._dataContext = cloneMe._dataContext;
				this._session = cloneMe._session;

				this.ModifiedRecordsCollection.ModificationContainers = cloneMe.ModifiedRecordsCollection.ModificationContainers.Values
					.ToDictionary(key => new GlobalKey(key.Record.Key),
						value => new CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer(value)
					);
				this._deletionContainers = cloneMe._deletionContainers.Values
					.ToDictionary(key => new GlobalKey(key.Record.Key),
						value => value
					);
				this.ModifiedRecordsCollection.ModifiedRecords = cloneMe.Records.ToList();

				foreach (var c in this.ModifiedRecordsCollection.ModificationContainers.Values)
				{
					// With addMessages false, the copy carries no field messages.
					if (!addMessages)
					{
						c.Messages = null;
					}
				}

				// DataOptions must exist before SyncDataOptions fills it from the source.
				this.DataOptions = new Dictionary<GlobalKey, Dictionary<string, object>>();
				this.SyncDataOptions(cloneMe.DataOptions);

				this.SyncDbValues(cloneMe.DbOldValues);
				this.LockPriority = cloneMe.LockPriority;
				this.LockObtained = cloneMe.LockObtained;
			}
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileClientChangeRange"/> class.
		/// This is used for the ChangeRange on the client side
		/// </summary>
		/// <param name="dataContext"></param>
		/// <param name="session"></param>
		/// <param name="lockPriority"></param>
		public MobileClientChangeRange(IDataContext dataContext, IApiSession session, LockPriority lockPriority)
		{
			this._dataContext = dataContext;
			this._session = session;
			this.LockPriority = lockPriority;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileClientChangeRange"/> class.
		/// Deserialization c'tor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public MobileClientChangeRange(SerializationInfo info, StreamingContext context)
		{
			// The keys "a" to "j" must match the ones written by the base GetObjectData, plus "f"
			// added below.
			this._dataContext = info.GetValue("b", typeof(IDataContext)) as IDataContext;
			this.ModifiedRecordsCollection.ModificationContainers = info.GetValue("c", typeof(Dictionary<GlobalKey, CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer>)) as Dictionary<GlobalKey, CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer>;
			this._deletionContainers = info.GetValue("d", typeof(Dictionary<GlobalKey, DeletionContainer>)) as Dictionary<GlobalKey, DeletionContainer>;
			this._saveErrors = info.GetValue("e", typeof(List<SysError>)) as List<SysError>;
			this.DataOptions = info.GetValue("f", typeof(Dictionary<GlobalKey, Dictionary<string, object>>)) as Dictionary<GlobalKey, Dictionary<string, object>>;
			this.DbOldValues = info.GetValue("j", typeof(Dictionary<GlobalKey, Dictionary<int, object>>)) as Dictionary<GlobalKey, Dictionary<int, object>>;

			this._instanceId = (Guid)info.GetValue("g", typeof(Guid));
			// Flag byte layout: 1 = broken, 2 = committing, 4 = dead, 8 = lock obtained, 16 = in
			// save context. For example, 10 means committing with the lock obtained.
			var tmp = info.GetByte("a");
			this.LockObtained = (tmp & LockObtainedBit) == LockObtainedBit;
			this.IsInCommitting = (tmp & IsInCommittingBit) == IsInCommittingBit;
			this.IsInSaveContext = (tmp & IsInSaveContextBit) == IsInSaveContextBit;
			this.IsBroken = (tmp & IsBrokenBit) == IsBrokenBit;
			this.IsDead = (tmp & IsDeadBit) == IsDeadBit;
			this.LockPriority = (LockPriority)info.GetInt32("h");

			// Records are only counted for statistics and are not kept.
			var records = info.GetValue("i", typeof(IList<StateTableReader>)) as IList<StateTableReader>;
			if (records != null)
			{
				var cnt = records.Count;
				AppStatistics.Book(
					AppCounter.AffectedRecords,
					cnt);
			}
		}
		/// <summary>
		/// Gets the object data needed to serialize the object.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// DataOptions is written here in addition to the base data, and the deserialization
			// constructor reads it back under "f".
			info.AddValue("f", this.DataOptions);
		}
		/// <summary>
		/// Used to reorder uSyst Records.
		/// To reoder something server side is needed.
		/// </summary>
		/// <param name="utransTableNo"></param>
		/// <param name="otransKey"></param>
		/// <returns></returns>
		public override bool ReorderUtranses(int utransTableNo, StateTableKey otransKey)
		{
			var crr = CallableFactory
				.Call<IChangeRangeApi>()
				.ReorderUtranses(this.InstanceId, utransTableNo, otransKey);

			Replace(crr, null);

			return true;
		}
		/// <summary>
		/// Add a message to the current ChangeRange.
		/// </summary>
		/// <param name="record">The record.</param>
		/// <param name="fId">The value fkenns</param>
		/// <param name="message"></param>
		/// <returns></returns>
		public override CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer AddMessage(IRecord record, int fId, FieldCheckMessage message)
		{
			CheckAccess();
			var cc = CallableFactory.Call<IChangeRangeApi>()
				.AddErrorMessage(this.InstanceId, record.Key, fId, message);
			// A null result from the server leaves the local state unchanged.
			if (cc == null)
			{ return null; }
			var tkey = new GlobalKey(record.Key);
			var sr = cc.Record as StateTableReader;
			// Without a StateTableReader, the container is returned but not tracked locally.
			if (sr == null)
			{ return cc; }
			// Adds the container for a new key, or replaces the existing container for a known
			// key.
			if (!this.ModifiedRecordsCollection.ModificationContainers.ContainsKey(tkey))
			{
				this.ModifiedRecordsCollection.Add(tkey, cc, sr);
			} else
			{
				this.ModifiedRecordsCollection.ModificationContainers[tkey] = cc;
			}
			return cc;
		}
		/// <summary>
		/// Add a message to the current ChangeRange.
		/// </summary>
		/// <param name="record">The record.</param>
		/// <param name="fieldCheckMessage"></param>
		/// <returns></returns>
		public override CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer AddMessage(StateTableReader record, FieldCheckMessage fieldCheckMessage)
		{
			this.CheckAccess();
			var cc = CallableFactory.Call<IChangeRangeApi>()
				.AddMessage(this.InstanceId, record.Key, fieldCheckMessage);
			if (cc == null)
			{ return null; }
			var tkey = new GlobalKey(record.Key);
			var sr = cc.Record as StateTableReader;
			if (sr == null)
			{ return cc; }
			if (!this.ModifiedRecordsCollection.ModificationContainers.ContainsKey(tkey))
			{
				this.ModifiedRecordsCollection.Add(tkey, cc, sr);
			} else
			{
				this.ModifiedRecordsCollection.ModificationContainers[tkey] = cc;
			}
			return cc;
		}
		/// <summary>
		/// Add a modification to the change range
		/// </summary>
		/// <param name="session"></param>
		/// <param name="record"></param>
		/// <param name="recordModifications"></param>
		/// <param name="isCreated"></param>
		/// <returns></returns>
		public override CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer AddModification(IApiSession session, StateTableReader record, Dictionary<int, FieldValueWithBeforeValue> recordModifications, bool isCreated = false)
		{
			// Modifications are only produced on the server. A mobile range has no database
			// connection.
			throw new NotSupportedException("only a ServerChangeRange can add modifications");
		}
		/// <summary>
		/// Add a record to deletion collection
		/// </summary>
		/// <param name="record"></param>
		/// <returns></returns>
		public override DeletionContainer AddToDeletions(StateTableReader record)
		{
			var dc = CallableFactory.Call<IChangeRangeApi>()
				.AddToDeletions(this.InstanceId, record.Key);
			if (dc == null)
			{ return null; }
			var tKey = new GlobalKey(record.Key);
			// A deleted record cannot also stay a pending modification, so its container is
			// dropped.
			if (this.ModifiedRecordsCollection.ModificationContainers.ContainsKey(tKey))
			{
				this.ModifiedRecordsCollection.Remove(tKey);
			}
			this.DeletionContainers[tKey] = dc;
			return dc;
		}
		/// <summary>
		/// Add a utrans record to an otrans
		/// </summary>
		/// <param name="defDbTableNo"></param>
		/// <param name="parent"></param>
		/// <param name="transRecord"></param>
		/// <param name="position"></param>
		/// <param name="mandantId"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public override StateTableReader AddUTransParent(int defDbTableNo, StateTableTransReader parent, StateTableReader transRecord, int position, int mandantId, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			// While committing, changes are only allowed inside a save context. The same guard is
			// used by every mutating method.
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			this.CheckAccess();

			var crr =
				CallableFactory.Call<IChangeRangeApi>()
					.AddUTransParent(this.InstanceId, defDbTableNo, parent.Key, transRecord.Key, position, mandantId, this._dataContext, session, restrictionOptions);

			this.Replace(crr.ChangeRange, session);

			return crr.Record;
		}
		/// <summary>
		/// Link utrans to a specified otrans.
		/// Is checked if the defnos are right.
		/// </summary>
		/// <param name="otrans"></param>
		/// <param name="utransToAdd"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		public override void AddUTransParent(StateTableTransReader otrans, StateTableUTransReader utransToAdd, IApiSession session, RestrictionSet restrictionOptions)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			// Fails if otrans is not the otrans table of utransToAdd's table.
			DefGuard.IsOTrans("otrans should be the otrans table of utransToAdd",
				otrans.Key.DefDbTableNo,
				utransToAdd.Key.DefDbTableNo);

			var crr =
				CallableFactory.Call<IChangeRangeApi>()
					.LinkUTransToOTrans(this.InstanceId, otrans.Key, utransToAdd.Key, session, restrictionOptions);

			this.Replace(crr, session);
		}
		/// <summary>
		/// Check a record for consistency and uniqueness and sets the iscardchanged flag
		/// </summary>
		/// <param name="session"></param>
		/// <param name="record"></param>
		/// <param name="checkUniqueFields"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="records"></param>
		/// <param name="isCardChangedFlag"></param>
		/// <param name="commitChangesIfError"></param>
		/// <param name="forceCheckRecord"></param>
		/// <param name="values"></param>
		/// <returns>returns false if the record has errors.</returns>
		public override bool CheckAndSetIsCardChanged(IApiSession session, IRecord record, bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<IRecord> records, bool isCardChangedFlag, bool commitChangesIfError = true, bool forceCheckRecord = false, params FieldValue[] values)
		{
			if (this.IsInCommitting &&
				!this.IsInSaveContext)
			{
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			// lock record
			if (values != null &&
				values.Any() &&
				!this.LockObtained)
			{
				Locking(this, record as StateTableReader, session);
			}

			FieldCheckMessage fieldCheckMessage = null;
			// check for password guidelines
			if (record.Key.DefDbTableNo == NamedTables.ObjStaff && values != null)
			{
				var paswordValueField = values
					.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword);

				var newUserType = values
					.FirstOrDefault(v => v.FId == (int)FKenns.UserName);

				// The check also runs when no new password is sent but the stored one is empty. In
				// that case the empty string is checked.
				if (paswordValueField != null || (string.IsNullOrEmpty(record.Value<string>(this, record.Key.DefDb().FieldsFId(FKenns.PersonalPassword), session))))
				{
					fieldCheckMessage = this.CheckPasswordGuideLines(record, paswordValueField != null
						? paswordValueField.Value
						: "", newUserType);
				}

				// The plain password is replaced in place by its hash before the values go to the
				// server. The caller's FieldValue is changed as a side effect, so the server never
				// receives the clear text.
				if (!string.IsNullOrEmpty(paswordValueField?.Value?.ToString()))
				{
					paswordValueField.Value = CyroTix.Toolkit.Util.Util.ComputeHash(paswordValueField.Value.ToString());
				}
			}

			// The timestamps of the affected records are sent to the server for the unique check.
			var recAffectedList = new List<KeyTimeStamp>(); // for unique check
			if (records != null)
			{
				foreach (var affectedRecord in records)
				{
					recAffectedList.Add(new KeyTimeStamp(affectedRecord, this, session));
				}
			}

			// check
			var ret = CallableFactory
				.Call<IChangeRangeApi>()
				.CheckAndSetIsCardChanged(
					this.InstanceId,
					new KeyTimeStamp(record, this, session),
					session,
					this._dataContext,
					checkUniqueFields,
					restrictionOptions,
					recAffectedList,
					isCardChangedFlag,
					commitChangesIfError,
					forceCheckRecord,
					"",
					CallSource.Client,
					values);

			// The server's result replaces the local state first. The local message edits below
			// would be lost if they ran before this Replace.
			this.Replace(ret.ChangeRange, session);

			// remove old password guidelines message
			// this must be done locally to correctly set all messages updated

			if (record.Key.DefDbTableNo == NamedTables.ObjStaff)
			{
				// Any previous guideline message is removed before a new one is added. Without
				// this, a stale message would remain after the password is fixed.
				this.RemoveMessage(record, (int)FKenns.PersonalPassword);
			}

			// add guidelines check
			if (fieldCheckMessage != null)
			{
				this.AddMessage(record, (int)FKenns.PersonalPassword, fieldCheckMessage);
			}

			// The remaining code runs only when a password was sent on table 126 and passed the
			// guidelines.
			if (fieldCheckMessage != null || record.Key.DefDbTableNo != NamedTables.ObjStaff || values == null || values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword) == null)
			{
				return ret.Status;
			}

			var key = new GlobalKey(record);

			if (!this.ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer cont))
			{ return ret.Status; }

			// The local password message is removed again here, so a server-side message cannot
			// block a password that passed the guidelines.
			if (cont.Messages != null && cont.Messages.ContainsKey((int)FKenns.PersonalPassword))
				cont.Messages.Remove((int)FKenns.PersonalPassword);
			return ret.Status;
		}
		/// <summary>
		/// Check a record for consistency and uniqueness
		/// </summary>
		/// <param name="session"></param>
		/// <param name="record"></param>
		/// <param name="checkUniqueFields"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="commitChangesIfError"></param>
		/// <param name="forceCheckRecord"></param>
		/// <param name="rulename"></param>
		/// <param name="values"></param>
		/// <returns>returns false if the record has errors.</returns>
		public override bool Check(IApiSession session, StateTableReader record, bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", params FieldValue[] values)
		{
			if (this.IsInCommitting &&
				!this.IsInSaveContext)
			{
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			// lock record
			if (values != null &&
				values.Any() &&
				!this.LockObtained)
			{
				Locking(this, record, session, rulename);
			}

			FieldCheckMessage fieldCheckMessage = null;
			// check for password guidelines
			if (record.Key.DefDbTableNo == NamedTables.ObjStaff && values != null)
			{
				// This block mirrors CheckAndSetIsCardChanged. The two copies must be changed
				// together.
				var paswordValueField = values
					.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword);

				var newUserType = values
					.FirstOrDefault(v => v.FId == (int)FKenns.UserName);

				if (paswordValueField != null || (string.IsNullOrEmpty(record.Value<string>(this, FKenns.PersonalPassword, session))))
				{
					fieldCheckMessage = this.CheckPasswordGuideLines(record, paswordValueField != null
						? paswordValueField.Value
						: "", newUserType);
				}

				// The password is hashed after the guideline check and before the server call, as
				// in CheckAndSetIsCardChanged.
				if (!string.IsNullOrEmpty(paswordValueField?.Value?.ToString()) )
				{
					paswordValueField.Value = CyroTix.Toolkit.Util.Util.ComputeHash(paswordValueField.Value.ToString());
				}
			}

			// check
			var ret = CallableFactory
				.Call<IChangeRangeApi>()
				.Check(
					this.InstanceId,
					new KeyTimeStamp(record, this, session),
					session,
					this._dataContext,
					checkUniqueFields,
					restrictionOptions,
					commitChangesIfError,
					forceCheckRecord,
					rulename,
					CallSource.Client,
					values);
			// Replace must happen before the local message edits below, otherwise they are
			// overwritten.
			this.Replace(ret.ChangeRange, session);

			// remove old password guidelines message
			// this must be done locally to correctly set all messages updated
			if (record.Key.DefDbTableNo == NamedTables.ObjStaff)
			{
				this.RemoveMessage(record, (int)FKenns.PersonalPassword);
			}

			// add guidelines check
			if (fieldCheckMessage != null)
			{
				this.AddMessage(record, (int)FKenns.PersonalPassword, fieldCheckMessage);
			}

			if (fieldCheckMessage != null || record.Key.DefDbTableNo != NamedTables.ObjStaff || values == null || values.FirstOrDefault(v => v.FId == (int)FKenns.PersonalPassword) == null)
			{
				return ret.Status;
			}

			var key = new GlobalKey(record);

			if (!this.ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer cont))
			{ return ret.Status; }

			if (cont.Messages != null && cont.Messages.ContainsKey((int)FKenns.PersonalPassword))
				cont.Messages.Remove((int)FKenns.PersonalPassword);
			return ret.Status;
		}
		/// <summary>
		/// Synchronize the changes
		/// </summary>
		public void SyncModifications()
		{
			var crr =
				CallableFactory
					.Call<IChangeRangeApi>()
					.GetServerChangeRange(this.InstanceId);

			this.Replace(crr, null);
		}
		/// <summary>
		/// Check modifications state for a single record.
		/// True: if changes made, false: either nothing changed or an change error occured
		/// </summary>
		/// <param name="record"></param>
		/// <returns></returns>
		public override bool CheckModificationsState(StateTableReader record)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.CheckModificationsState(this.InstanceId, record.Key);

			this.Replace(crr.ChangeRange, null);

			return crr.Status;
		}
		/// <summary>
		/// API METHOD
		/// </summary>
		/// <returns></returns>
		public override StateTableReader[] Clear()
		{
			var res = CallableFactory.Call<IChangeRangeApi>()
				.Clear(this.InstanceId);

			this.Replace(res.ChangeRange, null);

			return res.Records;
		}
		/// <summary>
		/// Clears the and dispose.
		/// </summary>
		public override void ClearAndDispose()
		{
			CallableFactory.Call<IChangeRangeApi>()
				.ClearAndDispose(this.InstanceId);
		}
		/// <summary>
		/// Commit a single record
		/// </summary>
		/// <param name="rec"></param>
		/// <param name="session"></param>
		/// <param name="updateOldDbValues"></param>
		/// <param name="restrictionOptions"></param>
		public override void Commit(ref StateTableReader rec, IApiSession session, bool updateOldDbValues, RestrictionSet restrictionOptions)
		{
			// Just take the call modifications from the server
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.Commit(this.InstanceId, rec.Key, session, updateOldDbValues, restrictionOptions);
			this.Replace(crr.ChangeRange, session);
		}
		/// <summary>
		/// Commit all unmodified records.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		public override void CommitUnmodified(IApiSession session, RestrictionSet restrictionOptions)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.CommitUnmodified(this.InstanceId, session, restrictionOptions);
			this.Replace(crr, session);
		}
		/// <summary>
		/// Create a record.
		/// </summary>
		/// <param name="defDb"></param>
		/// <param name="session"></param>
		/// <param name="parent"></param>
		/// <param name="pcName"></param>
		/// <param name="pcUserName"></param>
		/// <param name="newRecordId"></param>
		/// <param name="predecessor"></param>
		/// <param name="ifUTransObjCatParent"></param>
		/// <param name="ifDoubleSidedOtherParent"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="clientId"></param>
		/// <param name="utransUniqueId"> </param>
		/// <param name="ifUtransChildTransGuid"> </param>
		/// <returns></returns>
		public override StateTableReader Create(DefDb defDb, IApiSession session, StateTableReader parent = null, string pcName = null, string pcUserName = null, Guid? newRecordId = null, StateTableReader predecessor = null, StateTableObjCatReader ifUTransObjCatParent = null, StateTableReader ifDoubleSidedOtherParent = null, Guid? utransUniqueId = null, Guid? ifUtransChildTransGuid = null, RestrictionSet restrictionOptions = null, int? clientId = null)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			// Double-sided trans tables cannot be created from a mobile client.
			if (defDb is DefDbTrans dbTrans && dbTrans.IsDoubleSidedTrans)
			{
				throw new Exception("double sided transes are not suppored on mobile right now");
			}

			var ret = CallableFactory.Call<IChangeRangeApi>()
				.Create(
					this.InstanceId,
					defDb.TableNo,
					session,
					this._dataContext,
					parent != null ? parent.Key : null,
					pcName,
					pcUserName,
					newRecordId,
					predecessor != null ? predecessor.Key : null,
					ifUTransObjCatParent != null ? ifUTransObjCatParent.Key : null,
					ifDoubleSidedOtherParent != null ? ifDoubleSidedOtherParent.Key : null,
					utransUniqueId,
					ifUtransChildTransGuid,
					restrictionOptions,
					clientId,
					CallSource.Client);

			this.Replace(ret.ChangeRange, session);
			return ret.Record;
		}
		/// <summary>
		/// Create a trans linking record (verknüpft).
		/// </summary>
		/// <param name="defDb"></param>
		/// <param name="session"></param>
		/// <param name="successor"></param>
		/// <param name="parent"></param>
		/// <param name="pcName"></param>
		/// <param name="pcUserName"></param>
		/// <param name="predecessor"> </param>
		/// <param name="restrictionOptions"></param>
		/// <param name="clientId"></param>
		/// <returns></returns>
		public override StateTableReader CreateTransLinkRecord(DefDb defDb, IApiSession session, IRecord successor, StateTableReader parent = null, string pcName = null, string pcUserName = null, StateTableReader predecessor = null, RestrictionSet restrictionOptions = null, int? clientId = default(int?))
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			// Call it on the server
			var ret =
				CallableFactory.Call<IChangeRangeApi>()
					.CreateTransLinkRecord(
						this.InstanceId,
						defDb.TableNo, successor.Key,
						session,
						this._dataContext,
						parent?.Key,
						pcName,
						pcUserName,
						predecessor != null ? predecessor.Key : null,
						restrictionOptions,
						clientId);

			this.Replace(ret.ChangeRange, session);

			return ret.Record;
		}
		/// <summary>
		/// Delete trans link of the utrans and otrans.
		/// Predecessor is the otrans, successor is the utrans
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictions"></param>
		/// <param name="predecessorGuid"></param>
		/// <param name="predecessorDefno"></param>
		/// <param name="successorGuid"></param>
		/// <param name="successorDefno"></param>
		/// <returns></returns>
		public override bool DeleteLink(IApiSession session, RestrictionSet restrictions, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			var ret = CallableFactory.Call<IChangeRangeApi>().DeleteLink(this.InstanceId, session, restrictions, predecessorGuid, predecessorDefno, successorGuid, successorDefno);
			this.Replace(ret.ChangeRange, session);
			return ret.Status;
		}
		/// <summary>
		/// Delete a record.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="isTransBasisTrans"></param>
		/// <param name="records"></param>
		public override void Delete(IApiSession session, RestrictionSet restrictionOptions, bool isTransBasisTrans, params StateTableReader[] records)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			this.CheckAccess();

			var keysToDelete = new KeyTimeStamp[records.Length];
			for (var i = 0; i < records.Length; i++)
			{
				var record = records[i];
				keysToDelete[i] = new KeyTimeStamp(record, this, session);
			}
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.Delete(
					this.InstanceId,
					session,
					restrictionOptions,
					CallSource.Client,
					keysToDelete);
			this.Replace(crr, session);
		}
		/// <summary>
		/// Dispose the cr
		/// </summary>
		public override void Dispose()
		{
			CallableFactory.Call<IChangeRangeApi>()
				.Dispose(this.InstanceId);
		}
		/// <summary>
		/// Save the entire changerange
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="callOriginatedFromClient"></param>
		/// <returns></returns>
		public override bool Save(IApiSession session, RestrictionSet restrictionOptions, bool callOriginatedFromClient = false)
		{
			// Both names are passed as null and the session is ignored. Success means a non-null
			// reader whose result is Success.
			var reader = this.Save(null, null, restrictionOptions);
			return reader != null && reader.Result == ApiCallResult.Success;
		}
		/// <summary>
		/// Save the entire changerange with a reader.
		/// </summary>
		/// <param name="pcName"></param>
		/// <param name="pcUserName"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="clearChangeRange"></param>
		/// <returns></returns>
		public override IReaderState<ApiCallResult> Save(string pcName = null, string pcUserName = null, RestrictionSet restrictionOptions = null, bool clearChangeRange = true)
		{
			// A range with errors is not sent to the server, and the method returns null.
			if (this.GetHasError())
			{ return null; }

			var allKeys = this.Records.Select(r => r.Key).ToArray();

			// send to server
			var saveErg = CallableFactory.Call<IChangeRangeApi>()
				.SaveChangeRange(
					this.InstanceId,
					allKeys,
					this._dataContext,
					true,
					pcName,
					pcUserName,
					restrictionOptions,
					clearChangeRange);

			// replace data inside this range
			this.Replace(saveErg.ChangeRange, null, saveErg.Status.Payload == ApiCallResult.Success);
			// ret values
			return saveErg.Status;
		}
		/// <summary>
		/// Move a trans to another otrans.
		/// </summary>
		/// <param name="trans"></param>
		/// <param name="newParent"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public override bool Move(StateTableTransReader trans, StateTableObjCatReader newParent, IApiSession session, RestrictionSet restrictionOptions)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			this.CheckAccess();

			// Call it on the server
			var oldParentKey = new KeyTimeStamp(trans, this, session);
			var newParentKey = new KeyTimeStamp(newParent, this, session);

			var ret = CallableFactory.Call<IChangeRangeApi>()
				.MoveTrans(this.InstanceId, session, restrictionOptions, oldParentKey, newParentKey);
			this.Replace(ret.ChangeRange, session);
			return ret.Status;
		}
		/// <summary>
		/// Sets the changes in the changerange.
		/// </summary>
		/// <param name="updates"></param>
		/// <param name="deletions"></param>
		/// <param name="addMessages"></param>
		public override void SetChanges(Dictionary<GlobalKey, CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer> updates, Dictionary<GlobalKey, DeletionContainer> deletions, bool addMessages = true)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SetChanges(this.InstanceId, updates, deletions, addMessages);
			this.Replace(crr, null);
		}
		/// <summary>
		/// Set the is card change flag
		/// </summary>
		/// <param name="record"></param>
		/// <param name="flag"></param>
		public override void SetIsCardChanged(IRecord record, bool flag)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SetIsCardChange(this.InstanceId, record.Key, flag);
			this.Replace(crr, null);
		}
		/// <summary>
		/// Set the is card change flag
		/// </summary>
		/// <param name="records"></param>
		/// <param name="flag"></param>
		public override void SetIsCardChanged(IEnumerable<IRecord> records, bool flag)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SetMultipleIsCardChange(this.InstanceId, records.Select(r => r.Key).ToList(), flag);
			this.Replace(crr, null);
		}
		/// <summary>
		/// Set the specified option
		/// </summary>
		/// <param name="packageId">the option package id</param>
		/// <param name="key">the option key</param>
		/// <param name="value">the option value</param>
		/// <param name="record">the record for the option</param>
		public override void SetOption(int packageId, string key, object value, IRecord record)
		{
			// Only null, strings and value types are accepted as option values. Any other value is
			// recorded as a save error and nothing is sent.
			if (value != null && !(value is string) && !TypeUtil.IsValueType(value.GetType()))
			{
				this.SaveErrors.Add(new SysError(new Exception(), 100417, LangHelper.T("6724#Ungültiger Wert: {0}", value)));
				return;
			}
			var keyTs = record == null ? null : new KeyTimeStamp(record, this);
			var ret = CallableFactory.Call<IChangeRangeApi>()
				.SetOption(this.InstanceId, packageId, key, value, keyTs);
			this.Replace(ret, null);
		}
		/// <summary>
		/// Set a dictionary of options in the options dictionary
		/// </summary>
		/// <param name="options"></param>
		public override void SetOptions(Dictionary<GlobalKey, Dictionary<string, object>> options)
		{
			// Invalid options are collected first and removed afterwards, because removing entries
			// while enumerating the dictionary would throw. The caller's dictionary is modified.
			foreach (var records in options)
			{
				var invalidOptionsWithKey = new List<string>();
				foreach (var option in records.Value)
				{
					if (option.Value != null && !(option.Value is string) && !TypeUtil.IsValueType(option.Value.GetType()))
					{
						invalidOptionsWithKey.Add(option.Key);
					}
				}

				foreach (var option in invalidOptionsWithKey)
				{
					this.SaveErrors.Add(new SysError(new Exception(), 100417, LangHelper.T("6724#Ungültiger Wert: {0}", records.Value[option])));
					records.Value.Remove(option);
				}
			}

			var ret = CallableFactory.Call<IChangeRangeApi>()
				.SetOptions(this.InstanceId, options);
			this.Replace(ret, null);
		}
		/// <summary>
		/// Set implicit values as trigger in a record (must be unlocked)
		/// </summary>
		/// <param name="record"></param>
		/// <param name="session"></param>
		/// <param name="values"></param>
		public override void SetValueImplicit(StateTableReader record, IApiSession session, params FieldValue[] values)
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SetValuesImplicit(this.InstanceId, record.Key, session, values);
			this.Replace(crr, session);
		}
		/// <summary>
		/// Synchronize a changerange with another
		/// </summary>
		/// <param name="record"></param>
		/// <param name="vals"></param>
		/// <param name="session"></param>
		internal override void Sync(StateTableReader record, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
		{
			if (record == null)
			{ return; }

			var crr = CallableFactory.Call<IChangeRangeApi>()
				.Sync(
					this.InstanceId,
					new KeyTimeStamp(record, this, session),
					vals,
					session);
			this.Replace(crr, session);
		}
		/// <summary>
		/// Synchronize a lot of changes
		/// </summary>
		/// <param name="changes"></param>
		/// <param name="session"></param>
		/// <param name="changeId"></param>
		internal override void SyncModifications(IEnumerable<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>> changes, IApiSession session, ulong changeId = UInt64.MaxValue)
		{
			var convertedChanges = new List<SyncChange>();
			// Avoids a second enumeration when the input is already a list.
			foreach (var change in (changes as IList<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>>) ?? changes.ToList())
			{
				convertedChanges.Add(
					new SyncChange()
					{
						TimeStamp = new KeyTimeStamp(change.Key, this, session),
						Changes = change.Value
					}
				);
			}

			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SyncModifications(this.InstanceId, convertedChanges, session, changeId);
			this.Replace(crr, session);
		}
		/// <summary>
		/// Synch new messages from the server
		/// </summary>
		/// <param name="newMessages"></param>
		public override void SyncNewMessages(IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages)
		{
			// Empty or null input skips the server call.
			if (newMessages == null || newMessages.Count == 0)
			{ return; }

			var crr = CallableFactory.Call<IChangeRangeApi>()
				.SyncNewMessages(this.InstanceId, newMessages);
			this.Replace(crr, null);
		}
		/// <summary>
		/// Replace all modifications with crSource
		/// </summary>
		/// <param name="crSource"></param>
		/// <param name="session"></param>
		/// <param name="successed"></param>
		public void Replace(ChangeRangeAdapter crSource, IApiSession session, bool successed = true)
		{
			// Replacing with itself or with null leaves the state untouched: the same object, not the same instance id
			// (the server's copy of this range has this range's id).
			if (ReferenceEquals(this, crSource) ||
				crSource == null)
			{ return; }

			this._session = session;
			// When saving fails, the pending changes stay unchanged, but errors, lock state and
			// dead flag are still taken over.
			if (successed)
			{
				this.ModifiedRecordsCollection.ModificationContainers = crSource.ModifiedRecordsCollection.ModificationContainers;
				this._deletionContainers = crSource._deletionContainers;
				this.ModifiedRecordsCollection.ModifiedRecords = crSource.ModifiedRecordsCollection.ModifiedRecords;
				this.DbOldValues = crSource.DbOldValues;
				this.AffectedRecords = crSource.AffectedRecords;
			}
			// Save errors and lock state are taken from the server even on failure, so the caller
			// can see why the save failed.
			this.SaveErrors = crSource.SaveErrors;
			this.LockObtained = crSource.LockObtained;
			crSource.IsBroken = true;
			this.IsDead = crSource.IsDead;
		}
		/// <summary>
		/// Returns the first policy violation found as an error message for the password field, or
		/// null when the password is acceptable or the policy does not apply. The checks run in
		/// order: length, login name, forbidden terms, then complexity.
		/// </summary>
		private FieldCheckMessage CheckPasswordGuideLines(IRecord record, object newValue, FieldValue newUserType)
		{
			// Password Policy Service aktiv? 
			var defUser = record.Key.DefDb();
			var userType = newUserType != null ? newUserType.Value : record.Value<string>(this, record.Key.DefDb().FieldsFId(FKenns.UserName));
			var relevantUserTypes = new[] { SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Personal"), SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Interface") };
			// Only personal and interface user types are subject to the policy. A null user type
			// also skips all checks.
			if (userType == null || !relevantUserTypes.Any(x => x.IsInList(userType.ToString())))
			{
				// Password guidlines only relevant for personal and interface users
				return null;
			}
			// The policy switch is read per mandant of the record and per install. When it is off,
			// no guideline message is produced.
			if (!CallableFactory.Call<IRightsApi>().PasswordPolicyActive(
				record.Value<string>(this, defUser.FieldsFId(FKenns.MandatorId)), SecurityToken.FromThread().InstallId))
			{
				return null;
			}

			var defField = defUser.FieldsFId(FKenns.PersonalPassword);
			// A null new value is treated as an empty password, which passes the length check.
			var newPw = (newValue != null) ? newValue.ToString() : "";

			// check min pw length
			var minPwLength = SvoAccessManager.Instance()[0].IntEntry("Security.RightsManagement.MinimumPasswordLength");
			// An empty password passes the length check, so a blank password is still accepted.
			// With a minimum of 8, "abc" fails, while "" and "abcdefgh" pass.
			if (newPw.Length != 0 && newPw.Length < minPwLength)  // No pw at all is also valid - set by admin
			{
				return new FieldCheckMessage(
					true,
					10004,
					defField,
					LangHelper.T("6218#Personal-Passwort-Länge mindestens {0} Zeichen", minPwLength) + defField.Name + " (" + defUser.Name + ")");
			}

			// prevent login name as password component
			if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PreventLoginName"))
			{
				var loginName = record.Value<string>(this, defUser.FieldsFId(FKenns.UserName)) ;
				// The login name is compared case-insensitively as a substring, so "Max" rejects
				// "xmax1". An empty or null login name disables this check.
				if (!string.IsNullOrEmpty(loginName) && newPw.ToLower().Contains(loginName.ToLower()))
				{
					return new FieldCheckMessage(
						true,
						10004,
						defField,
						LangHelper.T("7616#Das Passwort darf nicht den Loginnamen enthalten.") + defField.Name + " (" + defUser.Name + ")");
				}
			}

			// check pw for blacklist terms
			var blackList = SvoAccessManager.Instance()[0].StringEntry("Security.RightsManagement.PwBlackList");
			if (!string.IsNullOrEmpty(blackList))
			{
				// Terms are separated by ';' and compared case-insensitively as substrings. Empty
				// terms, such as one from a trailing ';', are skipped.
				foreach (var term in blackList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (newPw.ToLower().Contains(term.ToLower()))
					{
						return new FieldCheckMessage(
							true,
							10004,
							defField,
							LangHelper.T("8908#Das Passwort darf nicht den Begriff '{0}' enthalten.", term) + defField.Name + " (" + defUser.Name + ")");
					}
				}
			}

			// check pw if complex
			if (!SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PwComplexity"))
			{ return null; }

			// Complexity rule keys are the localized rule texts and values say whether the
			// password matches. A single failed rule passes, because the loop only returns once it
			// sees a second failure. The message then names the first failed rule. For example
			// "abcdefgh" fails uppercase, digits and special characters, and the message names the
			// uppercase rule.
			var rules = new Dictionary<string, bool>();
			rules.Add(LangHelper.T("7607#Großbuchstaben von A bis Z"), Regex.IsMatch(newPw, @"[A-Z]+"));
			rules.Add(LangHelper.T("7608#Kleinbuchstaben von a bis z"), Regex.IsMatch(newPw, @"[a-z]+"));
			rules.Add(LangHelper.T("7609#Ziffern von 0 bis 9"), Regex.IsMatch(newPw, @"[0-9]+"));
			// The leading '-' keeps the dash from forming a range inside the character class. The
			// single quote stays unescaped inside the verbatim string, while the double quote is
			// doubled.
			rules.Add(LangHelper.T("7610#Mindestens ein Sonderzeichen (z.b. !, $, #, %)"), Regex.IsMatch(newPw, @"[-~!=@#§$%&^*()_+{}:|""?`;',./[\]]+")); // leading - for no range; simple quote must not be escaped!!
			var failedRules = "";
			// Dictionary enumeration here follows insertion order in practice, so "first failed
			// rule" means the first one added above.
			foreach (var failedRule in rules.Where(kvp => !kvp.Value))
			{
				if (failedRules != "")
				{
					return new FieldCheckMessage(
						true,
						10004,
						defField,
						LangHelper.T("7615#Das Passwort entspricht nicht den Komplexitätsrichtlinien. Bedingung {0} nicht erfüllt.", failedRules) + defField.Name + " (" + defUser.Name + ")");
				}
				failedRules = failedRule.Key;
			}

			return null;
		}
		/// <summary>
		/// Remove the message from the current changerange
		/// </summary>
		/// <param name="record"></param>
		/// <param name="fId"></param>
		public void RemoveMessage(IRecord record, int fId)
		{
			// Failures are only logged. Removing a message never throws to the caller.
			try
			{
				this.CheckAccess();
				if (!this.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer cc))
				{ return; }

				// The server is only told about the removal when a message was actually removed
				// locally.
				var removed = cc.Messages?.Remove(fId);
				if (removed != null && removed.Value)
				{
					CallableFactory.Call<IChangeRangeApi>()
						.RemoveMessage(this.InstanceId, record.Key, fId);
				}
			}
			catch (Exception ex)
			{
				Framework.Logging.LogWrapper.LogException(ex, "error while removing message");
			}
		}
		/// <summary>
		/// Remove some change ranges from the server and then check the new record
		/// </summary>
		/// <param name="session"></param>
		/// <param name="changeRangesToRemove"></param>
		/// <param name="record"></param>
		/// <param name="restrictionOptions"></param>
		public void RemoveChangeRangesAndCheck(IApiSession session, List<Guid> changeRangesToRemove, IRecord record, RestrictionSet restrictionOptions)
		{
			if (this.IsInCommitting && !this.IsInSaveContext)
			{
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			var crr = CallableFactory
				.Call<IChangeRangeApi>()
				.ClearOldAndCheckNewRecord(
					changeRangesToRemove,
					this.InstanceId,
					new KeyTimeStamp(record, this, session),
					restrictionOptions,
					session);
			this.Replace(crr.ChangeRange, session);
			// The password message is removed locally after Replace, the same way as in Check.
			if (this.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record), out CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer cc))
			{
				if (cc.Messages != null && cc.Messages.ContainsKey((int) FKenns.PersonalPassword))
				{
					cc.Messages.Remove((int) FKenns.PersonalPassword);
				}
			}
		}
		/// <summary>
		/// Remove all locks
		/// </summary>
		public override void ClearLocks()
		{
			var crr = CallableFactory.Call<IChangeRangeApi>()
				.ClearLocks(this.InstanceId);
			this.Replace(crr, null);
		}
	}
}
