/*
 * Tracks pending field changes per record for a change range, and merges changes in from other
 * change ranges or from reversible changes. AddModification, Sync and SyncModifications each lock
 * a record and find or create its ChangeContainer in ModifiedRecordsCollection, keyed by
 * GlobalKey, registering new ones with UTransCache. They then store the field values, and keep
 * per-record maps of each field's first-known DB value (DbOldValues) and its change id
 * (FieldChangeHistory). Insert(ChangeRangeAdapter) folds a whole source range into this one
 * through the Sync and Update helpers, then marks the source broken. Save commits through
 * IRecordApi and clears the range on success, while the GetHas methods read the stored messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Serialization;
using  Serialization = CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    public abstract partial class ChangeRangeAdapter : IChangeRange
    {

        #region ISyncWithWebClient Members

        /// <summary>
        /// Drops each column from speedUpColumns whose value is already non-null in a modified
        /// record of the given range, and removes a table's entry once it has no columns left. The
        /// passed list and its dictionaries are changed in place and also returned. Example: the
        /// entry for key K holds columns {3, 7}, and record K has field 3 set and field 7 null, so
        /// the entry keeps only {7}.
        /// </summary>
        protected internal List<Tuple<StateTableKey, Dictionary<int, int>>> FilterSpeedupColumns(ChangeRangeAdapter changeRange, List<Tuple<StateTableKey, Dictionary<int, int>>> speedUpColumns)
        {
            // A null range, a null list or an empty list is returned unchanged.
            if (null == changeRange || speedUpColumns == null || speedUpColumns.Count == 0)
            {
                return speedUpColumns;
            }

            foreach (var reccon in changeRange.ModifiedRecordsCollection.ModificationContainers)
            {
                // Mirror-transaction records are ignored, so their values never clear a column.
                if (reccon.Value.Record.IsMirrorTrans)
                {
                    continue;
                }

                var rec = reccon.Value.Record as StateTableReader;
                // The scan stops at the first record that is not a StateTableReader and returns
                // the list as filtered up to that point.
                if (rec == null)
                {
                    return speedUpColumns;
                }
                var spcols = speedUpColumns.FirstOrDefault(sc => sc.Item1.Equals(rec.Key));

                if (spcols != null)
                {
                    var db = rec.Key.DefDb();
                    // The keys are copied with ToList because columns are removed from the same
                    // dictionary inside this loop.
                    foreach (var col in spcols.Item2.Keys.ToList())
                    {
                        // Only keys that are real field ids of the record's table definition are
                        // checked; any other key stays in the entry.
                        if (db.FieldIds.Contains(col))
                        {
                            if (rec.Value<object>(changeRange, col, null) != null)
                            {
                                spcols.Item2.Remove(col);
                            }
                        }
                    }
                    // An empty entry is removed so that the list only holds tables that still have
                    // columns left.
                    if (spcols.Item2.Count == 0)
                    {
                        speedUpColumns.Remove(spcols);
                    }
                }
            }

            return speedUpColumns;
        }

        /// <summary>
        /// Commits this range through IRecordApi and returns true only on success. With no session,
        /// the call goes to another Save overload and its result is mapped to a bool.
        /// </summary>
        public virtual bool Save(IApiSession session, RestrictionSet restrictionOptions, bool callOriginatedFromClient = false)
        {            
            if (session == null)
            {
                var saveRes = Save(null, null, restrictionOptions);
                return (saveRes != null && saveRes.Result == ApiCallResult.Success);
            }

            // Every record is locked before the commit.
            foreach (StateTableReader rec in Records)
            {
                Locking(this, rec, session);
            }

            // SaveErrors is reset here, so after the call it holds only this commit's errors.
            SaveErrors = new List<SysError>();
            var result = CallableFactory.Call<IRecordApi>().InternalInnerCommit(session, this, callOriginatedFromClient, DataOptions, restrictionOptions);
            if (result.Payload == ApiCallResult.Success)
            {
                // On success the range is marked dead and emptied, so it should not be used again.
                IsDead = true;
                Clear();
            }
            else
            {
                // The errors are copied before the session is aborted, so callers can still read
                // them from SaveErrors.
                foreach (var err in result.Errors)
                {
                    SaveErrors.Add(err);
                }
                session.Abort("Speichern in Regel schlug fehl. ");
            }

            return (result.Payload == ApiCallResult.Success);
        }

        /// <summary>
        /// With a null record, the result is true if any message of any record is an error.
        /// Otherwise only the given record's messages are checked.
        /// </summary>
        public bool GetHasError(IRecord record, IApiSession session = null, RestrictionSet restrictionOptions = null)
        {
            if (record == null)
            {
                return Messages().Any(recMsgs => recMsgs.Value.Values.Any(msg => msg.IsError));
            }
            return RecordMessages(record.Key, session, restrictionOptions).Values.Any(msg => msg.IsError);
        }

        /// <summary>
        /// Returns false for a null record; dbField is used without a null check.
        /// </summary>
        public bool GetHasError(IRecord record, IField dbField, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            if (record == null)
            {
                return false;
            }

            var check = FieldMessages(record.Key, dbField.FId, session, restrictionOptions);
            return (check != null && check.IsError);
        }

        /// <summary>
        /// A warning here means the field has a message that is not an error, so the two field
        /// checks never both return true.
        /// </summary>
        public bool GetHasWarning(IRecord record, IField dbField, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            if (record == null)
            {
                return false;
            }

            var check = FieldMessages(record.Key, dbField.FId, session, restrictionOptions);
            return (check != null && !check.IsError);
        }

        #endregion 

        /// <summary>
        /// Registers or replaces the field modifications of one record and flags it for sync. It
        /// returns null when CheckModificationsState rejects the record, and otherwise returns the
        /// record's container.
        /// </summary>
        public virtual ChangeContainer AddModification(IApiSession session, StateTableReader record, Dictionary<int, FieldValueWithBeforeValue> recordModifications, bool isCreated = false)
        {            
            if (!CheckModificationsState(record))
            {
                return null;
            }

            // Newly created records are not locked.
            if (!isCreated)
            {
                Locking(this, record, session);
            }

            var globalRecKey = new GlobalKey(record.Key);
            ChangeContainer changeContainer;
            // The first modification of a record creates its container and adds the record to
            // UTransCache.
            if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalRecKey, out changeContainer))
            {
                changeContainer = new ChangeContainer(record) { Created = isCreated };
                ModifiedRecordsCollection.Add(globalRecKey, changeContainer, record);
                UTransCache.Add(this, record);
            }

            if (recordModifications != null)
            {
                // The caller's dictionary is stored as it is rather than copied, and it replaces
                // all earlier modifications of the record.
                changeContainer.Modifications = recordModifications;
                changeContainer.Created = isCreated;
                // A change to the OtransGuid field moves the record within UTransCache.
                if (recordModifications.ContainsKey((int)FKenns.OtransGuid)) UTransCache.Move(this, record);
            }
            else
            {
                // Passing null modifications empties the existing container but keeps it.
                changeContainer.Modifications.Clear();
            }

            record.SetSyncWithWebClientFlag(true, this, session);

            return changeContainer;
        }

        /// <summary>
        /// Note: For finer grained removal, check for existing containers and Modifications
        /// </summary>
        /// <param name="record"></param>
        public void RemoveModification(StateTableReader record)
        {
            var globalRecKey = new GlobalKey(record.Key);            
            ChangeContainer findChangeContainer;
            // Records without a container, and mirror-transaction records, are left untouched.
            if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalRecKey, out findChangeContainer) || record.IsMirrorTrans)
            {
                return;
            }
            
            // Unlike RemoveWithoutUnlock, this calls ClearLocks before emptying the modifications.
            ClearLocks();

            findChangeContainer.Modifications = new Dictionary<int, FieldValueWithBeforeValue>();            
            // This uses the stored _session, which Insert(ChangeRangeAdapter) sets, rather than a
            // session passed in.
            record.SetSyncWithWebClientFlag(true, this, _session);
        }

        public void RemoveWithoutUnlock(StateTableReader record)
        {            
            var globalRecKey = new GlobalKey(record.Key);            
            ChangeContainer findChangeContainer;
            if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalRecKey, out findChangeContainer))
            {
                return;
            }            

            // The container stays registered with an empty modification set; only its
            // modifications are dropped.
            findChangeContainer.Modifications = new Dictionary<int, FieldValueWithBeforeValue>();                        
            record.SetSyncWithWebClientFlag(true, this, _session);
        }
        
        /// <summary>
        /// A range counts as changed if it has pending changes or any messages; a null range counts
        /// as unchanged.
        /// </summary>
        public static bool GetIsChangeRangeChanged(ChangeRangeAdapter changeRange)
        {
            if (changeRange == null)
            {
                return false;
            }

            if (changeRange.HasChanges)
            {
                return true;
            }

            var messages = changeRange.GetMessagesInternal();

            if (messages != null && messages.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Merges crSource into this change range.
        /// </summary>
        /// <param name="crSource"></param>
        public void Insert(ChangeRangeAdapter crSource, IApiSession session, RestrictionSet restrictionOptions)
        {
            // AppWatch times and counts the merge for the length of the using block.
            using (new AppWatch(AppCounter.ChangeRangeInsertTime, AppCounter.ChangeRangeInsertCounter))
            {
                // The same object, not the same instance id: a check's copy has this range's id.
                if (ReferenceEquals(this, crSource) || crSource == null)
                {
                    return;
                }
                _session = session;

                // Locks move from the source's instance id to this one only when the two ids
                // differ.
                if (crSource.InstanceId != InstanceId)
                {
                    CallableFactory.Call<IChangeRangeApi>().InternalTransferLocks(crSource.InstanceId, InstanceId);
                }
                // Messages on the existing containers are set to null before the source's
                // containers are merged in.
                foreach (var change in ModifiedRecordsCollection.ModificationContainers.Values)
                {
                    change.Messages = null;
                }

                // Passing false merges the containers instead of replacing them, matching the
                // deletion-container call below.
                ModifiedRecordsCollection.UpdateModificationContainers(crSource.ModifiedRecordsCollection.ModificationContainers, false);

                UpdateDeletionContainers(crSource._deletionContainers, false);

                // On a clash, the source's data options overwrite this range's. The field history
                // and the old DB values keep this range's existing entries and only add the ones
                // that are missing.
                SyncDataOptions(crSource.DataOptions);

                SyncFieldChangeHistory(crSource.FieldChangeHistory);

                SyncDbValues(crSource.DbOldValues);

                SyncUTransCache(crSource);

                TransferPreventSeriesUpdate(crSource.PreventSeriesUpdateSingles);

                if (crSource.AffectedRecords != null)
                {
                    if (AffectedRecords == null)
                    {
                        AffectedRecords = new List<StateTableReader>();
                    }

                    // Affected records are appended without checking for duplicates.
                    foreach (var reversibleRecord in crSource.AffectedRecords)
                    {
                        AffectedRecords.Add(reversibleRecord);
                    }
                }

                // LockObtained ends up true if either range had it.
                if (!LockObtained)
                {
                    LockObtained = crSource.LockObtained;
                }

                crSource.IsBroken = true; //crSource ist nun kaputt (erst ab hier, sonst wird LazySession nicht angelegt)
            }//AppWatch
        }

        /// <summary>
        /// Applies a reversible change. If the change has errors, they replace SaveErrors and
        /// nothing is synced. An empty change does nothing. Otherwise SaveErrors is reset and the
        /// field changes are synced with the change's instance id as the change id.
        /// </summary>
        internal void Insert(ReversibleChange change, IApiSession session, RestrictionSet restrictionOptions)
        {            
            // CheckAccess runs before any argument check, so it also runs for a null change.
            CheckAccess();
            
            if (change == null)
            {
                return;
            }

            if (change.Errors != null && change.Errors.Count > 0)
            {                
                SaveErrors = change.Errors;
                return;
            }

            if (change.Modifications.RecordCount == 0)
            {
                return;
            }

            SaveErrors = new List<SysError>();
            SyncModifications(change.Modifications.FieldChanges, session, change.InstanceId);
        }

        /// <summary>
        /// For a given ReversibleChange.
        /// </summary>
        internal virtual void SyncModifications(IEnumerable<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>> changes, IApiSession session,
            ulong changeId)
        {
            // Each record is locked and gets a container, a change-history map and an old-value
            // map if it lacks them, before its fields are applied.
            foreach (var reccon in changes)
            {
                Locking(this, reccon.Key, session);
                var globalRecKey = new GlobalKey(reccon.Key.Key);
                ChangeContainer changeContainer;
                if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalRecKey, out changeContainer))
                {
                    changeContainer = new ChangeContainer(reccon.Key);
                    ModifiedRecordsCollection.Add(globalRecKey, changeContainer, reccon.Key);
                    UTransCache.Add(this, reccon.Key);
                }

                Dictionary<int, ulong> _fieldChangeHistory;
                if (!FieldChangeHistory.TryGetValue(globalRecKey, out _fieldChangeHistory))
                {
                    _fieldChangeHistory = new Dictionary<int, ulong>();
                    FieldChangeHistory[globalRecKey] = _fieldChangeHistory;
                }

                Dictionary<int, object> _dbOldValues;
                if (!DbOldValues.TryGetValue(globalRecKey, out _dbOldValues))
                {
                    _dbOldValues = new Dictionary<int, object>();
                    DbOldValues[globalRecKey] = _dbOldValues;
                }

                foreach (var field in reccon.Value)
                {
                    var fid = field.Key;

                    //Prüfung auf spätere änderung im selben Transaction-Cycle (pro Datensatz+Feld[, später Operationstyp])
                    if (CheckforLaterModification(reccon.Key, fid, changeId)) //Es gab eine spätere Änderung im selben Cycle (später als die Änderung, die gerade behandelt wird) => Überspringen
                    {
                        continue;
                    }

                    // A field already in the container is overwritten by the newer value.
                    changeContainer.Modifications[fid] = field.Value;

                    //Prüfung, ob der Cycle für die weitere veränderung eines Feldes im späteren Transaction-Cycle vorgemerkt werden soll
                    if (!_fieldChangeHistory.ContainsKey(fid))
                    {
                        _fieldChangeHistory.Add(fid, changeId);
                        _dbOldValues.Add(fid, field.Value.ValueBefore);
                    }
                    else
                    {
                        _fieldChangeHistory[fid] = changeId;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the field's stored change id is greater than stopAt, so an older
        /// change arriving late is skipped. Example: history 8 and stopAt 5 give true; stopAt 8
        /// gives false, because an equal id does not count as later. A stopAt of ulong.MaxValue
        /// turns the check off.
        /// </summary>
        private bool CheckforLaterModification(StateTableReader record, int fId, ulong stopAt)
        {
            if (stopAt == ulong.MaxValue)
            {
                return false;
            }

            var syncKey = new GlobalKey(record);
            Dictionary<int, ulong> _fieldChangeHistory;
            if (!FieldChangeHistory.TryGetValue(syncKey, out _fieldChangeHistory))
            {
                return false;
            }

            ulong lastFieldChange;

            return _fieldChangeHistory.TryGetValue(fId, out lastFieldChange) && lastFieldChange > stopAt;
        }

        /// <summary>
        /// Returns the field's value as the database held it before this range changed it. Records
        /// created in this range return null, and fields never synced fall back to the record's own
        /// DbValue.
        /// </summary>
        public object GetDbOldValue(StateTableReader record, IField field, IApiSession session)
        {
            if (WasRecordCreated(record, session))
            {
                return null;
            }

            int fId = field.FId;

            var syncKey = new GlobalKey(record);
            Dictionary<int, object> _dbOldRecValues;
            object val;
            if (DbOldValues.TryGetValue(syncKey, out _dbOldRecValues) && _dbOldRecValues.TryGetValue(fId, out val))
            {
                return val;
            }

            return record.DbValue<object>(null, field, null);
        }

        /// <summary>
        /// Call when a new change range arrives for an existing change
        /// range, but with staler DbValues, such that the API can remember the first value.
        /// </summary>
        /// <param name="recordDbValues"></param>
        public void TransferDbValues(Dictionary<GlobalKey, Dictionary<int, object>> recordDbValues)
        {
            // Unlike SyncDbValues, incoming values overwrite existing ones, so the values passed
            // in win.
            foreach (var rec in recordDbValues)
            {
                Dictionary<int, object> _dbOldRecValues;
                if (!DbOldValues.TryGetValue(rec.Key, out _dbOldRecValues))
                {
                    _dbOldRecValues = new Dictionary<int, object>();
                    DbOldValues.Add(rec.Key, _dbOldRecValues);
                }

                foreach (var field in rec.Value)
                {
                    if (_dbOldRecValues.ContainsKey(field.Key))
                    {
                        _dbOldRecValues[field.Key] = field.Value;
                    }
                    else
                    {
                        _dbOldRecValues.Add(field.Key, field.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Call when a new change range arrives for an existing change
        /// range, but with staler FieldChangeHistory, such that the API can remember the changeIds.
        /// </summary>
        /// <param name="fieldChangeHistory"></param>
        public void TransferFieldChangeHistory(Dictionary<GlobalKey, Dictionary<int, ulong>> fieldChangeHistory)
        {
            // Unlike SyncFieldChangeHistory, incoming change ids overwrite existing ones.
            foreach (var rec in fieldChangeHistory)
            {
                Dictionary<int, ulong> _fieldChangeHistory;
                if (!FieldChangeHistory.TryGetValue(rec.Key, out _fieldChangeHistory))
                {
                    _fieldChangeHistory = new Dictionary<int, ulong>();
                    FieldChangeHistory.Add(rec.Key, _fieldChangeHistory);
                }

                foreach (var field in rec.Value)
                {
                    if (_fieldChangeHistory.ContainsKey(field.Key))
                    {
                        _fieldChangeHistory[field.Key] = field.Value;
                    }
                    else
                    {
                        _fieldChangeHistory.Add(field.Key, field.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Can be called from the Api when aggregating a range which includes
        /// all controlled fields or from an attenting method.
        /// </summary>
        internal virtual void Sync(StateTableReader record, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
        {        
            // A null record is ignored; vals is used without a null check.
            if (record == null)
            {
                return;
            }

            Locking(this, record, session);

            foreach (var val in vals)
            {
                // Each value is stored under the record that FieldContainer returns for that
                // field, which may differ from the record passed in. Fields for which no container
                // record is found are skipped.
                var lockRecord = record.FieldContainer(this, record.Key.DefDb().FieldsFId(val.FId), session);
                if (lockRecord == null)
                {
                    continue;
                }

                var globalRecKey = new GlobalKey(lockRecord.Key);

                ChangeContainer changeContainer;
                if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalRecKey, out changeContainer))
                {
                    changeContainer = new ChangeContainer(lockRecord);                    
                    ModifiedRecordsCollection.Add(globalRecKey, changeContainer, lockRecord);
                    UTransCache.Add(this, lockRecord);
                }


                //Locking-Testing an dieser Stelle nach dem Hinzufügen zu den ModifiedRecordsCollection durchführen, um potentielle Deadlocks besser testen zu lassen.
                Locking(this, record, session);

                var fid = val.FId;
                // The latest value for a field replaces any earlier one in the container.
                changeContainer.Modifications[fid] = val;

                Dictionary<int, ulong> _fieldChangeHistory;
                if (!FieldChangeHistory.TryGetValue(globalRecKey, out _fieldChangeHistory))
                {
                    _fieldChangeHistory = new Dictionary<int, ulong>();
                    FieldChangeHistory.Add(globalRecKey, _fieldChangeHistory);
                }

                // Unlike SyncModifications, an existing change id is kept here rather than
                // replaced, so the first id wins.
                if (!_fieldChangeHistory.ContainsKey(fid))
                {
                    _fieldChangeHistory.Add(fid, val.ChangeId);
                }

                Dictionary<int, object> _dbOldRecValues;
                if (!DbOldValues.TryGetValue(globalRecKey, out _dbOldRecValues))
                {
                    _dbOldRecValues = new Dictionary<int, object>();
                    DbOldValues.Add(globalRecKey, _dbOldRecValues);
                }

                // Only the first-known ValueBefore is kept as the DB old value.
                if (!_dbOldRecValues.ContainsKey(fid))
                {
                    _dbOldRecValues.Add(fid, val.ValueBefore);
                }

                // As in AddModification, a change to the OtransGuid field moves the record within
                // UTransCache.
                if (val.FId == (int)FKenns.OtransGuid)
                {
                    UTransCache.Move(this, lockRecord);
                }
            }
        }
        
        /// <summary>
        /// Updates the list of deletion containers.
        /// </summary>
        /// <param name="newChanges">New Change Range via VftRanges.Insert()</param>
        internal void UpdateDeletionContainers(Dictionary<GlobalKey, DeletionContainer> newChanges, bool fullReplace = false)
        {
            if (fullReplace)
            {
                // A full replace copies newChanges into a new dictionary, dropping every earlier
                // deletion container.
                _deletionContainers = new Dictionary<GlobalKey, DeletionContainer>(newChanges);
            }
            else
            {
                foreach (var delCon in newChanges)
                {
                    if (_deletionContainers.ContainsKey(delCon.Key))
                    {
                        // An existing deletion container is replaced and nothing else changes.
                        _deletionContainers[delCon.Key] = delCon.Value;
                    }
                    else
                    {
                        _deletionContainers.Add(delCon.Key, delCon.Value);

                        //Falls doch schon new-containers vorhanden waren, die hier zu Delete-Containers aggregiert wurden => diese überflüssigen Container entfernen
                        ModifiedRecordsCollection.Remove(delCon.Key);
                        // The record of the new deletion container is also removed from
                        // UTransCache, along with its modification container.
                        UTransCache.Remove(this, delCon.Value.Record);
                    }
                }
            }
        }

        /// <summary>
        /// Adds only the field change ids this range lacks, so its own ids are kept on a clash.
        /// </summary>
        internal void SyncFieldChangeHistory(Dictionary<GlobalKey, Dictionary<int, ulong>> newFieldChangeHistory)
        {
            foreach (var recInf in newFieldChangeHistory)
            {
                Dictionary<int, ulong> _fieldChangeHistory;
                if (!FieldChangeHistory.TryGetValue(recInf.Key, out _fieldChangeHistory))
                {
                    _fieldChangeHistory = new Dictionary<int, ulong>();
                    FieldChangeHistory[recInf.Key] = _fieldChangeHistory;
                }

                foreach (var fieldInf in recInf.Value)
                {
                    var fid = fieldInf.Key;

                    if (!_fieldChangeHistory.ContainsKey(fid))
                    {//Neuer ist in diesem Fall alt, da er das Feld nicht ändert
                        _fieldChangeHistory.Add(fid, fieldInf.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds only the old DB values this range lacks, so the earliest value it already knows is
        /// kept.
        /// </summary>
        internal void SyncDbValues(Dictionary<GlobalKey, Dictionary<int, object>> newDbValues)
        {
            foreach (var recInf in newDbValues)
            {
                Dictionary<int, object> _dbOldRecValues;
                if (!DbOldValues.TryGetValue(recInf.Key, out _dbOldRecValues))
                {
                    _dbOldRecValues = new Dictionary<int, object>();
                    DbOldValues[recInf.Key] = _dbOldRecValues;
                }

                foreach (var fieldInf in recInf.Value)
                {
                    var fid = fieldInf.Key;
                    if (!_dbOldRecValues.ContainsKey(fid))
                    {
                        _dbOldRecValues.Add(fid, fieldInf.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Incoming data options overwrite options of the same name for each record; options only
        /// this range has are kept.
        /// </summary>
        internal void SyncDataOptions(Dictionary<GlobalKey, Dictionary<string, object>> newDataOptions)
        {
            foreach (var recInf in newDataOptions)
            {
                Dictionary<string, object> localRecInf;
                if (!DataOptions.TryGetValue(recInf.Key, out localRecInf))
                {
                    localRecInf = new Dictionary<string, object>();
                    DataOptions.Add(recInf.Key, localRecInf);
                }

                // The loop runs over a copy of the source options, so writing to localRecInf
                // cannot disturb the enumeration even when both are the same dictionary.
                foreach (var opt in new Dictionary<string, object>(recInf.Value))
                {
                    localRecInf[opt.Key] = opt.Value;
                }
            }
        }

        /// <summary>
        /// Adds each key not already present. A null argument does nothing, and the list is only
        /// created once there is a key to add.
        /// </summary>
        public void TransferPreventSeriesUpdate(IEnumerable<GlobalKey> preventSeriesUpdateSingles)
        {
            if (preventSeriesUpdateSingles == null)
            {
                return;
            }

            foreach (var globKey in preventSeriesUpdateSingles)
            {
                if (PreventSeriesUpdateSingles == null)
                {
                    PreventSeriesUpdateSingles = new List<GlobalKey>();
                }

                if (!PreventSeriesUpdateSingles.Contains(globKey))
                {
                    PreventSeriesUpdateSingles.Add(globKey);
                }
            }
        }
    }
}
