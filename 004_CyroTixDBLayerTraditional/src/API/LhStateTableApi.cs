namespace CyroTix.DBLayer.Traditional.API
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalroNor.Context;
    using CyroTix.DBLayer.Traditional.Utils;
    using CyroTix.DefLib.Access.Db;
    using CyroTix.Framework.Logging;
    using CyroTix.Framework.Session;
    using CyroTix.MultiLang;
    using CyroTix.Process.Lib.Util;
    using CyroTix.Server.DbLayer.Api.Lib;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
    using CyroTix.Server.DbLayer.Api.Lib.Util;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Server.VfmApi.Lib.Client;
    using CyroTix.Toolkit.Consts;
    using CyroTix.Toolkit.DB;
    using CyroTix.Toolkit.Util.Performance;
    using NodaTime;
    using NodaTime.TimeZones;

    /// <summary>
    /// beinhaltet Bricks mit StateTables als Parameter, wenn sie mit "LhStateTableApi." prefix per Api-Kofu angesprochen werden
    /// </summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        public const string Basics             = "Basics";
        public const string BasicsDataBase     = "Basics.DataBase";
        private const string DoubleOpeningCurlyBraceReplacement = "_GESCHWEIFTES_GEKLAMMER_AUF_";
        private const string DoubleClosingCurlyBraceReplacement = "_GESCHWEIFTES_GEKLAMMERE_ZU_";

        public const string BasicsErrorHandling        =  "Basics.ErrorHandling";
        /// <summary>
        /// pseudo singleton
        /// </summary>
        public static readonly LhStateTableApi Instance = new LhStateTableApi();

        /// <summary>
        /// Prüft, ob der Datensatz im aktuellen SaveContext gesperrt werden kann.
        /// </summary>
        public bool IsRecordLockable(IAppContext env, IRecord rec)
        {
            // The change range is only present while a save is running; outside that the record
            // counts as not lockable.
            IChangeRange cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            if (cr == null)
            {
                DebugLog.Log(env, LogCategories.None, "IsRecordLockable", "CanRecordBeLocked can only be used within a SaveContext" );
                return false;
            }

            return CallableFactory.Call<IChangeRangeApi>().InternalIsRecordLockable(cr.InstanceId, rec.Key);
        }

        public bool SetDataRuleOption(IAppContext env, string key, object value, IRecord record)
        {
            try
            {

                //Immer die Option am ursprünglichen Datensatz ablegen, damit der GDC-Brick mit einer Referenz-Instanz
                //den Vorgang nachvollziehen kann
                
                ChangeRangeAdapter cr = StateTableAccess.ChangeRangeFromEnv(env);
                // Without a change range an empty throwaway dictionary is used, so nothing written
                // to it outlives this call.
                Dictionary<GlobalKey, Dictionary<string, object>> deps = cr == null ? new Dictionary<GlobalKey, Dictionary<string, object>>() : cr.DataOptions;

                int? fromFId = env.Find(RuleArgNames.FieldId, out bool fIdFound) as int?;

                // A missing field id argument, or one that is not an int, falls back to -1, so
                // options set outside a field context all share the "-1#" prefix.
                if ( ! fromFId.HasValue || ! fIdFound)
                {
                    fromFId = -1;
                }

                cr.SetOption(fromFId.Value, key, value, record);

                // Only reached when the change range returned no option map; the option has
                // already been set on the change range above.
                if (deps == null)
                {
                    return true;
                }

                // A record-less option is stored under GlobalKey(0, Guid.Empty), which
                // GetDataRuleOption also searches as a fallback for any record.
                GlobalKey depsKey = record != null ? new GlobalKey(record) : new GlobalKey(0,Guid.Empty); // special case to write with field parameter but without record instance for JavaArrayVariables.
                
                Dictionary<string, object> storage;
                if (!deps.TryGetValue(depsKey, out storage))
                {
                    storage = new Dictionary<string, object>();
                    deps.Add(depsKey, storage);
                }

                // The stored key is "<fieldId>#<key>", so the same option name set from different
                // fields is kept apart; -1 marks a call made outside any field.
                key = fromFId.Value + "#" + key; 
                
                // Remove then Add makes a repeated call overwrite the earlier value instead of
                // throwing on a duplicate key.
                if (storage.ContainsKey(key))
                {
                    storage.Remove(key);
                }
                    
                storage.Add(key, value);
                
                return true;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex,
                    "SetDataRuleOption", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            return false;
        }
        /// <summary>
        /// joint 2 records lists together. Remove duplicates in resulting list.
        /// </summary>
        public IList<IRecord> JoinRecordLists(IAppContext env, params IList<IRecord> [] lists)
        {
            try
            {
                List<IRecord> resList = new List<IRecord>();

                // Each step concatenates and removes duplicates, so a record that occurs in
                // several lists appears once, at its first position; a null list throws and ends
                // in the catch, which returns null.
                resList = lists.Aggregate(resList, (current, lst) =>
                    current.Concat(lst).Distinct().ToList());

                return resList;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "JoinRecordLists", 
                    LangHelper.T("3626#Mindestens ein reingereichter Datensatz ist null"));
            }

            // Callers get null rather than a partial list when any input list is null.
            return null;
        }

        /// <summary>
        /// Wenn es ein StateTableReader ist, wird der Satz neu vom Server geholt.
        /// </summary>
        public bool RefreshRecord(IAppContext env, IRecord record)
        {
             if (record == null)
            {
                DebugLog.Log(env, LogCategories.Info, "RefreshRecord",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            // A record that is not a StateTableReader is passed on as null; the method still
            // reports true.
            StateTableAccess.Refresh(env, record as StateTableReader);
             return true;
         }

        public object GetDataRuleOption(IAppContext env, string key, IRecord record)
        {
            using (new AppWatch(AppCounter.DataOptionsGetTime, AppCounter.DataOptionsGetCounter))
            {
                //Immer die Option am ursprünglichen Datensatz ablegen, damit der GDC-Brick mit einer Referenz-Instanz
                //den Vorgang nachvollziehen kann
                ChangeRangeAdapter cr = StateTableAccess.ChangeRangeFromEnv(env);
                // Without a change range the lookup runs on an empty dictionary and always ends in
                // the not-found log and null.
                Dictionary<GlobalKey, Dictionary<string, object>> deps = cr == null ? new Dictionary<GlobalKey, Dictionary<string, object>>() : cr.DataOptions;

                GlobalKey depsKey = record != null ? new GlobalKey(record) : new GlobalKey(0, Guid.Empty); // special case to read with field parameter but without record instance for JavaArrayVariables.

                int? fromFId = env.Find(RuleArgNames.FieldId, out bool fIdFound) as int?;

                // Same fallback as in SetDataRuleOption; both methods must agree on -1 for the
                // keys to match.
                if ( ! fromFId.HasValue || ! fIdFound)
                {
                    fromFId = -1;
                }

                // The key must be built exactly as in SetDataRuleOption, with the same field id
                // and "#" separator, or stored values are never found.
                key = fromFId.Value + "#" + key;

                if (deps.TryGetValue(depsKey, out var storage) && storage.TryGetValue(key, out var val))
                {
                    return val;
                }

                // If the option is not on this record, the shared record-less entry under
                // GlobalKey(0, Guid.Empty) is tried next, but only when a real record key was
                // asked for, so an empty key is not searched twice.
                if (depsKey.UniqueId != Guid.Empty && deps.TryGetValue(new GlobalKey(0, Guid.Empty), out storage) && storage.TryGetValue(key, out val))
                {
                    return val;
                }

                DebugLog.Log(env, LogCategories.Info, "GetDataRuleOption", LangHelper.T("3627#Der Schlüssel wurde nicht gefunden"));

                return null;
            }
        }

        public object ExecuteRuleOnServerAndPassSaveContext(IAppContext env, string ruleName, params KeyValuePair<string, object>[] arguments)
        {
            // This scripting host has no server call path; the rule is not executed and null is
            // returned.
            Framework.Logging.LogWrapper.Write("not supported on mobile", LogCategories.None);
            return null;
        }

        /// <summary>
        /// Host-specific values such as directories, environment, machine and user names are not
        /// available here and are always null.
        /// </summary>
        public string GetExecutionDirectory(IAppContext env)
        {
            return null;
        }

        public string GetEnvironmentVariable(IAppContext env, string name)
        {
            return null;
        }

        public string GetPcName(IAppContext env)
        {
            return null;
        }

        public string GetPcUserName(IAppContext env)
        {
            return null;
        }

        public string GetUserName(IAppContext env)
        {
            return SecurityToken.FromThread().UserId;
        }

        public System.DateTime GetCurrentDate(IAppContext env)
        {
            var zone = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
            // The user's time zone id is looked up in the TZDB source; the current instant is
            // shown in that zone and the time part dropped, so the date is the user's local date,
            // not the server's.
            return SystemClock.Instance.GetCurrentInstant().InZone(zone).LocalDateTime.ToDateTimeUnspecified().Date;
        }

        public CyroTix.Toolkit.DB.Intervall GetCurrentDateTime(IAppContext env)
        {
            var zone = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
            var date = SystemClock.Instance.GetCurrentInstant().InZone(zone).LocalDateTime.ToDateTimeUnspecified();
            // Only the time of day of the user's local time is returned, wrapped in an Intervall.
            return new Intervall(date.TimeOfDay);
        }

        public DateTime GetCurrentDateTime1(IAppContext env)
        {
            var zone = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
            // The result has DateTimeKind.Unspecified because it is a local wall-clock time in the
            // user's zone, not UTC.
            return SystemClock.Instance.GetCurrentInstant().InZone(zone).LocalDateTime.ToDateTimeUnspecified();
        }

        public string GetTempFileName(IAppContext env)
        {
            return null;
        }

        /// * Diese Methode liefert das zweistellige Symbol der Sprache,
        /// * welche der Oberfläche zugrunde liegt, z.B. "de".
        public string CurrentUiCulture(IAppContext env)
        {
            return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// * Diese Methode liefert ein Symbol, welches die Sprache wiedergibt,
        /// * welche der Benutzer für Währungsbeträge, Zahlen und Datum wählte, z.B. "fr".
        public string CurrentUserLocale(IAppContext env)
        {
            return SecurityToken.FromThread().TwoLetterIsoName;
        }

        /// * Diese Methode liefert die Nummer der Währung, welche zur Laufzeit aktiv ist.
        public int CurrentUserCurrency(IAppContext env)
        {
            return (int)SecurityToken.FromThread().ActiveCurrency;
        }

        /// Liefert eine Liste aller Mandanten, die der Benutzer sehen kann.
public IList<int> GetMandators(IAppContext env, string userId)
{ if (string.IsNullOrEmpty(userId))
{userId = SecurityToken.FromThread().UserId;}
            // Still empty after the fallback to the current thread user: an empty list is returned
            // instead of asking the rights service.
            if (string.IsNullOrEmpty(userId))
            {
                DebugLog.Log(env, LogCategories.Info, "GetMandators",
                    LangHelper.T("3628#Der Benutzer konnte nicht ausgelesen werden"));
                return new List<int>();
            }
            try
            {
                var allowedMandators =CallableFactory.Call<ZalneVio.Common.RightContext.IRightsApiExtended>().GetMandatorListOfUser(userId, (Guid?)null);
                // Tenants are matched to the allowed list by ClientName and sorted by name; the
                // values returned are the ClientId values of the tenants, as in GetAllMandators.
                return MandantHelper.GetAllMandants().OrderBy(m => m.ClientName).Where(m=>allowedMandators.Contains(m.ClientName)).Select(m=>m.ClientId).ToList();
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex,
                    "GetMandators", LangHelper.T("3582#Beim Lesen der Mandanten ist ein Fehler aufgetreten"));
            }
            return new List<int>();

        }

        /// * Liefert den Mandanten, mit dem der Benutzer aktuell angemeldet ist.
        public int GetCurrentMandatorId(IAppContext env)
        {
            return SecurityToken.FromThread().MandantId;
        }

        /// Liefert den Mandantennamen.
        public string GetMandatorName(IAppContext env, int? mandatorId)
        {
            // -1 stands for the tenant the user is logged in with; any other negative value is
            // treated as no id.
            if (mandatorId != null && mandatorId.Value == -1)
            {
                mandatorId = SecurityToken.FromThread().MandantId;
            }
            if (mandatorId == null || mandatorId < 0)
            {
                DebugLog.Log(env, LogCategories.Info, "GetMandatorName",
                    LangHelper.T("3629#Es wurde keine Id eingegeben"));
                return "";
            }
            try
            {
                // An unknown id yields an empty string, the same as an invalid id or an error.
                ClientContext mandator =  MandantHelper.GetAllMandants().FirstOrDefault(m=>m.ClientId== mandatorId.Value);
                if (mandator != null)
                {
                    return mandator.ClientName;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex,
                    "GetMandators", LangHelper.T("3582#Beim Lesen der Mandanten ist ein Fehler aufgetreten"));
            }
            return "";
        }


        public string CurrentCulture(IAppContext env)
        {
            return System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }

        /// <summary>
        /// Liefert alle Mandanten ungefiltert (ohne Leserechtsprüfung).
        /// </summary>
        /// <param name="env"></param>
        public IList<int> GetAllMandators(IAppContext env)
        {
            try
            {
                // Unlike GetMandators this returns ClientId values sorted by number, with no
                // rights check.
                return MandantHelper.GetAllMandants().Select(m => m.ClientId).OrderBy(m => m).ToList();
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex,
                    "GetAllMandators", LangHelper.T("3582#Beim Lesen der Mandanten ist ein Fehler aufgetreten"));
                return new List<int>();
            }
        }

        public FIdPair MakeFIdPair(IAppContext env, int fId1, int fId2)
        {
            return new FIdPair(fId1, fId2);
        }

        public IList<FIdPair> MakeFIdPairList(IAppContext env, params FIdPair[] fIdPairs)
        {
            return fIdPairs.ToList();
        }

        /// <summary>
        /// For the specified table, this method returns with each FId as instance of the onother one.
        /// Can be used for copying fields and data.
        /// Virtual fields are excluded.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Id of the table</param>
        /// <param name="excludedFIds">fiels that will be excluded. always exclude fior example: 4099</param>
        /// <returns></returns>
        public IList<FIdPair> GetFIdPairsFromTable(IAppContext env, int defno, params int[] excludedFIds)
        {
            // The table definition is used without a null check, so an unknown defno fails here
            // with no catch.
            DefDb table = DefUtils.DefDb(defno);

            List<FIdPair> res = new List<FIdPair>();

            foreach (Field f in table.Fields)
            {
                // Virtual fields and every excluded id are skipped; each remaining field is paired
                // with itself, so copying keeps the same field id on both sides.
                if (!f.IsVirtual && !excludedFIds.Contains(f.FId))
                {
                    res.Add(new FIdPair(f.FId, f.FId));
                }
            }

            return res;
        }

        public IList<FIdPair> GetFIdPairsFromCheckedFields(IAppContext env, IRecord record)
        {
            DebugLog.Log(env, LogCategories.Info, "GetFIdPairsFromCheckedFields", "Bricks not more in use.");
            return new List<FIdPair>();
        }

        public bool HasRecordCheckedField(IAppContext env, IRecord record)
        {
            DebugLog.Log(env, LogCategories.Info, "HasRecordCheckedField", "Bricks not more in use.");
            return false;
        }

        public bool IsRecordTemplate(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Info, "IsRecordTemplate",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            // Only a StateTableTemplate instance counts as a template.
            return record is StateTableTemplate;
        }
        /*
       * <summary>
       * Returns the OTrans records assigned to a given StateTableTransReader,
       * optionally restricted to the given table.
       * </summary>
       * <param loc="env">doc.Params.env</param>
       * <param loc="defno">ID of the to be read table. If null, all tables are returned.</param>
       * <param loc="record">The record to subquery of.</param>
       */
        public IList<IRecord> GetOTransRecordSet(IAppContext env, int? defno, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Info, "GetOTransRecordSet",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return new List<IRecord>();
            }

            StateTableTransReader srt = record as StateTableTransReader;
            // Records that are not transaction readers have no linked records and yield an empty
            // list instead of an error.
            if (srt == null )
            {
                return new List<IRecord>();
            }

            IApiSession session = env.Find<IApiSession>(RuleArgNames.Session);
            ChangeRangeAdapter cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // For each assigned UTrans record under the current user's restrictions, its OTrans
            // record is read; the query is deferred and runs when the list is built below.
            IEnumerable<StateTableTransReader> outPuts = srt.AssignedUTrans(cr, session,
                CyroTix.Toolkit.Session.RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())).Select(u => u.GetOTrans(cr, session));

            if (defno == null)
            {
                return outPuts.Cast<IRecord>().ToList();
            }

            // With a defno only the OTrans records whose key belongs to that table are kept.
            return new List<IRecord>(outPuts.Where(x => x.Key.DefDbTableNo == defno.Value));
        }
    }
}
