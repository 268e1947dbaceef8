/*
 * Works on state-table records in four ways. It maps a record to its Trans form, walks backwards
 * through a record's predecessor chain under caller-supplied conditions, deletes records and
 * predecessor/successor links, and compares two field values described by DefDb numbers and field
 * ids. Each method takes an IAppContext, from which the change range and API session are read.
 * Wherever restriction options are passed on, they come from the security token of the current
 * thread. Calls to IRecordApi go through CallableFactory, with CallableFactory.IsClient passed
 * along. Null records, unknown DefDbs and missing fields are logged through DebugLog and answered
 * with null, an empty list or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ZalroNor.Util;
using ZalroNor.Context;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Consts;
using CyroTix.Server.VfmApi;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.DefLib.Access.Db;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.Process.Lib.Util;
using CyroTix.Process.Lib.Util.Logging;
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.DbLayer.Api.Lib.Cache;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// API für die LhStateTable
    /// </summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        #region (IStateTable)


        /// <summary>
        /// Methode zum Ermitteln des Trans-Datensatzes zu einem StateTable-Datensatz.
        /// </summary>
        public IRecord GetTransForUTrans(IAppContext env, IRecord record)
        {
            // A null record is logged and answered with null rather than an exception, so callers
            // must check the result.
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Error, "GetTransForUTrans", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return null;
            }
            // The safe cast sends any IRecord that is not a StateTableReader to a logged error
            // naming its runtime type, instead of raising an InvalidCastException.
            StateTableReader str = record as StateTableReader;
            if (null == str)
            {
                DebugLog.Log(env, LogCategories.Error, "GetTransForUTrans", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt") + ": " + record.GetType());
                return null;
            }

            // A Trans record is already in the wanted form and is returned as the same instance.
            if (str.Type == CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum.StateTableType.Trans)
                return str;
            // A UTrans record is converted by AsTrans, with both leading arguments null and the
            // restriction options taken from the current thread's security token.
            if (str.Type == CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum.StateTableType.UTrans)
                return ((StateTableUTransReader)str).AsTrans(null, null, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

            // Any other state-table type is logged with its type value and yields null.
            DebugLog.Log(env, LogCategories.Error, "GetTransForUTrans", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt") + ": " + str.Type);
            return null;
        }

        /// <summary>
        /// Walks backwards from record through its predecessors, collecting, nearest first, each
        /// one that passes both filters and stopping at the first that fails. precedingRecs and
        /// succeedingRecs arrive as object and are only used if they are Func&lt;IRecord,
        /// object&gt;; the first is required and the second optional. Example: for a chain A, B, C
        /// with C passed in, a preceding filter true for B and false for A, and no successor
        /// filter, B is added, the walk moves to B, A fails, and the result is [B].
        /// </summary>
        public IList<IRecord> Predecessors(IAppContext env, IRecord record, object precedingRecs, object succeedingRecs)
        {
            // The list is returned on every early exit, so bad input gives an empty list, not
            // null.
            List<IRecord> result = new List<IRecord>();
            if (null == record)
            {
                DebugLog.Log(env, LogCategories.Error, "GetPredecessors", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return result;
            }

            // A value of another delegate type becomes null here. For the preceding filter that
            // ends the call with an empty list; for the successor filter it switches the follower
            // check off.
            Func<IRecord, object> expF = precedingRecs as Func<IRecord, object>;
            Func<IRecord, object> succFunc = succeedingRecs as Func<IRecord, object>;
            if (null == expF)
            {
                DebugLog.Log(env, LogCategories.Error, "GetPredecessors", LangHelper.T("3687#Die reingereichte Expression ist null"));
                return result;
            }

            // Unlike the null and filter checks above, the type is not tested here: a record that
            // is not a StateTableReader throws InvalidCastException at this cast.
            StateTableReader str = (StateTableReader)record;
            while (true)
            {
                // Each round asks IRecordApi for the predecessor of the current record, using the
                // change range from env, the session stored under RuleArgNames.Session and the
                // thread's restriction options.
                StateTableReader t = CallableFactory.Call<IRecordApi>().GetPredecessor(str.Key.UniqueId, str.Key.DefDbTableNo, StateTableAccess.ChangeRangeFromEnv(env)
                        ,
                                    default(int?),
                                    CallableFactory.IsClient,
                                    env.Find<IApiSession>(RuleArgNames.Session),
                                    RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())
                                   );
                // The walk ends when there is no predecessor, or when the returned key equals the
                // current one, which keeps a record that names itself from looping forever.
                if (t == null || str.Key == t.Key)
                    break;
                // The preceding filter's result goes through Helper.ReturnToBool, so a script may
                // return any value that helper turns into a bool.
                bool cond = Helper.ReturnToBool(expF(t));
                bool next = false;
                if (cond)
                {
                    // Without a successor filter, a predecessor that meets the preceding filter is
                    // taken at once.
                    if (succFunc == null)
                    {
                        result.Add(t);
                        next = true;
                    }
                    else
                    {
                        // With a successor filter, all followers of the candidate t are loaded
                        // with the same change range, session and restrictions, so that its other
                        // successors can be checked.
                        var follower = CallableFactory.Call<IRecordApi>().GetFollowers(
                        t.Key.UniqueId,
                        t.Key.DefDbTableNo,
                        StateTableAccess.ChangeRangeFromEnv(env),
                        default(int?),
                        CallableFactory.IsClient,
                        env.Find<IApiSession>(RuleArgNames.Session),
                        RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()),
                        null);

                        // The candidate is taken only if every follower, except the current record
                        // and those already collected, passes the successor filter. If no follower
                        // remains, All returns true and the candidate is taken.
                        if (
                            follower.Where(s => s != str)
                            .Where(s => !result.Contains(s))
                            .Select(s => succFunc(s))
                            .All(_ => Helper.ReturnToBool(_))
                            )
                        {
                            result.Add(t);
                            next = true;
                        }
                    }
                }
                // A candidate that failed either filter ends the walk, so predecessors beyond it
                // are never visited.
                if (!next)
                    break;
                // The accepted predecessor becomes the current record for the next round.
                str = t;
            }
            return result;
        }

        public IRecord PlaceHolderPredecessor(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderRecord1(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderRecord2(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderSuccessor(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// Deletes a state-table record and reports true once StateTableAccess.Delete returns.
        /// Null, or a record of another type, is logged and gives false without calling Delete.
        /// </summary>
        public bool DeleteRecord(IAppContext env, IRecord record)
        {
            if (null == record || !(record is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Error, "DeleteRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return false;
            }

            StateTableAccess.Delete(env, record as StateTableReader);
            return true;
        }

        /// <summary>
        /// Loeschen des 3K Verknuepfte (Vorgaenger bzw. Nachfolger)
        /// </summary>
        /// <param name="env">EnvHandle</param>
        /// <param name="predecessorGuid">Vorgaenger Guid</param>
        /// <param name="predecessorDefno">Vorgaenger DefNo</param>
        /// <param name="successorGuid">Nachfolger Guid</param>
        /// <param name="successorDefno">Nachfolger DefNo</param>
        /// <returns>true wenn der Verknuepfte geloescht wurde.</returns>
        public bool DeleteLinkingRecord(IAppContext env, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno)
        {
            // The change range is read with a safe cast, so a change range that is not a
            // ChangeRangeAdapter is passed on as null.
            ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            IApiSession session = env.Find<IApiSession>(RuleArgNames.Session);
            RestrictionSet restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // The link is identified by the guid and DefDb number of both ends, and the result of
            // StateTableAccess.DeleteLink is returned unchanged.
            return StateTableAccess.DeleteLink(changeRange, session, restrictions,
                predecessorGuid, predecessorDefno, successorGuid, successorDefno);
        }

        /// <summary>
        /// Vergleich zweier Feldinhalte
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="value1">Inhalt Wert 1</param>
        /// <param name="fId1">FId Wert 1</param>
        /// <param name="defno1">DefNo Wert 1</param>
        /// <param name="value2">Inhalt Wert 2</param>
        /// <param name="fId2">FId Wert 2</param>
        /// <param name="defno2">DefNo Wert 2</param>
        /// <returns>True bei Wertgleichheit</returns>
        public bool FieldValuesEquals(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2)
        {
            // Passing a null locale skips the swap to language-specific field ids in
            // FieldValuesEquals2.
            return FieldValuesEquals2(env, value1, fId1, defno1, value2, fId2, defno2, null);
        }

        /// <summary>
        /// Vergleich zweier Feldinhalte
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="value1">Inhalt Wert 1</param>
        /// <param name="fId1">FId Wert 1</param>
        /// <param name="defno1">DefNo Wert 1</param>
        /// <param name="value2">Inhalt Wert 2</param>
        /// <param name="fId2">FId Wert 2</param>
        /// <param name="defno2">DefNo Wert 2</param>
        /// <returns>True bei Wertgleichheit</returns>
        public bool FieldValuesEquals2(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2, string locale)
        {
            // Die Datenbeschreibungen ermitteln
            DefDb defDb1 = DefUtils.DefDb(defno1);
            // Both DefDbs are looked up before any field. A number DefUtils does not know is
            // logged with that number and makes the values count as unequal.
            DefDb defDb2 = DefUtils.DefDb(defno2);

			// Prüfen, ob die DefDbs vorhanden sind
            if (null == defDb1)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEquals",
                    LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden",
                    defno1));
                return false;
            }
            if (null == defDb2)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEquals",
                    LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden",
                    defno2));
                return false;
            }

            // Die Felder erst per FId holen
            Field field1 = defDb1.FieldsFId(fId1);
            // Each field id is resolved on its own DefDb, so the two values may belong to fields
            // of different tables.
            Field field2 = defDb2.FieldsFId(fId2);

            // ggf. Sprachabhängige FId nur im Falle der Ansicht von Wichtigkeit

            if (null != field1 && null != field2 && false == string.IsNullOrEmpty(locale))
            {
                // With a locale and both fields found, each field id is replaced by its
                // language-specific id for that language number, and both fields are looked up
                // again. A language id missing from its DefDb then shows up as a missing field
                // below.
                string langNo = CyroTix.MultiLang.LHLang.GetLangNo(locale);
                fId1 = field1.GetLangFId(langNo);
                fId2 = field2.GetLangFId(langNo);
                field1 = defDb1.FieldsFId(fId1);
                field2 = defDb2.FieldsFId(fId2);
            }

            // Prüfen, ob die Felder vorhanden sind.

            if (null == field1)
            {
                // The logged id is the one after any language swap, so it may differ from the fId
                // that was passed in.
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEquals",
                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}",
                    fId1.ToString(), defno1));
                return false;
            }

            if (null == field2)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEquals",
                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}",
                    fId2.ToString(), defno2));
                return false;
            }

            object result1 = value1;
            object result2 = value2;

            // die Inhalte auf den VFM-Datentyp prüfen
            if (false == field1.IsValueCompliant(ref result1) &&
                false == field1.IsValueCompliant(ref result2) &&
                false == field2.IsValueCompliant(ref result2) &&
                false == field1.IsValueCompliant(ref result2))
            {
                return false;
            }

            // Vergleich der beiden Inhalte über die Klasse FieldMethods
            return field1.ValueEquals(value1, value2);
        }

        /// <summary>
        /// Vergleich zweier Feldinhalte (nutzt im Gegenssatz zu FieldValuesEquals nur die FId bzw. Sprache!)
        /// </summary>
        /// <param name="env">Environment</param>
        /// <param name="value1">Inhalt Wert 1</param>
        /// <param name="fId1">FId Wert 1</param>
        /// <param name="defno1">DefNo Wert 1</param>
        /// <param name="value2">Inhalt Wert 2</param>
        /// <param name="fId2">FId Wert 2</param>
        /// <param name="defno2">DefNo Wert 2</param>
        /// <param name="locale">UI-Sprache</param>
        /// <returns>True bei Wertgleichheit</returns>
        public bool FieldValuesEqual3(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2, string locale)
        {
            // Die Datenbeschreibungen ermitteln
            DefDb defDb1 = DefUtils.DefDb(defno1);
            // Unlike FieldValuesEquals2, this variant runs no value compliance check; instead it
            // requires both fields to share a FieldType, and it treats two missing fields as
            // nothing to compare.
            DefDb defDb2 = DefUtils.DefDb(defno2);
            // Prüfen, ob die DefDbs vorhanden sind
            if (null == defDb1)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEqual",
                    LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden",
                    defno1));
                return false;
            }
            if (null == defDb2)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEqual",
                    LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden",
                    defno2));
                return false;
            }
            // Die Felder erst per FId holen
            Field field1 = defDb1.FieldsFId(fId1);
            Field field2 = defDb2.FieldsFId(fId2);
            // wenn kein Vergleich im Vorhinein möglich dann true
            if (null == field1 && null == field2)
            {
                // When neither field id exists, the values are reported equal without being
                // examined. Only a single missing field counts as an error.
                return true;
            }

            // ggf. Sprachabhängige FId
            if (null != field1 && null != field2 && false == string.IsNullOrEmpty(locale))
            {
                string langNo = CyroTix.MultiLang.LHLang.GetLangNo(locale);
                fId1 = field1.GetLangFId(langNo);
                fId2 = field2.GetLangFId(langNo);
                field1 = defDb1.FieldsFId(fId1);
                field2 = defDb2.FieldsFId(fId2);
            }
            // wenn kein Vergleich im Vorhinein möglich dann true
            if (null == field1 && null == field2)
            {
                // The same rule holds after the language swap: if neither language-specific id
                // exists on its DefDb, the result is true.
                return true;
            }
            // Prüfen, ob die Felder vorhanden sind.
            if (null == field1)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEqual", 
                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}",
                    fId1.ToString(), defno1));
                return false;
            }

            if (null == field2)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEqual",
                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}",
                    fId2.ToString(), defno2));
                return false;
            }
            // Two fields whose FieldType values differ are logged and give false without
            // ValueEquals being called. So field1's ValueEquals is only reached when both fields
            // share one field type, and it then compares the raw value1 and value2.
            if (field1.FieldType != field2.FieldType)
            {
                DebugLog.Log(env, LogCategories.Error, "FieldValuesEqual",
                    LangHelper.T("7198#Die Feldtypen der Felder {0} und {1} sind nicht kompatibel für einen Vergleich ihrer Feldinhalte!",
                    fId1.ToString(), fId2.ToString()));
                return false;
            }
            // Vergleich der beiden Inhalte über die Klasse FieldMethods
            return field1.ValueEquals(value1, value2);
        }

        #endregion
    }
}
