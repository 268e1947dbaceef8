/*
 * Implements IChangeRangeApi as a pass-through to an injected IProxy: every method hands
 * FakeInvoke its own name as a string literal, followed by its parameters in the order they are
 * declared, and casts the returned object to the interface's declared return type. Void methods
 * discard whatever comes back. The proxy field is the only state; it is set once in the
 * constructor and shared by every call. The class keeps no change-range data, checks no arguments
 * and enforces no call order, so all behaviour comes from the proxy.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    public class ChangeRangeApiMockUp : IChangeRangeApi
    {
        /// <summary>
        /// Shared by every method and never reassigned after construction.
        /// </summary>
        private readonly IProxy _proxy;

        /// <summary>
        /// The proxy is stored without a null check, so a null proxy fails only on the first method
        /// call, with a NullReferenceException.
        /// </summary>
        public ChangeRangeApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public ChangeContainer AddErrorMessage(Guid crId, StateTableKey key, int fId, FieldCheckMessage message)
        {
            // The operation name is a plain string rather than nameof, so renaming a method leaves
            // this string unchanged and the proxy keeps receiving the old name.
            return (ChangeContainer)_proxy.FakeInvoke("AddErrorMessage", crId, key, fId, message);
        }

        public ChangeContainer AddMessage(Guid crId, StateTableKey key, FieldCheckMessage message)
        {
            return (ChangeContainer)_proxy.FakeInvoke("AddMessage", crId, key, message);
        }

        public DeletionContainer AddToDeletions(Guid crId, StateTableKey key)
        {
            return (DeletionContainer)_proxy.FakeInvoke("AddToDeletions", crId, key);
        }

        public ChangeRangeResult AddUTransParent(Guid crId, int defDbTableNo, StateTableKey parentKey, StateTableKey transRecordKey, int position, int mandantId, IDataContext dataContext, IApiSession session, RestrictionSet restrictionOptions)
        {
            // Argument order here must mirror the parameter list, because the proxy receives the
            // values by position and not by parameter name.
            return (ChangeRangeResult)_proxy.FakeInvoke("AddUTransParent", crId, defDbTableNo, parentKey, transRecordKey, position, mandantId, dataContext, session, restrictionOptions);
        }

        public ChangeRangeAdapter LinkUTransToOTrans(Guid crId, StateTableKey otransKey, StateTableKey utransKey, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (ChangeRangeAdapter)_proxy.FakeInvoke("LinkUTransToOTrans", crId, otransKey, utransKey, session, restrictionOptions);
        }

        public ChangeRangeAdapter Locking(Guid crId, StateTableKey key, DateTime timeStamp, IApiSession session, string rulename)
        {
            return (ChangeRangeAdapter)_proxy.FakeInvoke("Locking", crId, key, timeStamp, session, rulename);
        }

        public ChangeRangeResult Check(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext, bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError, bool forceCheckRecord, string rulename, CallSource callSource, FieldValue[] values)
        {
            // A result that is not a ChangeRangeResult throws InvalidCastException at this cast; a
            // cast from object never applies user-defined conversions.
            return (ChangeRangeResult)_proxy.FakeInvoke("Check", crId, key, session, dataContext, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, rulename, callSource, values);
        }

        public ChangeRangeResult CheckAndSetIsCardChanged(Guid crId, KeyTimeStamp key, IApiSession session, IDataContext dataContext, bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<KeyTimeStamp> keys, bool isCardChangedFlag, bool commitChangesIfError, bool forceCheckRecord, string rulename, CallSource callSource, FieldValue[] values)
        {
            // The keys sequence is passed through unenumerated, so any deferred query inside it
            // runs only if the proxy enumerates it.
            return (ChangeRangeResult)_proxy.FakeInvoke("CheckAndSetIsCardChanged", crId, key, session, dataContext, checkUniqueFields, restrictionOptions, keys, isCardChangedFlag, commitChangesIfError, forceCheckRecord, rulename, callSource, values);
        }

        public ChangeRangeResult CheckModificationsState(Guid crId, StateTableKey key)
        {

            return (ChangeRangeResult)_proxy.FakeInvoke("CheckModificationsState", crId, key);
        }

        public ChangeRangeAdapter CheckRecords(Guid crId, ReversibleChange change, IApiSession session, IEnumerable<StateTableKey> checkRecordKeys, RestrictionSet restrictionOptions, StateTableKey currentRecordKey)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("CheckRecords", crId, change, session, checkRecordKeys, restrictionOptions, currentRecordKey);
        }

        public ClearChangeRangeResult Clear(Guid crId)
        {

            return (ClearChangeRangeResult)_proxy.FakeInvoke("Clear", crId);
        }

        public ClearChangeRangeResult ClearWithDbOldValues(Guid crId)
        {

            return (ClearChangeRangeResult)_proxy.FakeInvoke("ClearWithDbOldValues", crId);
        }

        public void Dispose(Guid crId)
        {

            // Despite its name this is an ordinary method taking a change-range id, not
            // IDisposable.Dispose, and the mock has no resources of its own to release.
            _proxy.FakeInvoke("Dispose", crId);
        }

        public void ClearAndDispose(Guid crId)
        {

            _proxy.FakeInvoke("ClearAndDispose", crId);
        }

        public void ClearSaveErrors(Guid crId)
        {
            _proxy.FakeInvoke("ClearSaveErrors", crId);
        }

        public ChangeRangeResult Commit(Guid crId, StateTableKey key, IApiSession session, bool updateOldDbValues, RestrictionSet restrictionOptions)
        {

            return (ChangeRangeResult)_proxy.FakeInvoke("Commit", crId, key, session, updateOldDbValues, restrictionOptions);
        }

        public ChangeRangeAdapter CommitUnmodified(Guid crId, IApiSession session, RestrictionSet restrictionOptions)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("CommitUnmodified", crId, session, restrictionOptions);
        }

        public ChangeRangeResult Create(Guid crId, int defDbNo, IApiSession session, IDataContext dataContext, StateTableKey parentKey, string pcName, string pcUserName, Guid? newRecordId, StateTableKey predecessorKey, StateTableKey ifUTransObjCatParentKey, StateTableKey ifDoubleSidedOtherParentKey, Guid? utransUniqueId, Guid? ifUtransChildTransGuid, RestrictionSet restrictionOptions, int? clientId, CallSource callSource)
        {

            // Nullable arguments with no value, such as newRecordId, utransUniqueId or clientId,
            // reach the proxy as null; those with a value arrive as the boxed underlying Guid or
            // int, not as a boxed Nullable.
            return (ChangeRangeResult)_proxy.FakeInvoke("Create", crId, defDbNo, session, dataContext, parentKey, pcName, pcUserName, newRecordId, predecessorKey, ifUTransObjCatParentKey, ifDoubleSidedOtherParentKey, utransUniqueId, ifUtransChildTransGuid, restrictionOptions, clientId, callSource);
        }

        public ChangeRangeResult CreateTransLinkRecord(Guid crId, int defDbNo, StateTableKey successorKey, IApiSession session, IDataContext dataContext, StateTableKey parentKey, string pcName, string pcUserName, StateTableKey predecessorKey, RestrictionSet restrictionOptions, int? clientId)
        {

            return (ChangeRangeResult)_proxy.FakeInvoke("CreateTransLinkRecord", crId, defDbNo, successorKey, session, dataContext, parentKey, pcName, pcUserName, predecessorKey, restrictionOptions, clientId);
        }

        public ChangeRangeResult DeleteLink(Guid crId, IApiSession session, RestrictionSet restrictionOptions, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno)
        {

            // The link is identified by two Guid and table-number pairs instead of a
            // StateTableKey, and all four values are forwarded separately.
            return (ChangeRangeResult)_proxy.FakeInvoke("DeleteLink", crId, session, restrictionOptions, predecessorGuid, predecessorDefno, successorGuid, successorDefno);
        }

        public ChangeRangeAdapter Delete(Guid crId, IApiSession session, RestrictionSet restrictionOptions, CallSource callSource, KeyTimeStamp[] keys)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("Delete", crId, session, restrictionOptions, callSource, keys);
        }

        public SaveChangeRangeResult SaveChangeRange(Guid crId, StateTableKey[] keys, IDataContext dataContext, bool isClient, string pcName, string pcUserName, RestrictionSet restrictionOptions, bool clearChangeRange)
        {

            // The keys array is forwarded by reference, so changes the proxy makes to it are
            // visible to the caller.
            return (SaveChangeRangeResult)_proxy.FakeInvoke("SaveChangeRange", crId, keys, dataContext, isClient, pcName, pcUserName, restrictionOptions, clearChangeRange);
        }

        public ChangeRangeAdapter SetChanges(Guid crId, Dictionary<GlobalKey, ChangeContainer> updates, Dictionary<GlobalKey, DeletionContainer> deletions, bool addMessages)
        {

            // Both dictionaries go to the proxy as the same instances the caller holds.
            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetChanges", crId, updates, deletions, addMessages);
        }

        public ChangeRangeAdapter SetIsCardChange(Guid crId, StateTableKey key, bool flag)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetIsCardChange", crId, key, flag);
        }

        public ChangeRangeAdapter SetMultipleIsCardChange(Guid crId, IEnumerable<StateTableKey> keys, bool flag)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetMultipleIsCardChange", crId, keys, flag);
        }

        public ChangeRangeAdapter SetOption(Guid crId, int packageId, string key, object value, KeyTimeStamp keyTimeStamp)
        {

            // The value parameter is already typed object, so it reaches the proxy exactly as
            // given, including null.
            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetOption", crId, packageId, key, value, keyTimeStamp);
        }

        public ChangeRangeAdapter SetOptions(Guid crId, Dictionary<GlobalKey, Dictionary<string, object>> options)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetOptions", crId, options);
        }

        public ChangeRangeAdapter SetValuesImplicit(Guid crId, StateTableKey key, IApiSession session, FieldValue[] values)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("SetValuesImplicit", crId, key, session, values);
        }

        public ChangeRangeAdapter Sync(Guid crId, KeyTimeStamp key, IEnumerable<FieldValueWithBeforeValue> vals, IApiSession session)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("Sync", crId, key, vals, session);
        }

        public ChangeRangeAdapter SyncModifications(Guid crId, IEnumerable<SyncChange> changes, IApiSession session, ulong changeId)
        {

            // changeId is a ulong, so a handler that reads it as long or int gets an
            // InvalidCastException when it unboxes the value.
            return (ChangeRangeAdapter)_proxy.FakeInvoke("SyncModifications", crId, changes, session, changeId);
        }

        public ChangeRangeAdapter SyncNewMessages(Guid crId, IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages)
        {

            return (ChangeRangeAdapter)_proxy.FakeInvoke("SyncNewMessages", crId, newMessages);
        }

        public ChangeRangeResult MoveTrans(Guid crId, IApiSession session, RestrictionSet restrictionOptions, KeyTimeStamp transTimeStamp, KeyTimeStamp newParentTimeStamp)
        {

            return (ChangeRangeResult)_proxy.FakeInvoke("MoveTrans", crId, session, restrictionOptions, transTimeStamp, newParentTimeStamp);

        }

        public ChangeRangeAdapter ReorderUtranses(Guid crId, int utransTableNo, StateTableKey otransKey)
        {
            return (ChangeRangeAdapter)_proxy.FakeInvoke("ReorderUtranses", crId, utransTableNo, otransKey);
        }

        public ChangeRangeAdapter GetServerChangeRange(Guid crId)
        {
            return (ChangeRangeAdapter)_proxy.FakeInvoke("GetServerChangeRange", crId);
        }

        /// <summary>
        /// This is the only method whose change-range id is nullable; a missing id is forwarded as
        /// null.
        /// </summary>
        public ChangeRangeResult BuildDrawnFields(Guid? crId, StateTableKey recordKey, IApiSession session)
        {
            return (ChangeRangeResult)_proxy.FakeInvoke("BuildDrawnFields", crId, recordKey, session);
        }

        public void RemoveMessage(Guid crId, StateTableKey key, int fId)
        {
            _proxy.FakeInvoke("RemoveMessage", crId, key, fId);
        }

        public ChangeRangeResult ClearOldAndCheckNewRecord(List<Guid> removedChangeRangesIds, Guid newChangeRangeId, KeyTimeStamp newRecordKey, RestrictionSet restrictions, IApiSession session)
        {
            // This method takes a list of old change-range ids plus one new id instead of a single
            // crId. The list comes first, followed by the new id.
            return (ChangeRangeResult)_proxy.FakeInvoke("ClearOldAndCheckNewRecord", removedChangeRangesIds, newChangeRangeId, newRecordKey, restrictions, session);
        }

        public void ResetUtransListChangedFlag(Guid crId, IApiSession session)
        {
            _proxy.FakeInvoke("ResetUtransListChangedFlag", crId, session);
        }

        public ChangeRangeAdapter ClearLocks(Guid crId)
        {
            return (ChangeRangeAdapter)_proxy.FakeInvoke("ClearLocks", crId);
        }

        public ChangeRangeLockInfo[] GetAllLocksByChangeRange(string installId)
        {
            // Keyed by installId rather than a change-range id. A null result passes through the
            // array cast unchanged.
            return (ChangeRangeLockInfo[])_proxy.FakeInvoke("GetAllLocksByChangeRange", installId);
        }

        public StateTableKey[] GetUserLocks()
        {
            // Takes no arguments, so the proxy receives only the operation name.
            return (StateTableKey[])_proxy.FakeInvoke("GetUserLocks");
        }

        public void ClearUserLocks()
        {
            _proxy.FakeInvoke("ClearUserLocks");
        }

        public void InternalTransferLocks(Guid crOld, Guid crNew)
        {
            // Both ids are forwarded in the order old and then new, and the proxy tells them apart
            // only by that order.
            _proxy.FakeInvoke("InternalTransferLocks", crOld, crNew);
        }

        public bool InternalIsRecordLockable(Guid crId, StateTableKey key)
        {
            // Casting to bool unboxes the result, so a null or non-bool object throws here instead
            // of producing false.
            return (bool)_proxy.FakeInvoke("InternalIsRecordLockable", crId, key);
        }

        /// <summary>
        /// Enum.LockPriority resolves through the enclosing namespaces to the AppCommunication.Enum
        /// namespace before System.Enum from the using directive is considered.
        /// </summary>
        public System.Tuple<bool, LockResult> InternalLock(Guid crId, StateTableKey key, IApiSession session, Enum.LockPriority lockPriority, string source, bool isCreated, DateTime currentTimestamp)
        {
            // System.Tuple is a reference type, so a null result is returned as null, not as a
            // tuple of default values.
            return (System.Tuple<bool, LockResult>)_proxy.FakeInvoke("InternalLock", crId, key, session, lockPriority, source, isCreated, currentTimestamp);
        }

        public System.Tuple<bool, LockResult> InternalLockUTrans(Guid crId, StateTableKey transKey, StateTableKey childTransKey, IApiSession session, Enum.LockPriority lockPriority, string source, bool isCreatedTrans, bool isCreatedChildTrans, DateTime? transCurrentTimestamp, DateTime? childTransCurrentTimestamp)
        {
            // The two nullable timestamps are forwarded as null when absent and as boxed DateTime
            // values when present.
            return (System.Tuple<bool, LockResult>)_proxy.FakeInvoke("InternalLockUTrans", crId, transKey, childTransKey, session, lockPriority, source, isCreatedTrans, isCreatedChildTrans, transCurrentTimestamp, childTransCurrentTimestamp);
        }

        public void ReleaseLock(StateTableKey key)
        {
            // Takes only a record key with no change-range id, so the proxy alone decides whose
            // lock is released.
            _proxy.FakeInvoke("ReleaseLock", key);
        }
    }
}
