using System;
using System.Collections.Generic;
using System.Globalization;

using ZalroNor.Context;

using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi
    {
        #region AppScripting

        #region SetDrawnFieldValueWithCatalogValue
        /// <summary>
        /// Der drawnFieldFid aus dem gereichten Record bekommt den Wert des Stelltabellenstring-Feldfid dataFieldFid.
        /// Falls locale gesetzt ist, werden dataFieldFid und catalogFieldFid auf die Felder der entsprechenden Sprache umgesetzt.
        /// Der Wert aus dem Stegtabellenstring-Feld wird als Key für den Katalog verwendet.
        /// Der dazu passende Value, wird in das DrawnField gezogen.
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="drawnFieldFid">Stelltabellenfeld in welches der Katalog gezogen werden soll</param>
        /// <param name="dataFieldFid">Stelltabellenstringfeld für den Key des Katalogs</param>
        /// <param name="catalogFieldFid">Katalogfeld welches auf das Stelltabellenfeld gezogen werden soll</param>
        /// <param name="locale">Sprache für sprachabhängige Felder.
        /// Wenn <c>null</c> oder leer, werden die Felder unverändert verwendet.
        /// Sonst wird die Sprachnummer über <see cref="LHLang.GetLangNo"/> ermittelt.</param>
        /// <param name="record">remote enthaltener Record eines Zustandsautomaten.</param>
        /// <param name="maxageseconds">Definiert die Cachelatenz</param>
        /// <returns><c>true</c>, wenn Operation fehlerfrei ausgefuehrt wurde.</returns>
        public bool SetDrawnFieldValueWithCatalogValue(IAppContext env, int drawnFieldFid, int dataFieldFid, int catalogFieldFid, string locale, IRecord record, int? maxageseconds)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogValue", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            var defDb = record.Key.DefDb();
            var drawnField = defDb.IFieldsFId(drawnFieldFid);
            if (drawnField == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , drawnFieldFid.ToString(CultureInfo.InvariantCulture), record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture)));
                return false;
            }
            var dataField = defDb.FieldsFId(dataFieldFid);
            // The language is applied only after the base field has been found. An unknown
            // dataFieldFid is then reported with the original FId, and an unknown language variant
            // is reported with the translated FId.
            if (dataField != null && !string.IsNullOrEmpty(locale)) // MultiLang -> ausgewählte Sprache wird verwendet
            {
                string langNo = LHLang.GetLangNo(locale);
                dataFieldFid = dataField.GetLangFId(langNo);
                dataField = defDb.FieldsFId(dataFieldFid);
            }
            if (null == dataField)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , dataFieldFid.ToString(), record.Key.DefDbTableNo.ToString()));
                return false;
            }
            if (dataField.Catalog == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogValue", LangHelper.T("3685#Dem Feld mit der FId {0} ist kein Katalog hinterlegt"
                    , dataField.ToString()));
                return false;
            }
            var catalogField = dataField.Catalog.FieldsFId(catalogFieldFid);
            // The language is applied the same way for the catalog field, so the value is looked
            // up in the language column of the catalog that belongs to the locale.
            if (catalogField != null && !string.IsNullOrEmpty(locale)) // MultiLang -> ausgewählte Sprache wird verwendet
            {
                string langNo = LHLang.GetLangNo(locale);
                catalogFieldFid = catalogField.GetLangFId(langNo);
                catalogField = dataField.Catalog.FieldsFId(catalogFieldFid);
            }
            if (catalogField == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , catalogFieldFid.ToString(CultureInfo.InvariantCulture), record.Key.DefDbTableNo.ToString()));
                return false;
            }
            string inValue = StateTableAccess.GetFieldValue<string>(env, dataField.FId, record);
            // An empty key field gives a null display value, and no catalog lookup is made. The
            // drawn field is still written, which clears any value it held before.
            object outValue = inValue == null ? null : GetCatalogValue(env, dataField.Catalog.TableNo, inValue, catalogFieldFid, maxageseconds);
            StateTableAccess.SetDrawnFieldValue(env, record, new FieldValue(drawnField, outValue));
            return true;
        }
        #endregion SetDrawnFieldValueWithCatalogValue

        #region SetDrawnFieldValueFromCatalog
        /// <summary>
        /// Der drawnFieldFidLabel aus dem gereichten Record erhält den Namen des catalogField.
        /// Der drawnFieldFidValue erhält den Wert des catalogField aus dem Katalogdatensatz,
        /// dessen Key dem Wert des Stelltabellenstringfeldes dataField entspricht.
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="drawnFieldFidLabel">Stelltabellenfeld in welches der Katalog gezogen werden soll, optional</param>
        /// <param name="drawnFieldFidValue">Stelltabellenfeld in welches der Wert gezogen werden soll, falls nicht null, optional</param>
        /// <param name="dataFieldFid">Stelltabellenstringfeld für den Key des Katalogs</param>
        /// <param name="catalogFieldFid">Katalogfeld welches auf das Stelltabellenfeld gezogen werden soll</param>
        /// <param name="record">remote enthaltener Record eines Zustandsautomaten.</param>
        /// <param name="maxageseconds">Definiert die Cachelatenz</param>
        /// <returns><c>true</c>, wenn Operation fehlerfrei ausgefuehrt wurde.</returns>
        public bool SetDrawnFieldValueFromCatalog(IAppContext env, int? drawnFieldFidLabel, int? drawnFieldFidValue, int dataFieldFid, int catalogFieldFid, IRecord record, int? maxageseconds)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            // The label part and the value part run independently, so a failing label part does
            // not stop the value part.
            var result = true;
            if (drawnFieldFidLabel != null)
            {
                var drawnFieldLabel = record.Key.DefDb().IFieldsFId((int)drawnFieldFidLabel);
                if (drawnFieldLabel == null)
                {
                    DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                        , drawnFieldFidLabel.Value.ToString(), record.Key.DefDbTableNo.ToString()));
                    result = false;
                }
                else
                {
                    // In the label part a missing data field, a missing catalog or a missing
                    // catalog field is only logged and leaves result unchanged. Only a missing
                    // label field sets result to false.
                    var dataField = record.Key.DefDb().FieldsFId(dataFieldFid);
                    if (dataField == null)
                    {
                        DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                            , dataFieldFid.ToString(), record.Key.DefDbTableNo.ToString()));
                    }
                    else if (dataField.Catalog == null)
                    {
                        DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3685#Dem Feld mit der FId {0} ist kein Katalog hinterlegt"
                            , dataField.ToString()));
                    }
                    else
                    {
                        var catalogField = dataField.Catalog.FieldsFId(catalogFieldFid);
                        if (catalogField != null)
                        {
                            // The label is the name of the catalog field itself and does not
                            // depend on the record's key value.
                            var catalogValue = catalogField.Name;
                            StateTableAccess.SetDrawnFieldValue(env, record, new FieldValue(drawnFieldLabel, catalogValue));
                        }
                        else
                        {
                            DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                                , catalogFieldFid.ToString(), record.Key.DefDbTableNo.ToString()));
                        }
                    }
                }
            }
            // Without a value field the result of the label part is returned as it is. When both
            // FIds are null, the method returns true and writes nothing.
            if (drawnFieldFidValue == null)
                return result;
            var drawnFieldValue = record.Key.DefDb().IFieldsFId((int)drawnFieldFidValue);
            if (drawnFieldValue == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , drawnFieldFidValue.Value.ToString(), record.Key.DefDbTableNo.ToString()));
                result = false;
            }
            else
            {
                var dataField = record.Key.DefDb().FieldsFId(dataFieldFid);
                if (null == dataField)
                {
                    DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                        , dataFieldFid.ToString(), record.Key.DefDbTableNo.ToString()));
                    result = false;
                }
                else if (dataField.Catalog == null)
                {
                    DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3685#Dem Feld mit der FId {0} ist kein Katalog hinterlegt"
                        , dataField.ToString()));
                    result = false;
                }
                else if (dataField.Catalog.FieldsFId(catalogFieldFid) == null)
                {
                    DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                        , catalogFieldFid.ToString(), record.Key.DefDbTableNo.ToString()));
                    result = false;
                }
                else
                {
                    var catalogValue = StateTableAccess.GetFieldValue<string>(env, dataField.FId, record);
                    var dataValue = catalogValue == null ? null : GetCatalogValue(env, dataField.Catalog.TableNo, catalogValue, catalogFieldFid, maxageseconds);
                    StateTableAccess.SetDrawnFieldValue(env, record, new FieldValue(drawnFieldValue, dataValue));
                    // A successful value write returns true even when the label part set result to
                    // false before.
                    return true;
                }
            }
            return result;
        }
        #endregion SetDrawnFieldValueFromCatalog

        #region SetDrawnFieldValueFromCatalogLabel
        /// <summary>
        /// Der drawnFieldFid aus dem gereichten Record bekommt den Namen des Katalogfeldes mit der Kennung catalogFieldFid
        /// aus dem Katalog des Feldes dataFieldFid.
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="drawnFieldFid">Stelltabellenfeld in welches der Katalog gezogen werden soll</param>
        /// <param name="dataFieldFid">Stelltabellenstringfeld für den Key des Katalogs</param>
        /// <param name="catalogFieldFid">Katalogfeld welches auf das Stelltabellenfeld gezogen werden soll</param>
        /// <param name="record">remote enthaltener Record eines Zustandsautomaten.</param>
        /// <returns><c>true</c>, wenn Operation fehlerfrei ausgefuehrt wurde.</returns>
        public bool SetDrawnFieldValueFromCatalogLabel(IAppContext env, int drawnFieldFid, int dataFieldFid, int catalogFieldFid, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogLabel", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }
            var drawnField = record.Key.DefDb().IFieldsFId(drawnFieldFid);
            if (drawnField == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , drawnFieldFid.ToString(CultureInfo.InvariantCulture), record.Key.DefDbTableNo.ToString()));
                return false;
            }
            var dataField = record.Key.DefDb().FieldsFId(dataFieldFid);
            if (dataField == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , dataFieldFid.ToString(CultureInfo.InvariantCulture), record.Key.DefDbTableNo.ToString()));
                return false;
            }
            if (dataField.Catalog == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldValueWithCatalogLabel", LangHelper.T("3685#Dem Feld mit der FId {0} ist kein Katalog hinterlegt"
                    , dataField.ToString()));
                return false;
            }
            var catalogField = dataField.Catalog.FieldsFId(catalogFieldFid);
            if (catalogField == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetDrawnFieldLabelAndValueWithCatalogLabelAndValue", LangHelper.T("3637#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}. Es kann kein Wert gesetzt werden"
                    , catalogFieldFid.ToString(CultureInfo.InvariantCulture), record.Key.DefDbTableNo.ToString()));
                return false;
            }
            // Only the field name is written. The data field and its catalog are checked only so
            // that a wrong configuration is logged and returns false.
            string outValue = catalogField.Name;
            StateTableAccess.SetDrawnFieldValue(env, record, new FieldValue(drawnField, outValue));
            return true;
        }
        #endregion SetDrawnFieldValueFromCatalogLabel

        #region SetValues
        /// <summary>
        /// Setzt ein oder mehrere Felder eines Datensatzes auf einen gewünschten Wert.
        /// Falls die Feldspalte nicht gültig ist, wird das Feld übersprungen.
        /// Falls die Feldspalte sprachabhängig ist, wird eine Logmeldung ausgegeben und das Feld wird für den aktuellen Sprachkontext beschrieben.
        /// Falls der Wert nicht in einen Datensatz geschrieben werden kann, wird eine Logmeldung ausgegeben,
        /// die Operation wird fortgesetzt und der Rückgabewert auf <c>false</c> gesetzt.
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="record">Datensatz</param>
        /// <param name="values">
        /// Sammlung von FieldValueItems
        /// Falls die DefDbTableNo innerhalb des FieldValueItem <c>null</c> oder mit 0 initialisiert ist, wird die DefDbTableNo des Datensatzes <paramref name="record"/> verwendet.
        /// </param>
        /// <returns><c>false</c>, wenn die Werte nicht gesetzt werden konnten.</returns>
        public bool SetValues(IAppContext env, IRecord record, params FieldValue[] values)
        {
            // A null record returns true, not false, so a caller sees success although nothing was
            // written; only the log shows the problem.
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetFieldValues", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return true;
            }
            var collectedItems = new List<FieldValue>();
            FieldValue[] items;
            try
            {
                // The rule name is read once, before the loop, and is used only in the log
                // messages below.
                var ruleName = env.Find(RuleArgNames.RuleName);

                foreach (var cfiValue in values)
                {
                    if (cfiValue == null)
                        continue;
                    var f = DefUtils.Field(record.Key.DefDbTableNo, cfiValue.FId);
                    if (f == null)
                        continue;
                    // A language-dependent card field is still written, for the current data
                    // language. The log only points to the locale-aware building block and names
                    // the rule that made the call.
                    if (f.IsMultiLang
                        && !string.IsNullOrEmpty(LangHelper.DataLangNo)
                        && DefUtils.CardField(record.Key.DefDbTableNo, f.FId) != null)
                    {
                        DebugLog.Log(env, LogCategories.Debug, "SetFieldValue", LangHelper.T("7856#Das Feld mit der Kennung {0} in {1} ist sprachabhängig. Sie sollten den Baustein SetFieldValue mit gesetztem locale Parameter verwenden. Betroffene Regel: {2}"
                            , f.FId, record.Key.DefDbTableNo, ruleName));
                    }
                    // A table number of 0 on the item means "use the record's table", so only a
                    // non-zero number that differs from the record's own makes the item get logged
                    // and skipped.
                    if (cfiValue.DefDbTableNo != record.Key.DefDbTableNo && cfiValue.DefDbTableNo != 0)
                    {
                        DebugLog.Log(env, LogCategories.Debug, "SetFieldValue", LangHelper.T("7855#Die Tabellennummer des FieldValueItems ({0}) stimmt nicht mit der des Records ({1}) überein. Das Feld {2} konnte nicht auf den Wert {3} gesetzt werden. Betroffene Regel: {4}"
                            , cfiValue.DefDbTableNo, record.Key.DefDbTableNo, f.FId, cfiValue.Value, ruleName));
                        continue;
                    }
                    // The item is rebuilt from the resolved field definition f and the original
                    // value, so what gets written carries the record's field definition rather
                    // than the caller's table number.
                    collectedItems.Add(new FieldValue(f, cfiValue.Value));
                }
                items = collectedItems.ToArray();

                // These record types receive their values through SetValueImplicit and return true
                // at once, without the change-range check and without the test for a deleted
                // record.
                if (record is StateTableTemplate templateRecord)
                {
                    templateRecord.SetValueImplicit(null, null, items);
                    return true;
                }

                if (record is StateTableImport importRecord)
                {
                    importRecord.SetValueImplicit(null, null, items);
                    return true;
                }

                if (record is StateTableExport exportRecord)
                {
                    exportRecord.SetValueImplicit(null, null, items);
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetFieldValues", ex.Message);
                return false;
            }

            // Template, import and export records have already returned inside the try block, so
            // the change-range rules below apply only to other record types. A missing change
            // range, or a commit that is running outside a save context, ends in a
            // ChangeRangeException rather than a false result.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

            if (!changeRange.IsRecordDeleted(record, null))
                return StateTableAccess.SetValue(env, record, items);

            // An empty filtered list on a deleted record returns false without logging, unlike the
            // non-deleted path, where the empty array is handed to StateTableAccess.SetValue.
            if (items.Length == 0)
                return false;
            // Logs one line per entry of the original values, not of the filtered items, so null
            // entries, unknown fields and entries with a foreign table number are reported here
            // too. A null entry makes item.FId throw here, outside the try block.
            foreach (var item in values)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetFieldValues", LangHelper.T("3638#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden."
                    , item.FId.ToString(), record.Key.DefDbTableNo.ToString(), item.ToString())
                + "\r\n" + LangHelper.T("5809#Ein Datensatz darf nach dem Löschen nicht mehr geändert werden."));
            }
            return false;
        }
        #endregion SetValues

        #region SetValuesIfNotEmpty
        /// <summary>
        /// Setzt ein oder mehrere Felder eines Datensatzes auf einen gewünschten Wert, sofern dieser nicht <c>null</c> ist.
        /// Falls die Feldspalte nicht gültig ist, wird das Feld übersprungen.
        /// Falls die Feldspalte sprachabhängig ist, wird eine Logmeldung ausgegeben und das Feld wird für den aktuellen Sprachkontext beschrieben.
        /// Falls der Wert nicht in einen Datensatz geschrieben werden kann, wird eine Logmeldung ausgegeben, 
        /// die Operation wird fortgesetzt und der Rückgabewert auf <c>false</c> gesetzt.
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="record">Datensatz</param>
        /// <param name="values">
        /// Sammlung von FieldValueItems
        /// </param>
        /// <returns><c>false</c>, wenn die Werte nicht gesetzt werden konnten.</returns>
        public bool SetValuesIfNotEmpty(IAppContext env, IRecord record, params FieldValue[] values)
        {
            // As in SetValues, a null record counts as success and only leaves a log entry.
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "SetFieldValuesIfNotEmpty", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return true;
            }

            // Unlike SetValues, this method checks the change range for every record type before
            // it looks at any value, so template, import and export records can raise
            // ChangeRangeException here too.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange);
            if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

            if (changeRange.IsRecordDeleted(record, null))
            {
                // A null values array on a deleted record returns false without logging. On a
                // record that is not deleted, the foreach below throws on a null array.
                if(values == null)
                    return false;

                foreach (var item in values)
                {
                    DebugLog.Log(env, LogCategories.Debug, "SetFieldValues", LangHelper.T("3638#Für das Feld mit der FId {0}, DefDb {1}, kann der Wert {2} nicht gesetzt werden."
                        , item.FId.ToString(), record.Key.DefDbTableNo.ToString(), item.ToString())
                    + "\r\n" + LangHelper.T("5809#Ein Datensatz darf nach dem Löschen nicht mehr geändert werden."));
                }
                return false;
            }

            var collectedItems = new List<FieldValue>();
            foreach (var cfiValue in values)
            {
                if (cfiValue == null)
                    continue;
                var f = DefUtils.Field(record.Key.DefDbTableNo, cfiValue.FId);
                if (f == null)
                    continue;
                if (f.IsMultiLang
                    && !string.IsNullOrEmpty(LangHelper.DataLangNo)
                    && DefUtils.CardField(record.Key.DefDbTableNo, f.FId) != null)
                {
                    var ruleName = env.Find(RuleArgNames.RuleName);
                    DebugLog.Log(env, LogCategories.Debug, "SetFieldValue", LangHelper.T("6261#Das Feld mit der Kennung {0} in {1} ist Sprachabhängig. Sie sollten der Baustein SetFieldValueLang verwenden. Betroffene Regel: {2}"
                        , f.FId, record.Key.DefDbTableNo, ruleName));
                }
                // The multi-language warning above is still logged for a field whose value is
                // null; the null value is only skipped after that.
                if (cfiValue.Value == null)
                    continue;
                // Unlike SetValues, the caller's FieldValue is added as it is. Its own table
                // number is neither checked nor replaced.
                collectedItems.Add(cfiValue);
            }
            var items = collectedItems.ToArray();
            // When no value is left after filtering, the method returns true without calling
            // SetValue, so an all-null call counts as success.
            return collectedItems.Count <= 0 || StateTableAccess.SetValue(env, record, items);
        }
        #endregion SetValuesIfNotEmpty

        #region SetFieldValuesLambda

        /// <summary>
        /// Setzt in einem Datensatz diverse Felder über einen Lambdaausdruck.
        /// Einer der möglichen LambdaAusdrücke beschreibt die Rückgabe-FID als Array (string[] fids).
        /// </summary>
        /// <param name="env">Applikationskontext</param>
        /// <param name="record">Datensatz</param>
        /// <param name="fieldFids">Liste von Feld-IDs</param>
        /// <param name="expr">Lambdaausdruck</param>
        /// <returns>true bei Erfolg, sonst false</returns>
        public bool SetFieldValuesLambda(IAppContext env, IRecord record, IList<int> fieldFids, object expr)
        {
            // This passes null as the fourth argument of SetFieldValuesByList, so the list of FIds
            // and the expression carry the whole request.
            return SetFieldValuesByList(env, record, fieldFids, null, expr);
        }
        #endregion

        #endregion

    }
}
