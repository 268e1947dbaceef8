namespace CyroTix.DBLayer.Traditional.API
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using CyroTix.DBLayer.Traditional.Invoice;
    using CyroTix.DefLib.Access.Db;
    using CyroTix.Framework.Session;
    using CyroTix.MultiLang;
    using CyroTix.Process.Lib.Util;
    using CyroTix.Server.Configuration.Lib.Util;
    using CyroTix.Server.CoreApi.Lib;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
    using CyroTix.Server.DbLayer.Api.Lib.Util;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Toolkit.Consts;
    using CyroTix.Toolkit.DB;
    using CyroTix.Vfm.Common.StateTables;
    using CyroTix.Vfm.Common.Types;
    using ZalroNor.Context;
    using CyroTix.Framework.Logging;

    /// <summary>
    /// Die Erbende Klasse <see cref="LhStateTableApi"/> beinhaltet alle Apis für den entsprechenden Service.
    /// </summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Setzt die einzelnen Bestandteile des Serien-Definitions-String in die entsprechenden Felder des Datensatzes
        /// </summary>
        /// <param name="env">Die Umgebung eines SAUs.</param>
        /// <param name="record">Interface für Datensätze, welche vom Server zurückgegeben oder erwartet werden</param>
        /// <returns>ist true, wenn alle möglichen Unterfelder gesetzt wurden, ansonsten false</returns>
        public bool CheckSeriesDefinitionString(IAppContext env, IRecord record)
        {
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);

            // Writing values requires an open change range; while it is committing, writes are
            // only allowed inside a save context, otherwise the call is rejected with an exception
            // rather than a false result.
            if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
            {
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "UpdateSerieFieldsWithSeriesDefinitionString", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            // Local-Field für Definitionsstring aus der Tabelle lesen
            var seriesDefinitionStringField = DefUtils.Field(record.Key.DefDbTableNo, 2347);
            if (null == seriesDefinitionStringField)
            {
                DebugLog.Log(env, LogCategories.Error, "UpdateSerieFieldsWithSeriesDefinitionString", 
                                                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", 
                                                                    2347.ToString(CultureInfo.InvariantCulture), 
                                                                    record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture)));
                return false;
            }

            var setList = new List<FieldValue>();
            var definitionString = StateTableAccess.GetFieldValue<string>(env, 2347, record);

            var intervalField = DefUtils.Field(record.Key.DefDbTableNo, 72); //"Interval"
            var intervalTypeField = DefUtils.Field(record.Key.DefDbTableNo, 73); //Up to "IntervalType"
            var validDayTypeField = DefUtils.Field(record.Key.DefDbTableNo, 2259); //Up to "ValidDayType"
            var validDayCorrTypeField = DefUtils.Field(record.Key.DefDbTableNo, 2263); //Up to "ValidDayCorrType"
            var periodicUpdateBasisChangeableField = DefUtils.Field(record.Key.DefDbTableNo, 2264); //Up to "PeriodicUpdateBasisChangeable"
            var serieStartDateField = DefUtils.Field(record.Key.DefDbTableNo, 2261); //Up to "SerieStartDate"
            var serieEndDateField = DefUtils.Field(record.Key.DefDbTableNo, 2262); //Up to "SerieEndDate"
            var viewInMonthsField = DefUtils.Field(record.Key.DefDbTableNo, 2346); //Up to "ViewInMonth"
            var seriesDefinitionGuiStringField = DefUtils.Field(record.Key.DefDbTableNo, 2348); //Up to "GuiString"
            var periodicUpdateBasisPlannedField = DefUtils.Field(record.Key.DefDbTableNo, 20601); //Up to "PeriodicUpdateBasisPlanned"
            var periodicUpdateBasisChangeableNewField = DefUtils.Field(record.Key.DefDbTableNo, 20602); //New "PeriodicUpdateBasisChangeable"

            // An empty definition clears every sub-field present on the table, so stale series
            // data does not survive after the definition string is removed.
            if (string.IsNullOrEmpty(definitionString))
            {
                if (intervalField != null)
                {
                    setList.Add(new FieldValue(intervalField, intervalField.Empty()));
                }

                if (intervalTypeField != null)
                {
                    setList.Add(new FieldValue(intervalTypeField, intervalTypeField.Empty()));
                }

                if (validDayTypeField != null)
                {
                    setList.Add(new FieldValue(validDayTypeField, validDayTypeField.Empty()));
                }

                if (validDayCorrTypeField != null)
                {
                    setList.Add(new FieldValue(validDayCorrTypeField, validDayCorrTypeField.Empty()));
                }

                if (periodicUpdateBasisChangeableField != null)
                {
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableField, periodicUpdateBasisChangeableField.Empty()));
                }

                if (serieStartDateField != null)
                {
                    setList.Add(new FieldValue(serieStartDateField, serieStartDateField.Empty()));
                }

                if (serieEndDateField != null)
                {
                    setList.Add(new FieldValue(serieEndDateField, serieEndDateField.Empty()));
                }

                if (viewInMonthsField != null)
                {
                    setList.Add(new FieldValue(viewInMonthsField, viewInMonthsField.Empty()));
                }

                if (seriesDefinitionGuiStringField != null)
                {
                    setList.Add(new FieldValue(seriesDefinitionGuiStringField, seriesDefinitionGuiStringField.Empty()));
                }

                if (periodicUpdateBasisPlannedField != null)
                {
                    setList.Add(new FieldValue(periodicUpdateBasisPlannedField, periodicUpdateBasisPlannedField.Empty()));
                }

                if (periodicUpdateBasisChangeableNewField != null)
                {
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableNewField, periodicUpdateBasisChangeableNewField.Empty()));
                }
            }
            else
            {
                // Each sub-field is filled only if the table defines it; tables carrying a subset
                // of these fields are handled without error.
                var dateSeriesDefinition = new DateSeriesDefinition(definitionString);

                if (intervalField != null)
                {
                    setList.Add(new FieldValue(intervalField, dateSeriesDefinition.Intervall));
                }

                if (intervalTypeField != null)
                {
                    string termTrans = null;

                    // Interval types other than the four listed, or a daily type that is none of
                    // the three, leave termTrans null, which then writes null into the field.
                    switch (dateSeriesDefinition.IntervalType)
                    {
                        case IntervalTypes.Dayly:
                            if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.Normal)
                            {
                                // The interval type label uses the term's DefaultValue, while the
                                // fields below use the term's ToString(); keep this difference in
                                // mind when changing term lookups.
                                termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindDay").DefaultValue;
                            }
                            else if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.BusinessDay)
                            {
                                termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindBusinessDay").DefaultValue;
                            }
                            else if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.Holiday)
                            {
                                termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindHoliDay").DefaultValue;
                            }

                            break;

                        case IntervalTypes.Weekly:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindWeek").DefaultValue;
                            break;

                        case IntervalTypes.Monthly:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindMonth").DefaultValue;
                            break;

                        case IntervalTypes.Yearly:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.RangeKindYear").DefaultValue;
                            break;
                    }

                    setList.Add(new FieldValue(intervalTypeField, termTrans));
                }

                if (validDayTypeField != null)
                {
                    string termTrans = null;

                    switch (dateSeriesDefinition.ValidDayType)
                    {
                        case ValidDayTypes.AllDays:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.AllDays").ToString();
                            break;

                        case ValidDayTypes.WorkingDays:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.WorkingDays").ToString();
                            break;

                        case ValidDayTypes.HoliDays:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.HoliDays").ToString();
                            break;
                    }

                    setList.Add(new FieldValue(validDayTypeField, termTrans));
                }

                if (validDayCorrTypeField != null)
                {
                    string termTrans = null;

                    switch (dateSeriesDefinition.ValidDayCorrType)
                    {
                        case ValidDayCorrTypes.Earlier:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.ValidEarlier").ToString();
                            break;

                        case ValidDayCorrTypes.Later:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.ValidLater").ToString();
                            break;

                        case ValidDayCorrTypes.Nearest:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.ValidNearest").ToString();
                            break;

                        case ValidDayCorrTypes.Skip:
                            termTrans = SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.ValidSkip").ToString();
                            break;
                    }

                    setList.Add(new FieldValue(validDayCorrTypeField, termTrans));
                }

                if (periodicUpdateBasisChangeableField != null)
                {
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableField, dateSeriesDefinition.PeriodicUpdateBasisChangeable ? SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.AutoSchedul").ToString() : SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.NotAutoSchedul").ToString()));
                }

                if (serieStartDateField != null)
                {
                    setList.Add(new FieldValue(serieStartDateField, dateSeriesDefinition.SerieStartDate));
                }

                if (serieEndDateField != null)
                {
                    // The end date is written only for a fixed end kind; any other end kind clears
                    // the field so an older date does not remain on the record.
                    setList.Add(new FieldValue(serieEndDateField, dateSeriesDefinition.SerieEndKindType == SerieEndKindTypes.Fix ? (object)dateSeriesDefinition.SerieEndDate : serieEndDateField.Empty()));
                }

                if (viewInMonthsField != null)
                {
                    // Months are written as an invariant-culture string so the stored text does
                    // not depend on the server culture.
                    setList.Add(new FieldValue(viewInMonthsField, dateSeriesDefinition.ViewInMonths.ToString(CultureInfo.InvariantCulture)));
                }

                if (seriesDefinitionGuiStringField != null)
                {
                    // set GuiString field in session language
                    setList.Add(new FieldValue(seriesDefinitionGuiStringField, dateSeriesDefinition.GetStringRepresentation()));

                    // set GuiString field in additional trans languages
                    LHLangs mainLanguage = CallableFactory.Call<IAdminApi>().GetMainLanguage(SecurityToken.InstallIdFromThread());
                    var installLangs = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());
                    foreach (var langString in installLangs)
                    {
                        // The main language is skipped here because the GuiString field above
                        // already received the representation; every other installed language gets
                        // its own field whose id is derived from 2348, and languages without such
                        // a field on this table are silently left out.
                        if (LangHelper.FromString(langString) != mainLanguage)
                        {
                            int fid = LangHelper.GetFIdFromLang(langString, 2348);

                            var field = DefUtils.Field(record.Key.DefDbTableNo, fid);
                            if (field != null)
                            {
                                setList.Add(new FieldValue(field, dateSeriesDefinition.GetStringRepresentation(langString)));
                            }
                        }
                    }
                }

                if (periodicUpdateBasisPlannedField != null)
                {
                    // The stored value is the negation of PeriodicUpdateBasisPlanned, so this
                    // field holds true when the definition is not planned; changing this inverts
                    // the meaning for every reader of the field.
                    setList.Add(new FieldValue(periodicUpdateBasisPlannedField, !dateSeriesDefinition.PeriodicUpdateBasisPlanned));
                }

                if (periodicUpdateBasisChangeableNewField != null)
                {
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableNewField, dateSeriesDefinition.PeriodicUpdateBasisChangeable));
                }
            }

            // An empty list counts as success without calling SetValue, so the method returns
            // false only when the record is null, field 2347 is missing, or the write itself
            // fails.
            return (setList.Count <= 0 || StateTableAccess.SetValue(env, record, setList.ToArray()));
        }

        /// <summary>
        /// Berechnet den Intervall zweier gegebener Zeit- und Datumsangaben.
        /// </summary>
        /// <param name="env">Die Umgebung eines SAUs.</param>
        /// <param name="startDate">Startdatum</param>
        /// <param name="endDate">Endedatum</param>
        /// <param name="startTime">Startzeit im Format hh:mm</param>
        /// <param name="endTime">Endzeit im Format hh:mm</param>
        /// <returns>Ergebnis des Intervalls</returns>
        public Intervall CalculateDuration(IAppContext env, DateTime? startDate, DateTime? endDate, Intervall? startTime, Intervall? endTime)
        {
            // Without a start date there is nothing to measure, so a zero interval is returned
            // rather than an exception.
            if (!startDate.HasValue)
            {
                return new Intervall(0d);
            }

            // A missing end date means the span stays within the start day; together with the
            // defaults below, a start date alone gives 24 hours.
            if (!endDate.HasValue)
            {
                endDate = startDate;
            }

            if (!startTime.HasValue)
            {
                startTime = new Intervall(0, 0);
            }

            if (!endTime.HasValue)
            {
                endTime = new Intervall(24, 0);
            }

            // An end time of exactly 24:00 cannot be passed to the DateTime constructor (hours
            // must be 0-23), so it is rewritten as 00:00 on the following day. Example: 2024-03-05
            // with no end time becomes 2024-03-06 00:00, giving a full day of 1440 minutes from a
            // 00:00 start.
            if (endTime.Value.TotalMinutes == 1440) //24h
            {
                endTime = new Intervall(0d);
                endDate = endDate.Value.Date.AddDays(1);
            }

            // Seconds are dropped and only hours and minutes of the Intervall are used, so a start
            // time of 08:30:45 counts as 08:30.
            var fromDateTime = new DateTime(startDate.Value.Year, startDate.Value.Month, startDate.Value.Day, startTime.Value.Hours, startTime.Value.Minutes, 0);
            var toDateTime = new DateTime(endDate.Value.Year, endDate.Value.Month, endDate.Value.Day, endTime.Value.Hours, endTime.Value.Minutes, 0);

            // The result is always the absolute span, so swapped start and end values yield the
            // same positive duration instead of a negative one.
            return new Intervall(fromDateTime < toDateTime ? (toDateTime - fromDateTime) : (fromDateTime - toDateTime));
        }

        /// <summary>
        /// Berechnet die abhängigen Positionen einer Rechnung
        /// and setzt die Werte in die entsprechende table
        /// </summary>
        /// <param name="env">Die Umgebung eines SAUs.</param>
        /// <param name="fIdAmount">Id für Amount</param>
        /// <param name="fIdDiscount">Id für Discount</param>
        /// <param name="fIdTradeDiscount">Id für TradeDiscount</param>
        /// <param name="fIdNet">Id für Net</param>
        /// <param name="fIdVat">Id für Vat</param>
        /// <param name="fIdGross">Id für Gross</param>
        /// <param name="record"> der Record</param>
        /// <returns>Position der Rechnung</returns>
        public InvoiceLineItem InvoiceLineItem(IAppContext env, int fIdAmount, int fIdDiscount, int fIdTradeDiscount, 
                                                        int fIdNet, int fIdVat, int fIdGross, IRecord record)
        {
            // A null record is logged and yields null instead of throwing.
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "InvoiceLineItem", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                LogWrapper.Write("InvoiceLineItem: record is null", LogCategories.Debug );
                return null;
            }

            try
            {
                // all calculated fields must transfer implicitly, non calculated fields must be transfer explicitly  
                var setTransferringImplicitlyList = new List<FieldValue>();

                var amount = StateTableAccess.GetFieldValueType<decimal>(env, fIdAmount, record);
                var discount = StateTableAccess.GetFieldValueType<decimal>(env, fIdDiscount, record);
                var tradeDiscount = StateTableAccess.GetFieldValueType<decimal>(env, fIdTradeDiscount, record);
                var vat = StateTableAccess.GetFieldValueType<decimal>(env, fIdVat, record);

                // Net and gross are derived inside InvoiceLineItem from amount, discount, trade
                // discount and VAT; this method only decides how those results are written back.
                var li = new InvoiceLineItem(amount, discount, tradeDiscount, vat);

                // skip set net or gross if calculate not perform
                if (!li.IsCalculated)
                {
                    return li;
                }

                var setList = new List<FieldValue>();

                FieldValue fieldValue;

                ChangeRangeAdapter crAdapter = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                
                // TryGetFieldValue fails when the field id does not exist on the table, in which
                // case net is neither read nor written.
                if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdNet, li.Net, out fieldValue))
                {
                    Field fieldNet = DefUtils.Field(record.Key.DefDbTableNo, fIdNet);
                    // A field that already holds a value, or a non-zero result, is set explicitly;
                    // only a still-empty field receiving zero goes through the implicit path.
                    if (fieldNet.IsFilled(record.Value<object>(crAdapter, fieldNet, env.Find<IApiSession>(RuleArgNames.Session)))
                        || li.Net != 0)
                    {
                        // if net contain already a value we set it explicit
                        setList.Add(fieldValue);
                    }
                    else
                    {
                        // calculated fields must transfer implicitly (for calling scripts method) 
                        setTransferringImplicitlyList.Add(fieldValue);
                    }
                }

                if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdGross, li.Gross, out fieldValue))
                {
                    Field fieldGross = DefUtils.Field(record.Key.DefDbTableNo, fIdGross);
                    if (fieldGross.IsFilled(record.Value<object>(crAdapter, fieldGross, env.Find<IApiSession>(RuleArgNames.Session)))
                        || li.Gross != 0)
                    {
                        // if gross contain already a value we set it explicit
                        setList.Add(fieldValue);
                    }
                    else
                    {
                        // calculated fields must transfer implicitly (for calling scripts method) 
                        setTransferringImplicitlyList.Add(fieldValue);
                    }
                }

                // Explicit values are written before implicit ones; each write runs only when its
                // list has entries.
                if (setList.Count > 0)
                {
                    StateTableAccess.SetValue(env, record, setList.ToArray());
                }

                if (setTransferringImplicitlyList.Count > 0)
                {
                    StateTableAccess.SetValueImplicit(env, record, setTransferringImplicitlyList.ToArray());
                }

                return li;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "InvoiceLineItem", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.LogException(ex, "InvoiceLineItem: error on creating invoiceLineItem", LogCategories.Debug);
                return null;
            }
        }
    }
}
