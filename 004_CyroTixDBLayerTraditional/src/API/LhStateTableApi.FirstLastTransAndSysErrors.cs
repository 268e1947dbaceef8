/*
 * Checks whether a catalog value is referenced by any field of any table, fetches the first or
 * last trans and utrans child records of a parent record, bulk-updates one column with a raw SQL
 * statement, and reads or formats lists of SysError. Most methods pass their work to services from
 * CallableFactory (IFilterApi, IRecordApi, IChangeRangeApi) and turn a null input into null,
 * false, 0 or an empty string. The private SaveContextBegin opens a new change range in the
 * environment, nested in the current one, and carries commit state over when a commit is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using Db = CyroTix.Db.Connectionlib;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;


namespace CyroTix.DBLayer.Traditional.API
{
  /// <summary>
  /// Wrap StateTableServices interface
  /// </summary>
  public partial class LhStateTableApi : ILhStateTableApiScripting
  {
    /// <summary>
    /// Returns false when the table is not a DefDbObjCat. Otherwise it scans every field of every
    /// table in the DB world whose catalog points at defDbTableNo, and returns true at the first
    /// table that has a record where that field equals value.
    /// </summary>
    public bool IsCatalogTermInUse(IAppContext env, int defDbTableNo, object value, int? clientId)
    {
      var world = DefUtils.DbWorld();

      var cat = world.Tables[defDbTableNo] as DefDbObjCat;
      if (cat == null)
      {
        DebugLog.Log(env, LogCategories.Debug, nameof(IsCatalogTermInUse), "given defDbTableNo is not a catalog");
        return false;
      }

      // A null clientId falls back to the MandantId of the current thread's security token; the
      // value is only read for non-global catalogs.
      if (clientId == null) clientId = SecurityToken.FromThread().MandantId;

      // One argument set is shared across all loop passes: the client filter stays in it, while
      // each field argument is added and then removed again.
      var args = new SqlArgSet();

      // Use FId=Filter by client only for non-global catalogs!
      // The idea is to speed up the query
      if (! cat.IsGlobal) args.Add(new FIdArg(FKenns.MandatorId, clientId.Value));

      // Each tuple pairs the table number (the world's dictionary key) with one referencing field;
      // the query is materialized before any lookups run.
      var referencingFields = new List<Tuple<int, Field>>();
      {
        var query = from dk in world.Tables
                    from field in dk.Value.Fields
                    where field.Catalog != null && field.Catalog.TableNo == defDbTableNo
                    select new Tuple<int, Field>(dk.Key, field);

        referencingFields.AddRange(query);
      }

      foreach (var referencing in referencingFields)
      {
        var field = referencing.Item2;

        var argForField = new FIdArg(field.FId, value);

        // Combined with the optional client filter, this makes InternalRetrieveFirst look in the
        // referencing table for a record whose field holds value; any non-null result means the
        // term is in use.
        args.Add(argForField);

        // cancel back right here
        if (CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(referencing.Item1, -1, null, args, null, null, null, false, false) != null)
        {
          return true;
        }

        // the other criteria for the search stay set
        // so just remove this one
        args.Remove(argForField); 
      }

      return false;
    }


    /// <summary>
    /// A null parent gives null; otherwise the result of GetFirstTransChild for the parent's key is
    /// returned as is, including null when there is no child.
    /// </summary>
    public IRecord GetFirstTrans(IAppContext env, IRecord parent, int transTblNo)
    {
      if (parent == null)
      {
        return null;
      }
      var firstTransChild = CallableFactory.Call<IRecordApi>().GetFirstTransChild(transTblNo, parent.Key, null, null);
      if (firstTransChild != null)
      {
        return firstTransChild;
      }

      return null;
    }


    /// <summary>
    /// Mirrors GetFirstTrans, but asks IRecordApi for the last trans child of the parent's key.
    /// </summary>
    public IRecord GetLastTrans(IAppContext env, IRecord parent, int transTblNo)
    {
      if (parent == null)
      {
        return null;
      }
      var lastTransChild = CallableFactory.Call<IRecordApi>().GetLastTransChild(transTblNo, parent.Key, null, null);
      if (lastTransChild != null)
      {
        return lastTransChild;
      }
      return null;
    }


    /// <summary>
    /// Looks up the utrans by the parent's table number and unique id; a result of any type other
    /// than StateTableUTransReader is turned into null.
    /// </summary>
    public IRecord GetFirstUTrans(IAppContext env, IRecord parent, int utransTableNo)
    {
      if (parent == null)
      {
        return null;
      }
      var result = CallableFactory.Call<IRecordApi>().GetFirstUTransOfTrans(parent.Key.DefDbTableNo, parent.Key.UniqueId,
        utransTableNo, null, null);

      var result2 = result as StateTableUTransReader;
      if (result2 != null)
      {
        return result2;
      }
      return null;
    }


    /// <summary>
    /// Mirrors GetFirstUTrans for the last utrans, with the same StateTableUTransReader type
    /// filter.
    /// </summary>
    public IRecord GetLastUTrans(IAppContext env, IRecord parent, int utransTableNo)
    {
      if (parent == null)
      {
        return null;
      }
      var result = CallableFactory.Call<IRecordApi>().GetLastUTransOfTrans(parent.Key.DefDbTableNo, parent.Key.UniqueId,
        utransTableNo, null, null) as StateTableUTransReader;
      if (result != null)
      {
        return result;
      }

      return null;
    }


    public bool UpdateArchivingField(IAppContext ctx, int defDbTableNo, int value, SqlString whereClause)
    {
      try
      {
        var clause = whereClause == null
          ? new Tuple<string, SqlArgSet>(null, new SqlArgSet())
          : whereClause.GetStatementArgSet();

        // The WHERE keyword is only added when the clause text is non-empty, so an empty clause
        // also produces an unfiltered update.
        var keyword = string.IsNullOrEmpty(clause.Item1) ? "" : " WHERE ";

        var sql = String.Format("UPDATE #TABLE({0})# SET {1}=@newvalue {2} {3}", defDbTableNo,
          "A", keyword, clause.Item1);

        // @newvalue joins the clause's own parameters, so the one statement carries both.
        clause.Item2.Add(new Db.Connectionlib.SQL.SqlArg("@newvalue", value));

        Db.Connectionlib.Pool.DbConnectionPool.Pool().ExecuteNonQuery(new Db.Connectionlib.SQL.Statement(sql, null, clause.Item2.ToArray()), true);

        return true;
      }
      catch (Exception ex)
      {
        DebugLog.Log(ctx, ex, nameof(UpdateArchivingField), "Could not update archiving field");
        return false;
      }
    }


    #region SystemError

    /// <summary>
    /// Builds one block per error: its number, its message, and its inner exception text when that
    /// text is non-empty and differs from the message. Each block starts with a CRLF. A null list
    /// is logged and gives an empty string, and so does an empty list.
    /// </summary>
    public string ErrorMessageEx(IAppContext env, IList<SysError> errors)
    {
      if (errors == null)
      {
        DebugLog.Log(env, LogCategories.Debug, nameof(ErrorMessageEx), LangHelper.T("3691#Die reingereichte Fehlerliste ist null"));
        return string.Empty;
      }

      string message = string.Empty;
      foreach (var error in errors)
      {
        message += "\r\n" + LangHelper.T("1212#Fehlernummer") + ": " + error.ErrorNumber + "\r\n";
        message += LangHelper.T("5182#Fehlermeldung") + ": " + error.ErrorString + "\r\n";
        var innerMessage = error.GetInnerException();
        if (innerMessage != error.ErrorString && !string.IsNullOrEmpty(innerMessage))
          message += LangHelper.T("5787#Interne Fehlermeldung") + ": " + error.GetInnerException() + "\r\n";
      }
      return message;
    }


    /// <summary>
    /// Returns a new SysError with the fixed text "System Error" and no link to the given
    /// environment.
    /// </summary>
    public SysError CreateSysError(IAppContext env)
    {
      return new SysError(null, 0, "System Error");
    }


    /// <summary>
    /// Only the first entry is read; a null or empty list gives 0.
    /// </summary>
    public int GetFirstErrorNumber(IAppContext env, IList<SysError> sysErrors)
    {
      if (sysErrors != null && sysErrors.Any())
        return sysErrors[0].ErrorNumber;

      return 0;
    }

    /// <summary>
    /// True only if some entry has a nonzero number, so a list whose entries all have number 0
    /// counts as having no error.
    /// </summary>
    public bool HasErrorEx(IAppContext env, IList<SysError> sysErrors)
    {
      if (sysErrors == null)
        return false;

      return sysErrors.Any(se => se.ErrorNumber != 0);
    }

    /// <summary>
    /// Returns a leading CRLF followed by each error string and a CRLF. Distinct removes duplicates
    /// only as SysError's own equality defines them. A null or empty list gives an empty string.
    /// </summary>
    public string ErrorDescriptionEx(IAppContext env, IList<SysError> errors)
    {
      if (errors == null)
      {
        DebugLog.Log(env, LogCategories.Debug, nameof(ErrorDescriptionEx), LangHelper.T("3691#Die reingereichte Fehlerliste ist null"));
        return string.Empty;
      }

      string message = string.Empty;

      if (errors.Count > 0)
      {
        message += "\r\n";
        message = errors.Distinct().Aggregate(message, (current, se) => current + (se.ErrorString + "\r\n"));
      }

      return message;
    }


    /// <summary>
    /// Exact number match; a null list gives false.
    /// </summary>
    public bool ListContainsErrorNumber(IAppContext env, int messageNumber, IList<SysError> errors)
    {
      if (errors == null)
        return false;

      return errors.Any(e => e.ErrorNumber == messageNumber);
    }


    public int ErrorNumberFromSysError(IAppContext env, SysError error)
    {
      if (error != null)
        return error.ErrorNumber;
      return 0;
    }

    public string ErrorTextFromSysError(IAppContext env, SysError error)
    {
      // Whitespace, CR, LF and tab are trimmed from both ends of Message.
      if (error != null)
        return error.Message.Trim(' ', '\r', '\n', '\t');
     return "";
    }

    #endregion

    /// <summary>
    /// Reads the current change range, its data options (an empty dictionary if there is no range),
    /// the data context and the session. A session that disallows saving is only logged. A client
    /// or server change range is then built, depending on CallableFactory.IsClient. Any exception
    /// is logged and null is returned, so callers must handle null.
    /// </summary>
    private SaveContextBeginData SaveContextBegin(IAppContext env, LockPriority lockPriority = LockPriority.Normal)
    {
      try
      {
        var origChangeRange = StateTableAccess.ChangeRangeFromEnv(env);
        var origDataOptions = origChangeRange == null ? new Dictionary<GlobalKey, Dictionary<string, object>>() : origChangeRange.DataOptions;
        var dataCtx = env.Find<IDataContext>(RuleArgNames.DataContext);

        var loginSession = env.Find<IApiSession>(RuleArgNames.Session);
        if (loginSession != null && !loginSession.AllowSave)
          DebugLog.Log(env, LogCategories.Debug, nameof(SaveContext), "error: session does not allow saving");

        ChangeRangeAdapter changeRange;
        if (CallableFactory.IsClient)
          changeRange = new ClientChangeRange(dataCtx, loginSession, lockPriority);
        else
          changeRange = new ServerChangeRange(dataCtx, loginSession, lockPriority, true);
        // This push runs before env.Set below, so the range pushed is the one that was active
        // before this call.
        ChangeRangeAdapter.PushChangeRange(env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter);

        if (origChangeRange != null)
        {
          // Only while the original range is committing does the new one inherit its committing
          // flag, locks, field change history, old DB values and series-update exclusions, and get
          // marked as being in a save context.
          if (origChangeRange.IsInCommitting)
          {
            // here we are inside a commit, so forward some properties.
            changeRange.IsInCommitting = origChangeRange.IsInCommitting;
            changeRange.IsInSaveContext = true;
            CallableFactory.Call<IChangeRangeApi>().InternalTransferLocks(origChangeRange.InstanceId, changeRange.InstanceId);
            changeRange.TransferFieldChangeHistory(origChangeRange.FieldChangeHistory);
            changeRange.TransferDbValues(origChangeRange.DbOldValues);
            changeRange.TransferPreventSeriesUpdate(origChangeRange.PreventSeriesUpdateSingles);
          }
        }

        env.Set(RuleArgNames.ChangeRange, changeRange);
        // The new range takes the original's data options only after it has become the
        // environment's change range.
        changeRange.SetOptions(origDataOptions);

        return new SaveContextBeginData(changeRange, origChangeRange, origDataOptions);
      }
      catch (Exception ex)
      {
        LogWrapper.LogException(ex, "error during SaveContextBegin", LogCategories.Error, true);
        return null;
      }
    }
  }
}
