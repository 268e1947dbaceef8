using ZalroNor.Context;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.SVO.Structures;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Framework.Session;
using CyroTix.Framework.Logging;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.PublicRuleObjects.Attribute;
using ZalroNor.APIDefinition.Attribute;
using CyroTix.Toolkit.Consts;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Purpose: Api-Definition for state table
    /// </summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Prueft, ob Datensatz in der Datenbank existiert und zum gueltigen changerange gehört. Trans/Log Datensätze werden nicht geprüft. (IApiSession)
        /// </summary>
        /// <param name="record">the record</param>
        /// <returns></returns>
        public bool IsCreated(IAppContext env, IRecord record)
        {
            // A null record is logged as an exception and answered with false, never thrown.
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Exception, "IsRecordCreated", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            // Template records always count as created and skip the commit and change-range
            // lookups.
            if (record is StateTableTemplate)
                return true;

            // The created-in-current-commit list is optional in the context. When it is absent,
            // only the change range is asked.
            List<Guid> newCreatedRecords = env.Find<List<Guid>>(RuleArgNames.CreatedRecordInCurrentCommit);
            ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
            if (null != newCreatedRecords)
            {
                // Field 999 of the record's own table is read as the record's Guid. Only when that
                // value is present and listed in the current commit's created set does this
                // shortcut return true. Otherwise the change range decides.
                var uuid = record.ValueType<Guid>(changeRange, DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.UniqueId), apiSession);
                if (uuid.HasValue && newCreatedRecords.Contains(uuid.Value))
                    return true;
            }

            // A missing change range, or one that is not a ChangeRangeAdapter, makes the record
            // count as not created.
            return null != changeRange && changeRange.IsRecordCreated(record);
        }

        /// <summary>
        /// Prueft, ob das gefundene LhStateTableTemplate und der reingereichte LhStateTableTemplate gleich sind.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="record1">The first record</param>
        /// <param name="record2">The second record</param>
        /// <returns></returns>
        public bool IsRecordEqual(IAppContext env, IRecord record1, IRecord record2)
        {
            // Two nulls count as equal, and exactly one null counts as unequal. Otherwise equality
            // is left to the record's own Equals.
            if (null == record1 && null == record2)
                return true;

            if (null == record1 || null == record2)
                return false;

            return record1.Equals(record2);
        }

        /// <summary>
        /// This collects the rule definition name of the context and of every add-on, depth first.
        /// Each add-on's name is added twice, once here and once again by the recursive call on
        /// that add-on. Missing names are added as null entries.
        /// </summary>
        private static void RecurseFindRuleName(IAppContext context, List<string> ruleList)
        {
            ruleList.Add(context.Find<string>(RuleArgNames.RuleName));

            foreach (var addOn in context.AddOns)
            {
                ruleList.Add(addOn.Find<string>(RuleArgNames.RuleName));
                RecurseFindRuleName(addOn, ruleList);
            }
        }

        /// <summary>
        /// Prueft, ob Datensatz innerhalb des Save-Rules erstellt wurde. Schaut auch nach, ob der Datensatz neu ist. (IChangeRange)
        /// </summary>
        /// <param name="record">the record</param>
        /// <returns></returns>
        public bool WasCreated(IAppContext env, IRecord record)
        {
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Exception, "IsRecordCreatedInSaveProcess", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            // As in IsCreated, templates always count as created here.
            if (record is StateTableTemplate)
                return true;

            ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var apiSession = env.Find<IApiSession>(RuleArgNames.Session);

            List<Guid> newCreatedRecords = env.Find<List<Guid>>(RuleArgNames.CreatedRecordInCurrentCommit);
            if (null != newCreatedRecords)
            {
                var uuid = record.ValueType<Guid>(changeRange, DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.UniqueId), apiSession);
                if (uuid.HasValue && newCreatedRecords.Contains(uuid.Value))
                    return true;
            }

            // This differs from IsCreated only in the final check. It asks WasRecordCreated with
            // the API session instead of IsRecordCreated.
            return null != changeRange && changeRange.WasRecordCreated(record, apiSession);
        }

        /// <summary>
        /// Prueft, ob Datensatz in der Datenbank als geloescht markiert ist. (IChangeRange)
        /// </summary>
        /// <param name="record">the record</param>
        /// <returns></returns>
        public bool IsDeleted(IAppContext env, IRecord record)
        {
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Exception, "IsRecordDeleted", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

            // Without a ChangeRangeAdapter in the context, a record is never reported as deleted.
            return null != changeRange && changeRange.IsRecordDeleted(record, env.Find<IApiSession>(RuleArgNames.Session));
        }

        /// <summary>
        /// Prueft, ob der reingereichte Wert nicht null ist.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="record">the record</param>
        /// <returns></returns>
        public bool IsRecordExisting(IAppContext env, IRecord record) => null != record;

        /// <summary>
        /// Prueft, ob der Datensatz in der Datenbank zum gueltigen changerange gehört und liest in einer CheckRule beim reinigen der Daten NICHT gelöschte Datensätze. (IApiSession + gueltiger Restriction)
        /// </summary>
        /// <param name="record">the record</param>
        /// <returns></returns>
        public bool CheckRecord(IAppContext env, IRecord record)
        {
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Exception, "CheckRecord", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            IApiSession apiSession = env.Find<IApiSession>(RuleArgNames.Session);

            // Restriction options come from the security token of the current thread, not from the
            // passed context. The call must therefore run on the thread that carries the caller's
            // token.
            RestrictionSet unionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // A record that is not a StateTableReader is passed on as null by the "as" cast. A
            // missing change range gives false.
            return env.Find<IChangeRange>(RuleArgNames.ChangeRange)
                ?.Check(apiSession, record as StateTableReader, true, unionSet, false, true) ?? false;
        }

        /// <summary>
        /// Prueft, ob der gegebene Wert im Open-State-Array ist.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="value">Der gegebene Wert</param>
        /// <param name="defNo">Siehe LhHostFuncApi - DefaultContextSourceAttribute</param>
        /// <param name="locale">Siehe LhHostFuncApi - ArgInfoAttribute</param>
        /// <returns></returns>
        public bool IsOpen(IAppContext env, string value, int defNo, string locale)
        {
            try
            {
                // The table number is passed as its decimal string, so the term lookup is keyed
                // per table. With the default of -1 the key becomes "-1".
                string tableName = defNo.ToString();

                return SvoAccessManager.Instance(null)[0].TermEntry(
                    "TermsDefinitions.Trans#0.Open", LangHelper.FromString(locale), tableName, null).AllValues?
                    .Contains(value, StringComparer.CurrentCultureIgnoreCase) == true;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "IsOpen",
                    LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }

            return false;
        }

        /// <summary>
        /// Prueft, ob der gegebene Wert im Done-State-Array ist.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="value">Der gegebene Wert</param>
        /// <param name="defNo">Siehe LhHostFuncApi - DefaultContextSourceAttribute</param>
        /// <param name="locale">Siehe LhHostFuncApi - ArgInfoAttribute</param>
        /// <returns></returns>
        public bool IsDone(IAppContext env, string value, int defNo, string locale)
        {
            try
            {
                string tableName = defNo.ToString();

                // The same lookup as IsOpen, against the Done term. Any exception is logged and
                // the method answers false.
                return SvoAccessManager.Instance(null)[0].TermEntry(
                    "TermsDefinitions.Trans#0.Done", LangHelper.FromString(locale), tableName, null).AllValues?
                    .Contains(value, StringComparer.CurrentCultureIgnoreCase) == true;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "IsDone",
                    LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }

            return false;
        }

        /// <summary>
        /// Prueft, ob der gegebene Wert im Invoiced-State-Array ist.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="value">Der gegebene Wert</param>
        /// <param name="defNo">Siehe LhHostFuncApi - DefaultContextSourceAttribute</param>
        /// <param name="locale">Siehe LhHostFuncApi - ArgInfoAttribute</param>
        /// <returns></returns>
        public bool IsInvoiced(IAppContext env, string value,
            [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defNo,
            [ArgInfo("locale", "locale setting", "Spracheinstellung",
                "LhStateTableApi_CurrentUserLocale",
                IsOptional = true)] string locale)
        {
            try
            {
                string tableName = defNo.ToString();

                // Here defNo defaults to the table number found in the context, or -1 if none is
                // set. The locale is an optional argument.
                return SvoAccessManager.Instance(null)[0].TermEntry(
                    "TermsDefinitions.Trans#0.Invoiced", LangHelper.FromString(locale), tableName, null).AllValues?
                    .Contains(value, StringComparer.CurrentCultureIgnoreCase) == true;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "IsInvoiced",
                    LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }

            return false;
        }

        /// <summary>
        /// Prueft, ob der gegebene Wert im Canceled-State-Array ist.
        /// </summary>
        /// <param name="env">the app context</param>
        /// <param name="value">Der gegebene Wert</param>
        /// <param name="defNo">Siehe LhHostFuncApi - DefaultContextSourceAttribute</param>
        /// <param name="locale">Siehe LhHostFuncApi - ArgInfoAttribute</param>
        /// <returns></returns>
        public bool IsCanceled(IAppContext env, string value,
            [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defNo,
            [ArgInfo("locale", "locale setting", "Spracheinstellung",
                "LhStateTableApi_CurrentUserLocale",
                IsOptional = true)] string locale)
        {
            try
            {
                string tableName = defNo.ToString();

                return SvoAccessManager.Instance(null)[0].TermEntry(
                    "TermsDefinitions.Trans#0.Canceled", LangHelper.FromString(locale), tableName, null).AllValues?
                    .Contains(value, StringComparer.CurrentCultureIgnoreCase) == true;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "IsCanceled",
                    LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }

            return false;
        }

        /// <summary>
        /// Records are matched by key comparison only, not by Equals, so two different record
        /// objects with the same key match. A null set or a null record gives false.
        /// </summary>
        public bool IsRecordInRecordSet(IAppContext env, IList<IRecord> recordSet, IRecord record)
        {
            if (null == recordSet || null == record)
                return false;

            // A null element in the set would throw here, since its Key is read without a check.
            return recordSet.Any(str => str.Key.CompareTo(record.Key) == 0);
        }
    }
}
