/*
 * Provides navigation over record tables: first, last, next and previous records, a record's
 * position, and record counts. Every method hands the actual query to IFilterApi, obtained through
 * CallableFactory, and passes the session and restrictions along unchanged. When callSource is
 * Client, Select rights are checked on each table involved before anything is read; server calls
 * skip the check. Child navigation first loads the parent through StateTableManager and turns it
 * into a parent where-clause with arguments, while whole-table navigation passes -1 as the parent
 * table number and no where-clause.
 */
using System;
using CyroTix.DefLib.Access;
using CyroTix.Toolkit.Logging;
using CyroTix.Toolkit.Session;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.ApiBinding;
using CyroTix.Db.Connectionlib.SQL;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    /// <summary>
    /// Record datebase retrieval API
    /// </summary>
    public partial class RecordApi : IRecordApi
    {

        #region ObjCat retrieval

        /// <inheritdoc />
        public TransRecordAndPosition GetPrevTransChildAndPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // The previous child comes from GetPrevTransChild, which applies the same rights
            // check, so a client call is checked here as well.
            StateTableTransReader dto = GetPrevTransChild(current, parent, restrictions, session, callSource);
            if (dto != null) { //Exists
                // The position is looked up by the found record's own key, so it describes the
                // record being returned, not the one passed in.
                int index = GetTransChildPosition(dto.Key, parent, restrictions, session, callSource);
                // The returned position is the index plus one; an index of 4 from
                // GetTransChildPosition is reported as 5.
                return new TransRecordAndPosition(dto, index + 1);
            }
            else {
                // When there is no previous child, the result carries a null record and position
                // 0, and no position query is made.
                return new TransRecordAndPosition(null, 0);
            }
        }

        /// <inheritdoc />
        public StateTableReader GetNextObjCat(StateTableKey current, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Only client calls are rights-checked, because server-side callers reach these
            // methods internally with CallSource.Server as the default.
            if (callSource == CallSource.Client) {
                CheckTableRights(current.DefDbTableNo, TableRights.Select);
            }

            // Passing -1 as the parent table and null for the where-clause, arguments and order
            // makes the next record depend only on the table, the current key and the
            // restrictions.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveNext(current.DefDbTableNo, -1, current, null, null, null, session, restrictions);
        }

        /// <inheritdoc />
        public StateTableTransReader GetNextTransChild(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                // Both tables are checked, because the parent record is read as well as the child
                // table.
                CheckTableRights(current.DefDbTableNo, TableRights.Select);
                CheckTableRights(parent.DefDbTableNo, TableRights.Select);
            }

            //vom aktuellen Datensatz der Vorgaenger
            StateTableReader dto = StateTableManager.Instance().GetReader(parent); //parent could be either otrans or objcat ! 
            // BuildParentClause combines the child table number with the loaded parent record and
            // returns the SQL fragment in Item1 and its parameters in Item2; the two are used
            // together below.
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(current.DefDbTableNo, dto);
            string whereClause = parentClause.Item1;
            // The template condition is joined with AND, so a row must satisfy both the parent
            // link and this clause to count as a child.
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(current.DefDbTableNo);
            SqlArgSet sqlArgSet = parentClause.Item2;

            // The `as` cast yields null when nothing is found, and also when the reader returned
            // is not a StateTableTransReader.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveNext(current.DefDbTableNo, parent.DefDbTableNo, current, whereClause, sqlArgSet, null, session, restrictions) as StateTableTransReader;
        }

        /// <inheritdoc />
        public TransRecordAndPosition GetNextTransChildAndPosition(StateTableKey current, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Works like GetPrevTransChildAndPosition, but moves forward through
            // GetNextTransChild.
            StateTableTransReader dto = GetNextTransChild(current, parent, restrictions, session, callSource);
            if (dto != null) { //Exists
                int index = GetTransChildPosition(dto.Key, parent, restrictions, session, callSource);
                return new TransRecordAndPosition(dto, index + 1);
            }
            else {
                return new TransRecordAndPosition(null, 0);
            }
        }

        /// <inheritdoc />
        public StateTableReader GetFirstObjCat(int tblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(tblNo, TableRights.Select);
            }
            
            // With no where-clause and -1 as the parent table, this returns the first row of the
            // whole table in the filter layer's default order, after restrictions are applied.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tblNo, -1, null, null, null, session, restrictions);
        }


        /// <inheritdoc />
        public StateTableReader GetFirstUTransOfTrans(int transTblNo, Guid transGuid, int uTransTblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Delegates with last set to false, so the first sub-entry is returned.
            return GetFirstOrLastUTransChild(transTblNo, transGuid, uTransTblNo, false, restrictions, session, callSource);
        }

        /// <inheritdoc />
        public StateTableReader GetLastUTransOfTrans(int transTblNo, Guid transGuid, int uTransTblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Delegates with last set to true, so the same query is used and only the end it reads
            // from changes.
            return GetFirstOrLastUTransChild(transTblNo, transGuid, uTransTblNo, true, restrictions, session, callSource);
        }

        /// <summary>
        /// Shared by the first and last sub-entry lookups; the transaction is addressed by table
        /// number and GUID rather than by a key object, and the last flag selects
        /// InternalRetrieveLast or InternalRetrieveFirst.
        /// </summary>
        private static StateTableReader GetFirstOrLastUTransChild(int transTblNo, Guid transGuid, int uTransTblNo, bool last, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(transTblNo, TableRights.Select);
                CheckTableRights(uTransTblNo, TableRights.Select);
            }

            //get parent trans record
            StateTableReader transRecord = StateTableManager.Instance().GetReader(new GlobalKey(transTblNo, transGuid), restrictions, session);
            // If the transaction record cannot be read with these restrictions and this session,
            // the method returns null without querying the sub-entry table.
            if (transRecord == null)
            {
                return null;
            }

            //load first/last UTrans of trans record
            //since in this implementation the fk is in the uTrans, the where-clause must follow the uTrans and not use the byParentBuilder
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(uTransTblNo, transRecord);

            // Both branches use the same parent clause and -1 as the parent table number, so the
            // parent link lives only in the where-clause.
            if (last)
            {
                // The sub-entry query passes the same session and restrictions as the
                // transaction lookup above.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveLast(uTransTblNo, -1, parentClause.Item1, parentClause.Item2, null, session, restrictions);
            }
            else
            {
                // Without an order set, "first" follows the filter layer's default ordering of the
                // sub-entry table.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(uTransTblNo, -1, parentClause.Item1, parentClause.Item2, null, session, restrictions);
            }
        }

        /// <inheritdoc />
        public StateTableTransReader GetFirstTransChild(int tblNo, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(tblNo, TableRights.Select);
                CheckTableRights(parent.DefDbTableNo, TableRights.Select);
            }
            
            //get parent record
            StateTableReader dto = StateTableManager.Instance().GetReader(parent); //parent could be either otrans or objcat! = NODE TABLE
            // The parent may be either kind of node table; BuildParentClause derives the link from
            // the record it is given.
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(tblNo, dto);
            string whereClause = parentClause.Item1;
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(tblNo);
            SqlArgSet sqlArgSet = parentClause.Item2;

            // Unlike whole-table navigation, the parent's table number is passed here in addition
            // to the where-clause.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tblNo, parent.DefDbTableNo, whereClause, sqlArgSet, null, session, restrictions) as StateTableTransReader;
        }

        /// <inheritdoc />
        public StateTableReader GetLastObjCat(int tblNo, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(tblNo, TableRights.Select);
            }
            // The counterpart of GetFirstObjCat, reading from the other end of the same unfiltered
            // table order.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveLast(tblNo, -1, null, null, null, session, restrictions);
        }

        /// <inheritdoc />
        public StateTableTransReader GetLastTransChild(int tblNo, StateTableKey parent, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(tblNo, TableRights.Select);
                CheckTableRights(parent.DefDbTableNo, TableRights.Select);
            }
            
            //get parent trans record
            StateTableReader dto = StateTableManager.Instance().GetReader(parent); //parent could be either otrans or objcat! = NODE TABLE
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(tblNo, dto);
            string whereClause = parentClause.Item1;
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(tblNo);
            SqlArgSet sqlArgSet = parentClause.Item2;

            // The same where-clause as GetFirstTransChild, so first and last bound the same child
            // set.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveLast(tblNo, parent.DefDbTableNo, whereClause, sqlArgSet, null, session, restrictions) as StateTableTransReader;
        }

        #endregion

        #region ObjCat positioning, counting

        /// <inheritdoc />
        public int GetObjCatPosition(
            StateTableKey current,
            RestrictionSet restrictions = null,
            IApiSession session = null,
            CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(current.DefDbTableNo, TableRights.Select);
            }

            // InternalIndex reports where current sits within the whole table under the
            // restrictions, using the same -1 and null arguments as whole-table navigation.
            return CallableFactory.Call<IFilterApi>().InternalIndex(current.DefDbTableNo, -1, current, null, null, null, session, restrictions);
        }

        /// <inheritdoc />
        public int GetTransChildPosition(
            StateTableKey current,
            StateTableKey parent,
            RestrictionSet restrictions = null,
            IApiSession session = null,
            CallSource callSource = CallSource.Server)
        {
            // Both tables are checked because the parent is loaded to build the clause.
            if (callSource == CallSource.Client) {
                CheckTableRights(current.DefDbTableNo, TableRights.Select);
                CheckTableRights(parent.DefDbTableNo, TableRights.Select);
            }

            //vom aktuellen Datensatz der Vorgaenger
            StateTableReader dto = StateTableManager.Instance().GetReader(parent); //parent could be either otrans or objcat ! 
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(current.DefDbTableNo, dto);
            string whereClause = parentClause.Item1;
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(current.DefDbTableNo);
            SqlArgSet sqlArgSet = parentClause.Item2;

            // The where-clause matches the one in GetNextTransChild, so positions agree with that
            // method's navigation order.
            return CallableFactory.Call<IFilterApi>().InternalIndex(current.DefDbTableNo, parent.DefDbTableNo, current, whereClause, sqlArgSet, null, session, restrictions);
        }

        /// <inheritdoc />
        public int GetUTransPosition(StateTableKey current,
            StateTableKey parentOtrans,
            RestrictionSet restrictions = null,
            IApiSession session = null,
            CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client) {
                CheckTableRights(current.DefDbTableNo, TableRights.Select);
                CheckTableRights(parentOtrans.DefDbTableNo, TableRights.Select);
            }

            //get current UTrans record
            StateTableReader dto = StateTableManager.Instance().GetReader(parentOtrans);
            Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(current.DefDbTableNo, dto);
            string whereClause = parentClause.Item1;
            whereClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(current.DefDbTableNo);
            SqlArgSet sqlArgSet = parentClause.Item2;
            // Positions of sub-entries follow the ascending UtransSortOrder field, not the default
            // order used by the other position methods.
            FIdOrderSet order = new FIdOrderSet(new FIdOrder(DbOrder.Asc, FKenns.UtransSortOrder));

            return CallableFactory.Call<IFilterApi>().InternalIndex(current.DefDbTableNo, parentOtrans.DefDbTableNo, current, whereClause, sqlArgSet, order, session, restrictions);
        }

        /// <inheritdoc />
        public int CountObjCatRecords(
            int objcatTblNo,
            int searchFid,
            object searchValue,
            RestrictionSet restrictions = null,
            IApiSession session = null,
            bool caseSensitive = false,
            CallSource callSource = CallSource.Server)
        {
            
            if (callSource == CallSource.Client) {
                CheckTableRights(objcatTblNo, TableRights.Select);
            }
            
            // The always-true " 1=1 " lets the optional search condition be appended with AND;
            // with a null searchValue, every row allowed by the restrictions is counted.
            string whereClause = " 1=1 ";
            SqlArgSet sqlArgs = new SqlArgSet();

            if (searchValue != null) {
                // The value goes to LIKE unchanged, so any % or _ in searchValue acts as a
                // wildcard.
                whereClause += " AND " + FilterApiHelper.BuildCompare(objcatTblNo, searchFid, "search", "LIKE");
                // The argument name "search" must match the parameter name given to BuildCompare
                // on the line above.
                sqlArgs.Add(new SqlArg("search", searchValue));
                if (caseSensitive) {
                    // The case-sensitive, accent-sensitive SQL Server collation is appended right
                    // after the comparison; without it, matching uses the column's own collation.
                    whereClause += " COLLATE SQL_Latin1_General_CP1_CS_AS";
                }
            }

            return CallableFactory.Call<IFilterApi>().InternalCount(objcatTblNo, -1, whereClause, sqlArgs, session, restrictions);
        }

        /// <summary>
        /// Looks up one sub-entry by its unique id within a given transaction.
        /// </summary>
        public StateTableUTransReader GetUTransRecordByUniqueId(int utransTblNo, Guid uniqueId, int oTransTblNo, Guid otransGuid, RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // The rights check is skipped for client calls while NetworkFlags.OldApi is set, and
            // only the sub-entry table is checked.
            if (callSource == CallSource.Client && !NetworkFlags.OldApi) {
                CheckTableRights(utransTblNo, TableRights.Select);
            }

            // DefGuard checks that each table number is of the expected kind before any query is
            // made.
            DefGuard.IsUtrans("utransTblNo should be a utrans table number", utransTblNo);
            DefGuard.IsTrans("oTransTblNo should be a trans table number", oTransTblNo);
            // No where string is given; the three FIdArg values name the fields to match,
            // transaction GUID, transaction table number and unique id, and a result that is not a
            // StateTableUTransReader becomes null.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(utransTblNo, -1, where: null, values: new SqlArgSet {
                new FIdArg(FKenns.OtransGuid, otransGuid),
                new FIdArg(FKenns.OtransTableNo, oTransTblNo),
                new FIdArg(FKenns.UniqueId, uniqueId)
            }, order: null, session: session, restrictionOptions: restrictions) as StateTableUTransReader;
        }
        #endregion
    }
}
