using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Toolkit.Session;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.Network.Lib.Dispatcher;
using ZalroNor.Context;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    /// <summary>
    /// Contract for the record data layer. Most lookups take optional restrictions, session and
    /// call source, defaulting to null, null and CallSource.Client, so callers that omit them all get
    /// the same defaults.
    /// </summary>
    public interface IRecordApi
    {
        /// <summary>
        /// Takes an outer session rather than a data context, unlike InternalCommit. It returns an
        /// IReaderState around ApiCallResult, so the caller gets a result object rather than a bare
        /// success flag.
        /// </summary>
        IReaderState<ApiCallResult> InternalInnerCommit(IApiSession outerSession, ChangeRangeAdapter changeRange, bool callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options, RestrictionSet restrictionOptions);

        /// <summary>
        /// Generates a sequence number for a case
        /// </summary>
        /// <param name="record"></param>
        /// <param name="fId"></param>
        /// <param name="noDefinition"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="changeRange"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        System.String GenerateSequenceNo(StateTableReader record, System.Int32 fId, System.String noDefinition, RestrictionSet restrictionOptions, ChangeRangeAdapter changeRange, IApiSession session);

        /// <summary>
        /// Generates a sequence number for a case without Definition In ClientCode
        /// </summary>
        /// <param name="record"></param>
        /// <param name="fId"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="callOriginatedFromClient"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        System.String GenerateSequenceNoWithoutDefinition(StateTableReader record, System.Int32 fId, RestrictionSet restrictionOptions, System.Boolean callOriginatedFromClient, IApiSession session);

        /// <summary>
        /// Returns the predecessor of a record (i.e. the rfunclog based on the references)
        /// </summary>
        /// <param name="currentRecordUniqueId"></param>
        /// <param name="currentRecordTblNo"></param>
        /// <param name="changeRange"></param>
        /// <param name="defno"></param>
        /// <param name="callOriginatedFromClient"></param>
        /// <param name="session"></param>
        /// <param name="restrictionOptions"></param>
        /// <returns></returns>
        StateTableReader GetPredecessor(System.Guid currentRecordUniqueId, System.Int32 currentRecordTblNo, ChangeRangeAdapter changeRange, Nullable<System.Int32> defno, System.Boolean callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions);

        /// <summary>
        /// Returns all followers of a record (i.e. rfunclog based on the references)
        /// </summary>
        /// <param name="currentRecordUniqueId"></param>
        /// <param name="currentRecordTblNo"></param>
        /// <param name="changeRange"></param>
        /// <param name="defno"></param>
        /// <param name="callOriginatedFromClient"></param>
        /// <param name="session"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="sqlArgs"></param>
        /// <returns></returns>
        StateTableReader[] GetFollowers(System.Guid currentRecordUniqueId, System.Int32 currentRecordTblNo, ChangeRangeAdapter changeRange, Nullable<System.Int32> defno, System.Boolean callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions, SqlArgSet sqlArgs = null);

        /// <summary>
        /// Takes no arguments, so the pairs it returns cannot depend on a session, change range or
        /// restriction set.
        /// </summary>
        List<TransLinkPair> GetTransTableLinksDefNos();

        /// <summary>
        /// Internal method which commits the complete session
        /// </summary>
        /// <param name="changeRange"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="dataContext"></param>
        /// <param name="pcName"></param>
        /// <param name="pcUserName"></param>
        /// <param name="callOriginatedFromClient"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        IReaderState<ApiCallResult> InternalCommit(ChangeRangeAdapter changeRange, RestrictionSet restrictionOptions, IDataContext dataContext, String pcName, String pcUserName, Boolean callOriginatedFromClient, Dictionary<GlobalKey, Dictionary<string, object>> options);

        /// <summary>
        /// Internal method which creates a record and returns it, if successful
        /// </summary>
        /// <param name="defDbTableNo"></param>
        /// <param name="parentIfAny"></param>
        /// <param name="predecessor"></param>
        /// <param name="newRecordId"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="dataContext"></param>
        /// <param name="changeRange"></param>
        /// <param name="ifUTransObjCatParent"></param>
        /// <param name="session"></param>
        /// <param name="utransUniqueId"></param>
        /// <param name="ifUtransChildTransGuid"></param>
        /// <param name="clientId"></param>
        /// <returns></returns>
        IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreate(Int32 defDbTableNo, ParentDefinition parentIfAny, StateTableReader predecessor, Nullable<Guid> newRecordId, RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter changeRange, StateTableObjCatReader ifUTransObjCatParent, IApiSession session, Nullable<Guid> utransUniqueId = null, Nullable<Guid> ifUtransChildTransGuid = null,  Nullable<Int32> clientId = null);

        /// <summary>
        /// Internal method which creates an objcat record and returns it, if successful
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="dataContext"></param>
        /// <param name="cr"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        IReaderState<Tuple<ChangeRangeAdapter, StateTableObjCatReader>> InternalCreateObjCat(Int32 tblNo, RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session);

        /// <summary>
        /// Internal method which creates a trans record and returns it, if successful
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="dataContext"></param>
        /// <param name="cr"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        IReaderState<Tuple<ChangeRangeAdapter, StateTableTransReader>> InternalCreateTrans(Int32 tblNo, RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session);

        /// <summary>
        /// Creates and returns a new StateTableReader-Record
        /// </summary>
        /// <param name="defDbTableNo">
        /// This parameter is provided to identify the table and the right definition of fields for this object. However,
        /// the DefDeskNo can use two values: either defdbno typically in (0 - 8076) or (8098 - 10000)
        /// </param>
        /// <param name="successor"></param>
        /// <param name="predecessor">The predecessor-record of the new record</param>
        /// <param name="restrictionOptions"></param>
        /// <param name="dataContext"></param>
        /// <param name="changeRange"></param>
        /// <param name="session"></param>
        /// <param name="clientId"></param>
        /// <returns></returns>
        IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> InternalCreateTransLinkRecord(Int32 defDbTableNo, IRecord successor, StateTableReader predecessor, RestrictionSet restrictionOptions, IDataContext dataContext, ChangeRangeAdapter changeRange, IApiSession session, Nullable<System.Int32> clientId = null);

        /// <summary>
        /// Internal method which executes a given Rule
        /// </summary>
        /// <param name="changeRange"></param>
        /// <param name="record"></param>
        /// <param name="ruleName"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="session"></param>
        /// <param name="preresult"></param>
        /// <returns></returns>
        IReaderState<ApiCallResult> InternalExecuteRule(ChangeRangeAdapter changeRange, StateTableReader record, string ruleName, RestrictionSet restrictionOptions, IApiSession session, IEnumerable<KeyValuePair<string, object>> preresult);

        /// <summary>
        /// Execute a server-side Rule (from ServerLib)
        /// </summary>
        /// <param name="ruleName"></param>
        /// <param name="env"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        object ExecuteServerLibRule(string ruleName, IAppContext env, Object[] args);

        /// <summary>
        /// Reports success only as a Boolean. The arguments are an ordered list of name/value
        /// pairs, so duplicate names can be passed.
        /// </summary>
        Boolean InternalExecuteSimpleRuleAsync(System.String ruleName, List<System.Collections.Generic.KeyValuePair<System.String, System.Object>> arguments);

        /// <summary>
        /// This method will execute a simple rule. A simple rule only reads from the database and
        /// changes fields in the table view on this application server.
        /// If you change anything which needs to be persisted you need to create a Change instance
        /// and put it in the Value-Dictionary. Having created the change (on Create Records or field changes)
        /// you must recalculate the values.
        /// </summary>
        /// <param name="ruleName"></param>
        /// <param name="crId"></param>
        /// <param name="currentRecord">
        /// The record, the rule is going to be applied on. Please note, that the record needs to be 
        /// editable (i.e. not in an unknown state)
        /// </param>
        /// <param name="args">
        /// Every argument which is passed. Be careful, this list is directly translated into handover parameters. Make
        /// sure to respect the order of the arguments as it is given in the underlying rulecode.
        /// </param>
        /// <returns></returns>
        Tuple<Object, ChangeRangeAdapter> InternalExecuteSimpleRulePassSaveContext(System.String ruleName, System.Guid crId, StateTableReader currentRecord, Object[] args);

        /// <summary>
        /// The useCache flag lets a caller choose whether the result may come from a cache. The two
        /// ifTrans numbers are passed as plain Int32 values, with no null option.
        /// </summary>
        DataSetRecordSet InternalExecuteQuery(Statement sqlStatement, RestrictionSet restrictionOptions, Int32 ifTransDefDbObjCat, Int32 ifTransTableNo, System.Boolean useCache);

        /// <summary>
        /// Takes the statement as a raw string, unlike InternalExecuteQuery, which takes a
        /// Statement. The args dictionary is optional and defaults to null.
        /// </summary>
        void InternalExecuteNonQuery(System.String sqlStatement, RestrictionSet restrictionOptions, Int32 ifTransDefDbObjCat, Int32 ifTransTableNo, Dictionary<String, Object> args = null);

        /// <summary>
        /// checkValues is a params array, so a call with no values passes an empty array, not null.
        /// The checked change comes back wrapped in an IReaderState.
        /// </summary>
        IReaderState<ReversibleChange> Check(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, ReversibleChange change, IDataContext dataContext, RestrictionSet restrictionOptions, params FieldValue[] checkValues);

        /// <summary>
        /// Returns the adapter wrapped in an IReaderState, so the caller should use the returned
        /// adapter rather than assume the one passed in was updated.
        /// </summary>
        IReaderState<ChangeRangeAdapter> InternalMoveTrans(ChangeRangeAdapter changeRange, StateTableTransReader trans, StateTableObjCatReader newParent, IApiSession session, RestrictionSet restrictionOptions);

        /// <summary>
        /// position is a plain int with no default. The result pairs the change range with the new
        /// record, so callers should take the range from the returned tuple.
        /// </summary>
        Tuple<ChangeRangeAdapter, StateTableReader> InternalAddOTransToTrans(StateTableReader baseRecord, StateTableTransReader parent, int position, int utransDefDbTableNo, Boolean callOriginatedFromClient, IApiSession session, ChangeRangeAdapter changeRange, IDataContext dataContext, RestrictionSet restrictionOptions);

        /// <summary>
        /// Checks for a record weither or not required fiels of this record have been filled and sets the field's state
        /// to OK if so.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="changeRange"></param>
        /// <param name="restrictionOptions"></param>
        /// <param name="currentRecord"></param>
        /// <returns></returns>
        Dictionary<GlobalKey, Dictionary<Int32, FieldCheckMessage>> CheckRecord(IApiSession session, ChangeRangeAdapter changeRange, RestrictionSet restrictionOptions = null, StateTableReader currentRecord = null);


        /// <summary>
        /// Returns a single reader. The signature does not say which match is returned when several
        /// records share the value.
        /// </summary>
        StateTableObjCatReader GetFirstObjCatByFIdValue(Int32 tableNo, Int32 fId, Object value, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);


        /// <summary>
        /// Returns the objcat-record with the given id
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="uniqueId"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableObjCatReader GetObjCatByUniqueId(Int32 tableNo, Guid uniqueId, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// objcatId is typed as Object, so the caller decides its runtime type. The signature does
        /// not enforce it.
        /// </summary>
        StateTableObjCatReader GetObjCatByObjCatId(Int32 tableNo, Object objcatId, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes string identifiers, whereas GetObjCatByObjCatId accepts any Object. The
        /// restriction parameter here is singular, unlike its neighbours.
        /// </summary>
        StateTableObjCatReader[] GetObjCatByObjCatIdList(Int32 tableNo, List<String> objcatIdList, RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Looks up by the catalog primary key value. The value is typed as Object, as in the other
        /// field lookups.
        /// </summary>
        StateTableObjCatReader GetCatByCatalogPkField(Int32 tableNo, Object value, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Same signature as GetCatByCatalogPkField. Only the method name tells the two lookups
        /// apart.
        /// </summary>
        StateTableObjCatReader GetTypeCatByCatalogPkField(Int32 tableNo, Object value, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Narrows the search to the children of one parent key before matching the fId value.
        /// </summary>
        StateTableTransReader GetFirstChildTransByFIdValue(Int32 transTableNo, StateTableKey parent, Int32 fId, Object value, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns a general StateTableReader rather than an objcat or trans reader, so it can be
        /// used with any table number.
        /// </summary>
        StateTableReader GetRecordByFIdValue(Int32 tblNo, Int32 fId, object value, RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns a PrevCurrNextSet, giving the neighbours of the match in the same call instead
        /// of separate Prev and Next calls.
        /// </summary>
        PrevCurrNextSet<StateTableReader> GetSetByFIdValue(Int32 tblNo, Int32 fId, object value, RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns the requested Record. If guid is empty the first record will be returned
        /// (If you are looking up a utrans record please use CyroTix.TransRecordLoader.readRecord, the otrans, and the utrans type are required)
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="uniqueId"></param>
        /// <param name="restriction"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <param name="forceRefresh"></param>
        /// <returns>If no record is found an empty UserRecord is returned. Check the CyroTixRecord.Objcat property to see if a record was found.</returns>
        StateTableReader GetRecordByUniqueId(Int32 tblNo, Guid uniqueId, RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Client, bool forceRefresh = false);

        /// <summary>
        /// Returns all objcat records. If fId is 0 all records of this table will be returned.
        /// Attention: fId=0 means: all records. fId > 0 but &lt;=10000 means all records in transaction table. fId > 10000 means: all children
        /// in a transaction table.
        /// Searching is possible with fId > 0 and value != null.  If value is null and fId=1 then the pk-Field is searched!
        /// If value is null and fId is 2- n then, the pk-Field must be empty, otherwise null will not allowed as a value for pkField.s
        /// </summary>
        /// <param name="tableNo"></param>
        /// <param name="fId">if 0 all records</param>
        /// <param name="value">is only appliable if fId > 0</param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        IEnumerable<StateTableReader> GetAllObjCatByFIdValue(Int32 tableNo, Int32 fId, Object value, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);
        
        /// <summary>
        /// order defaults to null, in which case the method picks the order. Results come back as
        /// an IEnumerable, so they may be produced lazily.
        /// </summary>
        IEnumerable<StateTableReader> GetAllObjCat(Int32 tableNo, FIdOrderSet order = null, RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Same ordering and restriction defaults as GetAllObjCat, limited to the children of one
        /// parent key.
        /// </summary>
        IEnumerable<StateTableTransReader> GetTransChildren(Int32 transTableNo, StateTableKey parent, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns the previous objcat according to the given arguments
        /// </summary>
        /// <param name="current"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableReader GetPrevObjCat(StateTableKey current, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Return the tranview record which is the previous record of the given transview set
        /// (If you are looking up a utrans record please use CyroTix.TransRecordLoader.prevTransView, the otrans, and the utrans type are required)
        /// </summary>
        /// <param name="current"></param>
        /// <param name="parent"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableTransReader GetPrevTransChild(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Like GetPrevTransChild, but returns the record together with its position, which avoids
        /// a separate GetTransChildPosition call.
        /// </summary>
        TransRecordAndPosition GetPrevTransChildAndPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Counterpart of GetPrevObjCat and takes the same key and defaults.
        /// </summary>
        StateTableReader GetNextObjCat(StateTableKey current, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Return the next trans-view entry matching the given parameters
        /// (If you are looking up a utrans record please use CyroTix.TransRecordLoader.nextTransView, the otrans, and the utrans type are required)
        /// </summary>
        /// <param name="current"></param>
        /// <param name="parent"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableTransReader GetNextTransChild(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Like GetNextTransChild, but returns the record together with its position.
        /// </summary>
        TransRecordAndPosition GetNextTransChildAndPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes only a table number, with no order argument, so the table's default order decides
        /// which record is first.
        /// </summary>
        StateTableReader GetFirstObjCat(Int32 tblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// A utrans record is found through its owning trans: the trans table number and the trans
        /// Guid are both required.
        /// </summary>
        StateTableReader GetFirstUTransOfTrans(Int32 transTblNo, Guid transGuid, Int32 uTransTblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Mirror of GetFirstUTransOfTrans and takes the same arguments.
        /// </summary>
        StateTableReader GetLastUTransOfTrans(Int32 transTblNo, Guid transGuid, Int32 uTransTblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Retrieve the first existing trans for a given otrans combination
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="parent"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableTransReader GetFirstTransChild(Int32 tblNo, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Retrieve the last existing objcat record of the given table
        /// </summary>
        /// <param name="tblNo"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        StateTableReader GetLastObjCat(Int32 tblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Counterpart of GetFirstTransChild for the last child of the same parent.
        /// </summary>
        StateTableTransReader GetLastTransChild(Int32 tblNo, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// The position is returned as Int32. The signature does not say whether positions start at
        /// zero or one.
        /// </summary>
        Int32 GetObjCatPosition(StateTableKey current, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Depends on the parent key as well as the current record, because a position is only
        /// meaningful among siblings.
        /// </summary>
        int GetTransChildPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// The position is counted within one parent otrans, which must be passed alongside the
        /// current key.
        /// </summary>
        int GetUTransPosition(StateTableKey current, StateTableKey parentOtrans, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes no arguments, so it affects the global cache as a whole rather than one table or
        /// session. The Boolean reports the outcome.
        /// </summary>
        Boolean ClearGlobalStateTableCache();

        /// <summary>
        /// A utrans record needs its own table and id plus the otrans table and Guid. The id alone
        /// is not enough to locate it.
        /// </summary>
        StateTableUTransReader GetUTransRecordByUniqueId(Int32 utransTblNo, Guid uniqueId, Int32 oTransTblNo, Guid otransGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Requires the objcat table number as well as the trans table number and id.
        /// </summary>
        StateTableTransReader GetTransRecordByUniqueId(Int32 objcatTblNo, Int32 transTblNo, Guid uniqueId, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// seriesGuid identifies the series. The result is typed as a trans reader.
        /// </summary>
        StateTableTransReader GetSeriesTemplate(Int32 objcatTblNo, Int32 transTblNo, Guid seriesGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Retrieves all Records (utrans or trans) for the given catalog and tables.
        /// </summary>
        /// <param name="objcatTblNo"></param>
        /// <param name="transTblNo"></param>
        /// <param name="searchFid"></param>
        /// <param name="searchValue"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        StateTableTransReader[] GetTransRecords(Int32 objcatTblNo, Int32 transTblNo, Int32 searchFid, object searchValue, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client, FIdOrderSet order = null);

        /// <summary>
        /// Lists utrans records under one otrans. The order and restriction defaults match the
        /// other list methods.
        /// </summary>
        IEnumerable<StateTableUTransReader> GetUTransChildren(Int32 utransTableNo, Int32 otransTableNo, Guid otransGuid, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes an optional order, so which record counts as first depends on that order.
        /// </summary>
        StateTableUTransReader GetFirstUTrans(Int32 utransTableNo, Int32 otransTableNo, Guid otransGuid, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Pass the same order that was used for GetFirstUTrans. Otherwise "next" is judged by a
        /// different ordering.
        /// </summary>
        StateTableUTransReader GetNextUTrans(Guid currentUTrans, Int32 utransTableNo, Int32 otransTableNo, Guid otransGuid, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Mirror of GetNextUTrans. It needs the same order to walk consistently.
        /// </summary>
        StateTableUTransReader GetPrevUTrans(Guid currentUTrans, Int32 utransTableNo, Int32 otransTableNo, Guid otransGuid, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Keyed by the child trans Guid rather than by an otrans parent.
        /// </summary>
        IEnumerable<StateTableUTransReader> GetAssignedUTrans(Int32 utransTableNo, Guid childTransGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// caseSensitive defaults to false, so value matching ignores case unless the caller asks
        /// otherwise. This is the only count with that switch.
        /// </summary>
        Int32 CountObjCatRecords(Int32 objcatTblNo, Int32 searchFid, Object searchValue, RestrictionSet restrictions = null, IApiSession session = null, Boolean caseSensitive = false, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Unlike CountObjCatRecords, it has no case-sensitivity flag.
        /// </summary>
        Int32 CountTransRecords(Int32 objcatTblNo, Int32 transTblNo, Int32 searchFid, Object searchValue, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Counts by parent Guid and takes no search field or value.
        /// </summary>
        Int32 CountTransRecordsOfParent(Int32 objcatTblNo, Int32 transTblNo, Guid parentGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Count counterpart of GetUTransChildren, without the order argument.
        /// </summary>
        Int32 CountUTransChildren(Int32 utransTableNo, Int32 otransTableNo, Guid otransGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes four field ids for start and end date and time, so callers name the fields that
        /// bound the period. crId is optional.
        /// </summary>
        IEnumerable<StateTableTransReader> GetOverlappingTimePeriodTransChildren(StateTableKey trans, StateTableKey parent, Int32 fidStartDate, Int32 fidStartTime, Int32 fidEndDate, Int32 fidEndTime, Nullable<Guid> crId, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Return the value of the field defno_fid of the objcat record, which fid equals search
        /// </summary>
        /// <param name="defNo"></param>
        /// <param name="fId"></param>
        /// <param name="search"></param>
        /// <param name="searchFId"></param>
        /// <param name="crId"></param>
        /// <param name="restrictions"></param>
        /// <param name="session"></param>
        /// <param name="callSource"></param>
        /// <returns></returns>
        Object GetObjCatFieldValue(Int32 defNo, Int32 fId, String search, Int32 searchFId = 5, Nullable<Guid> crId = null, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns a ChangeRangeAdapter even when changeRangeGuid is null, so callers should keep
        /// the returned range for a later commit.
        /// </summary>
        ChangeRangeAdapter CopyDocumentLinks(IApiSession session, Nullable<Guid> changeRangeGuid, StateTableKey sourceKey, StateTableKey targetKey, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes the same defdbno, fid and search pattern as GetObjCatFieldValue, but returns an
        /// Int32 instead of an Object.
        /// </summary>
        Int32 GetMandatorId(Int32 defdbno, Int32 fid, String search);

        /// <summary>
        /// Takes both the old and the new value as strings. The Boolean reports the result.
        /// </summary>
        Boolean CatalogCleanUp(Int32 catTblNo, Guid catGuid, String oldValue, String newValue, CallSource callSource = CallSource.Client);

        /// <summary>
        /// check if the given record has all view-mandatories filled
        /// </summary>
        /// <param name="key"></param>
        /// <param name="crId"></param>
        /// <returns></returns>
        Boolean AllViewMandatoriesFilled(StateTableKey key, Nullable<Guid> crId);

        /// <summary>
        /// vals is a params array, so calling with no values passes an empty array. It returns
        /// void, so changes are visible only through the change range identified by crId.
        /// </summary>
        void ExecuteRuleCurrencyConversion(StateTableKey key, Guid crId, IApiSession session, params FieldValue[] vals);
    }
}
