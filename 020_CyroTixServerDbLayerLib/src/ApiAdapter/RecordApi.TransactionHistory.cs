/*
 * Finds the row that comes before a given transaction row within the same parent transaction, and
 * returns it as a full record reader. A raw SQL statement with #Table/#Column placeholders picks
 * only the neighbouring row's LG key. The full record is then loaded through the filter API by
 * parent guid, parent table number and that key, using the caller's session and restrictions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using NodaTime;
using ArgSet = CyroTix.Db.Connectionlib.SQL.SqlArgSet;
using Field = CyroTix.DefLib.Access.Db.Field;
using RRList = System.Collections.Generic.List<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader>;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi : IRecordApi
    {
        #region Transaction History
        public StateTableUTransReader GetPrevUTrans(Guid currentUTrans, int utransTableNo, int otransTableNo,
       Guid otransGuid, FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null,
       CallSource callSource = CallSource.Server)
        {
            // Table rights are checked only for client calls under the new API. Server calls, and
            // any call while OldApi is set, skip the check.
            if (callSource == CallSource.Client && !NetworkFlags.OldApi)
            {
                CheckTableRights(utransTableNo, TableRights.View);
            }
            // A null or empty order falls back to the table's default ascending order set, so
            // BuildOrderBy always gets an ordering to reverse or apply for QueryType.Prev.
            if (order == null || !order.Any())
            {
                order = FilterApi.GetOrderSet(utransTableNo, DbOrder.Asc);
            }
            // The subquery reads field 2853 of the current row from table 2, matched by field 999
            // and OTRANSGUID. The outer query keeps rows of the given table with a smaller value
            // in that field and the same parent table number and guid, and TOP 1 with the Prev
            // ordering picks one. If the current id matches no row, the subquery yields NULL, no
            // row passes, and null is returned below.
            Statement query = new Statement(string.Format(@"SELECT TOP 1 LG FROM #Table({0})#
WHERE #ColumnName({1}, 2853)# < (SELECT #ColumnName(2, 2853)# FROM #Table(2)#
WHERE #ColumnName(2, 999)# = @currTransId AND OTRANSGUID = @otransGuid) AND #Column({2}, 20001)# = @otransTblNo AND #Column({3}, 20000)# = @otransGuid {4}",
utransTableNo, utransTableNo, utransTableNo, utransTableNo, FilterApi.BuildOrderBy(utransTableNo, order, QueryType.Prev)),
new Dictionary<string, object> { { "currTransId", currentUTrans }, { "otransGuid", otransGuid }, { "otransTblNo", otransTableNo } });
            using (DataSetRecordSet dsrs = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(query))
            {
                // A null or empty result means there is no earlier row.
                if (dsrs == null || dsrs.Count == 0)
                {
                    return null;
                }
                Guid target = dsrs.Val2Guid(0, "LG");
                // An empty LG value is treated the same as no earlier row.
                if (target == Guid.Empty)
                {
                    return null;
                }
                // The as-cast yields null if the loaded record is not a StateTableUTransReader.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(utransTableNo, -1,
             null, new ArgSet
            {
                new FIdArg(FKenns.OtransGuid, otransGuid),
                new FIdArg(FKenns.OtransTableNo, otransTableNo),
                new FIdArg(FKenns.UniqueId, target)
            }, null, session, restrictions) as StateTableUTransReader;
            }
        }
        #endregion

        #region distributed lock helper methods
        private static readonly object SequenceNoLock = new object();
        #endregion
    }
}
