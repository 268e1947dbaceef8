/*
 * Reads a state table record's series definition string, parses it into a DateSeriesDefinition and
 * writes its parts into the record's separate series fields. Each target field is looked up on the
 * record's table by field id and is written only when the table has it. An empty or null
 * definition string sets every found field to that field's Empty() value. A non-empty string fills
 * the fields with parsed values or with term texts from the first entry of the SVO access manager.
 * All changes are collected first and written in a single SetValue call, which needs a change
 * range from env that is not committing outside a save context.
 */
namespace CyroTix.DBLayer.Traditional.API
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using CyroTix.DBLayer.Traditional.Invoice;
    using CyroTix.DefLib.Access.Db;
    using CyroTix.DefLib.Common.Enum;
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
            // The change range from env decides whether the record may be edited at all; this
            // check runs before the null check on record, so a missing change range throws even
            // when record is null.
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);

            // Committing without a save context is treated like having no change range. Missing
            // context therefore throws, while bad input further down only logs and returns false.
            if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
            {
                throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            }

            // A null record is logged and answered with false, and nothing is written.
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "UpdateSerieFieldsWithSeriesDefinitionString", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            // Local-Field für Definitionsstring aus der Tabelle lesen
            var seriesDefinitionStringField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.FieldSeriesDefinition);
            // Without the definition field on the record's table nothing can be derived, so the
            // field id and the table number are logged and the method returns false.
            if (null == seriesDefinitionStringField)
            {
                DebugLog.Log(env, LogCategories.Error, "UpdateSerieFieldsWithSeriesDefinitionString", 
                                                    LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", 
                                                                    ((int)FKenns.FieldSeriesDefinition).ToString(CultureInfo.InvariantCulture), 
                                                                    record.Key.DefDbTableNo.ToString(CultureInfo.InvariantCulture)));
                return false;
            }

            // Collects every change so that all fields are written together by one SetValue call
            // at the end instead of one call per field.
            var setList = new List<FieldValue>();
            // The definition string may be null or empty, and that selects the clearing branch
            // below.
            var definitionString = StateTableAccess.GetFieldValue<string>(env, (int)FKenns.FieldSeriesDefinition, record);

            // Each lookup gives null when the table lacks that field id, and every later write is
            // guarded by a null check, so tables that carry only some of the series fields are
            // handled. When both the old and the new PeriodicUpdateBasisChangeable fields exist,
            // both are written.
            var intervalField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesIntervall); //"Interval"
            var intervalTypeField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesIntervallArt); //Up to "IntervalType"
            var validDayTypeField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesValidDayType); //Up to "ValidDayType"
            var validDayCorrTypeField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesValidityCorrection); //Up to "ValidDayCorrType"
            var periodicUpdateBasisChangeableField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesFortschBase); //Up to "PeriodicUpdateBasisChangeable"
            var serieStartDateField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesStartDate); //Up to "SerieStartDate"
            var serieEndDateField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesEndDate); //Up to "SerieEndDate"
            var viewInMonthsField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesViewInMonth); //Up to "ViewInMonth"
            var seriesDefinitionGuiStringField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.TransSeriesPlaintextString); //Up to "GuiString"
            // This field is looked up by a numeric id instead of an FKenns member, and the
            // branches below fill it with Empty() or a bool.
            var periodicUpdateBasisPlannedField = DefUtils.Field(record.Key.DefDbTableNo, 20601); //Up to "PeriodicUpdateBasisPlanned"
            var periodicUpdateBasisChangeableNewField = DefUtils.Field(record.Key.DefDbTableNo, (int)FKenns.PeriodicUpdateBasisChangeable); //New "PeriodicUpdateBasisChangeable"

            // Without a definition every present series field gets its own Empty() value, so parts
            // left from an earlier definition do not remain in the record.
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
                // Every value written in this branch comes from this one parsed object.
                var dateSeriesDefinition = new DateSeriesDefinition(definitionString);

                if (intervalField != null)
                {
                    // The interval count is stored as the parsed value, with no term lookup.
                    setList.Add(new FieldValue(intervalField, dateSeriesDefinition.Intervall));
                }

                if (intervalTypeField != null)
                {
                    // termTrans stays null when no case below matches, and that null is still
                    // added to setList. A daily interval whose day type is none of the three
                    // checked values is one such case.
                    string termTrans = null;

                    // Interval types become the DefaultValue of a term entry; for example, Weekly
                    // writes the default value of TermsDefinitions.TransDates.RangeKindWeek.
                    switch (dateSeriesDefinition.IntervalType)
                    {
                        case IntervalTypes.Dayly:
                            // Daily intervals need a second choice by day type: Normal,
                            // BusinessDay and Holiday each map to their own range-kind term.
                            if (dateSeriesDefinition.DaylyDayType == DaylyDayTypes.Normal)
                            {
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
                    // As with the interval type, an unmatched valid day type leaves termTrans
                    // null, which is still written.
                    string termTrans = null;

                    // Unlike the interval type above, these texts come from ToString() of the term
                    // entry rather than from its DefaultValue.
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

                    // Maps the four correction kinds Earlier, Later, Nearest and Skip to their
                    // ValidEarlier, ValidLater, ValidNearest and ValidSkip terms.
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
                    // The old changeable field stores text rather than a bool: true writes the
                    // AutoSchedul term and false writes the NotAutoSchedul term.
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableField, dateSeriesDefinition.PeriodicUpdateBasisChangeable ? SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.AutoSchedul").ToString() : SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.TransDates.NotAutoSchedul").ToString()));
                }

                if (serieStartDateField != null)
                {
                    // The start date is written as parsed, without conversion.
                    setList.Add(new FieldValue(serieStartDateField, dateSeriesDefinition.SerieStartDate));
                }

                if (serieEndDateField != null)
                {
                    // An end date is stored only for a fixed end kind; any other kind empties the
                    // field so an earlier fixed date does not remain. The object cast gives both
                    // branches of the conditional one type.
                    setList.Add(new FieldValue(serieEndDateField, dateSeriesDefinition.SerieEndKindType == SerieEndKindTypes.Fix ? (object)dateSeriesDefinition.SerieEndDate : serieEndDateField.Empty()));
                }

                if (viewInMonthsField != null)
                {
                    // Stored as an invariant-culture string, so a ViewInMonths of 12 becomes "12"
                    // whatever the session culture.
                    setList.Add(new FieldValue(viewInMonthsField, dateSeriesDefinition.ViewInMonths.ToString(CultureInfo.InvariantCulture)));
                }

                if (seriesDefinitionGuiStringField != null)
                {
                    // set GuiString field in session language
                    setList.Add(new FieldValue(seriesDefinitionGuiStringField, dateSeriesDefinition.GetStringRepresentation()));

                    // set GuiString field in additional trans languages
                    LHLangs mainLanguage = CallableFactory.Call<IAdminApi>().GetMainLanguage(SecurityToken.InstallIdFromThread());
                    // The main language is skipped in the loop; each other install language gets
                    // its own GuiString field, and the text is rendered with
                    // GetStringRepresentation for that language.
                    var installLangs = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());
                    foreach (var langString in installLangs)
                    {
                        if (LangHelper.FromString(langString) != mainLanguage)
                        {
                            // The language-specific field id is derived by LangHelper from the
                            // language string and the base GuiString field id.
                            int fid = LangHelper.GetFIdFromLang(langString, (int)FKenns.TransSeriesPlaintextString);

                            var field = DefUtils.Field(record.Key.DefDbTableNo, fid);
                            // Languages whose derived field does not exist on this table are
                            // skipped without a log entry.
                            if (field != null)
                            {
                                setList.Add(new FieldValue(field, dateSeriesDefinition.GetStringRepresentation(langString)));
                            }
                        }
                    }
                }

                if (periodicUpdateBasisPlannedField != null)
                {
                    // The field receives the negation of the parsed PeriodicUpdateBasisPlanned
                    // flag, so a definition with the flag set to true stores false.
                    setList.Add(new FieldValue(periodicUpdateBasisPlannedField, !dateSeriesDefinition.PeriodicUpdateBasisPlanned));
                }

                if (periodicUpdateBasisChangeableNewField != null)
                {
                    // Unlike the old changeable field, which gets a term text, the new field
                    // stores the parsed bool directly.
                    setList.Add(new FieldValue(periodicUpdateBasisChangeableNewField, dateSeriesDefinition.PeriodicUpdateBasisChangeable));
                }
            }

            // When the table has none of the series fields, setList is empty and true is returned
            // without calling SetValue; otherwise the result of SetValue for all collected values
            // is returned.
            return (setList.Count <= 0 || StateTableAccess.SetValue(env, record, setList.ToArray()));
        }
    }
}
