/*
 * Implements IRecordApi by sending every call through the IProxy given at construction. Each
 * method passes _proxy.FakeInvoke a string equal to its own name, followed by its arguments in
 * parameter order. It then casts the returned object to its declared return type; void methods
 * drop the result. No method checks arguments, computes anything or keeps state beyond the proxy
 * reference, so results, side effects and exceptions all come from the proxy, and calls may come
 * in any order.
 */
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using ApiCallResult = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.ApiCallResult;
using StateTableReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader;
using StateTableObjCatReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableObjCatReader;
using StateTableUTransReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableUTransReader;
using StateTableTransReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableTransReader;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    /// <summary>
    /// Holds nothing but the proxy reference, so two instances built on the same IProxy give the
    /// same answers. Any recorded calls or canned results have to be arranged in the proxy itself.
    /// </summary>
    public class RecordApiMockUp : IRecordApi
    {
        /// <summary>
        /// Readonly and assigned only in the constructor. If null was passed in, every method
        /// throws NullReferenceException at its FakeInvoke call, because nothing checks it earlier.
        /// </summary>
        private readonly IProxy _proxy;
        /// <summary>
        /// Keeps the caller's proxy reference as is, so whatever the caller sets up on that proxy
        /// afterwards still applies to every later call made through this instance.
        /// </summary>
        public RecordApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public int GetMandatorId(int defdbno, int fid, string search)
        {
            // The (int) cast unboxes. A null result throws NullReferenceException. A boxed value
            // of another numeric type, for example a long 5L, throws InvalidCastException instead
            // of becoming 5.
            return (int) _proxy.FakeInvoke("GetMandatorId", defdbno, fid, search);
        }

        public bool CatalogCleanUp(int catTblNo, Guid catGuid, string oldValue, string newValue, CallSource callSource)
        {
            // Unboxing to bool means a null answer from the proxy throws rather than counting as
            // false. callSource is the fifth argument passed after the name.
            return (bool) _proxy.FakeInvoke("CatalogCleanUp", catTblNo, catGuid, oldValue, newValue, callSource);
        }

        public bool AllViewMandatoriesFilled(StateTableKey key, Guid? crId)
        {
            // crId is passed as given. A Guid? with no value boxes to a null reference, so the
            // proxy receives null, not Guid.Empty.
            return (bool) _proxy.FakeInvoke("AllViewMandatoriesFilled", key, crId);
        }

        public void ExecuteRuleCurrencyConversion(StateTableKey key, Guid crId, IApiSession session, FieldValue[] vals)
        {
             // The proxy's return value is discarded, so only its side effects or a thrown
             // exception reach the caller. vals is handed on as one argument alongside the others.
             _proxy.FakeInvoke("ExecuteRuleCurrencyConversion", key, crId, session, vals);
        }

        public IReaderState<ApiCallResult> InternalInnerCommit(IApiSession outerSession, ChangeRangeAdapter changeRange,
            bool callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options, RestrictionSet restrictionOptions)
        {
            // A reference-type cast lets null through unchanged, so a null from the proxy reaches
            // the caller as a null reader state. Any object of another type throws
            // InvalidCastException.
            return(IReaderState<ApiCallResult>) _proxy.FakeInvoke("InternalInnerCommit", outerSession, changeRange, callOriginatedFromClient, options, 
                restrictionOptions);
        }

        public string GenerateSequenceNo(StateTableReader record, int fId, string noDefinition,
            RestrictionSet restrictionOptions, ChangeRangeAdapter changeRange, IApiSession session)
        {
            // Six arguments go out in declaration order: record, fId, noDefinition,
            // restrictionOptions, changeRange, session. Any proxy set-up that matches on argument
            // position has to follow that order.
            return (string) _proxy.FakeInvoke("GenerateSequenceNo", record, fId, noDefinition, restrictionOptions, changeRange, session);
        }

        public string GenerateSequenceNoWithoutDefinition(StateTableReader record, int fId, RestrictionSet restrictionOptions,
            bool callOriginatedFromClient, IApiSession session)
        {
            // Compared with GenerateSequenceNo, noDefinition and changeRange are absent and
            // callOriginatedFromClient comes fourth. A set-up written for one of the two cannot be
            // reused for the other by position.
            return (string) _proxy.FakeInvoke("GenerateSequenceNoWithoutDefinition", record, fId, restrictionOptions, callOriginatedFromClient, session);
        }

        public StateTableReader GetPredecessor(Guid currentRecordUniqueId, int currentRecordTblNo, ChangeRangeAdapter changeRange,
            int? defno,
            bool callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions)
        {
            // defno is a nullable int, so when it has no value the proxy sees a null in the fourth
            // argument slot, not 0.
            return (StateTableReader) _proxy.FakeInvoke("GetPredecessor", currentRecordUniqueId, currentRecordTblNo, changeRange, defno, callOriginatedFromClient, session, restrictionOptions);
        }

        public StateTableReader[] GetFollowers(Guid currentRecordUniqueId, int currentRecordTblNo, ChangeRangeAdapter changeRange,
            int? defno,
            bool callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions, SqlArgSet sqlArgs)
        {
            // The array cast also accepts an array whose runtime element type derives from
            // StateTableReader, through array covariance. A List<StateTableReader> or another
            // sequence type throws InvalidCastException.
            return (StateTableReader[]) _proxy.FakeInvoke("GetFollowers", currentRecordUniqueId, currentRecordTblNo, changeRange, defno,
                callOriginatedFromClient, session, restrictionOptions, sqlArgs);
        }

        public List<TransLinkPair> GetTransTableLinksDefNos()
        {
            // Only the name is passed, with no arguments. The cast needs a List<TransLinkPair> or
            // null exactly, so an array or another collection of the same items throws
            // InvalidCastException.
            return (List<TransLinkPair>) _proxy.FakeInvoke("GetTransTableLinksDefNos");
        }

        public IReaderState<ApiCallResult> InternalCommit(ChangeRangeAdapter changeRange, RestrictionSet restrictionOptions,
            IDataContext dataContext, string pcName, string pcUserName, bool callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options)
        {
            // pcName and pcUserName are forwarded as plain strings in the fourth and fifth slots,
            // after dataContext. The nested options dictionary is passed as one object, not
            // unpacked.
            return (IReaderState<ApiCallResult>) _proxy.FakeInvoke("InternalCommit", changeRange, restrictionOptions,
                dataContext, pcName, pcUserName, callOriginatedFromClient, options);
        }

        public IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreate(int defDbTableNo,
            ParentDefinition parentIfAny,
            StateTableReader predecessor, Guid? newRecordId, RestrictionSet restrictionOptions,
            IDataContext dataContext, ChangeRangeAdapter changeRange, StateTableObjCatReader ifUTransObjCatParent,
            IApiSession session, Guid? utransUniqueId, Guid? ifUtransChildTransGuid, int? clientId)
        {
            // Twelve arguments are forwarded in declaration order, the three nullable ones as null
            // when empty. The cast needs a tuple typed exactly as ChangeRangeAdapter and
            // StateTableReader; Tuple is a class and has no variance, so a tuple whose second item
            // type differs fails the cast.
            return (IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>) _proxy.FakeInvoke("InternalCreate", defDbTableNo, parentIfAny, predecessor, newRecordId, 
                restrictionOptions, dataContext, changeRange, ifUTransObjCatParent, session, utransUniqueId, ifUtransChildTransGuid, clientId);
        }

        public IReaderState<Tuple<ChangeRangeAdapter, StateTableObjCatReader>> InternalCreateObjCat(int tblNo,
            RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session)
        {
            // Forwards five arguments, with cr in the fourth slot. The tuple's second item must be
            // typed StateTableObjCatReader for the cast to pass.
            return (IReaderState<Tuple<ChangeRangeAdapter, StateTableObjCatReader>>) _proxy.FakeInvoke("InternalCreateObjCat", tblNo, restrictionOptions, dataContext, cr, session);
        }

        public IReaderState<Tuple<ChangeRangeAdapter, StateTableTransReader>> InternalCreateTrans(int tblNo, RestrictionSet restrictionOptions,
            IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session)
        {
            // The same shape as InternalCreateObjCat, except that the tuple's second type argument
            // must be StateTableTransReader. A result built for the ObjCat variant throws
            // InvalidCastException here.
            return (IReaderState<Tuple<ChangeRangeAdapter, StateTableTransReader>>) _proxy.FakeInvoke("InternalCreateTrans", tblNo, restrictionOptions, dataContext, cr, session);
        }

        public IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreateTransLinkRecord(int defDbTableNo,
            IRecord successor, StateTableReader predecessor, RestrictionSet restrictionOptions, IDataContext dataContext,
            ChangeRangeAdapter changeRange, IApiSession session, int? clientId)
        {
            // successor is typed as IRecord, not as a reader, and goes out second, before
            // predecessor. clientId is last and, when empty, reaches the proxy as null.
            return (IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>>) _proxy.FakeInvoke("InternalCreateTransLinkRecord", defDbTableNo, successor, predecessor,
                restrictionOptions, dataContext, changeRange, session, clientId);
        }

        public IReaderState<ApiCallResult> InternalExecuteRule(ChangeRangeAdapter changeRange, StateTableReader record,
            string ruleName, RestrictionSet restrictionOptions, IApiSession session,
            IEnumerable<KeyValuePair<string, object>> preresult)
        {
            // preresult is forwarded without being enumerated here. A lazily built sequence
            // therefore runs only if and when the proxy enumerates it.
            return (IReaderState<ApiCallResult>) _proxy.FakeInvoke("InternalExecuteRule", changeRange, record, ruleName, restrictionOptions, session,
                preresult);
        }

        public object ExecuteServerLibRule(string ruleName, IAppContext env, object[] args)
        {
            // No cast is applied, so whatever the proxy returns reaches the caller unchanged,
            // whether null or any type. args travels as a single argument after env.
            return _proxy.FakeInvoke("ExecuteServerLibRule", ruleName, env, args);
        }

        public bool InternalExecuteSimpleRuleAsync(string ruleName, List<KeyValuePair<string, object>> arguments)
        {
            // Returns once FakeInvoke has returned. The result is unboxed to bool, so a null
            // answer throws NullReferenceException.
            return (bool) _proxy.FakeInvoke("InternalExecuteSimpleRuleAsync", ruleName, arguments);
        }

        public Tuple<object, ChangeRangeAdapter> InternalExecuteSimpleRulePassSaveContext(string ruleName, Guid crId,
            StateTableReader currentRecord, object[] args)
        {
            // The result must be a Tuple<object, ChangeRangeAdapter> or null. A tuple whose first
            // item is declared with a narrower type, such as string, fails the cast because Tuple
            // has no variance.
            return (Tuple<object, ChangeRangeAdapter>) _proxy.FakeInvoke("InternalExecuteSimpleRulePassSaveContext", ruleName, crId, currentRecord, args);
        }

        public DataSetRecordSet InternalExecuteQuery(Statement sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat,
            int ifTransTableNo, bool useCache)
        {
            // useCache is the last of five arguments and is passed through unchanged. Here
            // sqlStatement is a Statement object, unlike the string taken by
            // InternalExecuteNonQuery.
            return (DataSetRecordSet) _proxy.FakeInvoke("InternalExecuteQuery", sqlStatement, restrictionOptions, ifTransDefDbObjCat, ifTransTableNo, useCache);
        }

        public void InternalExecuteNonQuery(string sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat,
            int ifTransTableNo, Dictionary<string, object> args)
        {
             // Takes the SQL as a string, not a Statement. The proxy's return value is dropped,
             // and args is passed on as a single dictionary.
             _proxy.FakeInvoke("InternalExecuteNonQuery", sqlStatement, restrictionOptions, ifTransDefDbObjCat, ifTransTableNo, args);
        }

        public IReaderState<ReversibleChange> Check(ChangeRangeAdapter changeRange, IApiSession session,
            StateTableReader record, ReversibleChange change, IDataContext dataContext, RestrictionSet restrictionOptions,
            FieldValue[] checkValues)
        {
            // checkValues goes out last, after restrictionOptions. The reader state's type
            // argument must be ReversibleChange exactly, unless IReaderState declares variance.
            return (IReaderState<ReversibleChange>) _proxy.FakeInvoke("Check", changeRange, session, record, change, dataContext, restrictionOptions,
                checkValues);
        }

        public IReaderState<ChangeRangeAdapter> InternalMoveTrans(ChangeRangeAdapter changeRange,
            StateTableTransReader trans, StateTableObjCatReader newParent, IApiSession session,
            RestrictionSet restrictionOptions)
        {
            // The arguments go out as changeRange, trans, newParent, session, restrictionOptions.
            // The result must be a reader state over ChangeRangeAdapter, or null.
            return (IReaderState<ChangeRangeAdapter>) _proxy.FakeInvoke("InternalMoveTrans", changeRange, trans, newParent, session, restrictionOptions);
        }

        public Tuple<ChangeRangeAdapter, StateTableReader> InternalAddOTransToTrans(StateTableReader baseRecord,
            StateTableTransReader parent, int position, int utransDefDbTableNo, bool callOriginatedFromClient, IApiSession session, ChangeRangeAdapter changeRange, IDataContext dataContext, RestrictionSet restrictionOptions)
        {
            // position is an int passed in the third slot. Nine arguments follow the name, and the
            // tuple is cast without wrapping in a reader state, unlike InternalCreate.
            return (Tuple<ChangeRangeAdapter, StateTableReader>) _proxy.FakeInvoke("InternalAddOTransToTrans", baseRecord, parent, position, utransDefDbTableNo, 
                callOriginatedFromClient, session, changeRange, dataContext, restrictionOptions);
        }

        public Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> CheckRecord(IApiSession session, ChangeRangeAdapter changeRange,
            RestrictionSet restrictionOptions, StateTableReader currentRecord)
        {
            // The nested dictionary type must match exactly, including int keys in the inner
            // dictionary. A Dictionary<GlobalKey, Dictionary<string, FieldCheckMessage>> throws
            // InvalidCastException.
            return (Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>>) _proxy.FakeInvoke("CheckRecord", session, changeRange, restrictionOptions, currentRecord);
        }

        public StateTableObjCatReader GetFirstObjCatByFIdValue(int tableNo, int fId, object value,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // value is an object, so a caller passing int 7 gives the proxy a boxed Int32, not the
            // string "7". Matching on it is up to the proxy.
            return (StateTableObjCatReader) _proxy.FakeInvoke("GetFirstObjCatByFIdValue", tableNo, fId, value, restrictions, session, callSource);
        }

        public StateTableObjCatReader GetObjCatByUniqueId(int tableNo, Guid uniqueId,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // uniqueId is a non-nullable Guid, so the proxy always receives a real Guid value,
            // Guid.Empty included, never null.
            return (StateTableObjCatReader) _proxy.FakeInvoke("GetObjCatByUniqueId", tableNo, uniqueId, restrictions, session, callSource);
        }

        public StateTableObjCatReader GetObjCatByObjCatId(int tableNo, object objcatId,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // objcatId is taken as object and forwarded without conversion, so its runtime type is
            // whatever the caller supplied.
            return (StateTableObjCatReader) _proxy.FakeInvoke("GetObjCatByObjCatId", tableNo, objcatId, restrictions, session, callSource);
        }

        public StateTableObjCatReader[] GetObjCatByObjCatIdList(int tableNo, List<string> objcatIdList, RestrictionSet restriction,
            IApiSession session, CallSource callSource)
        {
            // The whole objcatIdList goes out as one argument. An empty list is forwarded as is,
            // and the result must be an array of StateTableObjCatReader.
            return (StateTableObjCatReader[]) _proxy.FakeInvoke("GetObjCatByObjCatIdList", tableNo, objcatIdList, restriction, session, callSource);
        }

        public StateTableObjCatReader GetCatByCatalogPkField(int tableNo, object value, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // Same argument shape as GetTypeCatByCatalogPkField, with only the name string
            // differing, so the proxy tells the two apart by name alone.
            return (StateTableObjCatReader) _proxy.FakeInvoke("GetCatByCatalogPkField", tableNo, value, restrictions, session, callSource);
        }

        public StateTableObjCatReader GetTypeCatByCatalogPkField(int tableNo, object value,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // tableNo, value, restrictions, session and callSource are forwarded in that order
            // after the name.
            return (StateTableObjCatReader) _proxy.FakeInvoke("GetTypeCatByCatalogPkField", tableNo, value, restrictions, session, callSource);
        }

        public StateTableTransReader GetFirstChildTransByFIdValue(int transTableNo, StateTableKey parent,
            int fId, object value, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // parent is a StateTableKey placed second, between transTableNo and fId. Seven
            // arguments are passed in all.
            return (StateTableTransReader) _proxy.FakeInvoke("GetFirstChildTransByFIdValue", transTableNo, parent, fId, value, restrictions, session, callSource);
        }

        public StateTableReader GetRecordByFIdValue(int tblNo, int fId, object value, RestrictionSet restriction,
            IApiSession session, CallSource callSource)
        {
            // Returns the proxy's object cast to StateTableReader. A null result stays null for
            // the caller.
            return (StateTableReader) _proxy.FakeInvoke("GetRecordByFIdValue", tblNo, fId, value, restriction, session, callSource);
        }

        public PrevCurrNextSet<StateTableReader> GetSetByFIdValue(int tblNo, int fId, object value, RestrictionSet restriction = null,
            IApiSession session = null, CallSource callSource = 0)
        {
            // Defaults declared here apply only when the call is made through the RecordApiMockUp
            // type; calls through IRecordApi use the interface's defaults. With these, omitting
            // the last three sends null, null and CallSource value 0.
            return (PrevCurrNextSet<StateTableReader>) _proxy.FakeInvoke("GetSetByFIdValue", tblNo, fId, value, restriction, session, callSource);
        }

        public StateTableReader GetRecordByUniqueId(int tblNo, Guid uniqueId, RestrictionSet restriction,
            IApiSession session, CallSource callSource, bool forceRefresh)
        {
            // forceRefresh is the last argument and is forwarded unchanged. Any refresh effect
            // depends on the proxy.
            return (StateTableReader) _proxy.FakeInvoke("GetRecordByUniqueId", tblNo, uniqueId, restriction, session, callSource, forceRefresh);
        }

        public IEnumerable<StateTableReader> GetAllObjCatByFIdValue(int tableNo, int fId, object value, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // IEnumerable<T> is covariant, so a sequence whose element type is StateTableReader or
            // derives from it passes the cast. A sequence of unrelated elements throws
            // InvalidCastException.
            return (IEnumerable<StateTableReader>) _proxy.FakeInvoke("GetAllObjCatByFIdValue", tableNo, fId, value, restrictions, session, callSource);
        }

        public IEnumerable<StateTableReader> GetAllObjCat(int tableNo, FIdOrderSet order, RestrictionSet restriction,
            IApiSession session, CallSource callSource)
        {
            // order is a FIdOrderSet passed second, before restriction.
            return (IEnumerable<StateTableReader>) _proxy.FakeInvoke("GetAllObjCat", tableNo, order, restriction, session, callSource);
        }

        public IEnumerable<StateTableTransReader> GetTransChildren(int transTableNo, StateTableKey parent,
            FIdOrderSet order, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The arguments go out as transTableNo, parent, order, restrictions, session,
            // callSource. The result must be a sequence of StateTableTransReader or null.
            return (IEnumerable<StateTableTransReader>) _proxy.FakeInvoke("GetTransChildren", transTableNo, parent, order, restrictions, session, callSource);
        }

        public StateTableReader GetPrevObjCat(StateTableKey current, RestrictionSet restrictions, IApiSession session,
            CallSource callSource)
        {
            // current is the only key passed. No table number is sent separately, so any table has
            // to come from the key itself.
            return (StateTableReader) _proxy.FakeInvoke("GetPrevObjCat", current, restrictions, session, callSource);
        }

        public StateTableTransReader GetPrevTransChild(StateTableKey current, StateTableKey parent, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // Both current and parent keys are forwarded, current first.
            return (StateTableTransReader) _proxy.FakeInvoke("GetPrevTransChild", current, parent, restrictions, session, callSource);
        }

        public TransRecordAndPosition GetPrevTransChildAndPosition(StateTableKey current, StateTableKey parent,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The argument order matches GetPrevTransChild, but the result is cast to
            // TransRecordAndPosition instead of a reader.
            return (TransRecordAndPosition) _proxy.FakeInvoke("GetPrevTransChildAndPosition", current, parent, restrictions, session, callSource);
        }

        public StateTableReader GetNextObjCat(StateTableKey current, RestrictionSet restrictions, IApiSession session,
            CallSource callSource)
        {
            // The argument shape mirrors GetPrevObjCat, and only the name string tells the proxy
            // which direction is meant.
            return (StateTableReader) _proxy.FakeInvoke("GetNextObjCat", current, restrictions, session, callSource);
        }

        public StateTableTransReader GetNextTransChild(StateTableKey current, StateTableKey parent, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // The arguments match GetPrevTransChild; the name string selects the proxy's answer.
            return (StateTableTransReader) _proxy.FakeInvoke("GetNextTransChild", current, parent, restrictions, session, callSource);
        }

        public TransRecordAndPosition GetNextTransChildAndPosition(StateTableKey current, StateTableKey parent,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // Cast to TransRecordAndPosition; a null result passes through as null.
            return (TransRecordAndPosition) _proxy.FakeInvoke("GetNextTransChildAndPosition", current, parent, restrictions, session, callSource);
        }

        public StateTableReader GetFirstObjCat(int tblNo, RestrictionSet restrictions, IApiSession session,
            CallSource callSource)
        {
            // Four arguments follow the name: tblNo, restrictions, session, callSource.
            return (StateTableReader) _proxy.FakeInvoke("GetFirstObjCat", tblNo, restrictions, session, callSource);
        }

        public StateTableReader GetFirstUTransOfTrans(int transTblNo, Guid transGuid, int uTransTblNo, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // transGuid is a non-nullable Guid sent second, between the two table numbers.
            return (StateTableReader) _proxy.FakeInvoke("GetFirstUTransOfTrans", transTblNo, transGuid, uTransTblNo, restrictions, session, callSource);
        }

        public StateTableReader GetLastUTransOfTrans(int transTblNo, Guid transGuid, int uTransTblNo,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = 0)
        {
            // Has optional trailing parameters like GetSetByFIdValue, so the same rule holds:
            // these defaults apply only when the call goes through the class type.
            return (StateTableReader) _proxy.FakeInvoke("GetLastUTransOfTrans", transTblNo, transGuid, uTransTblNo, restrictions, session, callSource);
        }

        public StateTableTransReader GetFirstTransChild(int tblNo, StateTableKey parent, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // parent comes second here, after tblNo, unlike the navigation calls where a current
            // key leads.
            return (StateTableTransReader) _proxy.FakeInvoke("GetFirstTransChild", tblNo, parent, restrictions, session, callSource);
        }

        public StateTableReader GetLastObjCat(int tblNo, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The same argument shape as GetFirstObjCat with a different name.
            return (StateTableReader) _proxy.FakeInvoke("GetLastObjCat", tblNo, restrictions, session, callSource);
        }

        public StateTableTransReader GetLastTransChild(int tblNo, StateTableKey parent, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // The same argument shape as GetFirstTransChild with a different name.
            return (StateTableTransReader) _proxy.FakeInvoke("GetLastTransChild", tblNo, parent, restrictions, session, callSource);
        }

        public int GetObjCatPosition(StateTableKey current, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // Unboxing to int means a null answer throws NullReferenceException rather than
            // signalling a missing position.
            return (int) _proxy.FakeInvoke("GetObjCatPosition", current, restrictions, session, callSource);
        }

        public int GetTransChildPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // Both keys are forwarded, current first. The result is unboxed to int, so only a
            // boxed Int32 passes.
            return (int) _proxy.FakeInvoke("GetTransChildPosition", current, parent, restrictions, session, callSource);
        }

        public int GetUTransPosition(StateTableKey current, StateTableKey parentOtrans, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // parentOtrans goes in the parent slot, so the argument order matches
            // GetTransChildPosition.
            return (int) _proxy.FakeInvoke("GetUTransPosition", current, parentOtrans, restrictions, session, callSource);
        }

        public bool ClearGlobalStateTableCache()
        {
            // Sends only the name. The bool result is unboxed, so the proxy must return a boxed
            // bool.
            return (bool) _proxy.FakeInvoke("ClearGlobalStateTableCache");
        }

        public StateTableUTransReader GetUTransRecordByUniqueId(int utransTblNo, Guid uniqueId, int oTransTblNo,
            Guid otransGuid, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // Seven arguments follow the name, with both Guids non-nullable and sent in the second
            // and fourth slots.
            return (StateTableUTransReader) _proxy.FakeInvoke("GetUTransRecordByUniqueId", utransTblNo, uniqueId, oTransTblNo, otransGuid, restrictions, session, callSource);
        }

        public StateTableTransReader GetTransRecordByUniqueId(int objcatTblNo, int transTblNo, Guid uniqueId,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // objcatTblNo comes before transTblNo, which is the reverse of how the UTrans lookup
            // orders its table number and Guid.
            return (StateTableTransReader) _proxy.FakeInvoke("GetTransRecordByUniqueId", objcatTblNo, transTblNo, uniqueId, restrictions, session, callSource);
        }

        public StateTableTransReader GetSeriesTemplate(int objcatTblNo, int transTblNo, Guid seriesGuid,
            RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // seriesGuid takes the slot where GetTransRecordByUniqueId passes uniqueId, so the two
            // differ to the proxy only by name.
            return (StateTableTransReader) _proxy.FakeInvoke("GetSeriesTemplate", objcatTblNo, transTblNo, seriesGuid, restrictions, session, callSource);
        }

        public StateTableTransReader[] GetTransRecords(int objcatTblNo, int transTblNo, int searchFid, object searchValue,
            RestrictionSet restrictions, IApiSession session, CallSource callSource, FIdOrderSet order)
        {
            // order comes last, after callSource, unlike the child lookups where order precedes
            // restrictions.
            return  (StateTableTransReader[]) _proxy.FakeInvoke("GetTransRecords", objcatTblNo, transTblNo, searchFid, searchValue, restrictions,
                session, callSource, order);
        }

        public IEnumerable<StateTableUTransReader> GetUTransChildren(int utransTableNo, int otransTableNo, Guid otransGuid,
            FIdOrderSet order, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // otransGuid is sent third and order fourth. The result is cast to a covariant
            // sequence of StateTableUTransReader.
            return (IEnumerable<StateTableUTransReader>) _proxy.FakeInvoke("GetUTransChildren", utransTableNo, otransTableNo, otransGuid, order, 
                restrictions, session, callSource);
        }

        public StateTableUTransReader GetFirstUTrans(int utransTableNo, int otransTableNo, Guid otransGuid, FIdOrderSet order,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The arguments match GetUTransChildren, but the result is a single reader.
            return (StateTableUTransReader) _proxy.FakeInvoke("GetFirstUTrans", utransTableNo, otransTableNo, otransGuid, order, restrictions, session, callSource);
        }

        public StateTableUTransReader GetNextUTrans(Guid currentUTrans, int utransTableNo, int otransTableNo, Guid otransGuid,
            FIdOrderSet order, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // currentUTrans is a Guid placed first, ahead of the table numbers, giving eight
            // arguments.
            return (StateTableUTransReader) _proxy.FakeInvoke("GetNextUTrans", currentUTrans, utransTableNo, otransTableNo, otransGuid, order, restrictions, session, callSource);
        }

        public StateTableUTransReader GetPrevUTrans(Guid currentUTrans, int utransTableNo, int otransTableNo, Guid otransGuid,
            FIdOrderSet order, RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The argument order is identical to GetNextUTrans, so only the name distinguishes
            // them.
            return (StateTableUTransReader) _proxy.FakeInvoke("GetPrevUTrans", currentUTrans, utransTableNo, otransTableNo, otransGuid, order, restrictions, session, callSource);
        }

        public IEnumerable<StateTableUTransReader> GetAssignedUTrans(int utransTableNo, Guid childTransGuid,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // childTransGuid is the only Guid passed; no otrans table number is sent.
            return (IEnumerable<StateTableUTransReader>) _proxy.FakeInvoke("GetAssignedUTrans", utransTableNo, childTransGuid, restrictions, session, callSource);
        }

        public int CountObjCatRecords(int objcatTblNo, int searchFid, object searchValue,
            RestrictionSet restrictions, IApiSession session, bool caseSensitive, CallSource callSource)
        {
            // caseSensitive comes sixth, just before callSource. The count is unboxed to int, so a
            // boxed long such as 3L throws.
            return (int) _proxy.FakeInvoke("CountObjCatRecords", objcatTblNo, searchFid, searchValue, restrictions, session, caseSensitive, callSource);
        }

        public int CountTransRecords(int objcatTblNo, int transTblNo, int searchFid, object searchValue,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // searchValue is forwarded as object. The count must be a boxed Int32.
            return (int) _proxy.FakeInvoke("CountTransRecords", objcatTblNo, transTblNo, searchFid, searchValue, restrictions, session, callSource);
        }

        public int CountTransRecordsOfParent(int objcatTblNo, int transTblNo, Guid parentGuid, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // parentGuid replaces the search field and value used by CountTransRecords, giving six
            // arguments.
            return (int) _proxy.FakeInvoke("CountTransRecordsOfParent", objcatTblNo, transTblNo, parentGuid, restrictions, session, callSource);
        }

        public int CountUTransChildren(int utransTableNo, int otransTableNo, Guid otransGuid, RestrictionSet restrictions,
            IApiSession session, CallSource callSource)
        {
            // The arguments are the same as GetUTransChildren minus order.
            return (int) _proxy.FakeInvoke("CountUTransChildren", utransTableNo, otransTableNo, otransGuid, restrictions, session, callSource);
        }

        public IEnumerable<StateTableTransReader> GetOverlappingTimePeriodTransChildren(StateTableKey trans,
            StateTableKey parent, int fidStartDate, int fidStartTime, int fidEndDate, int fidEndTime, Guid? crId,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // The four field ids are sent in the order start date, start time, end date, end time.
            // crId boxes to null when it has no value.
            return (IEnumerable<StateTableTransReader>) _proxy.FakeInvoke("GetOverlappingTimePeriodTransChildren", trans, parent, fidStartDate, fidStartTime,
                fidEndDate, fidEndTime, crId, restrictions, session, callSource);
        }

        public object GetObjCatFieldValue(int defNo, int fId, string search, int searchFId, Guid? crId,
            RestrictionSet restrictions, IApiSession session, CallSource callSource)
        {
            // No cast is applied, so the caller receives the proxy's object as is, null included.
            return _proxy.FakeInvoke("GetObjCatFieldValue", defNo, fId, search, searchFId, crId,
                restrictions, session, callSource);
        }

        public ChangeRangeAdapter CopyDocumentLinks(IApiSession session, Guid? changeRangeGuid,
            StateTableKey sourceKey, StateTableKey targetKey, CallSource callSource)
        {
            // changeRangeGuid is nullable and sent second. The result is cast to
            // ChangeRangeAdapter, and a null result passes through as null.
            return (ChangeRangeAdapter) _proxy.FakeInvoke("CopyDocumentLinks", session, changeRangeGuid, sourceKey,
                targetKey, callSource);
        }
    }
}
