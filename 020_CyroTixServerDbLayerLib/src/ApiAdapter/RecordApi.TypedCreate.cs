/*
 * Part of RecordApi that filters state-table readers by field arguments, walks chains of
 * transaction links, attaches sub-positions to transactions, and wraps the general create call in
 * typed results. FilterStateTableReaders narrows a reader set by each FIdArg in turn.
 * TraverseFollowers queries T_TRANS_LINK recursively, sharing one visited set across every level
 * of the recursion. InternalAddOTransToTrans builds a new UTrans reader and records it in the
 * change range before create rules run; it returns null on any failure. The typed create methods
 * delegate to InternalCreate and cast the reader it returns.
 */
#region Using

using CyroTix.Db.Connectionlib.RecordSet;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Lib.Records;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;

#endregion

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi
    {
        private static StateTableReader[] FilterStateTableReaders(ChangeRangeAdapter changeRange, IApiSession session, IEnumerable<StateTableReader> readers, IEnumerable<SqlArg> sqlArgs)
        {
            // With null args every reader passes unfiltered. Args that are not FIdArg are always
            // ignored, so a set with no FIdArg also returns all readers.
            if (sqlArgs == null)
            {
                return readers.ToArray();
            }

            var readers2 = readers.ToList();

            // Each FIdArg narrows the list left by the previous one, so a reader survives only if
            // it matches all of them. A value matches when ValueComparer returns 0, using the
            // field definition from the reader's own table.
            readers2 = sqlArgs.OfType<FIdArg>().Aggregate(readers2, (current, fidArg) =>
                                  current
                                  .Where(reader => (FieldExtensions.ValueComparer(reader.Key.DefDb().FieldsFId(fidArg.FId),
                                                       reader.Value<object>(changeRange, fidArg.FId, session),
                                                       fidArg.Value)) == 0 )
                                  .ToList());

            return readers2.ToArray();
        }

        private static IEnumerable<StateTableReader> TraverseFollowers(IApiSession session, Guid sourceUniqueId, int sourceTblNo, RestrictionSet restrictions, HashSet<Guid> visited = null)
        {
            if (!CheckInstallId())
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));

            // Selects link targets (unique id RTRG and table number RTRTBL) whose source is the
            // given record.
            var stmt = new Statement("SELECT RTRG, RTRTBL FROM T_TRANS_LINK WHERE LTRG = @field0 AND LTRTBL = @field1", restrictions, new Dictionary<string, object>() { { "@field0", sourceUniqueId }, { "@field1", sourceTblNo } });
            var ds = session.SqlExecutionHandle.ExecuteQuery(stmt, -1, -1);

            // The set is created only on the outermost call and is then passed down, so every
            // level of the recursion sees the same ids.
            visited = visited ?? new HashSet<Guid>();
            visited.Add(sourceUniqueId);

            // Despite its name, this is a flat list of every follower found at this level and
            // below.
            var otransDict = new List<StateTableReader>();
            // One link row can yield several readers from the retrieve; each is filtered against
            // visited separately.
            var followers = from row in ds.Tables[0].Rows.OfType<DataRow>()
                            let uid = (Guid)row[0]
                            let id = Convert.ToInt32(row[1])
                            let transReaders = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(id, -1, null, new SqlArgSet { new FIdArg(FKenns.UniqueId, uid) }, null, session, restrictions)
                            from reader in transReaders
                            where !visited.Contains(reader.Key.UniqueId)
                            select reader;
            // A follower is added before its own followers, so the result is in depth-first order.
            foreach (var follower in followers)
            {
                otransDict.Add(follower);

                IEnumerable<StateTableReader> res = TraverseFollowers(session, follower.Key.UniqueId, follower.Key.DefDbTableNo, restrictions, visited);
                otransDict.AddRange(res);
            }

            return otransDict;
        }

        /// <summary>
        /// Fügt eine Unterposition zu einem Trans/UTrans hinzu
        /// </summary>
        /// <param name="parent">Der Trans/UTrans-Datensatz auf den die Unterposition angehängt wird</param>
        /// <param name="position">Die Position der Unterposition</param>
        /// <param name="baseRecord">Der Stammblattdatensatz auf den sich die Unterposition bezieht</param>
        /// <param name="utransDefDbTableNo">Der Unterpositionstyp (der anzulegende Typ)</param>
        /// <returns>Die neu angelegte UTransposition bzw. null</returns>
        public Tuple<ChangeRangeAdapter, StateTableReader> InternalAddOTransToTrans(StateTableReader baseRecord, StateTableTransReader parent, int position, int utransDefDbTableNo, bool callOriginatedFromClient, IApiSession session, ChangeRangeAdapter changeRange, IDataContext dataContext, RestrictionSet restrictionOptions)
        {
            if (!CheckInstallId())
                throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));

            // A session is created only when the caller passes none. The using block disposes only
            // that created session, never one passed in.
            using (var csession = session == null ? new Db.ApiSession(dataContext) : null)
            {
                // korrektes Session-Object ermitteln
                session = session ?? csession;

                try
                {
                    // A UTrans base is viewed as its Trans. Any other non-Trans type yields null,
                    // and nothing is created.
                    var p = (baseRecord.Type == StateTableType.UTrans ? ((StateTableUTransReader)baseRecord).AsTrans() : baseRecord as StateTableTransReader);
                    if (p == null)
                        return null;
                    // The top-level record of the Trans supplies the third table/id pair and the
                    // mandant id for the new sub-position.
                    var parentTrg = p.Parent(changeRange, session);

                    var uniqueid = Guid.NewGuid();
                    var userTrans = new StateTableUTransReader(utransDefDbTableNo, uniqueid, p.Key.DefDbTableNo, p.Key.UniqueId, parentTrg.Key.DefDbTableNo, parentTrg.Key.UniqueId, parentTrg.GetMandantId(changeRange, session), position, parent.Key.DefDbTableNo, parent.Key.UniqueId, parent.GetParentTableNo(session), parent.GetParentUniqueId(null, session), parent.GetMandantId(null, session), DateTime.Now, DateTime.Now, null, restrictionOptions);

                    // The record is registered with an empty field set before the rules run, so
                    // the rules find it in the change range.
                    changeRange.AddModification(session, userTrans, new Dictionary<int, FieldValueWithBeforeValue>(), true);

                    // A rule rejection yields null, the same result as a missing Trans or an
                    // exception.
                    return RuleHelper.Create(changeRange, session, restrictionOptions, userTrans)
                        ? new Tuple<ChangeRangeAdapter, StateTableReader>(changeRange, userTrans)
                        : null;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so the caller cannot tell a failure
                    // from a rule rejection.
                    Logging.Exception(ex, "RecordApiAdapter.AddOTransToTrans");
                    return null;
                }
            }
        }



        public IReaderState<Tuple<ChangeRangeAdapter, StateTableObjCatReader>> InternalCreateObjCat(int tblNo, RestrictionSet restricts, IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session)
        {
            // Only the table number is given; the other creation inputs are null.
            var result = InternalCreate(tblNo, null, null, null, restricts, dataContext, cr, null, session);
            // Result is passed through unchanged. If the created reader is not an ObjCat reader,
            // the cast gives a null second item rather than throwing.
            return new ReaderState<Tuple<ChangeRangeAdapter, StateTableObjCatReader>>(result.Result, new Tuple<ChangeRangeAdapter, StateTableObjCatReader>(result.Payload.Item1, result.Payload.Item2 as StateTableObjCatReader));
        }

        public IReaderState<Tuple<ChangeRangeAdapter, StateTableTransReader>> InternalCreateTrans(int tblNo, RestrictionSet restricts, IDataContext dataContext, ChangeRangeAdapter cr, IApiSession session)
        {
            var result = InternalCreate(tblNo, null, null, null, restricts, dataContext, cr, null, session);
            // Same as the ObjCat variant: a reader that is not a Trans reader becomes a null
            // second item.
            return new ReaderState<Tuple<ChangeRangeAdapter, StateTableTransReader>>(result.Result, new Tuple<ChangeRangeAdapter, StateTableTransReader>(result.Payload.Item1, result.Payload.Item2 as StateTableTransReader));
        }
    }
}
