/*
 * Server-side change range that collects field modifications and deletions for records, checks
 * them and commits them through IRecordApi. Check and Save both work on a scratch copy made by the
 * cloning constructor. That copy shares this InstanceId, is registered in ChangeRangeManager while
 * the work runs, and is replaced by this instance again in a finally block. Check merges the
 * scratch copy back through Insert unless errors occurred without commitChangesIfError. A failed
 * Save copies creation and deletion flags back, while a successful one refreshes AffectedRecords
 * and clears the modifications. Dispose clears locks when LockObtained is set and unregisters the
 * instance.
 */
#define FIELDCHANGEHISTORY

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Structure;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.Server.Network.Lib.Session;
using CyroTix.MultiLang.LanguageEntities;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Io.Dispatcher;
using CyroTix.Server.Network.Lib.Util;
using CValue = System.Object;
using CObject = System.Int32;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [DebuggerDisplay("[ChangeRange(UniqueId={InstanceId})]")]

    [Serializable]
    public sealed class ServerChangeRange : ChangeRangeAdapter
    {
#region Constructors


        /// <summary>
        /// Sets nothing itself: no data context, no session and no registration in
        /// ChangeRangeManager, so the caller must fill in whatever it needs.
        /// </summary>
        internal ServerChangeRange()
        {
        }

        /// <summary>
        /// Konstruktor für den Server
        /// </summary>
        /// <param name="cloneMe"></param>
        /// <param name="addMessages"></param>
        public ServerChangeRange(ChangeRangeAdapter cloneMe, bool addMessages = true)
        {
            // The using block wraps the whole copy, so the AppWatch covers the full cloning time
            // and counts one clone per construction.
            using (new AppWatch(AppCounter.ChangeRangeCloneTime, AppCounter.ChangeRangeCloneCounter))
            {
                _isClone = true;

                // The clone keeps the original's InstanceId, so registering the clone in
                // ChangeRangeManager takes the original's place there until the original is
                // registered again, as Check and Save do in their finally blocks.
                InstanceId = cloneMe.InstanceId;

                _dataContext = cloneMe._dataContext;

                _session = cloneMe._session;

                // Each ChangeContainer goes through its copy constructor into a new dictionary
                // keyed by a fresh GlobalKey built from the record key, so adding or removing
                // entries on the clone leaves the original's dictionary alone.
                ModifiedRecordsCollection.ModificationContainers = cloneMe.ModifiedRecordsCollection.ModificationContainers.Values.ToDictionary(key => new GlobalKey(key.Record.Key), value => new ChangeContainer(value));

                // Only the dictionary is new here: both ranges refer to the same DeletionContainer
                // objects, unlike the modification containers above.
                _deletionContainers = cloneMe._deletionContainers.Values.ToDictionary(key => new GlobalKey(key.Record.Key), value => value);

                ModifiedRecordsCollection.ModifiedRecords = cloneMe.Records.ToList();

                // With addMessages false, messages are dropped from the clone's copied containers
                // only; the original keeps its own.
                if (!addMessages)
                {
                    foreach (var changeContainer in ModifiedRecordsCollection.ModificationContainers.Values)
                    {
                        changeContainer.Messages = null;
                    }
                }

                //DataOptions is needed for correct Database Replication
                DataOptions = new Dictionary<GlobalKey, Dictionary<string, object>>();
                // DataOptions is built empty just above so SyncDataOptions has a target; the
                // following Sync calls likewise copy the original's field history, old database
                // values and UTrans cache into this instance.
                SyncDataOptions(cloneMe.DataOptions);

                SyncFieldChangeHistory(cloneMe.FieldChangeHistory);

                SyncDbValues(cloneMe.DbOldValues);

                SyncUTransCache(cloneMe);


                LockPriority = cloneMe.LockPriority;
                LockObtained = cloneMe.LockObtained;

                PreventSeriesUpdate = cloneMe.PreventSeriesUpdate;
                // The clone gets its own list, so keys added to it later do not show up in the
                // original's list; a null list stays null.
                PreventSeriesUpdateSingles = cloneMe.PreventSeriesUpdateSingles != null ? new List<GlobalKey>(cloneMe.PreventSeriesUpdateSingles) : null;
            }
        }

        /// <summary>
        /// constructor for clients
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="session"></param>
        /// <param name="lockPriority"></param>
        /// <param name="insertInCache"></param>
        public ServerChangeRange(IDataContext dataContext, IApiSession session, LockPriority lockPriority, bool insertInCache = true)
        {
            _dataContext = dataContext;
            _session = session;

            LockPriority = lockPriority;

            // With insertInCache false, the instance is not registered in ChangeRangeManager until
            // something calls AddChangeRange with it.
            if (insertInCache)
                ChangeRangeManager.AddChangeRange(this);
        }

        #endregion

#region Serialization and Remote


        #endregion

        /// <summary>
        /// Reads members back by short keys ("a" flags, "b" data context, "c" and "d" containers,
        /// "e" save errors, "g" id, "h" lock priority, "j" old values), so these keys and types
        /// must match whatever wrote them. The session is not restored, and DataOptions starts
        /// empty.
        /// </summary>
        public ServerChangeRange(SerializationInfo info, StreamingContext context)
        {
            _dataContext = info.GetValue("b", typeof(IDataContext)) as IDataContext;

            ModifiedRecordsCollection.ModificationContainers = info.GetValue("c", typeof(Dictionary<GlobalKey, ChangeContainer>)) as Dictionary<GlobalKey, ChangeContainer>;

            _deletionContainers = info.GetValue("d", typeof(Dictionary<GlobalKey, DeletionContainer>)) as Dictionary<GlobalKey, DeletionContainer>;

            _saveErrors = info.GetValue("e", typeof(List<SysError>)) as List<SysError>;

            DataOptions = new Dictionary<GlobalKey, Dictionary<string, object>>();

            DbOldValues = info.GetValue("j", typeof(Dictionary<GlobalKey, Dictionary<int, object>>)) as Dictionary<GlobalKey, Dictionary<int, object>>;

            _instanceId = (Guid)info.GetValue("g", typeof(Guid));

            // Eight booleans are packed into one byte, one bit each. For example, a byte holding
            // only LockObtainedBit and IsDeadBit sets LockObtained and IsDead to true and all the
            // other flags to false.
            var flags = info.GetByte("a");

            LockObtained = (flags & LockObtainedBit) == LockObtainedBit;
            IsInCommitting = (flags & IsInCommittingBit) == IsInCommittingBit;
            IsInSaveContext = (flags & IsInSaveContextBit) == IsInSaveContextBit;
            IsBroken = (flags & IsBrokenBit) == IsBrokenBit;
            IsDead = (flags & IsDeadBit) == IsDeadBit;
            UtransListChanged = (flags & UTransListChangedBit) == UTransListChangedBit;
            _isClone = (flags & CloneBit) == CloneBit; 
            _disposed = (flags & DisposedBit) == DisposedBit;

            // The lock priority travels as an int and is cast back to the enum.
            LockPriority = (LockPriority)info.GetInt32("h");

            var recs = info.GetValue("i", typeof(IList<StateTableReader>)) as IList<StateTableReader>;

            if (recs != null)
            {
                int num = recs.Count;
                AppStatistics.Increment(AppCounter.ServerChangeRangeCounter);
            }
        }
        
        /// <summary>
        /// The card-changed flags are set on every record in records only after the check succeeds;
        /// on a failed check none of them is touched and false is returned.
        /// </summary>
        public override bool CheckAndSetIsCardChanged(IApiSession session, IRecord record, bool checkUniqueFields,
            RestrictionSet restrictionOptions, IEnumerable<IRecord> records, bool isCardChangedFlag,
            bool commitChangesIfError = true, bool forceCheckRecord = false, params FieldValue[] values)
        {
            if (!Check(session, record, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, values))
                return false;

            foreach (var rec in records)
            {
                SetIsCardChanged(rec, isCardChangedFlag);
            }

            return true;
        }

        /// <summary>
        /// Checks changes for record and adds them the ChangeRange
        /// </summary>
        /// <param name="session"></param>
        /// <param name="record"></param>
        /// <param name="checkUniqueFields"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="commitChangesIfError">if true, modified rec will be added regardless of a check-error</param>
        /// <param name="values"></param>
        /// <remarks>if modified: ModificationCache acknowledges FieldChange to next saved record</remarks>
        public override bool Check(IApiSession session, StateTableReader record, bool checkUniqueFields,
            RestrictionSet restrictionOptions, bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", params FieldValue[] values)
        {
            // Once committing has started, changes are accepted only inside a save context.
            if (IsInCommitting && !IsInSaveContext)
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

            if (record == null)
                throw new ArgumentNullException("record");

            // Locking happens only when field values are given; a call with no values checks the
            // record without locking it first.
            if (!(values == null || !values.Any()))
            {
                Locking(this, record, session, rulename);  //implicitly lock whole record (record.locack()) before modifications are checked - leaving the record in another status after last changes have been checked (and dedicated attribute values have been changed) would break the rule SC - PF
            }

            // For a mirrored trans record, each field value is redirected to the unmirrored trans
            // table and its main field id, and the check then runs on the main side instead of the
            // given record.
            var utransRecord = record as StateTableTransReader;
            if (utransRecord != null && utransRecord.KeyDefDb.IsMirroringTrans)
            {
                foreach (var fieldValue in values)
                {
                    // Null entries in values are skipped rather than rewritten.
                    if (fieldValue == null)
                        continue;

                    fieldValue.DefDbTableNo = ((DefDb)utransRecord.KeyDefDb.UnmirroredTrans).TableNo;

                    fieldValue.FId = ((IFieldBase)utransRecord.KeyDefDb.MainFieldsFId((FKenns)fieldValue.FId)).FId;
                }

                record = utransRecord.MainSide; //TransWithOneSideImplemented
            }

            // The property cache is reset before checking, so the check does not see property
            // values cached before this call.
            record.ResetPropertyCache();

            // The check runs against a scratch copy, so this range keeps its current modifications
            // unless the merge below takes place.
            var cacheFirstSaveChangeRange = new ServerChangeRange(this);

            var reversibleChange = new ReversibleChange(checkUniqueFields, forceCheckRecord);

            try
            {
                // While the check runs, ChangeRangeManager holds the scratch copy under this
                // InstanceId.
                ChangeRangeManager.AddChangeRange(cacheFirstSaveChangeRange);

                // A failed check returns false at once, and the finally block still puts this
                // instance back in ChangeRangeManager.
                if(!reversibleChange.Check(cacheFirstSaveChangeRange, _dataContext, record, session, restrictionOptions, values))
                    return false;

                // Error number 9001 is treated as a lock conflict: it is logged with table number
                // and unique id, and false is returned.
                if (reversibleChange.Errors != null && reversibleChange.Errors.Any(e => e.ErrorNumber == 9001))
                {
                    Logging.Message("Check", string.Format("Record is locked: {0}/{1}", record.Key.DefDbTableNo, record.Key.UniqueId));
                    return false;
                }
            }
            finally
            {
                ChangeRangeManager.AddChangeRange(this);
            }

            // The merge runs when there are no errors or when commitChangesIfError is set. For
            // example, with HasError true and commitChangesIfError false, nothing is merged and
            // SaveErrors is left as it was, yet the method goes on and returns true.
            if (!reversibleChange.HasError || commitChangesIfError)
            {
                if (reversibleChange.Errors != null)
                    SaveErrors = reversibleChange.Errors;

                // Insert takes the scratch copy's changes into this range, and its DataOptions are
                // copied in afterwards.
                Insert(cacheFirstSaveChangeRange, session, restrictionOptions);

                //required due to context change - DataOptions is needed for correct Database Replication
                SyncDataOptions(cacheFirstSaveChangeRange.DataOptions);
            }

            // A forced check drops the messages of every container in this range, not only those
            // for this record.
            if (reversibleChange.ForceCheckRecord)
            {
                foreach (var changeContainer in ModifiedRecordsCollection.ModificationContainers.Values)
                {
                    changeContainer.Messages = null;
                }
            }

            // The records modified during the check are then checked as well, with the checked
            // record passed along.
            CheckRecords(reversibleChange, session, reversibleChange.Modifications.Records, restrictionOptions, record);

            RemoveLockUnchanged(record);

            return true;
        }

        /// <summary>
        /// Locks are cleared before the instance is removed from ChangeRangeManager by its
        /// InstanceId, and _disposed is then set.
        /// </summary>
        public override void Dispose()
        {
            if (LockObtained)
            {
                ClearLocks();
            }


            ChangeRangeManager.Remove(InstanceId);

            _disposed = true;
        }

        /// <summary>
        /// Saves ChangeContainer to Server using Cache
        /// </summary>
        /// <param name="restrictionOptions">RestrictionOptions</param>
        /// <param name="pcName">optional pc-name</param>
        /// <param name="pcUserName">optional pc-user which triggered the commit</param>
        /// <param name="clearChangeRange">Reuse option for next commit</param>
        /// <returns></returns>
        public override IReaderState<ApiCallResult> Save(string pcName = null, string pcUserName = null,
        RestrictionSet restrictionOptions = null, bool clearChangeRange = true)
        {
            // The commit works on a snapshot, so after a failed commit this range still holds its
            // pending modifications for a later commit.
            var cacheFirstSaveChangeRange = new ServerChangeRange(this);

            // When no names are given, the names of the local machine and the current user are
            // used.
            pcName = pcName ?? Environment.MachineName;
            pcUserName = pcUserName ?? Environment.UserName;

            // Every record is locked before the commit, with no session and an empty rule name.
            foreach (var rec in Records)
            {
                Locking(this, rec, null, "");
            }

            IReaderState<ApiCallResult> result;

            try
            {

                ChangeRangeManager.AddChangeRange(cacheFirstSaveChangeRange);
                // The commit gets the scratch copy, whether the caller is a client, and this
                // range's own DataOptions.
                result =
                        CallableFactory.Call<IRecordApi>()
                            .InternalCommit(cacheFirstSaveChangeRange, restrictionOptions, _dataContext, pcName,
                                pcUserName, CallableFactory.IsClient, DataOptions);
                foreach (var saveError in result.Errors)
                {
                    SaveErrors.Add(saveError);
                }

                if (result.Payload != ApiCallResult.Success)
                {
                    //In case of an unsucessful commit, this part is required due to unknown proceedings afterwards (which could alter the temporary masterContainer again); we need the temporary modifications in subsequent user activated commits.
                    foreach (var keyValuePair in cacheFirstSaveChangeRange.ModifiedRecordsCollection.ModificationContainers)
                    {
                        // Only keys present in both ranges get their Created flag copied back;
                        // keys that exist only in the scratch copy are ignored.
                        if (ModifiedRecordsCollection.ModificationContainers.ContainsKey(keyValuePair.Key))
                            ModifiedRecordsCollection.ModificationContainers[keyValuePair.Key].Created =
                                keyValuePair.Value.Created;
                    }

                    foreach (var keyValuePair in cacheFirstSaveChangeRange._deletionContainers)
                    {
                        if (_deletionContainers.ContainsKey(keyValuePair.Key))
                        {
                            _deletionContainers[keyValuePair.Key].Created = keyValuePair.Value.Created;
                            _deletionContainers[keyValuePair.Key].Deleting = keyValuePair.Value.Deleting;
                            _deletionContainers[keyValuePair.Key].Deletion = keyValuePair.Value.Deletion;
                        }
                    }

                    // A failed save returns here. AffectedRecords and the modifications stay as
                    // they were, and the finally block re-registers this instance.
                    return result;
                }
            }
            finally
            {
                ChangeRangeManager.AddChangeRange(this);
            }

            if (result.Records != null)
            {
                // AffectedRecords is rebuilt from scratch on each save that returns records.
                AffectedRecords = new List<StateTableReader>();

                foreach (var rec in result.Records)
                {
                    if (rec == null)
                        continue;

                    //self-refetch TransWithOneSideImplemented
                    var toGetRecord = rec.Key.Retrieve(null, restrictionOptions, null); //parameter session (old): _session - which could lead to an access violation exception in case of an error in IRecordApi.ProcessUpdate...
                    // Records that can no longer be retrieved are left out instead of being added
                    // as null.
                    if (toGetRecord != null)
                        AffectedRecords.Add(toGetRecord);
                }
            }

            //if !null: required for PosNotIsRef trumpf pf-cascaded-updates
            if (result.ScAffectedKeys != null)
            {
                foreach (var rec in result.ScAffectedKeys)
                {
                    // A key is added only if no record already in the list has an equal key, so
                    // each affected key appears at most once.
                    if (!AffectedRecords.Any(rec1 => rec1 != null && rec1.Key == rec))
                        AffectedRecords.Add(rec.Retrieve(null, restrictionOptions, null));
                }
            }

            // Failed commits have already returned above, so every save that reaches this point
            // marks the range as dead.
            if (result.Payload == ApiCallResult.Success)
                IsDead = true;

            // Modifications are always cleared here; the remaining state is cleared only when
            // clearChangeRange is true.
            ModifiedRecordsCollection.Clear();

            if (clearChangeRange)
                Clear();

            return result;
        }

        /// <summary>
        /// Moves the UTrans records created in this range to the positions given by their
        /// sort-order values, then renumbers all UTrans records of the otrans from 1 upward. It
        /// returns false only when the otrans cannot be found.
        /// </summary>
        public override bool ReorderUtranses(int utransTableNo, StateTableKey otransKey)
        {
            var mainPosField = DefUtils.Field(utransTableNo, (int)FKenns.UtransSortOrder);

            // The lookup by unique id is tried first; only if it does not yield a trans reader is
            // the key retrieved through this range, using restrictions from the current thread's
            // security token.
            var otrans =
                (CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(otransKey.DefDbTableNo, otransKey.UniqueId,
                    null, null) as StateTableTransReader) ?? otransKey.Retrieve(_session,
                                    RestrictionSet.GetRestrictionOptions(CyroTix.Framework.Session.SecurityToken.FromThread()), this)
                as StateTableTransReader;

            if (otrans == null)
                return false;

            var utrans = otrans.UTrans(this, null);

            // UTrans records of this table that are deleted in this range are removed from the
            // list before any positions are computed.
            var deletedUtrans = Deletions.Where(rec => rec.Type == StateTableType.UTrans && rec.Key.DefDbTableNo == utransTableNo);

            utrans.RemoveAll((u => deletedUtrans.Contains(u)));

            var changedUtrans = new Dictionary<StateTableKey, int>();

            // Only UTrans records created in this range are moved; records that were merely
            // changed keep their current place.
            foreach (var record in Records)
            {
                if (record.Type != StateTableType.UTrans || !IsRecordCreated(record))
                    continue;

                changedUtrans.Add(record.Key, record.ValueType<int>(this, FKenns.UtransSortOrder, _session).Value);
            }

            foreach (var change in changedUtrans)
            {
                var otherUtrans = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(utransTableNo, change.Key.UniqueId, null, null) as StateTableUTransReader
                     ?? change.Key.Retrieve(_session, RestrictionSet.GetRestrictionOptions(CyroTix.Framework.Session.SecurityToken.FromThread()), this) as StateTableUTransReader;

                if (otherUtrans == null)
                    continue;

                var currentIndex = utrans.FindIndex(u => u.Key == change.Key);

                if (currentIndex != -1)
                {
                    // The sort value is 1-based, and values past the end are clamped. For example,
                    // in a list of 5 a record with value 2 gets pos 1 and is reinserted at index 1
                    // after removal. A value of 9 gets pos 4, which equals the shortened count of
                    // 4, so the record is appended.
                    var pos = change.Value > utrans.Count ? utrans.Count - 1 : change.Value - 1;

                    utrans.RemoveAt(currentIndex);
                    if (pos < utrans.Count)
                        utrans.Insert(pos, otherUtrans); //SINGLE INSERT
                    else
                        utrans.Add(otherUtrans);
                }
            }

            for (int i = 0; i < utrans.Count; i++)
            {
                // Every remaining UTrans record gets sort order i + 1, so the stored values end up
                // consecutive from 1, whatever values they had before.
                SetValueImplicit(utrans[i], _session, new FieldValue(mainPosField, i + 1));
            }

            return true;
        }
        
        ~ServerChangeRange()
        {
            if (_disposed || _isClone || CallableFactory.IsClient)
                return; 
        }
    }
}
