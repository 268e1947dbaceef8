/*
 * Fetches lists of state-table records for rules, either object or catalog records or their trans
 * child records, through the filter API obtained from CallableFactory. It also trims such lists
 * and finds the validity trans record of an object or catalog record. Each query reads the
 * restriction options from the current thread's security token and takes the API session from the
 * rule context. It then builds a where clause plus an SqlArgSet before calling
 * InternalRetrieveAll, InternalCustomRetrieveAll or InternalRetrieveFirst. Client handling
 * differs: GetTransRecordSeNew2 and GetObjCatRecordSet change the mandator restriction to the
 * client, while GetTransRecordSetNew3 removes mandator restrictions and filters on the mandator
 * column in SQL instead. Most failures are logged and turned into null or an empty list, but
 * GetLastValidityRecord has no catch.
 */
namespace CyroTix.DBLayer.Traditional.API
{
  #region Using Directives

  #region System

  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Data;

  #endregion

  #region CyroTix

  using CyroTix.Db.Connectionlib.SQL;

  using CyroTix.DefLib.Access.Db.Impl;
  using CyroTix.DefLib.Core.Rights;
  using CyroTix.DefLib.Common.Enum;

  using CyroTix.DBLayer.Traditional.Utils;

  #region CyroTix.Framework

  using CyroTix.Framework.Logging;
  using CyroTix.Framework.Session;

  #endregion

  using CyroTix.MultiLang;

  using CyroTix.Process.Lib.Util;

  #region CyroTix.Server

  using CyroTix.Server.Configuration.Lib.Util;
  using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
  using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
  using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
  using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
  using CyroTix.Server.DbLayer.Api.Lib.Util;
  using CyroTix.Server.Network.Lib.Callable;
  using CyroTix.Toolkit.Consts;
  using CyroTix.Toolkit.Exceptions;
  using CyroTix.Toolkit.Session;

  #endregion

  using CyroTix.Restricts.Extension;

  #endregion

  using ZalroNor.Context;

  #endregion

