/*
 * Exposes server-side operations on change ranges that are looked up by Guid through
 * ChangeRangeManager. Each public method resolves the range, turns StateTableKey or KeyTimeStamp
 * arguments into readers retrieved within that range, hands the work to the range, and returns the
 * range or a result wrapping it. Record locking runs through Locking, which calls back through
 * CallableFactory into InternalLock or InternalLockUTrans. Those methods use the LockManager
 * singleton and, for records that already exist, compare the stored timestamp with the caller's.
 * Delete, Sync, SyncModifications, MoveTrans and SaveChangeRange lock records before changing
 * them, and client calls are checked against table and field rights before records are created,
 * checked or deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Security;
using System.Transactions;
using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Locking;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Serializer;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using ChangeContainer = CyroTix.Server.DbLayer.Api.Lib.Util.ChangeContainer;
using LockLogWrapper = CyroTix.Server.DbLayer.Api.Locking.LockLogWrapper;
using RuleArgNames = CyroTix.Toolkit.Consts.RuleArgNames;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    /// <summary>
    /// Declares no fields, so all state lives in the change ranges resolved per call and in the
    /// LockManager singleton.
    /// </summary>
    public class ChangeRangeApi : IChangeRangeApi
    {
        #region  --[Public Methods]-----------------------------------------------------------

        /// <summary>
        /// Resolves the record through the range so that records existing only in this range are
        /// found. When the key matches no record, null is returned and nothing is added. Otherwise
        /// the returned value is whatever ChangeContainer the range's AddMessage gives back for
        /// field fId.
        /// </summary>
        public ChangeContainer AddErrorMessage(Guid crId, StateTableKey key, int fId, FieldCheckMessage message )
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);
            if (rec == null)
                return null;

            return cr.AddMessage(rec, fId, message );
        }

        /// <summary>
        /// Follows the same flow as AddErrorMessage, but has no field id, so the range's AddMessage
        /// overload without a field number is used.
        /// </summary>
        public ChangeContainer AddMessage(Guid crId, StateTableKey key,  FieldCheckMessage fieldCheckMessage )
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);
            if (rec == null)
                return null;

            return cr.AddMessage(rec, fieldCheckMessage);
        }

        /// <summary>
        /// Returns null when the key resolves to no record. Otherwise the range registers the
        /// record for deletion and its DeletionContainer is returned. Unlike Delete, no lock is
        /// taken here.
        /// </summary>
        public DeletionContainer AddToDeletions(Guid crId, StateTableKey key)
        {
            var cr  = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);

            if (rec == null)
                return null;

            return cr.AddToDeletions(rec);
        }

        /// <summary>
        /// Both records are read through the range with the session. The parent is cast to
        /// StateTableTransReader, so a parent of any other reader type reaches the range as null. A
        /// missing transaction record yields a result with no record instead of an error.
        /// </summary>
        public ChangeRangeResult AddUTransParent(Guid crId, int defDbTableNo, StateTableKey parentKey,
            StateTableKey transRecordKey, int position, int mandantId, IDataContext dataContext, IApiSession session,
            RestrictionSet restrictionOptions = null )
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = transRecordKey.Retrieve(session, changeRange: cr);

            var parentRec         = parentKey.Retrieve(session, changeRange: cr) as StateTableTransReader;

            if (rec == null)
                return new ChangeRangeResult(cr, null);

            var useRec = cr.AddUTransParent(defDbTableNo, parentRec, rec, position, mandantId, session, restrictionOptions);

            return new ChangeRangeResult(cr, useRec);
        }

        /// <summary>
        /// A missing or wrongly typed record on either side throws ArgumentException, unlike
        /// AddUTransParent. The as-casts turn a reader of another type into null, just as a missing
        /// record would be.
        /// </summary>
        public ChangeRangeAdapter LinkUTransToOTrans(Guid crId,
            StateTableKey otransKey, StateTableKey utransKey,
            IApiSession session, RestrictionSet restrictionOptions)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            var utrans = utransKey.Retrieve(session, changeRange: cr) as StateTableUTransReader;
            var otrans = otransKey.Retrieve(session, changeRange: cr) as StateTableTransReader;

            if (utrans == null || otrans == null)
                throw new ArgumentException("utrans and otrans should never be null");

            cr.AddUTransParent(otrans, utrans, session, restrictionOptions);

            return cr;
        }

        /// <summary>
        /// Takes the lock for one record on behalf of the range. The lock call is skipped when the
        /// record's change or deletion container is already marked Locked. Every path that does not
        /// throw returns the same range. A refused lock throws LockingException, and the message
        /// names the holder and time only when the verbose locking setting is on.
        /// </summary>
        public ChangeRangeAdapter Locking(Guid crId, StateTableKey key, DateTime timeStamp, IApiSession session, string rulename = "")
        {
            ChangeRangeAdapter result;
            var cr = ChangeRangeManager.GetChangeRange(crId);

            // An unknown key is not an error here; the range is returned without any lock attempt.
            var rec = key.Retrieve(session, changeRange: cr);
            if (rec == null)
                return cr;

            // The GlobalKey is the dictionary key shared by the change-container and
            // deletion-container maps checked below.
            var globKey = new GlobalKey(rec.Key);
            

            // recordChangeContainer stays in scope for both finally blocks. It is null when the
            // record has no change container, and then nothing is marked Locked after a successful
            // lock.
            if (cr.ModifiedRecordsCollection.ModificationContainers.TryGetValue(globKey, out var recordChangeContainer))
            {
                if (recordChangeContainer.Locked)
                    return cr;
            }

            if (cr.DeletionContainers.TryGetValue(globKey, out var deletionContainer))
            {
                if (deletionContainer.Locked)
                    return cr;
            }

            // Read from configuration on each call. It only decides whether the holder's user and
            // time are appended to a refusal message.
            var dispLock = SvoAccessManager.Instance(null)[0].BoolEntry("General.Data.ShowVerboseLockingMessage");
            var lockSucceeded = false;

            // Sub-transactions need two locks, one for the parent transaction and one for their
            // own transaction view, so they go through InternalLockUTrans. Every other reader
            // takes the single-lock path below.
            if (rec is StateTableUTransReader utrans)
            {
                try
                {
                    // A missing parent or child is only logged at info level. Its null key is then
                    // passed on, and InternalLockUTrans skips locking for a null key.
                    var otrans = utrans.GetOTrans(cr, session);

                    if (otrans == null)
                        LogWrapper.Write(LangHelper.T("5853#Die Parent-Bewegung der Unterbewegung darf nicht null sein!", new object[0]), LogCategories.Info);

                    var trans = utrans.AsTrans(cr, session);

                    if (trans == null)
                        LogWrapper.Write(LangHelper.T("5803#Die Child-Bewegung der Unterbewegung darf nicht null sein!", new object[0]), LogCategories.Info);

                    // The call goes through CallableFactory, so the registered IChangeRangeApi
                    // implementation handles it. WasRecordCreated lets the lock skip the timestamp
                    // comparison for records new to this range. Timestamps are read only for
                    // records that are present, and InternalLock takes .Value on the timestamp for
                    // each non-null key.
                    var (lockObtainedResult, lockedBy) = CallableFactory.Call<IChangeRangeApi>().InternalLockUTrans(
                        cr.InstanceId,
                        otrans?.Key, 
                        trans?.Key, 
                        session, 
                        cr.LockPriority, 
                        rulename,
                        otrans != null && cr.WasRecordCreated(otrans, session), 
                        cr.WasRecordCreated(trans, session), 
                        otrans?.GetTimeStamp(cr, session), 
                        trans?.GetTimeStamp(cr, session)
                    );

                    // Also reached when both keys were null, because InternalLockUTrans then
                    // returns false with no holder.
                    if (!lockObtainedResult)
                    {
                        var errorMessage =
                            LangHelper.T(
                                "5812#Der geladene Datensatz ist bereits in Bearbeitung oder nicht aktuell. Bitte schließen Sie die Karte und versuchen Sie es erneut.");
                        // Holder details are appended only when both the configuration flag is on
                        // and the lock service reported who holds the lock.
                        if (dispLock)
                        {
                            if (lockedBy != null)
                            {
                                errorMessage += " " + LangHelper.T("8748#Der Datensatz ist gesperrt von Anwender {0} seit {1}.", lockedBy.UserId, lockedBy.DateTime);
                            }
                        }
                        // Throwing leaves LockObtained unchanged, and the finally block still
                        // assigns result before the exception leaves the method.
                        throw new LockingException(errorMessage);
                    }
                    // LockObtained is set only after a successful lock; lockSucceeded tells the
                    // finally block whether this call obtained the lock.
                    cr.LockObtained = true;
                    lockSucceeded = true;
                }
                finally
                {
                    // Runs on failure too; the container is marked only when this call obtained
                    // the lock.
                    if (recordChangeContainer != null && lockSucceeded)
                        recordChangeContainer.Locked = true;

                    result = cr;
                }
            }
            else 
            {
                try
                {
                    // timeStamp is the caller's view of the record's last save. InternalLock
                    // compares it with the stored value unless the record was created in this
                    // range.
                    var (success, lockedBy) = CallableFactory.Call<IChangeRangeApi>().InternalLock(cr.InstanceId, rec.Key, session, cr.LockPriority, rulename, cr.WasRecordCreated(rec, session), timeStamp);

                    if (!success)
                    {
                        var errorMessage = LangHelper.T("5812#Der geladene Datensatz ist bereits in Bearbeitung oder nicht aktuell. Bitte schließen Sie die Karte und versuchen Sie es erneut.");
                        if (dispLock)
                        {
                            if (lockedBy != null)
                            {
                                errorMessage += " " + LangHelper.T("8748#Der Datensatz ist gesperrt von Anwender {0} seit {1}.", lockedBy.UserId, lockedBy.DateTime);
                            }
                        }
                        throw new LockingException(errorMessage);
                    }

                    cr.LockObtained = true;
                    lockSucceeded = true;
                }
                finally
                {
                    if (recordChangeContainer != null && lockSucceeded)
                        recordChangeContainer.Locked = true;

                    result = cr;
                }
            }

            return result;
        }

        /// <summary>
        /// For client calls, rights are checked first. The Insert right is needed for records
        /// created in this range and the Update right otherwise, and every supplied field needs
        /// read and write rights. A missing right throws SecurityException before the range
        /// validates anything. A key that resolves to no record gives an unsuccessful result
        /// instead of throwing.
        /// </summary>
        public ChangeRangeResult Check(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext,
            bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError = true,
            bool forceCheckRecord = false, string rulename = "", CallSource callSource = CallSource.Client, params FieldValue[] values )
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Key.Retrieve(session, changeRange: cr);

            if (rec == null)
                return new ChangeRangeResult(false, null, cr);

            var isCreated = cr.IsRecordCreated(rec);

            if (callSource == CallSource.Client)
            {
                // isCreated chooses which right applies. For example, a record added by Create in
                // this range needs Insert, while a record loaded from the database needs Update.
                CheckTableRights(key.Key.DefDbTableNo, isCreated ? TableRights.Insert : TableRights.Update);

                if (values != null && values.Length > 0)
                {
                    CheckFieldRights(key.Key.DefDbTableNo, values);
                }
            }

            // The range applies the values and runs its checks. The flags and the rule name are
            // passed through unchanged.
            bool success =
                cr.Check(session, rec, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, rulename, values);

            return new ChangeRangeResult(success, rec, cr);
        }

        /// <summary>
        /// Applies the same rights handling as Check. It then resolves every key in keys into a
        /// list of changed records and passes that list to the range together with
        /// isCardChangedFlag.
        /// </summary>
        public ChangeRangeResult CheckAndSetIsCardChanged(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext,
            bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<KeyTimeStamp> keys, bool isCardChangedFlag,
            bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", CallSource callSource = CallSource.Client, params FieldValue[] values)
        {
            var cr  = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Key.Retrieve(session, changeRange: cr);

            if (rec == null)
                return new ChangeRangeResult(false, null, cr);

            var isCreated = cr.IsRecordCreated(rec);

            if (callSource == CallSource.Client)
            {
                CheckTableRights(key.Key.DefDbTableNo, isCreated ? TableRights.Insert : TableRights.Update);

                if (values != null && values.Length > 0)
                {
                    CheckFieldRights(key.Key.DefDbTableNo, values);
                }
            }

            var changedRecords = new List<IRecord>();
            if (keys != null)
            {
                foreach (var drKey in keys)
                {
                    // A key that resolves to nothing still adds a null entry to the list, unlike
                    // SetMultipleIsCardChange, which skips such keys.
                    var stRc = drKey.Key.Retrieve(session, changeRange: cr);
                    changedRecords.Add(stRc);
                }
            }

            bool success =
                cr.CheckAndSetIsCardChanged(session,
                                                   rec,
                                                   checkUniqueFields,
                                                   restrictionOptions,
                                                   changedRecords,
                                                   isCardChangedFlag,
                                                   commitChangesIfError,
                                                   forceCheckRecord,
                                                   values);

            return new ChangeRangeResult(success, rec, cr);
        }

        /// <summary>
        /// Returns false for an unknown key; otherwise the range's own CheckModificationsState
        /// decides the outcome.
        /// </summary>
        public ChangeRangeResult CheckModificationsState(Guid crId, StateTableKey key)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);
            if (rec == null)
                return new ChangeRangeResult(false, cr);

            return new ChangeRangeResult(cr.CheckModificationsState(rec), cr);
        }

        /// <summary>
        /// checkRecords is a lazy Select. Each key is retrieved only when the range enumerates the
        /// sequence, and again on each further enumeration. Keys that match no record become null
        /// elements. The current record, if given, is retrieved without session or restrictions.
        /// </summary>
        public ChangeRangeAdapter CheckRecords(Guid crId, ReversibleChange change, IApiSession session, 
            IEnumerable<StateTableKey> checkRecordKeys, RestrictionSet restrictionOptions = null,
            StateTableKey currentRecordKey = null)
        {
            var serverCr = ChangeRangeManager.GetChangeRange(crId);
            IEnumerable<StateTableReader> checkRecords = checkRecordKeys.Select(key => key.Retrieve(session, restrictionOptions, serverCr));

            StateTableReader currentRecord = null;
            if (currentRecordKey != null)
                currentRecord = currentRecordKey.Retrieve(changeRange: serverCr);

            serverCr.CheckRecords(change, session, checkRecords, restrictionOptions, currentRecord);

            return serverCr;
        }

        /// <summary>
        /// The records reported by the range's Clear are returned in one result together with the
        /// range itself.
        /// </summary>
        public ClearChangeRangeResult Clear(Guid crId)
        {
            var changeRange = ChangeRangeManager.GetChangeRange(crId);
            var records = changeRange.Clear();

            return new ClearChangeRangeResult(changeRange, records);
        }

        /// <summary>
        /// Works like Clear but calls ClearWithDbOldValues; the records it returns are wrapped the
        /// same way.
        /// </summary>
        public ClearChangeRangeResult ClearWithDbOldValues(Guid crId)
        {
            var changeRange = ChangeRangeManager.GetChangeRange(crId);
            
            var records = changeRange.ClearWithDbOldValues();
             
            return new ClearChangeRangeResult(changeRange, records);
        }

        /// <summary>
        /// Disposes the range without clearing it first; ClearAndDispose below does both in one
        /// call.
        /// </summary>
        public void Dispose(Guid crId)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.Dispose();
        }

        public void ClearAndDispose(Guid crId)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.ClearAndDispose();
        }

        /// <summary>
        /// rec is passed by ref, so the range may swap in another reader during the commit. The
        /// result carries whichever reader the commit left in rec.
        /// </summary>
        public ChangeRangeResult Commit(Guid crId, StateTableKey key, IApiSession session, bool updateOldDbValues, RestrictionSet restrictionOptions)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            var rec = key.Retrieve(session, restrictionOptions, cr);

            if (rec == null)
                return new ChangeRangeResult(cr, null);

            cr.Commit(ref rec, session, updateOldDbValues, restrictionOptions);
            return new ChangeRangeResult(cr, rec);
        }

        /// <summary>
        /// Commits through the range without naming a record; the range decides which unmodified
        /// records are affected.
        /// </summary>
        public ChangeRangeAdapter CommitUnmodified(Guid crId, IApiSession session, RestrictionSet restrictionOptions)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.CommitUnmodified(session, restrictionOptions);

            return cr;
        }

        /// <summary>
        /// Client calls need the Insert right on the target table. The failure message here is
        /// always the generic text, whereas CheckTableRights can name the table. Each optional key
        /// is retrieved only when given, and the object-category parent is cast, so a reader of
        /// another type becomes null. The range builds the new record, and the result carries it.
        /// </summary>
        public ChangeRangeResult Create(Guid crId, int defDbNo, IApiSession session, IDataContext dataContext,
            StateTableKey parentKey = null,
            string pcName = null, string pcUserName = null, Guid? newRecordId = null, StateTableKey predecessorKey = null,
            StateTableKey ifUTransObjCatParentKey = null,
            StateTableKey ifDoubleSidedOtherParentKey = null, Guid? utransUniqueId = null,
            Guid? ifUtransChildTransGuid = null,
            RestrictionSet restrictionOptions = null, int? clientId = null, CallSource callSource = CallSource.Client)
        {
            if (callSource == CallSource.Client)
            {
                if (!RightsSettings.GetRightSettings().CheckTableRight(TableRights.Insert, defDbNo))
                {
                    throw new SecurityException(LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können."));
                }
            }

            var cr = ChangeRangeManager.GetChangeRange(crId);
            // The table definition is looked up by number before any related record is read.
            var defDb = DefUtils.DefDb(defDbNo);

            StateTableReader parentRec = null;
            if (parentKey != null)
                parentRec = parentKey.Retrieve(session, restrictionOptions, cr);

            StateTableReader predecessor = null;
            if (predecessorKey != null)
                predecessor = predecessorKey.Retrieve(session, restrictionOptions, cr);

            StateTableObjCatReader ifUTransObjCatParent = null;
            if (ifUTransObjCatParentKey != null)
                ifUTransObjCatParent = ifUTransObjCatParentKey.Retrieve(session, restrictionOptions, cr) as StateTableObjCatReader;

            StateTableReader ifDoubleSidedOtherParent = null;
            if (ifDoubleSidedOtherParentKey != null)
                ifDoubleSidedOtherParent = ifDoubleSidedOtherParentKey.Retrieve(session, restrictionOptions, cr);

            var rec = cr.Create(defDb, session, parentRec, pcName, pcUserName, newRecordId,
                predecessor, ifUTransObjCatParent, ifDoubleSidedOtherParent, utransUniqueId, ifUtransChildTransGuid, restrictionOptions, clientId);

            return new ChangeRangeResult(cr, rec);
        }

        /// <summary>
        /// successorKey is mandatory and is retrieved unconditionally, while the parent and
        /// predecessor are optional. The range builds the link record from these readers.
        /// </summary>
        public ChangeRangeResult CreateTransLinkRecord(Guid crId, int defDbNo, StateTableKey successorKey, IApiSession session, IDataContext dataContext,
            StateTableKey parentKey = null,
            string pcName = null, string pcUserName = null, 
            StateTableKey predecessorKey = null,
            RestrictionSet restrictionOptions = null, int? clientId = null)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var defDb = DefUtils.DefDb(defDbNo);

            StateTableReader parentRec = null;
            if (parentKey != null)
                parentRec = parentKey.Retrieve(session, restrictionOptions, cr);

            StateTableReader predecessor = null;
            if (predecessorKey != null)
                predecessor = predecessorKey.Retrieve(session, restrictionOptions, cr);

            var successor = successorKey.Retrieve(session, restrictionOptions, cr);

            var rec = cr.CreateTransLinkRecord(defDb, session, successor, parentRec, pcName, pcUserName, predecessor, restrictionOptions, clientId);

            return new ChangeRangeResult(cr, rec);
        }

        /// <summary>
        /// The link is identified by the two records' Guids and table numbers, so nothing is
        /// retrieved here. The range's boolean outcome becomes the result's success flag.
        /// </summary>
        public ChangeRangeResult DeleteLink(Guid crId, IApiSession session, RestrictionSet restrictionOptions, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            return new ChangeRangeResult(cr.DeleteLink(session, restrictionOptions, predecessorGuid, predecessorDefno, successorGuid, successorDefno), cr);
        }

        /// <summary>
        /// Each key is handled separately. For client calls, a key whose table lacks the Delete
        /// right is skipped silently, and an unresolved key is skipped too. Every remaining record
        /// is locked with its timestamp before being collected. A refused lock throws out of the
        /// loop, so the range's Delete is reached only after all collected records are locked.
        /// </summary>
        public ChangeRangeAdapter Delete(Guid crId, IApiSession session, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client, params KeyTimeStamp[] keys)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            var records = new List<StateTableReader>();

            foreach (var keyDateTimePair in keys)
            {
                if (callSource == CallSource.Client)
                {
                    if (!RightsSettings.GetRightSettings().CheckTableRight(TableRights.Delete, keyDateTimePair.Key.DefDbTableNo))
                    {
                        continue;
                    }
                }

                var rc = keyDateTimePair.Key.Retrieve(session, restrictionOptions, cr);
                if (rc == null)
                    continue;

                Locking(cr.InstanceId, rc.Key, keyDateTimePair.TimeStamp, session);
                records.Add(rc);
            }

            cr.Delete(session, restrictionOptions, false, records.ToArray());

            return cr;
        }

        /// <summary>
        /// Builds a KeyTimeStamp for each key from the range's view of the record. It then locks
        /// every key with no session and an empty rule name, clears earlier save errors, and only
        /// then saves. A refused lock throws before Save, and SaveErrors is left as it was.
        /// </summary>
        public SaveChangeRangeResult SaveChangeRange(Guid crId, StateTableKey[] keys, IDataContext dataContext, bool isClient, 
            string pcName = null, string pcUserName = null, RestrictionSet restrictionOptions = null, bool clearChangeRange = true)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            // All timestamps are taken first and all locks afterwards, so Save runs only once
            // every listed record is locked. An empty keys array saves without locking anything.
            var keysWithTimestamp = new KeyTimeStamp[keys.Length];
            for (var wsKeysIndex = 0; wsKeysIndex < keys.Length; wsKeysIndex++)
            {
                var rec = keys[wsKeysIndex].Retrieve(restrictions: restrictionOptions, changeRange: cr);
                keysWithTimestamp[wsKeysIndex] = new KeyTimeStamp(rec, cr);
            }

            foreach (var keyDateTimePair in keysWithTimestamp)
                Locking(cr.InstanceId, keyDateTimePair.Key, keyDateTimePair.TimeStamp, null, "");

            // Cleared immediately before Save so that SaveErrors afterwards holds only the errors
            // of this save.
            cr.SaveErrors.Clear();
            var apiCallResult = cr.Save(pcName, pcUserName, restrictionOptions, clearChangeRange );
            return new SaveChangeRangeResult(cr, apiCallResult);
        }

        /// <summary>
        /// Pushes change and deletion containers built elsewhere into the range in one call;
        /// addMessages is forwarded as is.
        /// </summary>
        public ChangeRangeAdapter SetChanges(Guid crId, Dictionary<GlobalKey, ChangeContainer> updates, 
            Dictionary<GlobalKey, DeletionContainer> deletions, bool addMessages = true)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.SetChanges(updates, deletions, addMessages);

            return cr;
        }

        /// <summary>
        /// An unknown key leaves the range unchanged and returns it.
        /// </summary>
        public ChangeRangeAdapter SetIsCardChange(Guid crId, StateTableKey key, bool flag)
        {
            var cr  = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);
            if (rec == null)
                return cr;

            cr.SetIsCardChanged(rec, flag);

            return cr;
        }

        /// <summary>
        /// Keys that resolve to nothing are skipped, so the flag is still set on all other records.
        /// </summary>
        public ChangeRangeAdapter SetMultipleIsCardChange(Guid crId, IEnumerable<StateTableKey> keys, bool flag)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            foreach (var key in keys)
            {
                var rec = key.Retrieve(changeRange: cr);
                if (rec == null)
                    continue;

                cr.SetIsCardChanged(rec, flag);
            }

            return cr;
        }

        /// <summary>
        /// keyTimeStamp may be null; the null-conditional then passes a null record to the range's
        /// SetOption. Only the key part of keyTimeStamp is read.
        /// </summary>
        public ChangeRangeAdapter SetOption(Guid crId, int packageId, string key, object value, KeyTimeStamp keyTimeStamp)
        {
            var cr     = ChangeRangeManager.GetChangeRange(crId);
            var cRec   = keyTimeStamp?.Key.Retrieve(changeRange: cr);

            cr.SetOption(packageId, key, value, cRec);

            return cr;
        }

        /// <summary>
        /// Options keyed by GlobalKey are applied in bulk without resolving any record here.
        /// </summary>
        public ChangeRangeAdapter SetOptions(Guid crId, Dictionary<GlobalKey, Dictionary<string, object>> options)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            cr.SetOptions(options);

            return cr;
        }

        /// <summary>
        /// No rights check or lock is taken here; the range's SetValueImplicit applies the values
        /// to the resolved record.
        /// </summary>
        public ChangeRangeAdapter SetValuesImplicit(Guid crId, StateTableKey key, IApiSession session, params FieldValue[] values)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(session, changeRange: cr);

            if (rec == null)
                return cr;

            cr.SetValueImplicit(rec, session, values);

            return cr;
        }

        /// <summary>
        /// The record must resolve before it is locked, so an unknown key returns the range without
        /// taking a lock. Locking uses key.TimeStamp, so a stale client view of an existing record
        /// throws before any value is synced.
        /// </summary>
        public ChangeRangeAdapter Sync(Guid crId, KeyTimeStamp key, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Key.Retrieve(session, changeRange: cr);

            if (rec == null)
                return cr;
        
            Locking(cr.InstanceId, key.Key, key.TimeStamp, session, "");
            cr.Sync(rec, vals, session);

            return cr;
        }

        /// <summary>
        /// Each change is locked before its record is retrieved, in input order. The first refused
        /// lock throws, and nothing is synced, because the queue reaches the range only after the
        /// loop ends. Unlike Sync, an unresolved record is queued as a null reader. changeId is
        /// passed through to the range.
        /// </summary>
        public ChangeRangeAdapter SyncModifications(Guid crId, IEnumerable<SyncChange> changes, IApiSession session, ulong changeId)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            var changesQueue = new List<KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>>();
            foreach (var change in changes)
            {
                Locking(cr.InstanceId, change.TimeStamp.Key, change.TimeStamp.TimeStamp, session, "");
                var reader = change.TimeStamp.Key.Retrieve(session, changeRange: cr);
                changesQueue.Add(
                    new KeyValuePair<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>(reader, change.Changes));
            }
            cr.SyncModifications(changesQueue, session, changeId);

            return cr;
        }

        /// <summary>
        /// Messages grouped by record and field id are handed to the range unchanged.
        /// </summary>
        public ChangeRangeAdapter SyncNewMessages(Guid crId, IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.SyncNewMessages(newMessages);

            return cr;
        }

        /// <summary>
        /// Locks the moved transaction and then its new parent, both before the range is resolved
        /// here. The casts turn readers of the wrong kind into null before Move runs. The range's
        /// boolean outcome becomes the result's success flag.
        /// </summary>
        public ChangeRangeResult MoveTrans(Guid crId, IApiSession session, RestrictionSet restrictionOptions,
            KeyTimeStamp transTimeStamp, KeyTimeStamp newParentTimeStamp)
        {
            // Passing crId straight to Locking works because Locking resolves the range itself.
            Locking(crId, transTimeStamp.Key, transTimeStamp.TimeStamp, session, "");
            Locking(crId, newParentTimeStamp.Key, newParentTimeStamp.TimeStamp, session, "");

            var cr = ChangeRangeManager.GetChangeRange(crId);

            var trans = transTimeStamp.Key.Retrieve(session, restrictionOptions, cr) as StateTableTransReader;
            var parent = newParentTimeStamp.Key.Retrieve(session, restrictionOptions, cr) as StateTableObjCatReader;

            return new ChangeRangeResult(cr.Move(trans, parent, session, restrictionOptions), cr);
        }

        /// <summary>
        /// The otrans key is passed as is; resolving it is left to the range.
        /// </summary>
        public ChangeRangeAdapter ReorderUtranses(Guid crId, int utransTableNo, StateTableKey otransKey)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);

            cr.ReorderUtranses(utransTableNo, otransKey);

            return cr;
        }

        /// <summary>
        /// crId is optional. Without it, the record is retrieved and its drawn fields are computed
        /// with no range, which reaches the rules as a null change-range argument. A
        /// sub-transaction is returned as its transaction view after the rules have run.
        /// </summary>
        public ChangeRangeResult BuildDrawnFields(Guid? crId, StateTableKey recordKey, IApiSession session)
        {
            ServerChangeRange cr = null;
            if (crId != null)
            {
                cr = ChangeRangeManager.GetChangeRange(crId.Value);
            }

            var rec = recordKey.Retrieve(session, changeRange: cr);

            if (rec == null)
                return new ChangeRangeResult(cr, null);

            BuildDrawnFields(rec, session, cr);

            if (rec is StateTableUTransReader utRec)
                rec = utRec.AsTrans(cr, session);

            return new ChangeRangeResult(cr, rec);
        }

        /// <summary>
        /// Only records with a change container can carry messages here. When the key resolves to
        /// no record, or the record has no change container or no messages, the call returns
        /// without effect.
        /// </summary>
        public void RemoveMessage(Guid crId, StateTableKey key, int fId)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            var rec = key.Retrieve(changeRange: cr);

            if (rec == null)
                return;

            if (!cr.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(key), out var c))
                return;

            c.Messages?.Remove(fId);
        }

        /// <summary>
        /// Clears and disposes every listed old range, skipping ids that resolve to null. It then
        /// checks the new record in the new range with unique-field checking on, commit on error
        /// off and a forced check. When the new range or the record cannot be found, the result
        /// reports success with no record and no range.
        /// </summary>
        public ChangeRangeResult ClearOldAndCheckNewRecord(List<Guid> removedChangeRangesIds, Guid newChangeRangeId,
            KeyTimeStamp newRecordKey, RestrictionSet restrictions = null, IApiSession session = null)
        {
            foreach (var changeRange in removedChangeRangesIds)
            {
                ChangeRangeManager.GetChangeRange(changeRange, session)?.ClearAndDispose();
            }
            var cr = ChangeRangeManager.GetChangeRange(newChangeRangeId, session);
            var record = newRecordKey.Key.Retrieve(session, changeRange: cr);

            if (cr == null || record == null)
            {
                return new ChangeRangeResult(true, null, null);
            }
            return new ChangeRangeResult(cr.Check(session, record, true, restrictions, false, true), record, cr);
        }

        /// <summary>
        /// Resets the UtransListChanged flag to be ready for commiting. This is only necessary if the basic utransList has been altered 
        /// outside of the ChangeRange!
        /// </summary>
        /// <param name="crId">The change range id.</param>
        public void ResetUtransListChangedFlag(Guid crId, IApiSession session = null)
        {
            // Unlike most methods here, a missing range is tolerated, and the call then has no
            // effect.
            var cr = ChangeRangeManager.GetChangeRange(crId, session);
            if (cr == null) return;

            cr.UtransListChanged = false;
        }

        /// <summary>
        /// All container locks will be cleared
        /// </summary>
        /// <param name="crId">The change range id.</param>
        public ChangeRangeAdapter ClearLocks(Guid crId)
        {
            var cr = ChangeRangeManager.GetChangeRange(crId);
            cr.ClearLocks();

            return cr;
        }

        /// <summary>
        /// The result comes from the LockManager singleton and covers the ranges it tracks.
        /// </summary>
        public ChangeRangeLockInfo[] GetAllLocksByChangeRange(string installId = null)
        {
            return LockManager.Instance.GetAllLocksByChangeRange();
        }

        /// <summary>
        /// A null list from the lock manager becomes an empty array, so callers get an array in
        /// every case.
        /// </summary>
        public StateTableKey[] GetUserLocks()
        {
            return LockManager.Instance.GetUserLockList()?.ToArray() ?? new StateTableKey[0];
        }

        /// <summary>
        /// Clears the lock list kept for the calling thread's security token.
        /// </summary>
        public void ClearUserLocks()
        {
            LockManager.Instance.ClearLockListFor(SecurityToken.FromThread());
        }

        #endregion

        /// <summary>
        /// Logs first and then asks the lock manager to move crOld's locks to crNew. Insert calls
        /// this when merging ranges whose InstanceIds differ.
        /// </summary>
        public void InternalTransferLocks(Guid crOld, Guid crNew)
        {
            LockLogWrapper.Write("locks from ChangeRange: " + crOld + " to ChangeRange: " + crNew + " transfered");

            LockManager.Instance.TransferLock(crOld, crNew);
        }

        /// <summary>
        /// Reports whether this range could lock the record. The answer is true when nobody holds
        /// the lock or this range already does. It is false when another range holds it, or when
        /// locking is globally disabled.
        /// </summary>
        public bool InternalIsRecordLockable(Guid crId, StateTableKey key)
        {
            if (StateTableFlags.DisableLocking)
                return false;

            LockManager.Instance.AlreadyLocked(crId, key, out var lockResult);
            if (lockResult == null)
                return true;

            if (lockResult.ChangeRangeUniqueId != crId)
                return false;

            return true;
        }

        /// <summary>
        /// Sets the lock for a database record if not locked.
        /// </summary>
        /// <param name="crId">The change range unique Id</param>
        /// <param name="key">The state table key</param>
        /// <param name="session">The session container</param>
        /// <param name="lockPriority">The lock priority.</param>
        /// <param name="source">The source.</param>
        /// <param name="isCreated">Is the record newly created or not.</param>
        /// <param name="currentTimestamp">The current modifstamp</param>
        public Tuple<bool, LockResult> InternalLock(Guid crId, StateTableKey key, IApiSession session,
             LockPriority lockPriority, string source,
            bool isCreated, DateTime currentTimestamp)
        {
            // With locking disabled, every lock request succeeds without touching the lock
            // manager, unlike InternalIsRecordLockable, which then answers false.
            if (StateTableFlags.DisableLocking)
                return new Tuple<bool, LockResult>(true, null);

            // The whole lock attempt runs inside an AppWatch built with the lock time and lock
            // count counters.
            using (new AppWatch(AppCounter.LockTime, AppCounter.LockCounter))
            {
                // A lock this range already holds is reported as success without rechecking the
                // timestamp.
                if (LockManager.Instance.AlreadyLocked(crId, key))
                    return new Tuple<bool, LockResult>(true, null);

                // Only records that already exist are compared. If the database timestamp is later
                // than currentTimestamp, LockingException is thrown instead of returning false.
                if (!isCreated)
                {
                    if (!CheckDbTimeStampSmallerCurrent(key, currentTimestamp))
                        throw new LockingException(string.Format(LangHelper.T("5812#Der Datensatz ({0}) konnte nicht für exklusive Änderungen gesperrt werden.", new object[0]), key.UniqueId));
                }

                // AcquireLock returns null on success and otherwise the holder's LockResult, which
                // Locking turns into a refusal message.
                var isLocked = LockManager.Instance.AcquireLock(crId, key, lockPriority);
                if (isLocked != null)
                    return new Tuple<bool, LockResult>(false, isLocked);

                return new Tuple<bool, LockResult>(true, null);
            }
        }

        /// <summary>
        /// Locks the parent transaction first and then the child, treating a null key as nothing to
        /// lock. For each non-null key the matching timestamp must be present, because .Value is
        /// read on it. If neither key is given, the result is false with no holder.
        /// </summary>
        public Tuple<bool, LockResult> InternalLockUTrans(Guid crId, StateTableKey transKey, StateTableKey childTransKey, IApiSession session,
            LockPriority lockPriority, string source, bool isCreatedTrans, bool isCreatedChildTrans, DateTime? transCurrentTimestamp, 
            DateTime? childTransCurrentTimestamp )
        {
            if (StateTableFlags.DisableLocking)
                return new Tuple<bool, LockResult>(true, null);

            Tuple<bool, LockResult> result = null;
            // Checked before InternalLock, because afterwards the parent lock would always look
            // already held. This flag limits any release to a lock taken by this call.
            var transHeldBefore = transKey != null && LockManager.Instance.AlreadyLocked(crId, transKey);

            if (transKey != null)
            {
                result = InternalLock(crId, transKey, session, lockPriority, source, isCreatedTrans, transCurrentTimestamp.Value);
                // A refused parent lock returns at once, without trying the child.
                if (!result.Item1)
                    return result;
            }

            try
            {
                if (childTransKey != null)
                {
                    result = InternalLock(crId, childTransKey, session, lockPriority, source, isCreatedChildTrans, childTransCurrentTimestamp.Value);

                    // A refused child lock releases a parent lock taken by this call but still
                    // returns the child's result, so the caller sees the failure and who holds the lock.
                    if (!result.Item1 && transKey != null && !transHeldBefore)
                        ReleaseLock(transKey);
                }
            }
            catch
            {
                // An exception from the child lock, such as a stale-timestamp LockingException,
                // also releases a parent lock taken by this call before it is rethrown.
                if (transKey != null && !transHeldBefore)
                    ReleaseLock(transKey);

                throw;
            }

            // result is null only when both keys were null.
            return result ?? new Tuple<bool, LockResult>(false, null);
        }

        /// <summary>
        /// Releases the lock by key alone, without a range id, and then logs the release.
        /// </summary>
        public void ReleaseLock(StateTableKey key)
        {
            LockManager.Instance.ReleaseLock(key);
            LockLogWrapper.Write("lock on record: " + key.UniqueId + " was released");
        }

        #region  --[Private Methods]-----------------------------------------------------------

        /// <summary>
        /// Returns true when the record's stored timestamp is not later than lastSave. It first
        /// tries the StateTableManager reader and falls back to a direct SQL query when there is no
        /// reader, when the reader gives no DateTime, or when reading it fails. Example: stored
        /// 12:00:00.000 and lastSave 12:00:00.001 round to the same SqlDateTime, so the result is
        /// true. A lastSave of 11:59:59 gives false, and InternalLock then throws.
        /// </summary>
        private static bool CheckDbTimeStampSmallerCurrent(StateTableKey key, DateTime lastSave)
        {
            // With change-lock exceptions disabled, every record counts as current.
            if (StateTableFlags.DisableChangeLockExceptions)
                return true;

            // Tables numbered below 3 skip the comparison and count as current.
            if (key.DefDb().TableNo < 3)
                return true;

            var rec = StateTableManager.Instance().GetReader(key);
            if (rec != null)
            {
                try
                {
                    // The value is read as an object, and only a DateTime passes the as-cast. A
                    // stored null returns true, and any other value is logged and falls through to
                    // the database query.
                    var lastRecordChangeTimeStr = rec.Inner.GetFieldValue((int)FKenns.TimeStamp);
                    var lastRecordChangeTime = lastRecordChangeTimeStr as DateTime?;
                    if (lastRecordChangeTime != null)
                    {
                        // Both sides are converted to SqlDateTime, so they share SQL's roughly 3
                        // ms rounding before they are compared.
                        var lastSaveInLocalTime = new SqlDateTime(lastSave);
                        return (new SqlDateTime(lastRecordChangeTime.Value) <= lastSaveInLocalTime).IsTrue;
                    }

                    if (lastRecordChangeTimeStr == null)
                        return true;

                    LogWrapper.Write(
                        "RecordApi.CheckDbTimeStampSmallerCurrent: StateTableManager.Instance().Get hat etwas geliefert, was keinen gültigen Timestamp enthält");
                }
                catch (Exception exc)
                {
                    // A failing reader is only logged; the database query below still decides.
                    LogWrapper.LogException(exc,
                        "RecordApi.CheckDbTimeStampSmallerCurrent: StateTableManager.Instance().Get hat etwas geliefert, was dennoch in GetData krachte (_data = null ?)");
                }
            }


            try
            {
                var defDb = key.DefDb();
                var timestampField = defDb.FieldsFId(FKenns.TimeStamp);
                var fieldGuid = defDb.FieldsFId(FKenns.UniqueId);

                // Columns are written as #column(table, field id)# tokens instead of names, and
                // the row is found by the record's unique id.
                var sql = $"SELECT #column({defDb.TableNo}, {timestampField.FId})# " +
                          $"FROM {defDb.DbTable} " +
                          $"WHERE #column({defDb.TableNo}, {fieldGuid.FId})# = '{key.UniqueId}'";

                using (var table = DbConnectionPool.Pool(SecurityToken.FromThread().InstallId)
                    .ExecuteQuery<DataSetRecordSet>(new CyroTix.Db.Connectionlib.SQL.Statement(sql)))
                {
                    var dt = table.Tables[0];
                    // No row means the record is gone. This exception is caught below, logged, and
                    // rethrown wrapped with the timestamp error text.
                    if (dt.Rows.Count < 1)
                        throw new Exception(
                            LangHelper.T("5895#Der Datensatz kann nicht für exklusive Änderungen gesperrt werden, da er in der Zwischenzeit gelöscht wurde.",
                                new object[0]));

                    var val = dt.Rows[0][0];
                    if (val is DateTime timeStamp)
                    {
                        // Only lastSave is rounded through SqlDateTime here, since the stored
                        // value already comes from the database.
                        var lastSaveInLocalTime = new SqlDateTime(lastSave).Value;
                        return timeStamp <= lastSaveInLocalTime;
                    }

                    // A NULL timestamp in the database counts as current.
                    if (val == DBNull.Value)
                        return true;
                }
            }
            catch (Exception exc)
            {
                LogWrapper.LogException(exc,
                    LangHelper.T("6217#Fehler bei der Ermittlung des Datensatz-Speicherstempels", new object[0]));
                throw new Exception(LangHelper.T("6217#Fehler bei der Ermittlung des Datensatz-Speicherstempels",
                    new object[0]) + ":\r\n" + exc.Message);
            }

            // Reached only when the returned cell holds neither a DateTime nor NULL.
            throw new Exception(LangHelper.T("6217#Fehler bei der Ermittlung des Datensatz-Speicherstempels", new object[0]));
        }

        /// <summary>
        /// Merges crSource into changeRange. Locks move to the target when the ranges differ, and
        /// the target's existing messages are dropped. Change and deletion containers, options,
        /// field history, old database values, the sub-transaction cache and affected records are
        /// then merged from the source. The target keeps LockObtained if it is already true and
        /// otherwise takes the source's value.
        /// </summary>
        public void Insert(ChangeRangeAdapter crSource, IApiSession session, ChangeRangeAdapter changeRange,
            RestrictionSet restrictionOptions)
        {
            // Inserting a range into itself, or passing a null source, does nothing.
            if (ReferenceEquals(changeRange, crSource) || crSource == null)
                return;

            changeRange._session = session;

            // Lock transfer runs before the containers move, so the target holds the locks for the
            // records it takes over.
            if (crSource.InstanceId != changeRange.InstanceId)
                CallableFactory.Call<IChangeRangeApi>().InternalTransferLocks(crSource.InstanceId, changeRange.InstanceId);

            // Messages on every container already in the target are reset to null before the
            // source's containers are merged in.
            foreach (var container in changeRange.ModifiedRecordsCollection.ModificationContainers.Values)
            {
                container.Messages = null;
            }

            changeRange.ModifiedRecordsCollection.UpdateModificationContainers(crSource.ModifiedRecordsCollection.ModificationContainers);
            changeRange.UpdateDeletionContainers(crSource.DeletionContainers);
            changeRange.SyncDataOptions(crSource.DataOptions);
            changeRange.SyncFieldChangeHistory(crSource.FieldChangeHistory);

            changeRange.SyncDbValues(crSource.DbOldValues);
            changeRange.SyncUTransCache(crSource);

            // Affected records are appended without removing duplicates. A target list is created
            // only when the source has one.
            if (crSource.AffectedRecords != null)
            {
                if (changeRange.AffectedRecords == null)
                    changeRange.AffectedRecords = new List<StateTableReader>();

                foreach(var wsRecord in crSource.AffectedRecords)
                    changeRange.AffectedRecords.Add( wsRecord );
            }

            if (!changeRange.LockObtained)
            {
                changeRange.LockObtained = crSource.LockObtained;
            }

            // Set last, after all data has been copied, to flag the source range.
            crSource.IsBroken = true;
        }
        #endregion

        /// <summary>
        /// Returns false when the record's deletion container is marked Deleting or Deletion, and
        /// true otherwise. For a record created in this range, it also makes sure a change
        /// container marked Created exists. When that container is new, the record is also added to
        /// the sub-transaction cache.
        /// </summary>
        internal bool CheckModificationsState(StateTableReader record, ChangeRangeAdapter changeRange)
        {
            ChangeContainer rcContainer = null;

            var globKey = new GlobalKey(record.Key);

            // Deletion state takes precedence: a Deleting or Deletion container ends the check
            // with false before creation is looked at.
            if (changeRange.DeletionContainers.TryGetValue(globKey, out var container))
            {
                if (container.Deleting)
                {
                    LogWrapper.Write("Record scheduled to be deleted " + record.Key.UniqueId);
                    return false;
                }
                if (container.Deletion)
                {
                    LogWrapper.Write("Record already deleted " + record.Key.UniqueId);
                    return false;
                }
            }
            else
            {
                // rcContainer stays null when the record has no change container.
                changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(globKey, out rcContainer);
            }

            if (changeRange.IsRecordCreated(record))
            {
                // An existing container is reused and marked Created; only a missing one is added.
                if (rcContainer != null)
                {
                    rcContainer.Created = true;
                }
                else
                {
                    rcContainer = new ChangeContainer(record) { Created = true };
                    changeRange.ModifiedRecordsCollection.Add(globKey, rcContainer, record);
                    // Only a newly added container also enters the UTransCache.
                    changeRange.UTransCache.Add(changeRange, record);
                }
            }

            return true;
        }

        /// <summary>
        /// A plain lookup by instance id that returns the range typed as ChangeRangeAdapter.
        /// </summary>
        public ChangeRangeAdapter GetServerChangeRange(Guid instanceId)
        {
            var changeRange = ChangeRangeManager.GetChangeRange(instanceId);

            return changeRange;
        }

        /// <summary>
        /// Runs the drawn-fields rule for a record. A transaction is replaced by its main side, and
        /// a double-sided transaction also adds its other side so that both sides are calculated.
        /// Each record gets its own rule context holding the record, table number, range and
        /// session. Exceptions inside the loop are logged and not rethrown.
        /// </summary>
        private static void BuildDrawnFields(StateTableReader record, IApiSession session, ChangeRangeAdapter cr = null)
        {
            if (record == null)
                return;

            var trans = record as StateTableTransReader;
            if (trans != null)
                record = trans.MainSide;

            List<StateTableReader> recordList = new List<StateTableReader>
                                            {
                                                record
                                            };

            if (trans != null && trans.KeyDefDb.IsDoubleSidedTrans)
                recordList.Add(trans.GetOtherSide(session));

            try
            {
                foreach (var wsRecord in recordList)
                {
                    var context = new DictionaryAppContext();

                    context.Add(wsRecord, RuleArgNames.CurrentRecord, Side.ServerAndClient);
                    context.Add(wsRecord.Key.DefDbTableNo, RuleArgNames.DefDbNo, Side.Server);
                    context.Add(cr, RuleArgNames.ChangeRange, Side.ServerAndClient);
                    context.Add(session, RuleArgNames.Session, Side.Server);

                    // parentTableNo starts at -1 and tableNo at null. For example, an
                    // object-category record runs with its own table number as the parent and no
                    // table number. A transaction uses its parent's table number plus its own.
                    var parentTableNo = -1;
                    int? tableNo = null;

                    var db = wsRecord.Key.DefDb();

                    if (db is DefDbObjCat)
                    {
                        parentTableNo = db.TableNo;
                    }

                    StateTableTransReader transRecord = null;
                    if (wsRecord is StateTableTransReader wsTransRecord)
                    {
                        transRecord = wsTransRecord;

                        parentTableNo = transRecord.GetParentTableNo(session);
                        tableNo = db.TableNo;
                    }

                    var hasUTrans = false;

                    // Sub-transactions take the parent table number from their parent transaction
                    // and set hasUTrans, which is passed to the rule runtime.
                    if (db is DefDbUTrans)
                    {
                        parentTableNo = ((StateTableUTransReader)wsRecord).GetOTrans(cr, session).GetParentTableNo(session);
                        tableNo = db.TableNo;
                        hasUTrans = true;
                    }
                    

                    // The rule is selected by parent table number, table number and the fixed rule
                    // name.
                    AppRuntimeFactory.Instance(SecurityToken.FromThread()).Execute(parentTableNo,
                        tableNo, "0.Data.DrawnFields", context, hasUTrans);
                }
            }
            catch (Exception e)
            {
                Logging.Exception(e, "ChangeRange.Update#CalculateDrawnFields");
            }
        }

        /// <summary>
        /// Builds the detailed message first, naming the right and the table as "name (number)", or
        /// just the number when the name is empty. It replaces this with the generic text when the
        /// network configuration disables detailed right messages. SecurityException is thrown only
        /// if the right is missing. Example: Update on table 12 named Orders gives a message
        /// containing "Orders (12)".
        /// </summary>
        private static void CheckTableRights(int tblNo, TableRights right)
        {
            var tblName = DefUtils.DefDb(tblNo)?.Name?.ToString();

            var message = LangHelper.T("8476#Das Recht '{0}' für die Tabelle '{1}' ist nicht vorhanden.",
                LangHelper.T(right.GetLangAttribute()),
                string.IsNullOrEmpty(tblName) ? tblNo.ToString() : $"{tblName} ({tblNo})");

            if (!CallableFactory.Call<IAdminApi>().GetNetworkConfiguration().DetailedRightMessages)
            {
                message = LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können.");
            }

            if (!RightsSettings.GetRightSettings().CheckTableRight(right, tblNo))
            {
                throw new SecurityException(message);
            }
        }

        /// <summary>
        /// Every value must pass the field-rights check for Read and Write on its own table and
        /// field id, and the first failure throws SecurityException. Detailed or generic wording is
        /// chosen the same way as in CheckTableRights.
        /// </summary>
        private static void CheckFieldRights(int tblNo, params FieldValue[] values)
        {
            var tblName = DefUtils.DefDb(tblNo)?.Name?.ToString();

            var rights = RightsSettings.GetRightSettings();
            // The configuration is read once before the loop instead of once per field.
            var detailedRightMessages = CallableFactory.Call<IAdminApi>().GetNetworkConfiguration().DetailedRightMessages;
            foreach (var fieldValue in values)
            {
                if (!rights.CheckFieldRights(fieldValue.DefDbTableNo, fieldValue.FId, FieldRights.Read, FieldRights.Write))
                {
                    var message = detailedRightMessages
                                      ? LangHelper.T("8803#Es sind keine ausreichenden Feldrechte für die Tabelle '{0}' vorhanden.",
                                                     string.IsNullOrEmpty(tblName) ? tblNo.ToString() : $"{tblName} ({tblNo})")
                                      : LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können.");

                    throw new SecurityException(message);
                }
            }
        }
    }
}
