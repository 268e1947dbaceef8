/*
 * Generates sequence numbers, finds the predecessor and followers of a record through transaction
 * links, collects a record's previous and next neighbours, and lists the table pairs that have
 * links. Every public method first checks that the install id is active and throws
 * InvalidOperationException when it is not. Methods that take an IApiSession build a temporary
 * ApiSession when given null, and the using block disposes it afterwards. Link lookups look at
 * unsaved records in the ChangeRangeAdapter first and then query T_TRANS_LINK. The two sequence
 * generators share SequenceNoLock.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Configuration;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Db.Sequence;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
  public partial class RecordApi : IRecordApi
  {
    #region Instance cache synchronization stuff

    /// <summary>
    /// checks if the installid is active
    /// </summary>
    /// <returns>returns true if installid is activated</returns>
    private static bool CheckInstallId(string installId = null)
    {
      // With no argument, the install id comes from the SecurityToken of the current thread. The
      // result is the IsActive flag of that id's entry in the resolved IServerSettings.
      installId = installId ?? SecurityToken.FromThread().InstallId;
      var settings = UnityBase.Resolve<IServerSettings>();
      return settings.GetInstallId(installId).IsActive;
    }
    #endregion
    /// <summary>
    /// Generate a sequence number
    /// </summary>
    /// <param name="record"></param>
    /// <param name="fId"></param>
    /// <param name="noDefinition"></param>
    /// <param name="restrictionOptions"></param>
    /// <param name="changeRange"></param>
    public string GenerateSequenceNo(StateTableReader record, int fId, string noDefinition, RestrictionSet restrictionOptions, ChangeRangeAdapter changeRange, IApiSession session)
    {
      // Both sequence generators lock SequenceNoLock, so two calls through this lock never run at
      // the same time. The install-id check also runs inside the lock.
      lock (SequenceNoLock)
      {
        if (!CheckInstallId())
        {
          throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
        }

        // The temporary session exists only when the caller passed none. Using a null resource is
        // legal in C#, so a session the caller passed in is never disposed here.
        using (var secSession = session == null ? new ApiSession(null) : null)
        {
          // ReSharper disable once AccessToDisposedClosure
          session = session ?? secSession;
          try
          {
            return AutoSequencer.GenerateSequenceNo(changeRange, session, record, fId, noDefinition);
          }
          catch (Exception e)
          {
            // The error is recorded on the session and logged, and then the exception is rethrown
            // to the caller.
            session.Exceptions.Add(new SysError(e,0));
            Logging.Exception(e, "RecordApi.GenerateSequenceNo");
            throw;
          }
        }
      }
    }

    /// <summary>
    /// Generate a sequence number with the information comming
    /// with the given record
    /// </summary>
    /// <param name="record"></param>
    /// <param name="fId"></param>
    /// <param name="restrictionOptions"></param>
    /// <param name="callOriginatedFromClient"></param>
    /// <param name="session"></param>
    public string GenerateSequenceNoWithoutDefinition(StateTableReader record, int fId, RestrictionSet restrictionOptions, bool callOriginatedFromClient, IApiSession session)
    {
      lock (SequenceNoLock)
      {
        if (!CheckInstallId())
        {
          throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
        }

        using (var secSession = session == null ? new ApiSession() : null)
        {
          // ReSharper disable once AccessToDisposedClosure
          session = session ?? secSession;
          try
          {
            // This overload takes the table number from the record's key and the mandant from the
            // record itself. The number is formatted with the invariant culture, so 1234 becomes
            // "1234" with no group separator.
            var no = AutoSequencer.GenerateSequenceNo(session, record.Key.DefDbTableNo, fId, record.GetMandantId(null, session));
            return no.ToString(CultureInfo.InvariantCulture);
          }
          catch (Exception e)
          {
            session.Exceptions.Add(new SysError(e,0));
            Logging.Exception(e, "RecordApi.GenerateSequenceNo");
            // Unlike GenerateSequenceNo, a failure is not rethrown. It is recorded and logged, and
            // the caller gets an empty string.
            return string.Empty;
          }
        }
      }
    }

    /// <summary>
    /// Returns the record that links to currentRecordUniqueId. Unsaved links in changeRange take
    /// priority over the database. When defno is set, the search walks back through predecessors
    /// until it reaches one whose DefDbTableNo equals defno. Any exception is logged and gives
    /// null, the same result as having no predecessor.
    /// </summary>
    public StateTableReader GetPredecessor(Guid currentRecordUniqueId, int currentRecordTblNo, ChangeRangeAdapter changeRange, int? defno, bool callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions)
    {
      if (!CheckInstallId())
      {
        throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
      }

      using (var secSession = session == null ? new ApiSession() : null)
      {
        // ReSharper disable once AccessToDisposedClosure
        session = session ?? secSession;
        try
        {
          // Search for predecessors which are not saved
          var toCycle = new List<StateTableTransReader>();
          if (changeRange != null)
          {
            foreach (var r in changeRange.Records)
            {
              // Only link records count here, and only those whose successor is the current
              // record.
              if (r.Type == StateTableType.Link)
              {
                var link = (StateTableLinkReader)r;
                if (link.GetSuccessor(changeRange, session, restrictionOptions).Key.UniqueId != currentRecordUniqueId)
                  continue;
                var possiblepred = link.GetPredecessor(changeRange, session, restrictionOptions);
                if (possiblepred != null)
                  toCycle.Add(possiblepred);
              }
            }
          }
          if (toCycle.Any())
          {
            // In case a predecessor was not saved, recursively call this function with the
            // parameters of the predecessor
            if (!defno.HasValue)
              return toCycle.First();

            // Only the first unsaved predecessor is used. Example: with defno 5 and a predecessor
            // in table 3, the method calls itself with the predecessor's id and table. This
            // repeats until a table-5 record is found or a level returns null.
            return defno.Value == toCycle.First().Key.DefDbTableNo ? toCycle.First() : GetPredecessor(toCycle.First().Key.UniqueId, toCycle.First().Key.DefDbTableNo, changeRange, defno.Value, callOriginatedFromClient, session, restrictionOptions);
          }

          // No unsaved predecessors available, check the DB
          var dsParams = new SqlArgSet { new FIdArg(FKenns.ChildTransGuid, currentRecordUniqueId) };
          if (defno.HasValue)
            dsParams.Add(new FIdArg(FKenns.ChildTransTableNo, defno));

          // If the current record has no unsaved predecessor, this looks for a stored link whose
          // ChildTransGuid is the current record. When defno is set, the filter also requires
          // ChildTransTableNo to equal defno.
          var dsResult = CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(1, -1, null, dsParams, null, session, restrictionOptions, false);

          // The predecessor of a found link record is returned directly, without the defno
          // recursion used below.
          if (dsResult is StateTableLinkReader)
            return ((StateTableLinkReader)dsResult).GetPredecessor(changeRange, session, restrictionOptions);

          // In case there is no unsaved predecessor, take the last predecessor in the DB
          var statement = new Statement("SELECT LTRG, LTRTBL, LTRPARTBL FROM T_TRANS_LINK WHERE RTRG = @field0 AND RTRTBL = @field1",
              restrictionOptions, new Dictionary<string, object>
              {
                {
                  "@field0", currentRecordUniqueId
                },
                {
                  "field1", currentRecordTblNo
                }
              });
          // This is the raw link table lookup, keyed by the right-hand guid and table of the link.
          var ds = session.SqlExecutionHandle.ExecuteQuery(statement, -1, -1);

          // If no link row exists, there is no predecessor. Otherwise only the first returned row
          // is used, and the statement has no ORDER BY.
          if (ds.Tables[0].Rows.Count <= 0)
            return null;

          // The columns are read by position: left guid, left table and left parent table.
          var ltrg = Guid.Parse(ds.Tables[0].Rows[0][0].ToString());
          var ltrtbl = int.Parse(ds.Tables[0].Rows[0][1].ToString());
          var ltrpartbl = int.Parse(ds.Tables[0].Rows[0][2].ToString());
          var dd = DefUtils.DefDb(ltrtbl);
          var annotationArgs = new SqlArgSet { new SqlArg("uniqueId", ltrg) };
          // The filter matches the predecessor's uniqueId, combined with AND with the parent
          // clause built for its parent table. The clause's arguments are appended to the argument
          // set.
          var annotation = FilterApiHelper.BuildCompare(dd.TableNo, 999, "uniqueId", "=");
          var parentClause = FilterApiHelper.BuildParentClause(dd.TableNo, ltrpartbl);
          annotation = annotation + " AND " + parentClause.Item1;
          annotationArgs.AddRange(parentClause.Item2);
          var result = CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(dd.TableNo, -1, annotation, annotationArgs, null, session, restrictionOptions, false);
          if (!defno.HasValue || result == null)
            return result;

          // This applies the same defno recursion as for unsaved predecessors, now starting from
          // the stored predecessor.
          return defno.Value == result.Key.DefDbTableNo ? result : GetPredecessor(result.Key.UniqueId, result.Key.DefDbTableNo, changeRange, defno.Value, callOriginatedFromClient, session, restrictionOptions);
        }
        catch (Exception ex)
        {
          Logging.Exception(ex, "RecordApiAdapter.GetPredecessor", currentRecordUniqueId);
          return null;
        }
      }
    }

    /// <summary>
    /// Retrieve records referenced by links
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
    public StateTableReader[] GetFollowers(Guid currentRecordUniqueId, int currentRecordTblNo, ChangeRangeAdapter changeRange, int? defno, bool callOriginatedFromClient, IApiSession session, RestrictionSet restrictionOptions, SqlArgSet sqlArgs = null)
    {
      if (!CheckInstallId())
      {
        throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
      }
      // A temporary session uses the change range's DataContext when one is given.
      using (var secSession = session == null ? new ApiSession(changeRange?.DataContext) : null)
      {
        // ReSharper disable once AccessToDisposedClosure
        session = session ?? secSession;
        try
        {
          // Unsaved followers are gathered first. These are successors of links in changeRange
          // whose predecessor is the current record. Contains keeps each one only once.
          var followers = new List<StateTableReader>();

          if (changeRange != null)
          {
            foreach (var r in changeRange.Records)
            {
              if (!(r is StateTableLinkReader))
                continue;

              var link = (StateTableLinkReader)r;
              var pred = link.GetPredecessor(changeRange, session, restrictionOptions);
              if (pred == null || pred.Key?.UniqueId != currentRecordUniqueId)
                continue;

              var foll = link.GetSuccessor(changeRange, session, restrictionOptions);
              // When defno is set, only successors from that table are kept.
              if (defno.HasValue && foll.Key.DefDbTableNo != defno.Value)
                continue;

              if (!followers.Contains(foll))
                followers.Add(foll);
            }
          }

          // Without defno, the stored direct followers come from T_TRANS_LINK rows whose left side
          // is the current record. Each one is loaded by UniqueId, and readers already in the list
          // are skipped.
          if (!defno.HasValue)
          {
            var statement = new Statement("SELECT RTRG, RTRTBL FROM T_TRANS_LINK WHERE LTRG = @field0 AND LTRTBL = @field1",
                restrictionOptions, new Dictionary<string, object>
                {
                  {
                    "@field0", currentRecordUniqueId
                  },
                  {
                    "@field1", currentRecordTblNo
                  }
                });
            var ds = session.SqlExecutionHandle.ExecuteQuery(statement, -1, -1);

            foreach (DataRow row in ds.Tables[0].Rows)
            {
              var rtrg = Guid.Parse(row[0].ToString());
              var rtrtbl = int.Parse(row[1].ToString());
              var result = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(rtrtbl, -1, null, new SqlArgSet { new FIdArg(FKenns.UniqueId, rtrg) }, null, session, restrictionOptions);
              followers.AddRange(result.Where(r => !followers.Contains(r)));
            }
            return FilterStateTableReaders(changeRange, session, followers, sqlArgs);
          }

          var filterType = defno.Value;
          // With defno, the followers from TraverseFollowers are narrowed to non-null records of
          // table defno. They are then merged with the unsaved ones, and Distinct removes
          // duplicates.
          var filtered = TraverseFollowers(session, currentRecordUniqueId, currentRecordTblNo, restrictionOptions)
            .Where(follower => (follower != null) && (follower.Key.DefDbTableNo == filterType));
          var distFollowers = filtered.Concat(followers).Distinct();
          // Both branches pass their result through FilterStateTableReaders with sqlArgs. On an
          // exception the method logs it and returns null.
          return FilterStateTableReaders(changeRange, session, distFollowers, sqlArgs);
        }
        catch (Exception ex)
        {
          Logging.Exception(ex, "RecordApiAdapter.GetFollowers", currentRecordUniqueId);
          return null;
        }
      }
    }

    /// <summary>
    /// Current is always r. Prev and Next are filled according to the record's kind:
    /// object-category records by their key, trans records relative to their parent
    /// object-category, and UTrans records through their Otrans fields. Any other kind gets only
    /// Current.
    /// </summary>
    private PrevCurrNextSet<StateTableReader> GetPrevAndNext(StateTableReader r, RestrictionSet restriction = null, IApiSession session = null)
    {
      var result = new PrevCurrNextSet<StateTableReader> { Current = r };
      if (r is StateTableObjCatReader)
      {
        var objCatR = (StateTableObjCatReader)r;
        result.Prev = GetPrevObjCat(objCatR.Key, restriction, session);
        result.Next = GetNextObjCat(objCatR.Key, restriction, session);
      }
      else if (r is StateTableTransReader)
      {
        var transR = (StateTableTransReader)r;
        var objCatR = transR.Parent(null, session);
        // A trans record without a parent returns with only Current set.
        if (objCatR == null)
          return result;
        result.Prev = GetPrevTransChild(transR.Key, objCatR.Key, restriction, session);
        result.Next = GetNextTransChild(transR.Key, objCatR.Key, restriction, session);
      }
      else if (r is StateTableUTransReader)
      {
        var uTransR = (StateTableUTransReader)r;
        // A missing table number becomes -1 and a missing guid becomes Guid.Empty. Either one
        // makes the next check return with only Current set.
        var defno = uTransR.ValueType<int>(null, uTransR.Key.DefDb().FieldsFId(FKenns.OtransTableNo), session) ?? -1;
        var uniqueId = uTransR.ValueType<Guid>(null, uTransR.Key.DefDb().FieldsFId(FKenns.OtransGuid), session) ?? Guid.Empty;

        if (defno == -1 || uniqueId == Guid.Empty)
          return result;

        result.Next = GetNextUTrans(uTransR.Key.UniqueId, uTransR.Key.DefDbTableNo, defno, uniqueId, null, restriction, session);
        result.Prev = GetPrevUTrans(uTransR.Key.UniqueId, uTransR.Key.DefDbTableNo, defno, uniqueId, null, restriction, session);
      }

      return result;
    }

    /// <summary>
    /// Returns a list of the pairings of def-db tables for all trans table links in the DB.
    /// </summary>
    /// <returns></returns>
    public List<TransLinkPair> GetTransTableLinksDefNos()
    {
      if (!CheckInstallId())
      {
        throw new InvalidOperationException(LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
      }

      var result = new List<TransLinkPair>();
      // GROUP BY returns each left/right table pairing once, however many links share it.
      var statement = new Statement("SELECT LTRTBL, RTRTBL FROM T_TRANS_LINK GROUP BY LTRTBL, RTRTBL");
      using (var ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(statement, null, 0, 0, false))
      {
        // A null data set gives an empty list rather than an exception.
        if (ds == null)
          return result;

        // The (int) casts need both columns to arrive as Int32 values. Any other boxed type throws
        // InvalidCastException. The rows are copied before the using block disposes the data set.
        result.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => new TransLinkPair
        {
          LeftTabelNo = (int)dr[0],
          RightTableNo = (int)dr[1]
        }));
      }
      return result;
    }
  }
}