  public partial class LhStateTableApi : ILhStateTableApiScripting
  {
    /// <summary>
    /// Returns the trans records of table defNo under parentRecord, optionally narrowed by
    /// whereClause. It returns null when parentRecord is null or an exception is caught, and an
    /// empty list when defNo is not a trans child of the parent or has no definition.
    /// </summary>
    public IList<IRecord> GetTransRecordSeNew2(IAppContext env, int defNo, IRecord parentRecord, SqlString whereClause, int? clientId)
    {

      if (parentRecord == null)
        return null;

      try
      {
        // A record that is neither catalog nor object is replaced by its parent object or catalog
        // record, so the query runs against the owning record.
        if (parentRecord.Type != StateTableType.Catalog && parentRecord.Type != StateTableType.Object)
        {
          parentRecord = ParentObjCatRecord(env, parentRecord);
        }
        var transRecordList = new List<IRecord>();
        // If the resolved parent is not a StateTableObjCatReader, objCatRecord stays null and the
        // query below runs with no parent condition at all.
        var objCatRecord = parentRecord as StateTableObjCatReader;
        if (objCatRecord != null && !((DefDbObjCat)objCatRecord.Key.DefDb()).IsTransPhysicalChild(defNo))
        {
          LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) + " uses " + defNo + ", which does not exist (not licensed, not valid, not existing)", LogCategories.Error);
          return transRecordList;
        }
        // The change range is used only to build the parent clause. The as cast yields null when
        // the context holds some other IChangeRange.
        var cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
        if (DefUtils.DefDb(defNo) == null)
        {
          LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) + " uses " + defNo + ", which does not exist (not licensed, not valid, not existing)", LogCategories.Error);
          return transRecordList;
        }

        var restriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

        int newClientId = clientId == null ? SecurityToken.FromThread().MandantId : (int)clientId;
        // The mandator restriction is changed only when a clientId is passed and restriction
        // options exist. Otherwise the token's restriction applies unchanged.
        if ((restriction != null) && (clientId != null))
        {
          restriction = restriction.CloneAndChangeMandatorRestriction(newClientId);
        }

        var apiSession = env.Find<IApiSession>(RuleArgNames.Session);

        SqlArgSet whereClauseArgs = null;
        string where;

        // Stays -1 when there is no parent and becomes the parent's table number otherwise; it is
        // passed to InternalRetrieveAll.
        var cfi = -1;

        // A null whereClause yields empty text and an empty arg set, so filter is never null
        // below.
        var filter = whereClause == null ? new Tuple<string, SqlArgSet>("", new SqlArgSet()) : whereClause.GetStatementArgSet();

        StateTableReader[] transRecordsR;
        if (objCatRecord != null)
        {
          cfi = objCatRecord.Key.DefDbTableNo;
          //Bedingung, dass Parent gefunden wurde
          var parentClause = FilterApiHelper.BuildParentClause(defNo, objCatRecord, cr);
          where = parentClause.Item1 +
            " AND " +
            FilterApiHelper.BuildNonTransTemplateClause(defNo);
          // The caller filter is parenthesised so an OR inside it cannot escape the parent and
          // non-template conditions. For example, filter a=1 OR b=2 becomes (parent AND
          // nontemplate) AND (a=1 OR b=2).
          if (whereClause != null)
          {
            where = "(" + where + ") AND (" + filter.Item1 + ")";
          }

          // Parent clause arguments and filter arguments are merged into one set; the filter part
          // is an empty set when whereClause is null.
          whereClauseArgs = new SqlArgSet(parentClause.Item2, filter.Item2);
        }
        else
        {
          // Without a parent the condition is the caller's text or " 1=1 ", so the API always gets
          // a non-empty where. In the 1=1 case whereClauseArgs stays null.
          if (whereClause != null)
          {
            where = filter.Item1;
            whereClauseArgs = filter.Item2;
          }
          else
          {
            where = " 1=1 ";
          }
        }

        var apiWithUserMan = CallableFactory.Call<IFilterApi>();
        transRecordsR = apiWithUserMan.InternalRetrieveAll(defNo, cfi, where, whereClauseArgs, null, apiSession, restriction);

        transRecordList.AddRange(transRecordsR.Select(r => (IRecord)r));
        return transRecordList;
      }
      catch (Exception x)
      {
        // The error goes to the rule debug log and to the server log, then null is returned.
        // Callers get null both here and for a null parentRecord, but an empty list for an unknown
        // defNo.
        DebugLog.Log(env, x, "GetTransRecordSet", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
        LogWrapper.LogException(x, "unable to execute LhStateTableApi_GetTransRecordSetNew2");
        return null;
      }
    }

    /// <summary>
    /// Returns up to topCount object or catalog records of table defNo, filtered by whereClause and
    /// ordered by orderClause, for clientId or else the token's MandantId.
    /// </summary>
    public IList<IRecord> GetObjCatRecordSet(
      IAppContext env,
      int defNo,
      SqlString whereClause,
      string orderClause,
      int topCount,
      int? clientId)
    {
      // A defNo whose definition is missing or is not a DefDbObjCat returns an empty list before
      // any query runs.
      if (DefUtils.DefDb(defNo) as DefDbObjCat == null)
      {
        DebugLog.Log(env, LogCategories.Error, "GetObjCatRecordSet", "defNo is not a obj/cat table");
        LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) + " uses " + defNo + ", which does not exist (not licensed, not valid, not existing)", LogCategories.Error);
        return new List<IRecord>();
      }
      try
      {
        var restriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

        int cid = (clientId == null) ? SecurityToken.FromThread().MandantId : (int)clientId;

        var apiSession = env.Find<IApiSession>(RuleArgNames.Session);

        // The mandator restriction is always replaced here, using either the explicit client or
        // the token's mandant.
        restriction = restriction.CloneAndChangeMandatorRestriction(cid);

        // A null whereClause passes null text and null arguments to InternalCustomRetrieveAll.
        var filter = whereClause == null ? new Tuple<string, SqlArgSet>(null, null) : whereClause.GetStatementArgSet();

        var apiWithUserMan = CallableFactory.Call<IFilterApi>();

        var recordArray = apiWithUserMan.InternalCustomRetrieveAll(
          topCount, defNo, -1,
          filter.Item1, filter.Item2, orderClause, apiSession,
          restriction);

        // A null result from the filter API becomes an empty list.
        return new List<IRecord>(recordArray ?? new StateTableReader[] { });

      }
      catch (Exception x)
      {
        DebugLog.Log(env, x, "GetObjCatRecordSet", "unable to get recordset");
        LogWrapper.LogException(x,
          "Rule " + env.Find<string>(RuleArgNames.RuleName) +
          " crashed in Brick LhStateTableApi_GetObjCatRecordSet");
      }
      // Reached only after a caught exception, so an empty list means either no match or a logged
      // failure.
      return new List<IRecord>();
    }

    /// <summary>
    /// Returns trans records of table transTableNo. With a parent and useParentRecord set, it
    /// returns those under objCatRecord. Otherwise it returns those of one client, with global
    /// records added in some cases.
    /// </summary>
    public IList<IRecord> GetTransRecordSetNew3(IAppContext env, int transTableNo, IRecord objCatRecord, SqlString whereClause, string orderClause, int topCount, int? clientId, bool useParentRecord = true)
    {
      if (DefUtils.DefDb(transTableNo) as DefDbTrans == null)
      {
        DebugLog.Log(env, LogCategories.Error, "GetTransRecordSet", "defNo is not a trans table");
        LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) + " uses " + transTableNo + ", which does not exist (not licensed, not valid, not existing)", LogCategories.Error);
        return new List<IRecord>();
      }
      // A clientId of -1 is treated like null: both fall back to the token's MandantId.
      int mandantId = clientId ?? SecurityToken.FromThread().MandantId;
      if (mandantId == -1)
      {
        mandantId = SecurityToken.FromThread().MandantId;
      }
      // This setting is read outside the try, so an exception while reading it reaches the caller
      // instead of being logged.
      bool showGlobalData = SvoAccessManager.Instance()[0].BoolEntry("General.Data.ShowGlobalData");
      StateTableReader[] transRecordsR = new StateTableReader[] { };

      try
      {
        var restriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
        // Mandator restrictions are removed. Client filtering is then done only by the where
        // clause built below, and the parent path applies none.
        restriction = restriction.CloneAndRemoveMandatorRestrictions();
        var apiSession = env.Find<IApiSession>(RuleArgNames.Session);

        var filter = whereClause == null ? new Tuple<string, SqlArgSet>(null, new SqlArgSet()) : whereClause.GetStatementArgSet();

        // The parent path matches column 1 of the trans table against the parent's UniqueId,
        // formatted into the text rather than passed as an argument. For example, caller filter x
        // > @v becomes (x > @v) AND (#column(T, 1)# = 'id') with the caller's arguments kept.
        if (objCatRecord != null && useParentRecord)
        {
          const int firstCase = 1;
          var parentRest = string.Format("#column({0}, {1})# = '{2}'", transTableNo, firstCase, objCatRecord.Key.UniqueId);
          whereClause = (whereClause == null) ? new SqlString(parentRest) : new SqlString("(" + filter.Item1 + ") AND (" + parentRest + ")", whereClause.Arguments);
          filter = whereClause.GetStatementArgSet();
          transRecordsR = CallableFactory.Call<IFilterApi>().InternalCustomRetrieveAll(
          topCount, transTableNo, -1, filter.Item1, filter.Item2, orderClause, apiSession,
          restriction);
          return new List<IRecord>(transRecordsR ?? new StateTableReader[] { });
        }

        // Text is null when whereClause was null and is then replaced by " 1=1 " so the AND below
        // has a left side.
        var where = filter.Item1;

        if (string.IsNullOrEmpty(where))
        {
          where = " 1=1 ";
        }

        // With no explicit client (null or -1), or with ShowGlobalData on, rows of the mandant or
        // with mandator id 0 match. For example, clientId 5 with the setting off matches
        // MandatorId 5 only, and with it on matches 5 or 0.
        if (clientId == null || clientId == -1 || showGlobalData)
        {
          // Item2 is non-null here, because a null whereClause produced a new SqlArgSet; the
          // arguments are added to that same set.
          filter.Item2.Add(new SqlArg("global", 0));
          filter.Item2.Add(new SqlArg("mandantid", mandantId));
          where += " AND (" + FilterApiHelper.BuildCompare(transTableNo, FKenns.MandatorId, "mandantid", "=", true)
          + " OR " + FilterApiHelper.BuildCompare(transTableNo, FKenns.MandatorId, "global", "=", true) + ")";
        }
        else
        {
          filter.Item2.Add(new SqlArg("mandantid", mandantId));
          where += " AND " + FilterApiHelper.BuildCompare(transTableNo, FKenns.MandatorId, "mandantid", "=", false);
        }


        // Tuple items are read-only, so a new tuple carries the extended text with the same
        // argument set.
        filter = new Tuple<string, SqlArgSet>(where, filter.Item2);

        transRecordsR = CallableFactory.Call<IFilterApi>().InternalCustomRetrieveAll(
        topCount, transTableNo, -1, filter.Item1, filter.Item2, orderClause, apiSession,
        restriction);
      }
      catch (Exception x)
      {
        DebugLog.Log(env, x, "GetTransRecordSet", "unable to get recordset");
        LogWrapper.LogException(x,
          "Rule " + env.Find<string>(RuleArgNames.RuleName) +
          " crashed in Brick LhStateTableApi_GetObjCatRecordSet");
      }
      // After a caught exception transRecordsR still holds its initial empty array, so an empty
      // list is returned.
      return new List<IRecord>(transRecordsR ?? new StateTableReader[] { });
    }

    /// <summary>
    /// Returns the first record, or null for a null or empty list. Only a null list logs a warning.
    /// </summary>
    public IRecord GetFirstRecord(IAppContext env, IList<IRecord> records)
    {
      if (records == null)
        DebugLog.Log(env, LogCategories.Warning, "GetFirstRecord", LangHelper.T("3631#Die reingereichte Liste ist leer"));
      if (records == null)
        return null;
      return records.FirstOrDefault();
    }

    public IList<IRecord> GetFirstNRecords(IAppContext env, IList<IRecord> records, int count)
    {
      var recordList = new List<IRecord>();
      if (records == null)
      {
        DebugLog.Log(env, LogCategories.Warning, "GetFirstNRecords", LangHelper.T("3631#Die reingereichte Liste ist leer"));
        return recordList;
      }
      // Copies at most count items in order: count 0 or negative gives an empty list, and count 5
      // on a 3-item list gives all 3.
      for (int i = 0; i < count && i < records.Count; i++)
        recordList.Add(records[i]);
      return recordList;
    }

    public RuleException PlaceHolderUpdatedRecord(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    public IRecord PlaceHolderInsertedRecord(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    public RuleException PlaceHolderDeletedRecord(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    public int DefFileNoPlaceHolder(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    public int FidPlaceHolder(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    public IRecord PlaceHolderSetToDoneRecord(IAppContext env)
    {
      throw new NotImplementedException("NIN");
    }

    /// <summary>
    /// Returns the first trans record of defNoTrans under objCatRecord whose date range contains
    /// date. It returns null for invalid input, no match or a caught exception.
    /// </summary>
    public IRecord GetValidityTransRecord2(IAppContext env, IRecord objCatRecord, int defNoTrans, string transType, DateTime date)
    {
      // The record must be an object or catalog StateTableReader. Its definition must be a
      // DefDbObjCat that has defNoTrans as a physical trans child.
      if (objCatRecord == null || (objCatRecord.Type != StateTableType.Object && objCatRecord.Type != StateTableType.Catalog) || !(objCatRecord is StateTableReader))
      {
        DebugLog.Log(env, LogCategories.Warning, "GetValidityTransRecord",
          LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
        return null;
      }
      DefDbObjCat defObjCat = objCatRecord.Key.DefDb() as DefDbObjCat;
      if (null == defObjCat)
      {
        DebugLog.Log(env, LogCategories.Warning, "GetValidityTransRecord",
          LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
        return null;
      }

      if (!defObjCat.IsTransPhysicalChild(defNoTrans))
      {
        DebugLog.Log(env, LogCategories.Warning, "GetValidityTransRecord",
          LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, defObjCat.TableNo));
        return null;
      }
      var restriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
      // The parent's UniqueId is read as a Guid and compared with the trans table's ParentUniqueId
      // column.
      var parg = StateTableAccess.GetFieldValueType<Guid>(env, (int)FKenns.UniqueId, objCatRecord);

      // A record matches when date lies in its range, both ends inclusive: the ToDate column is
      // compared with >= and the FromDate column with <=. The trans type condition is added only
      // when transType is non-empty.
      var where = string.Format(
            "#ColumnName({0}, {1})# = @parg" + (!string.IsNullOrEmpty(transType) ? " AND #ColumnName({0}, {2})# = @transType " : "") + " AND #ColumnName({0}, {3})# >= @dt AND #ColumnName({0}, {4})# <= @dt", defNoTrans, (int)FKenns.ParentUniqueId, (int)FKenns.TransDescr, (int)FKenns.TransEndDate, (int)FKenns.TransStartDate);

      try
      {
        var api = CallableFactory.Call<IFilterApi>();
        // date.Date drops the time of day, so a call at 14:30 compares as midnight of that day.
        // The transType argument is always supplied, even when the where text does not use it.
        return api.InternalRetrieveFirst(defNoTrans, objCatRecord.Key.DefDbTableNo, where, new SqlArgSet { new SqlArg("parg", parg), new SqlArg("transType", transType), new SqlArg("dt", date.Date) }, null, env.Find<IApiSession>(RuleArgNames.Session), restriction, false, false);
      }
      catch (Exception x)
      {
        DebugLog.Log(env, x, "GetValidityTransRecord", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
        return null;
      }
    }

    /// <summary>
    /// Searchs the last validity record for the category element (objCatRecord)
    /// </summary>
    /// <returns>null if no record is found, otherwise the record s</returns>
    /// <param name="env">Env.</param>
    /// <param name="objCatRecord">objCatRecord Record of category or object (Wareneinheit, Warengruppe etc.) </param>
    /// <param name="defNoTrans">DefNo of a category- or object- validity trans (Normteil_Beweg, Waregruppe_Beweg) </param>
    public IRecord GetLastValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName)
    {
      // Same checks as GetValidityTransRecord2. Because && binds tighter than ||, the condition
      // means null, or neither Object nor Catalog, or not a reader.
      if (objCatRecord == null || objCatRecord.Type != StateTableType.Object && objCatRecord.Type != StateTableType.Catalog || !(objCatRecord is StateTableReader))
      {
        DebugLog.Log(env, LogCategories.Warning, "GetLastValidityTransRecord",
          LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
        return null;
      }
      DefDbObjCat defObjCat = objCatRecord.Key.DefDb() as DefDbObjCat;
      if (null == defObjCat)
      {
        DebugLog.Log(env, LogCategories.Warning, "GetLastValidityTransRecord",
          LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
        return null;
      }

      if (!defObjCat.IsTransPhysicalChild(defNoTrans))
      {
        DebugLog.Log(env, LogCategories.Warning, "GetLastValidityTransRecord",
          LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNoTrans, defObjCat.TableNo));
        return null;
      }
      var restriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

      // Choosing the record is left to IValidityTransApi.GetLastValidityTrans, which gets the
      // change range, transName and restriction. There is no catch here, so its exceptions reach
      // the caller.
      var cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

      return CallableFactory.Call<IValidityTransApi>().GetLastValidityTrans(cr, defNoTrans, null,
          (StateTableReader)objCatRecord, transName, env, restriction);
    }

  }
}
