/*
 * Renames a catalog value across the database once the value of a catalog entry has changed. The
 * session-driven CatalogUpdate and the single-entry CatalogCleanUp both call a recursive private
 * CatalogUpdate. That method scans every non-translation table and rewrites each mandatory-catalog
 * column still holding the old value, plus the DMS catalog column. UpdateTransParentIds then
 * renames the entry's translation child rows, and the query cache is cleared. All statements run
 * on the caller's transaction handle, and a failed statement throws AbortDataRuleException. Two
 * small holder classes carry prepared update SQL keyed by field id.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Globalization;

namespace CyroTix.Server.DbLayer.Lib.Db.Helper
{
    internal static class CatalogHelper
    {
        /// <summary>
        /// Field ids and table numbers fed into the #Table/#Column placeholders of the generated
        /// SQL, along with the error codes raised on failure.
        /// </summary>
        private const int CatalogValueFId = 5;
        private const int CatalogGuidFId = 999;
        private const int CatalogFieldFId = 11;
        private const int DmsTableNo = 349;
        private const int DmsMandIdFId = 9201;
        private const int DmsCatValueFId = 9203;
        private const int DmsIsCatalogFId = 9205;
        private const int MandIdFId = 550;
        private const int TransNameFId = 7;
        private const int TransParentGuidFId = 1;
        private const int RuleViolationError = 100075;
        private const int SqlUpdateFailureError = 100079;

        /// <summary>
        /// Walks the saved state tables of the session and handles only rows that are modified, not
        /// deleted, in DefDbObjCat tables that have a value field. It returns false as soon as the
        /// recursive update reports false, and true otherwise.
        /// </summary>
        public static bool CatalogUpdate(ChangeRangeAdapter changeRange, ApiSession session, ISqlExecutionHandle transactionHandle, RestrictionSet restrictionOptions)
        {
            DefDbWorld defDbWorld = DefDbWorld.CreateDefDbWorld();
            // The install's languages are needed because a multilingual value field is stored as
            // one column per language.
            string[] languages = CallableFactory.Call<CyroTix.Server.CoreApi.Lib.IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());

            foreach (StateTableReader saved in session.ToSaved)
            {
                // A row must be in both ToSaved and Modifications; deletions are skipped because
                // nothing needs renaming.
                if (saved.Type != StateTableType.DeleteState && session.Modifications.Contains(saved))
                {
                    var defDb = saved.Key.DefDb();
                    if (defDb is CyroTix.DefLib.Access.Db.Impl.DefDbObjCat)
                    {
                        int catTableNo = saved.Key.DefDbTableNo;
                        Field catValueField = DefUtils.Field(catTableNo, CatalogValueFId);
                        if (catValueField != null)
                        {
                            // A catalog-like table that is registered neither as a catalog nor as
                            // an object in the world cannot have its value changed, so the save is
                            // aborted.
                            if (!defDbWorld.Catalogs.ContainsKey(catTableNo) && !defDbWorld.Objects.ContainsKey(catTableNo))
                            {
                                throw new AbortDataRuleException(ApiCallResult.Invalid, LangHelper.T("1839#In der Tabelle '{0}' ist eine Änderung des Feldes '{1}' (FId {2}) nicht möglich.", saved.Key.DefDb().Name, catValueField.Name, CatalogValueFId.ToString(System.Globalization.CultureInfo.InvariantCulture)), RuleViolationError);
                            }

                            // For a multilingual value field, each install language is mapped to
                            // its own language column, so a rename in any one language is caught;
                            // otherwise only the base field is checked.
                            IEnumerable<Field> changedFields = catValueField.IsMultiLang
                                ? languages.Select(lang => LangHelper.GetFIdFromLang(lang, catValueField.FId)).Select(id => DefUtils.Field(catTableNo, id))
                                : new Field[] { catValueField };
                            bool catalogUpdated = false;
                            foreach (Field changedField in changedFields)
                            {
                                string newValue = saved.Value<string>(changeRange, changedField, session, null);
                                string oldValue = saved.DbValueBefore<string>(changeRange, changedField, session);

                                // A null old value means the row had no stored value before, so no
                                // references exist to rename; an unchanged value is skipped too.
                                if (newValue != oldValue && oldValue != null)
                                {
                                    if (!CatalogUpdate(defDbWorld, catTableNo, ((CyroTix.DefLib.Access.Db.Impl.DefDbObjCat)defDb).IsGlobal,
                                    newValue, oldValue, restrictionOptions, transactionHandle, changedField.GetLangNo()))
                                    {
                                        return false;
                                    }

                                    // The row's guid identifies the parent of the translation
                                    // child rows that carry the catalog name.
                                    Field parentField = DefUtils.Field(catTableNo, CatalogGuidFId);
                                    Guid catGuid = (Guid)saved.Value<object>(changeRange, parentField, session, null);
                                    UpdateTransParentIds(catTableNo, catGuid, newValue, (CyroTix.DefLib.Access.Db.Impl.DefDbObjCat)defDb, transactionHandle, restrictionOptions);

                                    catalogUpdated = true;
                                }
                            }
                            // The cache is cleared once per catalog row and only when at least one
                            // language value was actually renamed.
                            if (catalogUpdated)
                            {
                                QueryCache.ClearCache();
                            }
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Performs the same rename for a single catalog entry outside a session save. It uses the
        /// UI locale of the current token as the language and applies no restriction set.
        /// </summary>
        public static bool CatalogCleanUp(int catTblNo, Guid catGuid, string oldValue, string newValue, ISqlExecutionHandle transactionHandle)
        {
            DefDbWorld defDbWorld = DefDbWorld.CreateDefDbWorld();
            var catalogTable = defDbWorld.Tables[catTblNo] as CyroTix.DefLib.Access.Db.Impl.DefDbObjCat;
            string langNo = SecurityToken.FromThread().UiLocale;

            if (!CatalogUpdate(defDbWorld, catTblNo, catalogTable?.IsGlobal ?? false,
                newValue, oldValue, null, transactionHandle, langNo))
            {
                return false;
            }

            UpdateTransParentIds(catTblNo, catGuid, newValue, catalogTable, transactionHandle, null);
            QueryCache.ClearCache();
            return true;
        }

        /// <summary>
        /// Renames oldValue to newValue in every non-translation table field that is a mandatory
        /// catalog pointing at catTableNo. For example, if catalog B's catalog field references
        /// catalog A and A's value goes from "X" to "Y", the method recurses for B first. That way
        /// tables referencing B are also changed from "X" to "Y", and then B's own column is
        /// updated.
        /// </summary>
        private static bool CatalogUpdate(DefDbWorld defDbWorld, int catTableNo, bool isGlobal,
            string newValue, string oldValue, RestrictionSet restrictionOptions, ISqlExecutionHandle transactionHandle, string langNo)
        {
            foreach (var defDb in defDbWorld.Tables)
            {
                // Translation tables are skipped here because UpdateTransParentIds renames them by
                // parent guid instead.
                if (defDb.Value is CyroTix.DefLib.Access.Db.Impl.DefDbUTrans)
                {
                    continue;
                }

                // The DMS row is updated when the scan reaches its table number, and each
                // recursion level scans again, so it runs once per level.
                if (defDb.Key == DmsTableNo)
                {
                    //nur die Spalte Katalogwert wird geändert
                    UpdateCatalogEntryDms(newValue, oldValue, isGlobal, restrictionOptions, transactionHandle);
                }

                foreach (var @field in defDb.Value.Fields.Where(@field => @field.Catalog != null && @field.Catalog.TableNo == catTableNo && @field.IsMandatoryCatalog))
                {
                    Field fieldToChangeInDb = field;
                    if (field.IsMultiLang)
                    {
                        // A multilingual reference field is resolved to the column of the
                        // requested language, so only that language's stored value changes.
                        fieldToChangeInDb = DefUtils.Field(field.Table.TableNo, field.GetLangFId(langNo));
                    }
                    // Recursion happens only when the referencing table is itself a catalog and
                    // the column is that catalog's catalog field.
                    if (defDb.Value.TableNo != catTableNo && fieldToChangeInDb.FId == CatalogFieldFId && defDbWorld.Catalogs.ContainsKey(defDb.Value.TableNo) &&
                        //Zwei Pflichtkataloge einer Tabelle dürfen nicht den gleichen Katalog haben;
                        //deshalb muss hier kein isGlobal-Flag für eine zweite Ebene mitgegeben werden
                        !CatalogUpdate(defDbWorld, defDb.Value.TableNo, isGlobal, newValue, oldValue, restrictionOptions, transactionHandle, langNo))
                    {
                        return false;
                    }

                    if (!UpdateTable(transactionHandle, isGlobal, newValue, oldValue, defDb.Value.TableNo, fieldToChangeInDb.FId, restrictionOptions))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static void UpdateCatalogEntryDms(string newValue, string oldValue, bool isGlobal,
            RestrictionSet restrictionOptions, ISqlExecutionHandle transactionHandle)
        {
            StringBuilder updateString = new StringBuilder();
            Dictionary<string, object> updateParams = new Dictionary<string, object>();

            // Values are passed as parameters, not spliced into the text. The statement touches
            // only DMS rows whose catalog value equals the old value and whose catalog flag is
            // 'T'.
            updateString.AppendFormat("UPDATE #Table({0})# SET #Column({0},{1})# = @NewValue",
                DmsTableNo, DmsCatValueFId);
            updateParams.Add("NewValue", newValue);
            updateString.AppendFormat(" WHERE #Column({0},{1})# = @OldValue AND #Column({0},{2})# = 'T'",
                DmsTableNo, DmsCatValueFId, DmsIsCatalogFId);
            updateParams.Add("OldValue", oldValue);
            // For a non-global catalog, the update is limited to rows of the current token's
            // mandant, so other mandants keep the old value.
            if (!isGlobal)
            {
                updateString.AppendFormat(" AND #Column({0},{1})# = @MandID",
                    DmsTableNo, DmsMandIdFId);
                updateParams.Add("MandID", SecurityToken.FromThread().MandantId);
            }


            // A failed execution aborts the whole data rule, and the generated SQL text is
            // included in the message.
            if (!transactionHandle.
                ExecuteNonQuery(new Statement(updateString.ToString(), restrictionOptions, updateParams), -1, 0))
            {
                throw new AbortDataRuleException(ApiCallResult.Invalid,
                    LangHelper.T("1840#Fehler im Katalogupdate: SQL-Update auf Tabelle '{0}' fehlgeschlagen: {1}.",
                        DmsTableNo.ToString(CultureInfo.InvariantCulture),
                        updateString.ToString()), SqlUpdateFailureError);
            }
        }

        /// <summary>
        /// Rewrites one catalog column of one table from oldValue to newValue, scoped to the
        /// current mandant unless the catalog is global. It returns true on success and throws on
        /// failure.
        /// </summary>
        private static bool UpdateTable(ISqlExecutionHandle transactionHandle,
            bool isGlobal, string newValue, string oldValue, int tableNo, int catFieldId, RestrictionSet restrictionOptions)
        {
            StringBuilder updateString = new StringBuilder();
            Dictionary<string, object> updateParams = new Dictionary<string, object>();
            updateString.AppendFormat("UPDATE #Table({0})# SET #Column({0},{1})# = @NewValue",
                tableNo, catFieldId);
            updateParams.Add("NewValue", newValue);

            updateString.AppendFormat(" WHERE #Column({0},{1})# = @OldValue",
                tableNo, catFieldId);
            updateParams.Add("OldValue", oldValue);
            if (!isGlobal)
            {
                // Non-global filtering uses the mandant column of the target table itself, so that
                // column is expected to exist in any table updated this way.
                updateString.AppendFormat(" AND #Column({0},{1})# = @MandID",
                    tableNo, MandIdFId);
                updateParams.Add("MandID", SecurityToken.FromThread().MandantId);
            }

            if (!transactionHandle.
                ExecuteNonQuery(new Statement(updateString.ToString(), restrictionOptions, updateParams), -1, 0))
            {
                throw new AbortDataRuleException(ApiCallResult.Invalid,
                    LangHelper.T("1840#Fehler im Katalogupdate: SQL-Update auf Tabelle '{0}' fehlgeschlagen: {1}.",
                        tableNo.ToString(CultureInfo.InvariantCulture),
                        updateString.ToString()), SqlUpdateFailureError);
            }

            return true;
        }

        /// <summary>
        /// Sets the name column of every translation child table of the catalog to newValue for the
        /// rows whose parent guid matches the edited entry. The same value is written to every
        /// child table.
        /// </summary>
        private static void UpdateTransParentIds(int tableNoParent, Guid parentGuid, string newValue,
            CyroTix.DefLib.Access.Db.Impl.DefDbObjCat defDbCatalog, ISqlExecutionHandle transactionHandle, RestrictionSet restrictionOptions)
        {
            foreach (TransChild trans in defDbCatalog.Transes)
            {
                StringBuilder updateString = new StringBuilder();
                int tableNo = trans.Trans.TableNo;
                Dictionary<string, object> updateParams = new Dictionary<string, object>();
                updateString.AppendFormat("UPDATE #Table({0})# SET #Column({0},{1})# = @NewValue",
                    tableNo, TransNameFId);
                updateParams.Add("NewValue", newValue);

                updateString.AppendFormat(" WHERE #Column({0},{1})# = @ParentGuid",
                    tableNo, TransParentGuidFId);
                updateParams.Add("ParentGuid", parentGuid);

                // Unlike the other updates, this call passes the child and parent table numbers to
                // the execution handle.
                if (!transactionHandle.ExecuteNonQuery(new Statement(updateString.ToString(), restrictionOptions, updateParams), tableNo, tableNoParent))
                {
                    throw new AbortDataRuleException(ApiCallResult.Invalid,
                        LangHelper.T("1840#Fehler im Katalogupdate: SQL-Update auf Tabelle '{0}' fehlgeschlagen: {1}.",
                            tableNo.ToString(CultureInfo.InvariantCulture), updateString.ToString()), SqlUpdateFailureError);
                }
            }
        }
    }

    /// <summary>
    /// Immutable pair of an update SQL string and its parameter dictionary.
    /// </summary>
    public class CatalogSqlUpdateInfo
    {
        public CatalogSqlUpdateInfo(string sqlUpdateString, Dictionary<string, object> sqlUpdateDictionary)
        {
            SqlUpdateString = sqlUpdateString;
            SqlUpdateDictionary = sqlUpdateDictionary;
        }
        public string SqlUpdateString { get; private set; }
        public Dictionary<string, object> SqlUpdateDictionary { get; private set; }
    }

    /// <summary>
    /// Collects prepared update SQL per field id, together with a lock handle that callers set.
    /// </summary>
    public class CatalogUpdateTables
    {
        public Dictionary<int, CatalogSqlUpdateInfo> FIdUpdateInfos { get; private set; }
        public LockHandle LockHandle { get; set; }

        public void AddFIdUpdateString(int fId, string updateString, Dictionary<string, object> sqlUpdateDictionary)
        {
            // The dictionary is created lazily, so FIdUpdateInfos stays null until the first add.
            if (FIdUpdateInfos == null)
            {
                FIdUpdateInfos = new Dictionary<int, CatalogSqlUpdateInfo>();
            }

            CatalogSqlUpdateInfo fIdUpdateInfo = new CatalogSqlUpdateInfo(updateString, sqlUpdateDictionary);
            // Dictionary.Add throws when the same field id is added twice, so each field may hold
            // only one update.
            FIdUpdateInfos.Add(fId, fIdUpdateInfo);
        }
    }
}
