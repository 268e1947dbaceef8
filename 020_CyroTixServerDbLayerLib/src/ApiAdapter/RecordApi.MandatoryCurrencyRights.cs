/*
 * Checks whether a record and its related records have every mandatory card-view field filled,
 * reading values through an optional change range so that pending edits count. It also runs the
 * currency conversion rule when currency or currency-reference values change. Results for the main
 * currency go through the change range's checks; results for other currencies are written
 * implicitly. Table-right checks either return a localized message or throw a SecurityException,
 * and the detail of that message depends on the network configuration. UTrans rows belonging to an
 * OTrans are fetched one at a time, the next one found by a raw SQL comparison and then reloaded
 * through the filter API.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using CyroTix.Db.Connectionlib;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Configuration;
using CyroTix.Framework.Configuration.Wrapper;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Log;
using CyroTix.Framework.Security.Authentication;
using CyroTix.Framework.Security.Common;
using CyroTix.Framework.Session;
using CyroTix.Framework.StateTables;
using CyroTix.Framework.Util.Extension.TypeExtension;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Util;
using static CyroTix.Server.DbLayer.Lib.Util.StateTable;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Email;
using CyroTix.Server.Network.Lib.Logger;
using CyroTix.Server.Network.Lib.Server.Retro;
using CyroTix.Server.Network.Lib.Server.Socket;
using CyroTix.Server.Network.Lib.Server.Socket.Async;
using CyroTix.Server.Network.Lib.Server.Ssl;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using Newtonsoft.Json;
using NodaTime.Extensions;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;

#endregion

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi : IRecordApi
    {
        /// <summary>
        /// Returns false at the first mandatory field that is not filled, and true otherwise.
        /// Deleted records are skipped, and so is field FId 1000.
        /// </summary>
        public bool AllViewMandatoriesFilled(StateTableKey key, Guid? crId)
        {
            ChangeRangeAdapter changeRange = null;
            // Without an id, no change range is used and the values are read as stored.
            if (crId != null)
            {
                changeRange = ChangeRangeManager.GetChangeRange(crId.Value);
            }
            var record = key.Retrieve(restrictions: SecurityToken.FromThread().GetRestrictionOptions(), changeRange: changeRange);
            if (record == null)
            {
                // When no record comes back, there is nothing to report as missing, so the answer
                // is true.
                return true;
            }

            var toRead = new List<IRecord>();
            if (record.Type == StateTableType.Trans)
            {
                toRead.Add(record);
                // Related UTrans rows are added only when this trans record's card changed or the
                // record was created in the change range. Otherwise only the record itself is
                // checked.
                if (changeRange != null && (changeRange.IsCardChanged(record) || changeRange.IsRecordCreated(record)))
                {
                    var defDb = (DefDbTrans) record.Key.DefDb();
                    toRead.AddRange(defDb.UTranses.SelectMany(utrDefNo => ((StateTableTransReader)record).UTrans(changeRange, utrDefNo.UTrans.TableNo, null, SecurityToken.FromThread().GetRestrictionOptions())));

                    // Every other trans reader in the change range also adds its assigned UTrans
                    // rows, so a pending save of several transactions is checked as a whole.
                    foreach (var newRecord in changeRange.Records.Where(rec => rec is StateTableTransReader && rec!=record).Cast<StateTableTransReader>())
                    {
                        toRead.AddRange(newRecord.AssignedUTrans(changeRange, null, SecurityToken.FromThread().GetRestrictionOptions()));
                    }
                }
            }
            else
            {
                toRead.Add(record);
            }

            foreach (var iRecord in toRead)
            {
                var stateTableReader = iRecord as StateTableReader;
                // A record that the change range marks as deleted needs no filled fields.
                if (stateTableReader != null && changeRange != null && changeRange.IsRecordDeleted(stateTableReader))
                {
                    continue;
                }

                // The fields to check come from the card view of the thread's DefWorld, so the set
                // of mandatory fields follows the caller's security token.
                foreach (var field in DefUtils.DefView(SecurityToken.FromThread().DefWorld, iRecord.Key.DefDbTableNo).CardView.AllCardFields)
                {
                    if (!field.IsMandatory) continue;
                    if (field.FId == 1000) continue;
                    // The value is read through the change range, so an unsaved edit decides
                    // whether the field counts as filled.
                    if (!field.DbField.IsFilled(iRecord.Value<object>(changeRange, field.DbField, null, SecurityToken.FromThread().GetRestrictionOptions())))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Works in two phases. If the batch changes a currency reference field, every field in the
        /// active currency is converted again using the new reference value. Then each currency
        /// field in the batch that is not yet calculated, or whose value is null, is converted
        /// using the record's stored reference value. Values for other currencies are set
        /// implicitly, and the rest go through a change-range check tagged with the rule name.
        /// </summary>
        public void ExecuteRuleCurrencyConversion(StateTableKey key, Guid crId, IApiSession session, params FieldValue[] vals)
        {
            var changeRange = ChangeRangeManager.GetChangeRange(crId);
            var record = key.Retrieve(session, SecurityToken.FromThread().GetRestrictionOptions(), changeRange);
            var defDb = record.Key.DefDb();
            var additionalFields = new List<FieldValue>();
            var calculatedFields = new List<FieldValue>();
            // Only the first value in the batch that maps to a currency reference field starts the
            // reconversion. Values whose FId has no field in the table are skipped.
            var currencyReferenceField = vals.Select(x => defDb.FieldsFId(x.FId)).FirstOrDefault(x => x != null && x.IsCurrencyReference);
            if (currencyReferenceField != null)
            {
                var currency = SecurityToken.FromThread().ActiveCurrency;
                var fieldsOfActiveCurrency = defDb.Fields.Where(x => x.FieldType == FieldType.Currency && x.GetCurrencyFromFId() == currency).ToArray();
                if (!fieldsOfActiveCurrency.Any()) return; //Keine Felder mit aktueller Währung vorhanden

                // If the batch holds no value for that reference field, null is passed on as the
                // reference value.
                var currencyReference = vals.FirstOrDefault(x => x.FId == currencyReferenceField.FId && x.DefDbTableNo == currencyReferenceField.Table.TableNo);
                // Starts from the current decimal values of the active-currency fields.
                // Main-currency conversions collected in otherValues are appended later, so both
                // kinds are checked together.
                additionalFields =
                    fieldsOfActiveCurrency.Select(x => new FieldValue(x, record.ValueType<decimal>(changeRange, x, session))).ToList();
                var otherValues = new List<FieldValue>();
                // Each value is flagged as calculated before it is converted, and entries already
                // flagged are skipped.
                foreach (var t in additionalFields)
                {
                    if (t.Calculated) continue;
                    t.Calculated = true;
                    var conversionField = defDb.FieldsFId(t.FId);
                    // The true flag makes the helper emit null values only when the record's
                    // modifications include the reference field.
                    ExecuteRuleCurrencyConversion(record, changeRange, session,
                        conversionField, t,
                        (DateTime?)currencyReference?.Value,
                        otherValues, calculatedFields, true);
                }

                additionalFields.AddRange(otherValues);
            }

            // Second phase: currency fields in the batch itself.
            foreach (var value in vals)
            {
                var field = defDb.FieldsFId(value.FId);
                if (field != null && field.FieldType == FieldType.Currency)
                {
                    // A value already calculated is converted again only when it is null.
                    if (!value.Calculated || value.Value == null)
                    {
                        value.Calculated = true;
                        // Here the reference field is looked up on the table, not in the batch,
                        // and its stored value is read through the change range.
                        currencyReferenceField = defDb.Fields.FirstOrDefault(x => x.IsCurrencyReference);
                        // Returning here means nothing is written, including anything the first
                        // phase collected.
                        if (currencyReferenceField == null) return;
                        var currencyValue = record.ValueType<DateTime>(changeRange, currencyReferenceField, session);
                        ExecuteRuleCurrencyConversion(record, changeRange, session, field, value, currencyValue, additionalFields, calculatedFields, false);
                    }
                }
            }

            // Values for other currencies are set without running the checks. Main-currency values
            // and first-phase values go through Check below.
            if (calculatedFields.Count > 0) changeRange.SetValueImplicit(record, session, calculatedFields.ToArray());

            if (additionalFields.Count > 0)
            {
                changeRange.Check(session, record, false, SecurityToken.FromThread().GetRestrictionOptions(), true, false, "0.Data.CurrencyConversion",
                    additionalFields.ToArray());
            }
        }

        /// <summary>
        /// Builds the rule context and calls the currency conversion rule with the source FId, its
        /// currency, the value and the reference value. Any result other than a Dictionary&lt;int,
        /// double&gt; counts as empty. For each installed currency except the field's own, the
        /// result keyed by that currency's FId is rounded and added to fieldValues when it is the
        /// main currency, otherwise to sideValues. A missing result adds a null value, unless
        /// hasCurrencyRefFieldChanged is set and the record has no modification of the reference
        /// field.
        /// </summary>
        private static void ExecuteRuleCurrencyConversion(
            StateTableReader record,
            ChangeRangeAdapter changeRange,
            IApiSession session,
            Field field,
            FieldValue fieldChange,
            DateTime? currencyRefValue,
            List<FieldValue> fieldValues,
            List<FieldValue> sideValues,
            bool hasCurrencyRefFieldChanged)
        {
            var defDb = record.Key.DefDb();
            var context = RuleHelper.BuildCurrencyConversionContext(record.Key, changeRange, record, session, SecurityToken.FromThread().GetRestrictionOptions());
            var currencyFromFId = field.GetCurrencyFromFId();
            var result = Logging.Rule("0.Data.CurrencyConversion", context,
                new object[]
                {
                    "fid", fieldChange.FId,
                    "currency", (int)currencyFromFId,
                    "value", fieldChange.Value,
                    "currencyReferenceValue", currencyRefValue
                }) as Dictionary<int, double> ?? new Dictionary<int, double>();

            // Currencies come from the admin API for the thread's install id. The field's own
            // currency is skipped because it is the source value.
            foreach (var currency in CallableFactory.Call<IAdminApi>().GetInstallIdCurrencies(SecurityToken.InstallIdFromThread()).Where(x => x != currencyFromFId).ToArray())
            {
                var isMainCurrency = currency == SecurityToken.FromThread().MainCurrency;
                var conversionFId = field.GetCurrencyFId(currency);
                if (result.ContainsKey(conversionFId))
                {
                    // Rounds with the source field's DecimalDigits, away from zero. For example,
                    // 12.345 with 2 digits gives 12.35, and -12.345 gives -12.35.
                    var value = decimal.Round(Convert.ToDecimal(result[conversionFId]), field.DecimalDigits, MidpointRounding.AwayFromZero);
                    if (isMainCurrency) fieldValues.Add(new FieldValue(defDb.TableNo, conversionFId, value) { Calculated = true });
                    else sideValues.Add(new FieldValue(defDb.TableNo, conversionFId, value) { Calculated = true });
                }
                else
                {
                    // By default a missing rule result clears the target value to null.
                    var currValue = true;
                    if (hasCurrencyRefFieldChanged == true)
                    {
                        var key = new GlobalKey(record.Key);
                        // A record with no modification container in the change range also
                        // suppresses the null values.
                        if (changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out var modificationContainer))
                        {
                            if (modificationContainer.Modifications.All(x => x.Key != 1300 /* currency reference field */))
                            {
                                currValue = false;
                            }
                        }
                        else currValue = false;
                    }
                    if (currValue)
                    {
                        if (isMainCurrency) fieldValues.Add(new FieldValue(defDb.TableNo, conversionFId, null) { Calculated = true });
                        else sideValues.Add(new FieldValue(defDb.TableNo, conversionFId, null) { Calculated = true });
                    }
                }
            }
        }

        /// <summary>
        /// Throws a SecurityException carrying the message whenever the right is missing.
        /// </summary>
        private static void CheckTableRights(int tblNo, TableRights right = TableRights.View)
        {
            var message = CheckTableRightsMessage(tblNo, right);
            if (!string.IsNullOrEmpty(message))
            {
                throw new SecurityException(message);
            }
        }

        /// <summary>
        /// An empty string means the right is granted. Otherwise the message names the right and
        /// the table, using "name (number)" or just the number when the table has no name.
        /// </summary>
        private static string CheckTableRightsMessage(int tblNo, TableRights right = TableRights.View)
        {
            if (RightsSettings.GetRightSettings().CheckTableRight(right, tblNo))
            {
                return string.Empty;
            }

            var tablename = DefUtils.DefDb(tblNo)?.Name?.ToString();
            var message = LangHelper.T("8476#Das Recht '{0}' für die Tabelle '{1}' ist nicht vorhanden.",
                LangHelper.T(right.GetLangAttribute()),
                string.IsNullOrEmpty(tablename) ? tblNo.ToString() : $"{tablename} ({tblNo})");
            // When detailed right messages are switched off, a generic message that names neither
            // the right nor the table replaces the detailed one.
            if (!CallableFactory.Call<IAdminApi>().GetNetworkConfiguration().DetailedRightMessages)
            {
                message = LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können.");
            }

            return message;
        }

        /// <summary>
        /// Returns quietly when the view right is granted. Otherwise it throws with the right
        /// message, or with the generic message when fid is not among the table's catalog-view
        /// fields.
        /// </summary>
        private static void CheckTableRightsCatalogOrView(int tblNo, int fid)
        {
            var message = CheckTableRightsMessage(tblNo);
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            message = CheckTableRightsMessage(tblNo, TableRights.View);
            if (!string.IsNullOrEmpty(message))
            {
                throw new SecurityException(message);
            }
            var field = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld).Tables(tblNo).CatalogView.CatalogFields.FirstOrDefault(f => f.FId == fid);
            if (field == null) throw new SecurityException(LangHelper.T("2166#Es fehlt Ihnen das Recht, diese Aktion durchführen zu können."));
        }

        /// <summary>
        /// Rights are checked only for client calls when the old API flag is off. The row is
        /// selected by OtransGuid alone through the filter API.
        /// </summary>
        public StateTableUTransReader GetFirstUTrans(int utransTableNo, int otransTableNo, Guid otransGuid, FIdOrderSet order = null,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Server calls and old-API clients skip the table-right check.
            if (callSource == CallSource.Client && !NetworkFlags.OldApi)
            {
                CheckTableRights(utransTableNo);
            }

            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(utransTableNo, -1, null,
                new SqlArgSet
                {
                    new FIdArg(FKenns.OtransGuid, otransGuid)
                }, null, session, restrictions) as StateTableUTransReader;
        }

        /// <summary>
        /// Returns the UTrans row that follows currentUTrans for the given OTrans, or null when
        /// there is none. A raw query finds the next row's guid, and the full reader is then loaded
        /// through the filter API.
        /// </summary>
        public StateTableUTransReader GetNextUTrans(Guid currentUTrans, int utransTableNo, int otransTableNo, Guid otransGuid, FIdOrderSet order = null,
            RestrictionSet restrictions = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client && !NetworkFlags.OldApi)
            {
                CheckTableRights(utransTableNo);
            }

            // Without an explicit order, the table's default order from FilterApi decides which
            // row counts as next.
            if (order == null || !order.Any()) order = FilterApi.GetOrderSet(utransTableNo);

            // The subquery reads the current row's comparison value from table 2 by its id and
            // OTRANSGUID. The outer query keeps rows of the UTrans table with a greater value that
            // belong to the given OTrans table number and guid.
            const string query = "SELECT TOP 1 LG FROM #Table({0})# WHERE #ColumnName({1}, 2853)# > (SELECT #ColumnName(2, 2853)# FROM #Table(2)# WHERE #ColumnName(2, 999)# = @currTransId AND OTRANSGUID = @otransGuid) AND #Column({2}, 20001)# = @otransTblNo AND #Column({3}, 20000)# = @otransGuid {4}";
            // The table number fills placeholders {0} to {3}, and {4} takes the ORDER BY clause
            // built for QueryType.Next. Ids are passed as parameters, not put into the text.
            var sql = new Statement(string.Format(query, utransTableNo, utransTableNo, utransTableNo, utransTableNo, FilterApi.BuildOrderBy(utransTableNo, order, QueryType.Next)), new Dictionary<string, object> {
                {"currTransId", currentUTrans}, {"otransGuid", otransGuid}, {"otransTblNo", otransTableNo}
            });
            // The data set is disposed when the block ends, including on the early returns.
            using (var dataSet = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(sql)) {
                if (dataSet == null || dataSet.Count == 0)
                    return null;
                var guid = dataSet.Val2Guid(0, "LG");
                // An empty guid in the LG column is treated the same as no row.
                if (guid == Guid.Empty)
                    return null;
                // The reload applies the session and restrictions. The as cast yields null if the
                // result is not a StateTableUTransReader.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(utransTableNo, -1, null,
                    new SqlArgSet
                    {
                        new FIdArg(FKenns.OtransGuid, otransGuid),
                        new FIdArg(FKenns.OtransTableNo, otransTableNo),
                        new FIdArg(FKenns.UniqueId, guid)
                    }, null, session, restrictions) as StateTableUTransReader;
            }
        }
    }
}
