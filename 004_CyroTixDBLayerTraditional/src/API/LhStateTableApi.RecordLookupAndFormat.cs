/*
 * Finds single records and catalog field values for rule scripts, and fills record values into
 * text templates. GetRecordNew2 first searches records already held in memory by the change range
 * and the session's modifications. Only if none match does it build a filtered query with client
 * conditions and ask IFilterApi for the first hit. The catalog value methods can map a locale to a
 * language-specific field id, then delegate to IRecordApi.GetObjCatFieldValue. FormatRecord2 hides
 * doubled braces, evaluates each braced statement through EvalFormatStatement, substitutes named
 * arguments and then restores the braces; all of them read the session, change range and
 * restrictions from the IAppContext and the thread's SecurityToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Util;
using CyroTix.Restricts.Extension;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.MultiLang;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi: ILhStateTableApiScripting
    {
        #region GetRecordNew2

        /// <summary>
        /// Returns the first record of table defNo whose field fId equals search, or null. It
        /// returns null when defNo is not positive, when the table is unknown, or when anything
        /// throws. Lookup order is matching change-range records, the other side of a matching
        /// unmirrored trans, matching session modifications, and finally the database.
        /// </summary>
        public IRecord? GetRecordNew2(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId, object search, int? clientId, string locale, int? orderFId = -1,
                                      bool? orderDirection = true, bool? useRestrictions = null, bool? useStoreRestrictions = null)
        {
            try
            {
                // A null clientId falls back to the mandator of the security token bound to the
                // current thread.
                int actualClientId = clientId ?? SecurityToken.FromThread().MandantId;

                // negative ClientIds arent allowed by the client
                if (actualClientId == -1) actualClientId = SecurityToken.FromThread().MandantId;

                // This can be null; it is replaced by an empty RestrictionSet before the Clone
                // calls below, so those calls always have an instance to work on.
                RestrictionSet? rs = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

                if (defNo <= 0)
                {
                    DebugLog.Log(env, LogCategories.None, "GetRecord", LangHelper.T("3965#Parameter {0} ist nicht gesetzt.", RuleArgNames.DefDbNo));

                    return null;
                }

                DefDb? db = DefUtils.DefDb(defNo);

                // An unknown table number is logged and ends the lookup with null, before any
                // in-memory or database search.
                if (null == db)
                {
                    DebugLog.Log(env, LogCategories.None, "GetRecord", @"Brick called with invalid DefFileNo=" + defNo);

                    return null;
                }

                // The as-cast yields null both when no change range is in the context and when it
                // is another IChangeRange type; either way the in-memory search is skipped.
                ChangeRangeAdapter? cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

                // Gib Stammsätze zurück, wenn dies aufgrund der Transaktionshierarchie erlaubt ist
                // Ihr stellt euch jetzt die Frage, ob damit die komplette StateTables-Konzept umgeworfen wird. Nein, tut es nicht.
                // Wir liefern hier einfach keine Kodaten
                if (null == rs) rs = new RestrictionSet();

                // Transaction tables queried without an object-catalog number lose their mandator
                // restrictions. Every other case is restricted to actualClientId, and rs is
                // reassigned to the set the call returns.
                if (db is DefDbTrans && !ifTransObjCatDefNo.HasValue)
                {
                    // Zugriffsbeschränkungen entfernen, wenn es sich um eine Transaktionstabelle handelt.
                    rs = rs.CloneAndRemoveMandatorRestrictions();
                }
                else
                {
                    rs = rs.CloneAndChangeMandatorRestriction(actualClientId);
                }

                // Only an explicit false drops user restrictions; null and true keep them.
                if (useRestrictions.HasValue && !useRestrictions.Value)
                {
                    rs = rs.CloneAndRemoveUserRestrictions();
                }
                    
                IApiSession? session = env.Find<IApiSession>(RuleArgNames.Session);

                // With a locale, fId is swapped for the language-specific field id, so both the
                // in-memory comparisons and the query below test that localized field instead of
                // the one passed in.
                if (!string.IsNullOrEmpty(locale))
                {
                    string langNo = LHLang.GetLangNo(locale);
                    Field field = db.FieldsFId(fId);
                    fId = field.GetLangFId(langNo);
                }

                if (cr != null)
                {
                    // Wir holen für diese Bedingung zuerst einen Datensatz, bei dem die Suchendbedingung gematched wird.
                    IRecord? found = cr.Records.FirstOrDefault(r => r.Key.DefDbTableNo == defNo && Equals(r.Value<object>(cr, fId, session), search));

                    if (found != null) return found;

                    DefDbTrans? transDefDb = db as DefDbTrans;

                    // For a mirroring trans, matching records of the unmirrored table are
                    // searched, and the record on their other side is returned. If the match is
                    // not a StateTableTransReader, the cast gives null and the search moves on.
                    if (transDefDb != null && transDefDb.IsMirroringTrans)
                    {
                        StateTableTransReader? transFromUnmirrored = cr.Records.FirstOrDefault(r => r.Key.DefDbTableNo == transDefDb.UnmirroredTrans.TableNo 
                                                                                                    && Equals(r.Value<object>(cr, fId, session), search)) as StateTableTransReader;
                        found = transFromUnmirrored?.TransRecordOtherSide;

                        if (found != null) return found;
                    }

                    // The pattern match requires a non-null session with at least one modification
                    // before looping.
                    if (session is { Modifications.Count: > 0 })
                    {
                        // Falls vielleicht die Web-GUI die Daten geliefert hat
                        for (int i = 0; i < session.Modifications.Count; i++)
                        {
                            StateTableReader r = session.Modifications[i];

                            if (r.Key.DefDbTableNo == defNo)
                            {
                                // Auf umgekehrte Trans nicht suchen (besonders wichtig bei selbstreferenzierenden Trans)
                                if (!(transDefDb != null && transDefDb.IsMirroringTrans && r.Key.DefDbTableNo == transDefDb.UnmirroredTrans.TableNo))
                                {
                                    object? recordValue = r.Value<object>(cr!, fId, session!);
                                    
                                    // Because && binds tighter than ||, this reads as (Guid field
                                    // and search parses to an equal Guid) or plain equality. So a
                                    // Guid field matches both a Guid and its string form, e.g.
                                    // search "6f9619ff-8b86-d011-b42d-00cf4fc964ff" against that
                                    // Guid value.
                                    if (recordValue is Guid && search != null && Guid.TryParse(search.ToString(), out Guid parsedSearch)
                                                            && Equals(recordValue, parsedSearch)
                                        || Equals(recordValue, search))
                                    {
                                        return r;
                                    }
                                }
                            }
                        }
                    }
                }

                // The default orderFId of -1, or null, means no ordering. Otherwise orderDirection
                // false sorts descending, and null or true sorts ascending.
                FIdOrderSet? fids = null;

                if (orderFId.HasValue && orderFId.Value != -1)
                {
                    fids = new FIdOrderSet(new FIdOrder(orderDirection is false ? DbOrder.Desc : DbOrder.Asc, orderFId.Value));
                }

                string? sqlStmt = null;
                SqlArgSet qArgs;

                // The global-data switch is read from the configuration entry set at index 0 and
                // widens the client condition in both branches below.
                bool showGlobalData = SvoAccessManager.Instance()[0]
                                                      .BoolEntry("General.Data.ShowGlobalData");
                
                // Transaction tables are filtered through SQL text with named arguments, starting
                // with the fId comparison against "search".
                if (db is DefDbTrans)
                {
                    qArgs = new()
                    {
                        new SqlArg("search", search)
                    };

                    sqlStmt = FilterApiHelper.BuildCompare(defNo, fId, "search", "=", false);
                    
                    // With an object-catalog number, only trans rows whose parent table number
                    // equals it are returned.
                    if (ifTransObjCatDefNo != null)
                    {
                        qArgs.Add(new SqlArg("parentTblNo", ifTransObjCatDefNo.Value));
                        sqlStmt += " AND " + FilterApiHelper.BuildCompare(defNo, FKenns.ParentTableNo, "parentTblNo", "=", false);
                    }

                    // A search by FKenns.UniqueId skips the client condition entirely; every other
                    // field adds one.
                    if (fId != (int)FKenns.UniqueId)
                    {
                        // Example: clientId null and token mandator 3 gives "MandatorId = 3 OR
                        // MandatorId = 0". An explicit clientId 7 without the global switch gives
                        // only "MandatorId = 7".
                        if(clientId is null or -1 || showGlobalData)
                        {
                            qArgs.Add(new SqlArg("global", 0));
                            qArgs.Add(new SqlArg("mandantid", actualClientId));
                            sqlStmt += $" AND ({FilterApiHelper.BuildCompare(defNo, FKenns.MandatorId, "mandantid", "=", true)} OR {FilterApiHelper.BuildCompare(defNo, FKenns.MandatorId, "global", "=", true)})";
                        }
                        else
                        {
                            qArgs.Add(new SqlArg("mandantid", actualClientId));
                            sqlStmt += $" AND {FilterApiHelper.BuildCompare(defNo, FKenns.MandatorId, "mandantid", "=", false)}";
                        }
                        
                    }
                }
                else
                {
                    // Non-transaction tables pass field/value pairs instead of SQL text, so
                    // sqlStmt stays null unless the global-data branch below fills it.
                    qArgs = new()
                    {
                        new FIdArg(fId, search)
                    };

                    if (fId != (int)FKenns.UniqueId)
                    {
                        // Global object catalogs are matched only against mandator 0, whatever
                        // client was requested.
                        if (db is DefDbObjCat and { IsGlobal: true })
                        {
                            qArgs.Add(new FIdArg(FKenns.MandatorId, 0));
                        } 
                        else if(showGlobalData)
                        {
                            // With global data shown, the same "own client or mandator 0" SQL
                            // condition as for transaction tables is built here.
                            sqlStmt = FilterApiHelper.BuildCompare(defNo, fId, "search", "=", false);
                            qArgs.Add(new SqlArg("search", search));
                            qArgs.Add(new SqlArg("global", 0));
                            qArgs.Add(new SqlArg("mandantid", actualClientId));
                            sqlStmt += $" AND ({FilterApiHelper.BuildCompare(defNo, FKenns.MandatorId, "mandantid", "=", true)} OR {FilterApiHelper.BuildCompare(defNo, FKenns.MandatorId, "global", "=", true)})";
                        }
                        else
                        {
                            qArgs.Add(new FIdArg(FKenns.MandatorId, actualClientId));
                        }
                    }
                }

                // -1 is passed as the trans number when no object-catalog number was given.
                int transNo = ifTransObjCatDefNo ?? -1;
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNo, transNo, sqlStmt, qArgs, fids, session, rs, false, false);
            }
            catch (Exception e)
            {
                // Exceptions are logged to both the exception log and the rule debug log and then
                // swallowed, so callers see only a null result.
                LogWrapper.LogException(e, @"Rule " + env.Find<string>(RuleArgNames.RuleName) + " crashed in Brick LhStateTableAPI_GetRecordNew", LogCategories.None);

                DebugLog.Log(env, LogCategories.None, "GetRecord", @"Brick crashed: " + e.Message);
            }

            return null;
        }
        
        #endregion
        
        #region TimeTable-APIs

        /// <summary>
        /// Same lookup as GetCatalogFieldValue without a locale, so the field id is used unchanged.
        /// </summary>
        public object GetCatalogValue(IAppContext env, int defNo, string search, int fId, int? maxageseconds)
        {
            return GetCatalogFieldValue(env, defNo, search, fId, null, maxageseconds);
        }

        /// <summary>
        /// Returns the value of field fId in the object-catalog record of table defNo whose
        /// FKenns.ObjCatId equals search. An unknown table is logged and yields null.
        /// </summary>
        public object GetCatalogFieldValue(IAppContext env, int defNo, string search, int fId, string? locale, int? maxageseconds)
        {
            DefDb? p = DefUtils.DefDb(defNo);

            if (null == p)
            {
                DebugLog.Log(env, LogCategories.None, "GetCatalogFieldValue", $"defdb {defNo} not exists");

                return null;
            }

            IApiSession? session = env.Find<IApiSession>(RuleArgNames.Session);
            IChangeRange? cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            Guid? instanceId = cr?.InstanceId;

            RestrictionSet? rs = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // The field is fetched up front but is needed only in the locale branch, to resolve
            // the language-specific field id.
            Field fld = p.FieldsFId(fId);

            if (string.IsNullOrEmpty(locale))
            {
                return CallableFactory.Call<IRecordApi>().GetObjCatFieldValue(defNo, fId, search, (int)FKenns.ObjCatId, instanceId, rs, session);
            }
            else
            {
                // The locale is turned into a language number, and that number selects the
                // localized variant of the field.
                string langNo = LHLang.GetLangNo(locale);
                fId = fld.GetLangFId(langNo);
                return CallableFactory.Call<IRecordApi>().GetObjCatFieldValue(defNo, fId, search, (int)FKenns.ObjCatId, instanceId, rs, session);
            }
        }

        /// <summary>
        /// Unlike the locale variant, this checks no table here. The Guid is passed as its string
        /// form and matched against FKenns.UniqueId rather than the object-catalog id.
        /// </summary>
        public object GetCatalogValueByGuid(IAppContext env, int defNo, Guid search, int fId, int? maxageseconds)
        {
            IApiSession? session = env.Find<IApiSession>(RuleArgNames.Session);
            IChangeRange? cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            Guid? instanceId = cr?.InstanceId;
            RestrictionSet? restrictionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            return CallableFactory.Call<IRecordApi>().GetObjCatFieldValue(defNo, fId, search.ToString(), (int)FKenns.UniqueId, instanceId, restrictionSet, session);
        }

        /// <summary>
        /// Equivalent to FormatRecord2 with no named arguments.
        /// </summary>
        public string FormatRecord(IAppContext env, IRecord? record, string format, bool ignoreBogus)
        {
            return FormatRecord2(env, record, format, ignoreBogus);
        }

        /// <summary>
        /// Replaces braced statements in format with values read from record, then replaces each
        /// argument key with its value. With ignoreBogus set, a null record returns the template
        /// untouched. Without it, a null record still goes through evaluation, and every statement
        /// becomes its default value.
        /// </summary>
        public string FormatRecord2(IAppContext env, IRecord? record, string format, bool ignoreBogus, params KeyValuePair<string, object>[] arguments)
        {
            if (record is null && ignoreBogus)
            {
                return format;
            }

            if (string.IsNullOrEmpty(format))
            {
                return format;
            }

            // Doubled braces are escapes; hiding them behind placeholders first keeps them from
            // being read as statements, and they are restored on the last line.
            format = format.Replace("{{", LhStateTableApi.DoubleOpeningCurlyBraceReplacement).Replace("}}", LhStateTableApi.DoubleClosingCurlyBraceReplacement);

            // Group 1 of each match is the text that is both evaluated and replaced.
            MatchCollection formatStatements = FormatStatement.Matches(format);

            if (formatStatements.Count > 0)
            {
                foreach (Match formatStatement in formatStatements)
                {
                    // When evaluation returns false, which happens only with ignoreBogus set, the
                    // statement text stays in the output as written.
                    if (LhStateTableApi.EvalFormatStatement(env, record, formatStatement.Groups[1].Value, ignoreBogus, out string value))
                    {
                        // Replace changes every occurrence, so a statement used twice is filled in
                        // on its first match, and the second match then finds nothing left to
                        // replace.
                        format = format.Replace(formatStatement.Groups[1].Value, value);
                    }
                }
            }

            // Keys are replaced as plain substrings in the order given, so a key may be any text,
            // e.g. "%total%"; a null value becomes an empty string.
            if (arguments.Length > 0)
            {
                foreach (KeyValuePair<string, object> argument in arguments)
                {
                    if (format.Contains(argument.Key))
                    {
                        format = format.Replace(argument.Key, argument.Value != null ? argument.Value.ToString() : string.Empty);
                    }
                }
            }

            // Restoring the placeholders keeps "{{x}}" as "{{x}}" when ignoreBogus is set and
            // turns it into "{x}" otherwise.
            return format.Replace(LhStateTableApi.DoubleOpeningCurlyBraceReplacement, ignoreBogus ? "{{" : "{").Replace(LhStateTableApi.DoubleClosingCurlyBraceReplacement, ignoreBogus ? "}}" : "}");
        }

        /// <summary>
        /// Evaluates one statement of the form {fieldChain;format;default}, where fieldChain is a
        /// dot-separated list of field ids. A true result means value should be substituted, and
        /// false means leave the statement as it is.
        /// </summary>
        private static bool EvalFormatStatement(IAppContext env, IRecord? record, string formatStatement, bool ignoreBogus, out string value)
        {
            value = "";

            // Unbraced text counts as bogus and gives an empty value when bogus statements are not
            // ignored.
            if (!formatStatement.StartsWith("{") || !formatStatement.EndsWith("}"))
            {
                return !ignoreBogus;
            }

            string[] formatStatements = formatStatement.TrimStart('{').TrimEnd('}').Split(';');
            string[] fIdStatements = formatStatements[0].Split('.');

            // The format part is wrapped as a composite format, so "{12;N2;-}" gives the chain
            // ["12"], the format "{0:N2}" and the default "-". A blank format part gives an empty
            // format string.
            string formatString = formatStatements.Length > 1 ? (string.IsNullOrWhiteSpace(formatStatements[1]) ? "" : @"{0:" + formatStatements[1].Trim() + "}") : "";
            string defaultValue = formatStatements.Length > 2 ? formatStatements[2].Trim() : "";

            if (record is null)
            {
                return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
            }

            DefDb? defDb = record.Key.DefDb();
            // This is the key field used to find the catalog record in the next chain step; the
            // first element can change it, and every later step resets it.
            int fIdForLookup = 5;
            object? fIdValue = null;

            for (int i = 0; i < fIdStatements.Length; i++)
            {
                if (!int.TryParse(fIdStatements[i], out int fId))
                {
                    return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                }
                
                // Non-negative ids name fields of the current table; negative ids select table
                // metadata instead and end the chain.
                if (fId >= 0)
                {
                    Field field = defDb.FieldsFId(fId);

                    if (null == field)
                    {
                        return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                    }

                    if (i == 0)
                    {
                        // Only the first element reads straight from the record; later elements
                        // look their value up in a catalog.
                        fIdValue = StateTableAccess.GetFieldValue<object>(env, fId, record);

                        // Fields 1 and 7 are valid only on Trans records. The table to follow is
                        // given by the integer in field 4, and the next lookup keys on field 1 or
                        // field 5.
                        if (fId == 1 || fId == 7)
                        {
                            if (record.Type != StateTableType.Trans)
                            {
                                return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                            }

                            fIdForLookup = fId == 1 ? 1 : 5; // id : name
                            int? transId = StateTableAccess.GetFieldValueType<int>(env, 4, record);

                            if (!transId.HasValue)
                            {
                                return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                            }

                            defDb = DefUtils.DefDb(Convert.ToInt32(transId.Value));
                        }
                        else if (fId == 7008 || fId == 7009) // newObjcatId, newObjcatName
                        {
                            if (record.Type != StateTableType.Trans)
                            {
                                return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                            }

                            fIdForLookup = fId == 7008 ? 7008 : 7009; // id : name
                            int? transId = StateTableAccess.GetFieldValueType<int>(env, 7010, record);

                            if (!transId.HasValue)
                            {
                                return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                            }

                            defDb = DefUtils.DefDb(Convert.ToInt32(transId.Value));
                        }
                        else // All other fields
                        {
                            // Any other field continues the chain through the catalog its field
                            // definition points to.
                            fIdForLookup = 5;
                            defDb = field.Catalog;
                        }
                    }
                    else
                    {
                        // A null value part-way through the chain cannot be looked up further, so
                        // the statement falls back to the default handling.
                        if (fIdValue == null)
                        {
                            return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                        }

                        IApiSession? session = env.Find<IApiSession>(RuleArgNames.Session);
                        IChangeRange? cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
                        Guid? instanceId = cr?.InstanceId;
                        RestrictionSet? rs = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
                        // Example "{1.20}" on a Trans record: field 1 is read, the table comes
                        // from field 4, and this call fetches field 20 of the record whose field 1
                        // equals that value.
                        fIdValue = CallableFactory.Call<IRecordApi>().GetObjCatFieldValue(defDb.TableNo, fId, fIdValue.ToString(), fIdForLookup, instanceId,
                                                                                          rs, session);
                        fIdForLookup = 5;
                        defDb = field.Catalog;
                    }

                    // Only the last chain element produces output; earlier elements just carry
                    // fIdValue and defDb forward.
                    if (i == (fIdStatements.Length - 1))
                    {
                        if (fIdValue is null)
                        {
                            value = defaultValue;
                        }
                        else if (String.IsNullOrEmpty(formatString))
                        {
                            value = field.FormatLhToUser(SecurityToken.FromThread().CultureInfo, fIdValue);
                        }
                        else
                        {
                            // The pseudo-formats fname and funit output the field's name or unit
                            // instead of its value, e.g. "{12;fname}".
                            if (formatString == "{0:fname}")
                            {
                                value = field.Name != null ? field.Name.ToString() : "";
                            }
                            else if (formatString == "{0:funit}")
                            {
                                value = field.Unit != null ? field.Unit.ToString() : "";
                            }
                            else
                            {
                                switch (field.FieldType)
                                {
                                    // Durations are cast to Intervall and formatted as a TimeSpan,
                                    // so TimeSpan format strings apply.
                                    case FieldType.Duration:
                                        value = string.Format(SecurityToken.FromThread().CultureInfo, formatString, ((Intervall)fIdValue).AsTimeSpan);
                                        break;

                                    // Text-like fields ignore the format string except for the
                                    // letters h and t anywhere in it. h turns newlines into <br/>,
                                    // and t turns them into spaces. With "{0:ht}", h runs first,
                                    // so no newlines are left for t.
                                    case FieldType.Memo:
                                    case FieldType.String:
                                    case FieldType.Catalog:
                                    case FieldType.DefCat:
                                        value = field.FormatLhToUser(SecurityToken.FromThread().CultureInfo, fIdValue);
                                        if (formatString.Contains('h'))
                                        {
                                            value = value.Replace("\n", "<br/>").Replace("\r", "");
                                        }

                                        if (formatString.Contains('t'))
                                        {
                                            value = value.Replace("\n", " ").Replace("\r", "");
                                        }

                                        break;

                                    // Any other field type goes through string.Format with the
                                    // token's culture.
                                    default:
                                        value = string.Format(SecurityToken.FromThread().CultureInfo, formatString, fIdValue);
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On a DefDbUTrans, -2, -3 and -4 move to its Parent, OTrans or Child table.
                    // For other table types these ids keep the current table, just as -1 does.
                    if (fId == -2 || fId == -3 || fId == -4)
                    {
                        if (defDb is DefDbUTrans)
                        {
                            if (fId == -2)
                            {
                                defDb = ((DefDbUTrans)defDb).Parent;
                            }
                            else if (fId == -3)
                            {
                                defDb = ((DefDbUTrans)defDb).OTrans;
                            }
                            else
                            {
                                defDb = ((DefDbUTrans)defDb).Child;
                            }
                        }
                    }
                    else if (fId != -1)
                    {
                        // Any other negative id is not supported and leads to the default handling
                        // below.
                        defDb = null;
                    }

                    if (null == defDb)
                    {
                        return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                    }

                    // The format picks singular, plural or name case-insensitively, with name as
                    // the default; "{-1;p}" therefore yields the plural name of the record's own
                    // table.
                    if (String.Equals(formatString, "{0:s}", StringComparison.OrdinalIgnoreCase))
                    {
                        value = defDb.Singular;
                    }
                    else if (String.Equals(formatString, "{0:p}", StringComparison.OrdinalIgnoreCase))
                    {
                        value = defDb.Plural;
                    }
                    else if (String.IsNullOrEmpty (formatString) || String.Equals(formatString, "{0:n}", StringComparison.OrdinalIgnoreCase))
                    {
                        value = defDb.Name;
                    }
                    else
                    {
                        return LhStateTableApi.EvalReturnStatement(ignoreBogus, ref value, defaultValue);
                    }

                    // The chain ends here: ids after a negative id are never evaluated.
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// When bogus statements are not ignored, the default is substituted by returning true.
        /// When they are ignored, value is left unchanged and false keeps the original statement
        /// text.
        /// </summary>
        private static bool EvalReturnStatement(bool ignoreBogus, ref string value, string defaultValue)
        {
            if (!ignoreBogus)
            {
                value = defaultValue;
            }

            return !ignoreBogus;
        }

        #endregion

        #region GetValidityTranFieldValue

        /// <summary>
        /// Delegates to GetValidityTransFieldValue2, passing null in the position after fId and
        /// every other argument unchanged.
        /// </summary>
        public object GetValidityTransFieldValue(IAppContext env, int objCatDefNo, string objCatId, int transDefNo, string transType, DateTime? searchDate,
                                                     int fId, int? maxageseconds)
        {
            return this.GetValidityTransFieldValue2(env, objCatDefNo, objCatId, transDefNo, transType, searchDate, fId, null, maxageseconds);
        }

        #endregion
    }
} // namespace
