/*
 * Tracks the pending changes of one change range before they are saved. Modified records sit in
 * ModifiedRecordsCollection and deleted ones in _deletionContainers, both keyed by GlobalKey, and
 * save errors and a lazily created UTransCache sit alongside them. IsRecordCreated,
 * WasRecordCreated and RecordMessages look in these containers first; for trans records they also
 * look at the linked side, and some of them fall back to the session. AddToDeletions moves a
 * record from the modifications into the deletions. Subclasses supply Dispose, the checks, Save
 * and ReorderUtranses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using ZalroNor.Context;
using ZalroNor.Reflection;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Data;
using CyroTix.MultiLang;
using CyroTix.Restricts;
using CyroTix.Server.Configuration;
using CyroTix.Server.CoreApi;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using ChangeContainer = CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer;
using DbField = CyroTix.DefLib.Access.Db.Field;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
	[Serializable]
	[DebuggerDisplay(@"[ChangeRange(UniqueId={InstanceId})]")]
	public abstract partial class ChangeRangeAdapter : IDisposable, ISerializable, IDebugValue, ISyncWithWebClient,IChangeRange, IDeserializationCallback
	{
		/// <summary>
		/// Each constant is a different single bit (1, 2, 4 up to 128), so all eight fit in one
		/// byte, can be combined with | and can be tested with &amp;; for example IsBrokenBit |
		/// LockObtainedBit is 0x9.
		/// </summary>
		protected const byte IsBrokenBit = 0x1;
		protected const byte IsInCommittingBit = 0x2;
		protected const byte IsDeadBit = 0x4;
		protected const byte LockObtainedBit = 0x8;
		protected const byte IsInSaveContextBit = 0x10;
		protected const byte UTransListChangedBit = 0x20;
		protected const byte DisposedBit = 0x40;
		protected const byte CloneBit = 0x80;
		
		/// <summary>
		/// Short keys for the entries written to serialization info; each must stay distinct and
		/// unchanged, because a value can only be read back under the key it was written with.
		/// </summary>
		protected const string BoolFlagsSerialization = "a";
		protected const string DataContextSerialization = "b";
		protected const string ModificationsSerialization = "c";
		protected const string DeletionsSerialization = "d";
		protected const string SaveErrorsSerialization = "e";
		protected const string DataOptionsSerialization = "f";
		protected const string InstanceIdSerialization = "g";
		protected const string LockPrioritySerialization = "h";
		protected const string AffectedRecordsSerialization = "i";
		protected const string DbOldValuesSerialization = "j";

		protected internal IDataContext _dataContext = null!;
		
		private UTransCache _utransCache;
		protected List<SysError> _saveErrors;
		
		[NonSerialized]
		protected internal IApiSession _session = null!;
		
		/// <summary>
		/// Each thread gets its own stack, and the field starts out null on every thread, so code
		/// using it must create the stack on the thread where it is first needed.
		/// </summary>
		[ThreadStatic]
		private static Stack<ChangeRangeAdapter> _saveContextStack;
        

		/// <summary>
		/// The cache is created on first access only, so the event handler is attached exactly
		/// once, however often the getter runs.
		/// </summary>
		internal UTransCache UTransCache
		{
			get
			{
				if(_utransCache != null)
					return _utransCache;
				_utransCache = new UTransCache();
				_utransCache.UTransListChanged += _utransCache_UTransListChanged;
				return _utransCache;
			}
		}

		/// <summary>
		/// The table number is ignored: a change on any table sets the flag.
		/// </summary>
		private void _utransCache_UTransListChanged(int tableNo)
			=> this.UtransListChanged = true;

		public Guid InstanceId
		{
			get
			{
				return _instanceId;
			}
			set
			{
				_instanceId = value;
			}
		}
		
		private bool _syncWithWebClient;
		protected bool _disposed;
		protected bool _isClone;
        public abstract void Dispose();
        public bool IsDisposed => _disposed;
        public bool IsClone => _isClone;

        public void ResetSyncWithWebClientFlag()
            => _syncWithWebClient = false;

        public bool SyncWithWebClient
        {
            get
            {
                return _syncWithWebClient;
            }
            set
            {
                _syncWithWebClient = value;
            }
        }

        public IDataContext DataContext { get { return _dataContext; } }
        public bool UtransListChanged { get; set; }
        /// <summary>
        /// Combines the instance id hash, the hash of each modification container's Modifications
        /// and the hash of each save error with XOR, so the order of the containers does not
        /// matter. Reading SaveErrors creates an empty list if none exists yet.
        /// </summary>
        public int HashCode
        {
            get
            {
                return InstanceId.GetHashCode()
                        ^ ModifiedRecordsCollection.ModificationContainers.Values.Aggregate(
                            0, (current, chc) => current ^ chc.Modifications.GetHashCode())
                        ^ _deletionContainers.Values.Aggregate(
                            0, (current, chc) => current)
                        ^ SaveErrors.Aggregate(0, (current, o) => current ^ o.GetHashCode());
            }
        }

        /// <summary>
        /// Checks only this range's containers, not the session. For a mirror trans the main side
        /// is checked as well, and for a double-sided trans the other side; for any other trans
        /// otherSideTrans stays the record itself, so the second lookup repeats the first.
        /// </summary>
        public bool IsRecordCreated(IRecord record)
        {
	        if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out var chc) && chc.Created)
                return true;

	        if (record is StateTableTransReader recordTrans)
	        {
		        StateTableTransReader otherSideTrans = recordTrans;
		        if (recordTrans.IsMirrorTrans)
		        {
			        otherSideTrans = recordTrans.TransRecordMainSide;
		        }
		        else if (recordTrans.IsDoubleSided)
		        {
			        otherSideTrans = recordTrans.TransRecordOtherSide;
		        }

		        if (otherSideTrans != null && 
		            ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(otherSideTrans.Key), out chc) &&
		            chc.Created)
		        {
			        return true;
		        }
	        }

            return false;
        }

		/// <summary>
		/// Same container checks as IsRecordCreated; afterwards it asks the session about the
		/// record key and then the linked trans key. For a record that is not a trans,
		/// otherSideTrans stays null, so only the record's own key is asked. A null session gives
		/// false once the containers have no match.
		/// </summary>
		public bool WasRecordCreated(IRecord record, IApiSession session)
		{
			if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out var chc) && chc.Created)
				return true;

			StateTableTransReader otherSideTrans = null;
			if (record is StateTableTransReader recordTrans)
			{
				otherSideTrans = recordTrans;
				if (recordTrans.IsMirrorTrans)
				{
					otherSideTrans = recordTrans.TransRecordMainSide;
				}
				else if (recordTrans.IsDoubleSided)
				{
					otherSideTrans = recordTrans.TransRecordOtherSide;
				}

				if (otherSideTrans != null &&
				    ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(otherSideTrans.Key), out chc) &&
				    chc.Created)
				{
					return true;
				}
			}

			if (session == null)
				return false;
			bool val = session.IsCreated(record.Key);
			if (!val && otherSideTrans != null)
			{
				val = session.IsCreated(otherSideTrans.Key);
			}
			return val;
		}

		/// <summary>
		/// A deletion container in this range wins; otherwise the session decides, and without a
		/// session the answer is false.
		/// </summary>
		public bool IsRecordDeleted(IRecord record, IApiSession session = null)
		{
			if (_deletionContainers.ContainsKey(new GlobalKey(record.Key)))
				return true;
			return session?.IsDeleted(record.Key) ?? false;
		}

        /// <summary>
        /// True as soon as any field message of any record is an error; with no messages at all the
        /// result is false.
        /// </summary>
        public bool GetHasError()
        {
	        var messages = Messages();
	        if (messages == null)
		        return false;
            return messages.SelectMany(recMsg => recMsg.Value).Any(msg => msg.Value.IsError);
        }

        /// <summary>
        /// Gives the same answer as GetHasError by walking the containers directly instead of
        /// building the Messages dictionary.
        /// </summary>
        private bool GetHasErrorDebug()
        {
            foreach (ChangeContainer container in ModifiedRecordsCollection.ModificationContainers.Values)
            {
                if (container.Messages != null)
                {
                    foreach(KeyValuePair<int, FieldCheckMessage> v in container.Messages)
                    {
                        if (v.Value.IsError)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True if any message is not an error, that is, a warning.
        /// </summary>
        public bool GetHasWarning()
        {
	        var messages = Messages();
            if (messages == null)
                return false;
            return messages.SelectMany(recMsg => recMsg.Value).Any(msg => !msg.Value.IsError);
        }

        private bool GetHasWarningDebug()
        {
            foreach (ChangeContainer container in ModifiedRecordsCollection.ModificationContainers.Values)
            {
                if (container.Messages != null)
                {
                    foreach (KeyValuePair<int, FieldCheckMessage> v in container.Messages)
                    {
                        if (!v.Value.IsError)
                            return true;
                    }
                }
            }
            return false;
        }


        public Dictionary<GlobalKey, DeletionContainer> DeletionContainers
		{
			get
			{
				return _deletionContainers;
			}
			set
			{
				_deletionContainers = value;
			}
		}

		/// <summary>
		/// A record that was modified loses its modification container and its UTrans cache entry,
		/// and its Created and Locked flags carry over into the new deletion container. If the
		/// record is already in the deletions, the existing container is returned unchanged, so a
		/// second call adds nothing.
		/// </summary>
		public virtual DeletionContainer AddToDeletions(StateTableReader record)
		{
			if (IsInCommitting && !IsInSaveContext)
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            
		    GlobalKey key = new GlobalKey(record.Key);

		    ChangeContainer modcontainer;
		    DeletionContainer delcontainer;
		    if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out modcontainer))
		    {
			    this.ModifiedRecordsCollection.Remove(key);
			    this.UTransCache.Remove(this, record);

                delcontainer = new DeletionContainer(modcontainer.Record) { Created = modcontainer.Created, Deleting = false, Deletion = true, Locked = modcontainer.Locked };
				 
                _deletionContainers.Add(key, delcontainer);
		    }
		    else if (!_deletionContainers.TryGetValue(key, out delcontainer))
		    {
		        delcontainer = new DeletionContainer(record) { Deletion = true };
                _deletionContainers.Add(key, delcontainer);

                this.UTransCache.Remove(this, record);
            }
		    return delcontainer;
		}

		public List<StateTableReader> Deletions
		{
			get
			{
				// A new list is built on every read, and mirror trans records are left out of it.
				var deletions = new List<StateTableReader>();
				foreach (var record in _deletionContainers.Values)
				{
					if (record.Record.IsMirrorTrans)
					{
						continue;
					}
					deletions.Add((StateTableReader)record.Record);
				}
				return deletions;
			}
		}
		public IEnumerable<StateTableReader> Records
		{
			get
			{
				return ModifiedRecordsCollection.ModifiedRecords;
			}
		}

		public LockPriority LockPriority { get; set; }

		public List<SysError> SaveErrors
		{
			get
			{
				// Created lazily on first read, so callers never get null.
				return _saveErrors ?? (_saveErrors = new List<SysError>());
			}
			internal set
			{
				_saveErrors = value;
			}
		}

		/// <summary>
		/// Gibt zurück, ob es Datensätze in der ChangeRange gibt, die verändert wurden oder gelöscht werden sollen.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				// Save errors and field messages do not count as changes.
				if (ModifiedRecordsCollection.ModifiedRecords.Any())
					return true;

				if (_deletionContainers.Any())
					return true;
				
                return false;
			}
		}

        public bool LockObtained { get; protected internal set; }

		public bool IsInCommitting { get; set; }
		public bool IsInSaveContext { get; set; }
		public bool PreventSeriesUpdate { get; set; }
		public List<GlobalKey> PreventSeriesUpdateSingles { get; set; }
		protected internal bool IsBroken { get; set; }
		
		public bool IsDead { get; set; }

		public IList<StateTableReader> AffectedRecords { get; internal set; }

		/// <summary>
		/// Returns the first record of table defDb whose field fId equals value or is null, and
		/// null when none matches. For example, with value 5, a record whose field is null matches
		/// just as well as one holding 5, and whichever comes first wins.
		/// </summary>
		public StateTableReader FindRecord(IAppContext env, DefDb defDb, int fId, object value)
		{
			return Records.Where(record => record.Key.DefDb().Equals(defDb))
				.Select(record =>
				{
					var val = StateTableAccess.GetFieldValue<object>(env, fId, record);
					return new
					{
						@record = record,
						val = val
					};
				})
				.Where(a => (a.val == null || a.val.Equals(value)))
				.Select(a => a.record)
				.FirstOrDefault();
		}
		

        public virtual void ClearAndDispose()
        {
            // Clears the contents first and then disposes.
            Clear();
            Dispose();
        }


		/// <summary>
		/// Only records with a message dictionary are included. The inner dictionaries are the
		/// containers' own objects, not copies, so changing them changes the stored messages.
		/// </summary>
		public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> Messages()
		{
			Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> result = new Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>>();

			foreach (var opKV in ModifiedRecordsCollection.ModificationContainers)
			{
				if (opKV.Value.Messages != null)
				{
					result.Add(opKV.Key, opKV.Value.Messages);
				}
			}

			return result;
		}

		public Dictionary<int, FieldCheckMessage> RecordMessages(StateTableKey recordKey, IApiSession session = null, RestrictionSet restrictionOptions = null)
		{
			Dictionary<int, FieldCheckMessage> result = new Dictionary<int, FieldCheckMessage>();
			ChangeContainer chc;
			GlobalKey globalKey;
			DefDbTrans tableTrans = recordKey.DefDb() as DefDbTrans;
			DefDbUTrans tableUTrans = recordKey.DefDb() as DefDbUTrans;

			// A mirror trans stores its messages under the unmirrored table, so the key is rebuilt
			// from that table's number and the same UniqueId.
			if (tableTrans != null && tableTrans.IsMirroringTrans)
			{
				globalKey = new GlobalKey(tableTrans.UnmirroredTrans.TableNo, recordKey.UniqueId);
			}
			else
			{
				globalKey = new GlobalKey(recordKey);
			}

			// Without a container, only a UTrans record can still have messages, which come from
			// its trans record; any other record gives an empty result.
			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out chc))
			{
				if (tableUTrans == null)
					return result;
				var record = recordKey.Retrieve(session, restrictionOptions, this);
				if (record != null)
					GetChildTransMessages(record, session, restrictionOptions, result);
				return result;
			}
			
			
			if (chc.Messages != null)
			{
				// Copied so that adding the trans messages below does not change the container's
				// dictionary.
				result = new Dictionary<int, FieldCheckMessage>(chc.Messages);
			}
			
			if (chc.Record.Type != StateTableType.UTrans)
				return result;

			GetChildTransMessages(chc.Record, session, restrictionOptions, result);
			
			return result;
		}

		/// <summary>
		/// Turns the UTrans record into its trans record and calls RecordMessages for it. Only
		/// field ids not already present are added, so the caller's own messages take precedence on
		/// a clash.
		/// </summary>
		private void GetChildTransMessages(IRecord record, IApiSession session, RestrictionSet restrictionOptions, IDictionary<int, FieldCheckMessage> result)
		{
			var transRecordKey = ((StateTableUTransReader) record).AsTrans(this, session, restrictionOptions).Key;
			foreach (var msg in RecordMessages(transRecordKey, session, restrictionOptions))
			{
				if (!result.ContainsKey(msg.Key))
				{
					result.Add(msg.Key, msg.Value);
				}
			}
		}

		public abstract bool Check(IApiSession session, StateTableReader record, bool checkUniqueFields, RestrictionSet restrictionOptions
			, bool commitChangesIfError = true
			, bool forceCheckRecord = false
			, string rulename = ""
			, params FieldValue[] values);
		public abstract bool CheckAndSetIsCardChanged(IApiSession session, IRecord record,
			bool checkUniqueFields,
			RestrictionSet restrictionOptions, IEnumerable<IRecord> records,
			bool isCardChangedFlag,
			bool commitChangesIfError = true,
			bool forceCheckRecord = false,
			params FieldValue[] values);
		
		/// <summary>
		/// clearChangeRange defaults to true; a caller that needs the changes after saving must
		/// pass false.
		/// </summary>
		public abstract IReaderState<ApiCallResult> Save(string pcName = null, string pcUserName = null, RestrictionSet restrictionOptions = null,
			bool clearChangeRange = true);

		public abstract bool ReorderUtranses(int utransTableNo, StateTableKey otransKey);
		
    }
}
