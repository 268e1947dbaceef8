#region Using

using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Multilang.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

#endregion


namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    /// <summary>
    /// Every method names its change range by crId, so calls for different editing sessions stay
    /// apart.
    /// </summary>
    public interface IChangeRangeApi
    {
        #region Methods


        /// <summary>
        /// Takes a field id, while AddMessage does not.
        /// </summary>
        ChangeContainer AddErrorMessage(Guid crId, StateTableKey key, int fId, FieldCheckMessage message);

        ChangeContainer AddMessage(Guid crId, StateTableKey key, FieldCheckMessage message);

        DeletionContainer AddToDeletions(Guid crId, StateTableKey key);


        ChangeRangeResult AddUTransParent(
            Guid crId,
            int defDbTableNo,
            StateTableKey parentKey,
            StateTableKey transRecordKey,
            int position,
            int mandantId,
            IDataContext dataContext,
            IApiSession session,
            RestrictionSet restrictionOptions = null);


        /// <summary>
        /// Links a child transaction to its parent transaction within the change range.
        /// </summary>
        ChangeRangeAdapter LinkUTransToOTrans(Guid crId,
            StateTableKey otransKey, StateTableKey utransKey, IApiSession session, RestrictionSet restrictionOptions);

        /// <summary>
        /// The timestamp is the record state the lock is based on.
        /// </summary>
        ChangeRangeAdapter Locking(Guid crId, StateTableKey key, DateTime timeStamp, IApiSession session,
            string rulename = "");


        /// <summary>
        /// Ertellt eine Kopie auf den Serverspeicher.
        /// </summary>
        ChangeRangeResult Check(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext,
            bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", CallSource callSource = CallSource.Client, params FieldValue[] values);

        /// <summary>
        /// Ertellt eine Kopie auf den Serverspeicher.
        /// </summary>
        ChangeRangeResult CheckAndSetIsCardChanged(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext,
            bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<KeyTimeStamp> keys, bool isCardChangedFlag, bool commitChangesIfError = true, bool forceCheckRecord = false, string rulename = "", CallSource callSource = CallSource.Client, params FieldValue[] values);

        /// <summary>
        /// Reports the modification state of one record in the change range.
        /// </summary>
        ChangeRangeResult CheckModificationsState(Guid crId, StateTableKey key);

        ChangeRangeAdapter CheckRecords(Guid crId, ReversibleChange change, IApiSession session,
            IEnumerable<StateTableKey> checkRecordKeys, RestrictionSet restrictionOptions = null,
            StateTableKey currentRecordKey = null);

        /// <summary>
        /// Alle Änderungen (Aktualisierungen, Erstellungen ...) seit dem letzten Speicher wrden ignoriert und verworfen.
        /// </summary>
        ClearChangeRangeResult Clear(Guid crId);

        /// <summary>
        /// A variant of Clear that also takes the database old values into account.
        /// </summary>
        ClearChangeRangeResult ClearWithDbOldValues(Guid crId);

        /// <summary>
        /// ClearAndDispose combines Clear with Dispose.
        /// </summary>
        void Dispose(Guid crId);

        void ClearAndDispose(Guid crId);


        /// <summary>
        /// Server => Client liefert die geänderten Werte neuer Werten an den Client als Bestätigung der Speicherung.
        /// Client => Client Unterbaumstrukturen werden hier auf die Werte korrekt entsprechend aufgebaut.
        /// </summary>
        /// <exception cref="LockException">Der Datensatz ist nicht gesperrt.</exception>
        /// <exception cref="ModificationConflictException">Der Datensatz hat sich im Speicher geändert.</exception>
        /// <returns> Die "Commit ChangeRange" ergibt eine von der übergebenen (oldChangeRange) abweichende neue ChangeRange (serverChangeRange).</returns>
        ChangeRangeResult Commit(Guid crId, StateTableKey key, IApiSession session,
            bool updateOldDbValues, RestrictionSet restrictionOptions);

        /// <summary>
        /// Commits without a record key.
        /// </summary>
        ChangeRangeAdapter CommitUnmodified(Guid crId, IApiSession session, RestrictionSet restrictionOptions);


        /// <summary>
        /// Optional keys and ids apply only to the kinds of record their names refer to;
        /// newRecordId can preset the record id.
        /// </summary>
        ChangeRangeResult Create(
            Guid crId, int defDbNo, IApiSession session, IDataContext dataContext, StateTableKey parentKey = null,
            string pcName = null, string pcUserName = null, Guid? newRecordId = null,
            StateTableKey predecessorKey = null, StateTableKey ifUTransObjCatParentKey = null,
            StateTableKey ifDoubleSidedOtherParentKey = null, Guid? utransUniqueId = null, Guid? ifUtransChildTransGuid = null,
            RestrictionSet restrictionOptions = null, int? clientId = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Creates a record linking a predecessor and a successor.
        /// </summary>
        ChangeRangeResult CreateTransLinkRecord(Guid crId, int defDbNo,
            StateTableKey successorKey, IApiSession session, IDataContext dataContext, StateTableKey parentKey = null,
            string pcName = null, string pcUserName = null,
            StateTableKey predecessorKey = null, RestrictionSet restrictionOptions = null, int? clientId = null);

        /// <summary>
        /// A link is identified by both ends, each as guid and table number.
        /// </summary>
        ChangeRangeResult DeleteLink(Guid crId, IApiSession session, RestrictionSet restrictionOptions,
            Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno);

        /// <summary>
        /// Accepts many keys with timestamps in one call.
        /// </summary>
        ChangeRangeAdapter Delete(Guid crId, IApiSession session, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client,
            params KeyTimeStamp[] keys);


        /// <summary>
        /// Zu einem grossen Teil Schnittstelle für den Remotezugriff.
        /// </summary>
        SaveChangeRangeResult SaveChangeRange(Guid crId, StateTableKey[] keys, IDataContext dataContext, bool isClient,
            string pcName = null, string pcUserName = null, RestrictionSet restrictionOptions = null,
            bool clearChangeRange = true);

        /// <summary>
        /// Sets new Data, so called "client values" in the ChangeRange. This method is called bescause of a save - usually
        /// on the client, if the user press the save button or lady UserStory. This method does not check the data, because all
        /// the data could be depend on other values.
        /// </summary>
        ChangeRangeAdapter SetChanges(
            Guid crId,
            Dictionary<GlobalKey, ChangeContainer> updates, Dictionary<GlobalKey, DeletionContainer> deletions, bool addMessages = true);

        /// <summary>
        /// Sets the application 'IsCardChanged'. That means, that the user has changed something in a card - especially via the proimary key field.
        /// Note, that this method does not check the field value - so the validity of the flag.
        /// </summary>
        ChangeRangeAdapter SetIsCardChange(Guid crId, StateTableKey key, bool flag);


        /// <summary>
        /// Sets the application 'IsCardChanged'. That means, that the user has changed something in a card - especially via the proimary key field.
        /// Note, that this method does not check the key field value - so the validity of the keys flag.
        /// </summary>
        ChangeRangeAdapter SetMultipleIsCardChange(
            Guid crId,
            IEnumerable<StateTableKey> keys, bool flag);

        /// <summary>
        /// Sets one option for one record and package; SetOptions sets many cells at once.
        /// </summary>
        ChangeRangeAdapter SetOption(Guid crId, int packageId, string key, object value, KeyTimeStamp keyTimeStamp);

        /// <summary>
        /// Sets the informations in the <see cref="ICellOptions"/> object of cells. 
        /// Use this method to update specific cell options like IsReadonly or ToolTip.
        /// </summary>
        /// <param name="crId"> The client change range to set the options into. </param>
        /// <param name="options"> The informations set of cells with the options to set. </param>
        ChangeRangeAdapter SetOptions(Guid crId, Dictionary<GlobalKey, Dictionary<string, object>> options);

        /// <summary>
        /// Sets values without the user entering them; no check is implied.
        /// </summary>
        ChangeRangeAdapter SetValuesImplicit(Guid crId, StateTableKey key, IApiSession session,
            params FieldValue[] values);

        /// <summary>
        /// Each value carries its previous value.
        /// </summary>
        ChangeRangeAdapter Sync(Guid crId, KeyTimeStamp key, IEnumerable<FieldValueWithBeforeValue> vals,
            IApiSession session);

        /// <summary>
        /// The changeId orders the sync steps.
        /// </summary>
        ChangeRangeAdapter SyncModifications(Guid crId, IEnumerable<SyncChange> changes, IApiSession session,
            ulong changeId);

        ChangeRangeAdapter SyncNewMessages(Guid crId,
            IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages);


        /// <summary>
        /// Moves a transaction to a new parent; both timestamps must be current.
        /// </summary>
        ChangeRangeResult MoveTrans(Guid crId, IApiSession session, RestrictionSet restrictionOptions,
            KeyTimeStamp transTimeStamp, KeyTimeStamp newParentTimeStamp);

        /// <summary>
        /// Reorders the child transactions of one table under the given parent.
        /// </summary>
        ChangeRangeAdapter ReorderUtranses(Guid crId, int utransTableNo, StateTableKey otransKey);


        ChangeRangeAdapter GetServerChangeRange(Guid crId);

        /// <summary>
        /// crId may be null here, unlike every other method.
        /// </summary>
        ChangeRangeResult BuildDrawnFields(Guid? crId, StateTableKey recordKey, IApiSession session);

        void RemoveMessage(Guid crId, StateTableKey key, int fId);

        /// <summary>
        /// Disposes the listed change ranges before checking the new record, so their locks and
        /// state do not stay in the way.
        /// </summary>
        ChangeRangeResult ClearOldAndCheckNewRecord(List<Guid> removedChangeRangesIds, Guid newChangeRangeId, KeyTimeStamp newRecordKey, RestrictionSet restrictions = null, IApiSession session = null);

        void ResetUtransListChangedFlag(Guid crId, IApiSession session = null);

        /// <summary>
        /// Releases the locks this change range holds.
        /// </summary>
        ChangeRangeAdapter ClearLocks(Guid crId);

        /// <summary>
        /// installId may be null.
        /// </summary>
        ChangeRangeLockInfo[] GetAllLocksByChangeRange(string installId = null);

        /// <summary>
        /// Lists the keys locked by the current user; ClearUserLocks releases them.
        /// </summary>
        StateTableKey[] GetUserLocks();

        void ClearUserLocks();

        /// <summary>
        /// Updates the Change Range of existing Locks.
        /// </summary>
        void InternalTransferLocks(Guid crOld, Guid crNew);

        /// <summary>
        /// Ignores the own locks of the Change Range.
        /// </summary>
        bool InternalIsRecordLockable(Guid crId, StateTableKey key);

        /// <summary>
        /// Locks the record.
        /// </summary>
        /// <exception cref="ModificationConflictException">Time stamps are out of date.</exception>
        Tuple<bool, LockResult> InternalLock(Guid crId, StateTableKey key, IApiSession session,
            LockPriority lockPriority, string source, bool isCreated, DateTime currentTimestamp);

        /// <summary>
        /// Locks the UTrans.
        /// </summary>
        Tuple<bool, LockResult> InternalLockUTrans(Guid crId, StateTableKey transKey, StateTableKey childTransKey,
            IApiSession session, LockPriority lockPriority, string source, bool isCreatedTrans, bool isCreatedChildTrans, DateTime? transCurrentTimestamp, DateTime? childTransCurrentTimestamp);

        /// <summary>
        /// Takes only a key and no crId.
        /// </summary>
        void ReleaseLock(StateTableKey key);

        #endregion Methods
    }
}
