/*
 * Converts appointment series in table 3 that still lack a series definition string into series
 * driven by a generated DateSeriesDefinition. SetupSeriesOf960 queries the distinct series GUIDs
 * that need this and hands each one to SetupSerieOf960. That method reads the series' rows and
 * builds the definition from the last row's legacy text and date fields via
 * GetSerieDefinitionString and GetDateSeriesDefinitionFrom960Values. It expands the definition
 * into dates with GetSerieDates, then writes a template row and one row per generated date through
 * a single change range. Get10ValFrom960Val turns the legacy texts into the numeric codes that the
 * mapping switches on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using CyroTix.DBLayer.Traditional.Serie;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Vfm.Common.Types;
using CyroTix.Vfm.Common.StateTables;
using FIdOrder = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.FIdOrder;
using FIdOrderSet = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.FIdOrderSet;
using Enum = System.Enum;
using CyroTix.Db.Connectionlib;

namespace CyroTix.DBLayer.Traditional.Migration {
	public class SetSeriesOf960 {
        // Field ids of table 3 (appointments)
        private const int FieldIdSeriesDate = 138;
        /// <summary>
        /// If any row of a series holds "1" here, SetupSerieOf960 skips that series. The template
        /// row created during migration is given this value.
        /// </summary>
        private const int FieldIdIsFixed = 7901;
        private const int FieldIdSerie = 19999;
        /// <summary>
        /// Receives the generated definition string. The selection query only picks series whose
        /// value in this column is null, so migrated series drop out of later runs.
        /// </summary>
        private const int FieldIdSeriesInfo = 2347;
        /// <summary>
        /// Set to today on the template row and to the generated occurrence date on every other
        /// row.
        /// </summary>
        private const int FieldIdTermDate = 2349;
        /// <summary>
        /// Unit text and interval width are both required. Without them no definition is built and
        /// the series is left unchanged.
        /// </summary>
        private const int FieldIdUnit = 73;
        private const int FieldIdIntervalWidth = 72;
        /// <summary>
        /// Optional base date. When present, it replaces the first appointment date as the series
        /// start for weekly, monthly and yearly series and turns on nearest-date alignment in
        /// GetSerieDates.
        /// </summary>
        private const int FieldIdSeriesStart = 2261;
        private const int FieldIdSeriesEnd = 2262;
        private const int FieldIdView = 2346;
        private const int FieldIdValidity = 2259;
        private const int FieldIdValidCorr = 2263;
        private const int FieldIdPeriodicUpdateBasis = 2264;

        /// <summary>
        /// Returns false only when the query or the loop throws. The per-series results of
        /// SetupSerieOf960 are ignored, so a series that fails neither stops the others nor changes
        /// the result.
        /// </summary>
        public static bool SetupSeriesOf960(SecurityToken token, int mandantid, IApiSession session) {
            try {
                // Handle to Database
                var dbHandle = DbConnectionPool.Pool(token.InstallId);

                // Without "order by": else error with "DISTINCT"
                var sqlProc = new StringBuilder(@"SELECT DISTINCT #Column(3,19999)# FROM #Table(3)# WHERE #Column(3,2347)# IS NULL AND #Column(3,19999)# IS NOT NULL AND (#Column(3,7900)# IS NULL OR #Column(3,7900)# = 0)");
                
                sqlProc.Append(" AND #column(3,8003)# IS NULL");

                // The result holds a single column of series GUIDs. Its name is read back from the
                // result set, and each row's value is passed on with "" as the fallback argument
                // of Val.
                var dsData = ((DataSet) dbHandle.ExecuteQuery<DataSetRecordSet>(new Statement(sqlProc.ToString()), true, false)).Tables[0];
                string fieldNameSerieGuid = dsData.Columns[0].ColumnName;

                foreach (DataRow dr in dsData.Rows) {
                    SetupSerieOf960(DataSetRecordSet.Val(dr, fieldNameSerieGuid, ""), session);
                }

                return true;
            } catch (Exception ex) {
                return false;
            }
        }

        /// <summary>
        /// Returns false before any write when the rows can't be loaded, a row is already marked
        /// fixed, or no definition or dates can be built. Later false returns leave in place any
        /// saves the change range has already made. An exception, including the one an empty row
        /// list causes at index 0, also gives false.
        /// </summary>
        private static bool SetupSerieOf960(string serieGuid, IApiSession session) {
            try {
                // DefinitionsDB Tt: Serientermin
                DefDb defDbTransfer = DefUtils.DefDb(3);
                var ffidxd = defDbTransfer.FieldsFId(FKenns.Xd_Serientermin);

                var callFilterApi = CallableFactory.Call<IFilterApi>();

                // Rows come back in ascending order of the series date field. Index 0 is therefore
                // the earliest row, and the last index is the latest row, whose values define the
                // series.
                var serietermine = callFilterApi.InternalRetrieveAll(defDbTransfer.TableNo, -1, null,
                    new SqlArgSet { new FIdArg(FKenns._global_Serie, serieGuid, null, false) }, new FIdOrderSet { new FIdOrder(DbOrder.Asc, FieldIdSeriesDate) }, session);

                if (serietermine == null) {
                    return false;
                }

                List<StateTableReader> lsserietermine = serietermine.ToList();

                var fieldTemplate = defDbTransfer.FieldsFId(FieldIdIsFixed);

                // A row with the fixed flag "1" means the series already has a template row, so
                // the series is not migrated a second time.
                if (lsserietermine.Any(termin => termin.Value<string>(null, fieldTemplate, session) == "1")) {
                    return false;
                }

                // The first date comes from the earliest row and is later used to align the
                // generated dates to the existing appointments.
                DateTime? firstDate = lsserietermine[0].ValueType<DateTime>(null, ffidxd, session);

                bool checkDate;
                string serieTemplatesDefinitionString;

                DateSeriesDefinition dsd;
                // The definition is built from the last row's legacy values, not the first row's.
                if (!GetSerieDefinitionString(defDbTransfer, lsserietermine[lsserietermine.Count - 1], firstDate, session,
                    out serieTemplatesDefinitionString, out checkDate, out dsd)) {

                    return false;
                }

                List<DateTime> ldates;
                if (!GetSerieDates(dsd, checkDate, firstDate, out ldates)) {
                    return false;
                }

				//SerieChanges -> copy last template data
				ChangeRangeAdapter cre = new ServerChangeRange(null, session, LockPriority.Bestätigung);
				// Copies the last row into the change range as the new template. It gets the fixed
				// flag, the series GUID and today as term date, and it is the source for any extra
				// rows added further below.
				StateTableReader überarbeitung = (StateTableReader)lsserietermine[lsserietermine.Count - 1].Copy(null, LockPriority.Bestätigung, cre);
				
				var fieldIsFix = defDbTransfer.FieldsFId(FieldIdIsFixed);
				var fieldSerie = defDbTransfer.FieldsFId(FieldIdSerie);
				cre.SetValueImplicit(überarbeitung, session, new FieldValue(fieldIsFix, "1"));
                object value2 = fieldSerie.FormatDbToLh(serieGuid);
                cre.SetValueImplicit(überarbeitung, session, new FieldValue(fieldSerie, value2)); // necessary when changed!
				var fieldSeriesInfo = defDbTransfer.FieldsFId(FieldIdSeriesInfo);
				var fieldTermDate = defDbTransfer.FieldsFId(FieldIdTermDate);
				cre.SetValueImplicit(überarbeitung, session, new FieldValue(fieldTermDate, DateTime.Today));
				
				// The definition string goes to the template through Check rather than
				// SetValueImplicit. A false result aborts the series before the template is saved.
				if (!cre.Check(session, überarbeitung, true, null, false, false, new FieldValue(fieldSeriesInfo, serieTemplatesDefinitionString))) {
					return false;
				}
				
				// Only the template's save result is inspected. The saves made in the loops below
				// are not checked.
				var retnOverworked = cre.Save();
				if (retnOverworked == null || retnOverworked.Result == ApiCallResult.Error) {
					return false;
				}
				
				//new created termine:
				int i = 0;
				
				//Alle Termine durchlaufen: ggf löschen oder anpassen!
				foreach (var termin in lsserietermine) {
                    // Existing rows are paired with generated dates by position, so row i gets
                    // ldates[i] and rows past the date count are deleted. Example: 5 existing rows
                    // and 3 dates update rows 0 to 2 and delete rows 3 and 4.
                    if (i >= ldates.Count) {
						//löschen
						cre.Delete(session, null, false, termin);
					} else {
						//anpassen
						if (!cre.Check(session, termin, true, null, false, false, new FieldValue(defDbTransfer.FieldsFId(FieldIdSeriesInfo), serieTemplatesDefinitionString))) {
							return false;
						}
                        if (!cre.Check(session, termin, true, null, false, false, new FieldValue(defDbTransfer.FieldsFId(FieldIdTermDate), ldates[i]))) {
                            return false;
                        }
                    }
				    // Saved after every existing row, whether it was updated or deleted.
				    cre.Save();
						
					i++;
				}
				
				//not enought entries? Add new entry!
				while (i < ldates.Count)
				{
					// Each remaining date gets its own copy of the template. Example: 2 existing
					// rows and 4 dates produce two copies, for ldates[2] and ldates[3].
					var newRow = überarbeitung.Copy(null, LockPriority.Bestätigung, cre);
                    if (!cre.Check(session, newRow, true, null, false, false, new FieldValue(defDbTransfer.FieldsFId(FieldIdSeriesInfo), serieTemplatesDefinitionString))) {
						return false;
					}

                    if (!cre.Check(session, newRow, true, null, false, false, new FieldValue(defDbTransfer.FieldsFId(FieldIdTermDate), ldates[i]))) {
                        return false;
			        }
					
					i++;
				}
				
				//save last if not save
				cre.Save();

                return true;
            } catch (Exception ex) {
                return false;
            }
		}

        /// <summary>
        /// Prüft, ob die serietermine valide sind und generiert die Definitionssting. 
        /// Gibt false zurück falls invalide.
        /// </summary>
        /// <param name="defDbTrans"></param>
        /// <param name="str"></param>
        /// <param name="definitonString"></param>
        /// <param name="session">initialized session! used for reading values from db-entries</param>
        /// <returns></returns>
        public static bool GetSerieDefinitionString(DefDb defDbTrans, StateTableReader str, out string definitonString, IApiSession session) {
            // The first date is read from this row's series date field, and .Value throws when
            // that field is empty. Only the definition string is returned; the built definition
            // and the alignment flag are discarded.
            var fieldxdserientermin = defDbTrans.FieldsFId(FieldIdSeriesDate);
            DateTime firstDate = str.ValueType<DateTime>(null, fieldxdserientermin, session).Value;

            return GetSerieDefinitionString(defDbTrans, str, firstDate, session, out definitonString, out bool checkFirstDate, out _);
        }

        /// <summary>
        /// Erzeugt aus den 960-Werten die Seriendefinition. 
        /// Gibt null zurück falls invalide.
        /// </summary>
        /// <returns></returns>
        public static DateSeriesDefinition GetDateSeriesDefinitionFrom960Values(string intervalType960, decimal? intervall960, DateTime? serieBase960, DateTime? serieEnd960, 
            string sicht960, string validation960, string validCorr960, string periodicUpdateBasis960, DateTime? firstDate, out bool checkFirstDate, int viewInMonths = -1)
        {
            var retn = new DateSeriesDefinition();

            checkFirstDate = false;

            // Null is returned when the unit text, the interval width or the first date is
            // missing. Every other input has a fallback.
            if (intervalType960 == null || !intervall960.HasValue || !firstDate.HasValue) {
                return null;
            }
            
            // No end date makes the series open-ended.
            if (!serieEnd960.HasValue) {
                retn.SerieEndKindType = SerieEndKindTypes.NoEnd;
            } else {
                retn.SerieEndKindType = SerieEndKindTypes.SerieEndDate;
                retn.SerieEndDate = serieEnd960.Value;
            }
            
            // An explicit viewInMonths of 0 or more takes precedence. Otherwise "Ja" gives 12
            // months and any other text, including null, gives 0, which GetSerieDates treats as a
            // single occurrence.
            retn.ViewInMonths = viewInMonths > -1 ? viewInMonths : Get10ValFrom960Val(Get10Type.View, sicht960);
            
            // Summarize to 10 state of IntervalType
            var intervalTypeval = Get10ValFrom960Val(Get10Type.IntervalType, intervalType960);
            int daylyDayType = 0;
            IntervalTypes intervalType;
            // Unknown unit text maps to -1 and falls into default, which is an any-day daily
            // series. "Arbeitstag" and "Freier Tag" are daily series with daylyDayType 1 and 2
            // respectively.
            switch (intervalTypeval)
            {
                case 0:
                    intervalType = IntervalTypes.Dayly;
                    break;
                case 1:
                    intervalType = IntervalTypes.Dayly;
                    daylyDayType = 1;
                    break;
                case 2:
                    intervalType = IntervalTypes.Dayly;
                    daylyDayType = 2;
                    break;
                case 3:
                    intervalType = IntervalTypes.Weekly;
                    break;
                case 4:
                    intervalType = IntervalTypes.Monthly;
                    break;
                case 5:
                    intervalType = IntervalTypes.YearlyAny;
                    break;
                default:
                    intervalType = IntervalTypes.Dayly;
                    break;
            }
            retn.IntervalType = intervalType;
            // The cast truncates a fractional width, so 2.7 becomes 2.
            retn.Intervall = (int)intervall960.Value;
            switch (intervalType)
            {
                // Daily series always start at firstDate and ignore the base date, so
                // checkFirstDate stays false for them.
                case IntervalTypes.Dayly:
                    switch (daylyDayType)
                    {
                        case 0:
                            retn.DaylyDayType = DaylyDayTypes.AnyDay;
                            break;
                        case 1:
                            retn.DaylyDayType = DaylyDayTypes.OnlyWorkingDays;
                            break;
                        default:
                            retn.DaylyDayType = DaylyDayTypes.NoneWorkingDays;
                            break;
                    }
                    retn.SerieStartDate = firstDate.Value;
                    break;
                case IntervalTypes.Weekly:
                    if (!serieBase960.HasValue)
                    {
                        retn.WeeklyDayType = WeeklyDayTypes.FromFirst;
                        retn.SerieStartDate = firstDate.Value;
                    } else
                    {
                        // With a base date, the base date's weekday becomes the repeat day and the
                        // base date becomes the start, even if the first appointment falls on
                        // another weekday. checkFirstDate asks GetSerieDates to re-anchor the list
                        // to the generated date nearest the first appointment.
                        retn.WeeklyDayType = WeeklyDayTypes.FromSerieDateValue;
                        retn.SetWeekDays(serieBase960.Value.DayOfWeek);
                        retn.SerieStartDate = serieBase960.Value;
                        checkFirstDate = true;
                    }
                    break;
                case IntervalTypes.Monthly:
                    if (!serieBase960.HasValue)
                    {
                        retn.MonthlyDayType = MonthlyDayTypes.FromFirst;
                        retn.SerieStartDate = firstDate.Value;
                    } else
                    {
                        // Fixes the day of month to the base date's day number, so a base date on
                        // the 15th repeats on the 15th of each interval month.
                        retn.MonthlyDayType = MonthlyDayTypes.FromSerieDateValue;
                        retn.MonthlyFixDay = true;
                        retn.MonthlyFixDayNumber = serieBase960.Value.Day;
                        retn.SerieStartDate = serieBase960.Value;
                        checkFirstDate = true;
                    }
                    break;
                case IntervalTypes.YearlyAny:
                    if (!serieBase960.HasValue)
                    {
                        retn.YearlyDayType = YearlyDayTypes.FromFirst;
                        retn.SerieStartDate = firstDate.Value;
                    } else
                    {
                        // Takes both the day and the month number of the base date. The month
                        // number is cast directly to Months.
                        retn.YearlyDayType = YearlyDayTypes.FromSerieDateValue;
                        retn.YearlyAnyDayFixDate = true;
                        retn.YearlyAnyDayFixDay = serieBase960.Value.Day;
                        retn.YearlyAnyDayFixMonth = (Months)serieBase960.Value.Month;
                        retn.SerieStartDate = serieBase960.Value;
                        checkFirstDate = true;
                    }
                    break;
                default:
                    return null;
            }

            // Unknown or null validity and correction texts map to code 0, giving Any and Skip.
            var validen = Get10ValFrom960Val(Get10Type.Validity, validation960);

            ValidDayTypes vdt;
            switch (validen) {
                case 0:
                    vdt = ValidDayTypes.Any;
                    break;
                case 1:
                    vdt = ValidDayTypes.Workday;
                    break;
                case 2:
                    vdt = ValidDayTypes.NonWorkday;
                    break;
                default:
                    vdt = ValidDayTypes.Any;
                    break;
            }
            retn.ValidDayType = vdt;

            ValidDayCorrTypes corr;
            var validcorr = Get10ValFrom960Val(Get10Type.ValidCorr, validCorr960);
            switch (validcorr) {
                case 0:
                    corr = ValidDayCorrTypes.Skip;
                    break;
                case 1:
                    corr = ValidDayCorrTypes.Earlier;
                    break;
                case 2:
                    corr = ValidDayCorrTypes.Later;
                    break;
                default:
                    corr = ValidDayCorrTypes.Skip;
                    break;
            }
            retn.ValidDayCorrType = corr;

            // The planned basis applies only to non-daily series whose text is "Termindatum". Null
            // or any other text yields code 1 and leaves it false, and daily series are always
            // false.
            bool defaultPeriodicUpdateForPlannedWork = false;
            if (intervalType != IntervalTypes.Dayly)
            {
                var periodicupdate = Get10ValFrom960Val(Get10Type.PeriodicUpdateBasis, periodicUpdateBasis960);
                if (periodicupdate == 0)
                {
                    defaultPeriodicUpdateForPlannedWork = true;
                }
            }
            retn.PeriodicUpdateBasisPlanned = defaultPeriodicUpdateForPlannedWork;

            bool canChangeAutomaticUpdatedState = false;
            // Get10ValFrom960Val returns 0 for PeriodicUpdateChangeable whatever the text. This is
            // therefore true exactly when no periodic update basis text was read.
            if (periodicUpdateBasis960 == null && Get10ValFrom960Val(Get10Type.PeriodicUpdateChangeable, "") == 0)
            {
                canChangeAutomaticUpdatedState = true;
            }
            retn.PeriodicUpdateBasisChangeable = canChangeAutomaticUpdatedState;

            return retn;
        }

        /// <summary>
        /// Prüft, ob die serietermine valide sind und generiert die Definitionssting. 
        /// Gibt false zurück falls invalide.
        /// </summary>
        /// <param name="defDbTransfer"></param>
        /// <param name="str"></param>
        /// <param name="firstDate">firstDate possibly invalid (required by serie!). 
        /// Read from serietemplates[0] but possibly overwritten by sererie_datum!!</param>
        /// <param name="definitonString"></param>
        /// <param name="session">initialized session! used for reading values from db-entries</param>
        /// <returns></returns>
        private static bool GetSerieDefinitionString(DefDb defDbTransfer, StateTableReader str, DateTime? firstDate, IApiSession session, out string definitonString, out bool checkFirstDate, out DateSeriesDefinition dsd)
        {
            // On every false return definitonString is "". dsd is either a fresh empty definition
            // or, when the mapping fails, null.
            dsd = new DateSeriesDefinition();

            checkFirstDate = false;

            definitonString = "";

            // The series date, unit and width fields must exist in the table definition. The
            // start, end, view, validity, correction and update-basis fields are optional and read
            // as null when their field is absent.
            if (defDbTransfer.FieldsFId(FieldIdSeriesDate) == null || defDbTransfer.FieldsFId(FieldIdUnit) == null || defDbTransfer.FieldsFId(FieldIdIntervalWidth) == null)
            {
                return false;
            }

            var fieldDimension = defDbTransfer.FieldsFId(FieldIdUnit);
            var fieldIntervalWidth = defDbTransfer.FieldsFId(FieldIdIntervalWidth);

            var fieldStartDate = defDbTransfer.FieldsFId(FieldIdSeriesStart);
            var fieldEndDate = defDbTransfer.FieldsFId(FieldIdSeriesEnd);
            var fieldView = defDbTransfer.FieldsFId(FieldIdView);

            var translationValidity = DefUtils.LangField(defDbTransfer.TableNo, FieldIdValidity);
            var translationValidCorr = DefUtils.LangField(defDbTransfer.TableNo, FieldIdValidCorr);
            var periodicalUpdateBase = defDbTransfer.FieldsFId(FieldIdPeriodicUpdateBasis);

            var intervalType960 = str.Value<string>(null, fieldDimension, session);
            decimal? intervall960 = str.ValueType<decimal>(null, fieldIntervalWidth, session);
            
            if (intervalType960 == null || !intervall960.HasValue || !firstDate.HasValue) {
                return false;
            }

            // Read all values
            DateTime? serieBase960 = fieldStartDate != null ? str.ValueType<DateTime>(null, fieldStartDate, session) : (DateTime?)null;
            DateTime? serieEnd960 = fieldEndDate != null ? str.ValueType<DateTime>(null, fieldEndDate, session) : (DateTime?)null;
            // The view is read as a decimal and passed on in its text form.
            string sicht960 = fieldView != null ? str.ValueType<decimal>(null, fieldView, session)?.ToString() : null;
            string validen960 = translationValidity != null ? str.Value<string>(null, translationValidity, session) : null;
            string corr960 = translationValidCorr != null ? str.Value<string>(null, translationValidCorr, session) : null;
            string autoUD960 = periodicalUpdateBase != null ? str.Value<string>(null, periodicalUpdateBase, session) : null;

            // viewInMonths keeps its default of -1, so the view is taken from sicht960.
            dsd = GetDateSeriesDefinitionFrom960Values(intervalType960, intervall960, serieBase960, serieEnd960, sicht960, validen960, corr960, autoUD960, firstDate, out checkFirstDate);
            if (dsd == null)
            {
                return false;
            }
            
            definitonString = dsd.DefinitionString;
            return true;
        }

        private static bool GetSerieDates(DateSeriesDefinition dsd, bool checkFirstDate, DateTime? firstDate, out List<DateTime> dates)
        {
            // Without checkFirstDate, generated dates are copied in order, stopping after the
            // first one when ViewInMonths is 0. With it, the loop finds the generated dates on
            // either side of firstDate and starts the list at whichever is closer.
            dates = new List<DateTime>();

            // Alignment needs a first date; only this case fails.
            if (checkFirstDate && !firstDate.HasValue)
            {
                return false;
            }
            var series = SeriesGenerator.GetSeriesDates(dsd, null, 1);

            DateTime? oneBefore = null;
            foreach (var d in series)
            {
                if (checkFirstDate)
                {
                    // The first generated date is always stored as the candidate, even when it
                    // already lies after firstDate.
                    if (!oneBefore.HasValue)
                    {
                        oneBefore = d.Key.Date;
                        continue;
                    }
                    if (DateTime.Compare(d.Key, firstDate.Value) < 0)
                    {
                        oneBefore = d.Key.Date;
                        continue;
                    }
                    // Example with dates on days 0, 30, 60 and 90 and firstDate on day 40. Days 0
                    // and 30 only update oneBefore. At day 60, 40−30=10 is less than 60−40=20, so
                    // day 30 and then day 60 are added, and later dates follow. With firstDate on
                    // day 50 only day 60 onward is kept, since 20 is not less than 10.
                    if (((firstDate.Value.Date - oneBefore.Value) < (d.Key.Date - firstDate.Value.Date)))
                    {
                        dates.Add(oneBefore.Value);
                        if (dsd.ViewInMonths == 0)
                        {
                            // only one entry
                            checkFirstDate = false;
                            break;
                        }
                    }
                    dates.Add(d.Key.Date);
                    checkFirstDate = false;
                    continue;
                }

                dates.Add(d.Key.Date);
                if (dsd.ViewInMonths == 0)
                {
                    // only one entry
                    break;
                }
            }

            // first entry is the last 
            if (checkFirstDate && oneBefore.HasValue)
            {
                // Reached when no generated date lies on or after firstDate, or only one date was
                // generated. In that case the last candidate becomes the only entry.
                dates.Add(oneBefore.Value);
            }
            return true;
        }

        /// <summary>
        /// Matches exact, case-sensitive text, and a null string falls to each inner default. The
        /// defaults differ: -1 for the unit, 1 for the update basis, and 0 for correction, validity
        /// and view.
        /// </summary>
        private static int Get10ValFrom960Val(Get10Type type10, string s960) {

            switch (type10) {
                case Get10Type.IntervalType:
                    switch (s960) {
                        case ("Tag"):
                            return 0;
                        case ("Arbeitstag"):
                            return 1;
                        case ("Freier Tag"):
                            return 2;
                        case ("Woche"):
                            return 3;
                        case ("Monat"):
                            return 4;
                        case ("Jahr"):
                            return 5;
                        default:
                            return -1;
                    }

                case Get10Type.PeriodicUpdateBasis:
                    switch (s960) {
                        case ("Termindatum"):
                            return 0;
                        case ("Tätigkeitsdatum"):
                            return 1;
                        default:
                            return 1;
                    }

                // Ignores the text entirely and always returns 0.
                case Get10Type.PeriodicUpdateChangeable:
                    return 0;

                case Get10Type.ValidCorr:
                    switch (s960) {
                        case ("Auslassen"):
                            return 0;
                        case ("Früher"):
                            return 1;
                        case ("Später"):
                            return 2;
                        default:
                            return 0;
                    }

                case Get10Type.Validity:
                    switch (s960) {
                        case ("Immer"):
                            return 0;
                        case ("Arbeitstage"):
                            return 1;
                        case ("Freie Tage"):
                            return 2;
                        default:
                            return 0;
                    }

                case Get10Type.View:
                    if (s960 == "Ja") {
                        return 12; // 12 Monate
                    }
                    return 0;

                default:
                    return -1;
            }
        }

        // Usages
        private enum Get10Type {
            View,
            IntervalType,
            Validity,
            ValidCorr,
            PeriodicUpdateBasis,
            PeriodicUpdateChangeable
        }
    }
}
