using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi
    {
        #region Trans and UTrans lookups

        /// <summary>
        /// Reads the trans record with the given unique id through the state table manager;
        /// null when there is none or it is not a trans record.
        /// </summary>
        public StateTableTransReader GetTransRecordByUniqueId(int objcatTblNo, int transTblNo, Guid uniqueId,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(objcatTblNo);
                CheckTableRights(transTblNo);
            }
            return StateTableManager.Instance().GetReader(new GlobalKey(transTblNo, uniqueId), restrictions, session, callSource)
                as StateTableTransReader;
        }

        /// <summary>
        /// The template of a series: the trans row with the series guid that is a template row.
        /// </summary>
        public StateTableTransReader GetSeriesTemplate(int objcatTblNo, int transTblNo, Guid seriesGuid,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(objcatTblNo);
                CheckTableRights(transTblNo);
            }
            var where = FilterApiHelper.BuildCompare(transTblNo, FKenns.TransSeriesGuid, "seriesGuid") +
                        " AND NOT " + FilterApiHelper.BuildNonTransTemplateClause(transTblNo);
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(transTblNo, objcatTblNo, where,
                new SqlArgSet { new SqlArg("seriesGuid", seriesGuid) }, null, session, restrictions) as StateTableTransReader;
        }

        /// <summary>
        /// All trans records (no templates) whose field searchFid has the value searchValue.
        /// </summary>
        public StateTableTransReader[] GetTransRecords(int objcatTblNo, int transTblNo, int searchFid, object searchValue,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server,
            FIdOrderSet order = null)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(objcatTblNo);
                CheckTableRights(transTblNo);
            }
            var args = TransSearchClause(transTblNo, searchFid, searchValue);
            return CallableFactory.Call<IFilterApi>().InternalRetrieveAll(transTblNo, objcatTblNo, args.Item1, args.Item2,
                order, session, restrictions).Cast<StateTableTransReader>().ToArray();
        }

        /// <summary>
        /// Counts the trans records (no templates) whose field searchFid has the value searchValue;
        /// a null searchValue counts all of them.
        /// </summary>
        public int CountTransRecords(int objcatTblNo, int transTblNo, int searchFid, object searchValue,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(objcatTblNo);
                CheckTableRights(transTblNo);
            }
            var args = TransSearchClause(transTblNo, searchFid, searchValue);
            return CallableFactory.Call<IFilterApi>().InternalCount(transTblNo, objcatTblNo, args.Item1, args.Item2, session, restrictions);
        }

        /// <summary>
        /// Counts the trans records (no templates) below the parent record parentGuid.
        /// </summary>
        public int CountTransRecordsOfParent(int objcatTblNo, int transTblNo, Guid parentGuid,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(objcatTblNo);
                CheckTableRights(transTblNo);
            }
            var parent = StateTableManager.Instance().GetReader(new GlobalKey(objcatTblNo, parentGuid), restrictions, session);
            var wArgs = FilterApiHelper.BuildParentClause(transTblNo, parent, null, session);
            var where = wArgs.Item1 + " AND " + FilterApiHelper.BuildNonTransTemplateClause(transTblNo);
            return CallableFactory.Call<IFilterApi>().InternalCount(transTblNo, objcatTblNo, where, wArgs.Item2, session, restrictions);
        }

        /// <summary>
        /// All sub entries (utrans) of the owning trans record otransGuid.
        /// </summary>
        public IEnumerable<StateTableUTransReader> GetUTransChildren(int utransTableNo, int otransTableNo, Guid otransGuid,
            FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null,
            CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(utransTableNo);
            return CallableFactory.Call<IFilterApi>().InternalRetrieveAll(utransTableNo, -1, null,
                new SqlArgSet
                {
                    new FIdArg(FKenns.OtransGuid, otransGuid),
                    new FIdArg(FKenns.OtransTableNo, otransTableNo)
                }, order, session, restrictions).Cast<StateTableUTransReader>().ToArray();
        }

        /// <summary>
        /// Counts the sub entries (utrans) of the owning trans record otransGuid.
        /// </summary>
        public int CountUTransChildren(int utransTableNo, int otransTableNo, Guid otransGuid,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(utransTableNo);
            return CallableFactory.Call<IFilterApi>().InternalCount(utransTableNo, -1, null,
                new SqlArgSet
                {
                    new FIdArg(FKenns.OtransGuid, otransGuid),
                    new FIdArg(FKenns.OtransTableNo, otransTableNo)
                }, session, restrictions);
        }

        /// <summary>
        /// The sub entries (utrans) that are assigned to the child trans record childTransGuid.
        /// </summary>
        public IEnumerable<StateTableUTransReader> GetAssignedUTrans(int utransTableNo, Guid childTransGuid,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(utransTableNo);
            return CallableFactory.Call<IFilterApi>().InternalRetrieveAll(utransTableNo, -1, null,
                new SqlArgSet { new FIdArg(FKenns.ChildTransGuid, childTransGuid) }, null, session, restrictions)
                .Cast<StateTableUTransReader>().ToArray();
        }

        /// <summary>
        /// The other trans children of parent whose period (start date/time to end date/time) overlaps
        /// the period of trans. Values are read in the change range crId when one is given.
        /// </summary>
        public IEnumerable<StateTableTransReader> GetOverlappingTimePeriodTransChildren(StateTableKey trans, StateTableKey parent,
            int fidStartDate, int fidStartTime, int fidEndDate, int fidEndTime, Guid? crId,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            ChangeRangeAdapter cr = crId.HasValue ? ChangeRangeManager.GetChangeRange(crId.Value, session) : null;
            var current = StateTableManager.Instance().GetReader(trans, restrictions, session, callSource);
            if (current == null)
                return new StateTableTransReader[0];
            var start = PeriodPoint(current, cr, session, fidStartDate, fidStartTime, DateTime.MinValue);
            var end = PeriodPoint(current, cr, session, fidEndDate, fidEndTime, DateTime.MaxValue);
            return GetTransChildren(trans.DefDbTableNo, parent, null, restrictions, session, callSource)
                .Where(x => x.Key.UniqueId != trans.UniqueId
                            && PeriodPoint(x, cr, session, fidStartDate, fidStartTime, DateTime.MinValue) < end
                            && PeriodPoint(x, cr, session, fidEndDate, fidEndTime, DateTime.MaxValue) > start)
                .ToArray();
        }

        /// <summary>
        /// Date field plus the time of day of the time field; a missing date counts as open (whenMissing).
        /// </summary>
        private static DateTime PeriodPoint(StateTableReader record, ChangeRangeAdapter cr, IApiSession session, int fidDate, int fidTime, DateTime whenMissing)
        {
            var date = record.ValueType<DateTime>(cr, (FKenns)fidDate, session);
            if (!date.HasValue)
                return whenMissing;
            var time = fidTime > 0 ? record.ValueType<DateTime>(cr, (FKenns)fidTime, session) : null;
            return date.Value.Date + (time?.TimeOfDay ?? TimeSpan.Zero);
        }

        /// <summary>
        /// Where clause for trans searches: no template rows, and searchFid = searchValue when a
        /// value is given.
        /// </summary>
        private static Tuple<string, SqlArgSet> TransSearchClause(int transTblNo, int searchFid, object searchValue)
        {
            var where = FilterApiHelper.BuildNonTransTemplateClause(transTblNo);
            var args = new SqlArgSet();
            if (searchValue != null)
            {
                where += " AND " + FilterApiHelper.BuildCompare(transTblNo, searchFid, "search");
                args.Add(new SqlArg("search", searchValue));
            }
            return new Tuple<string, SqlArgSet>(where, args);
        }

        #endregion
    }
}
