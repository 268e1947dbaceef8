/*
 * Generates, advances and dissolves date series of transaction records. A template record carries
 * a serialized series definition and a series GUID, and every concrete series record shares that
 * GUID and has its own plan date. FillSerialView and CreateNewTransWithTemplate create records
 * from the template for the dates SeriesGenerator produces. The PeriodicUpdate family moves a
 * series forward after one occurrence has been handled, either on the planned series dates or
 * relative to an execution date. It deletes records that are no longer needed and can rewrite the
 * template's definition. ValidateSerie and CheckSavingSerieTemplate rebuild the series records
 * when a template's definition changes during a save. All writes go through a ChangeRangeAdapter
 * taken from the IAppContext or passed in, and most failures come back as RuleException return
 * values rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CyroTix.Db.Connectionlib.SQL;
using CyroTix.MultiLang;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;

using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Exceptions;

using CyroTix.Vfm.Common.Types;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.Vfm.Common.Series;




using NodaTime;
using NodaTime.TimeZones;

using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;

namespace CyroTix.DBLayer.Traditional.Serie {
	public static class Series {
		/// <summary>
		/// Finds the change range and the series template for seriesRecord, reads the template's
		/// serialized definition and hands both to the overload below. The change range comes from
		/// the ChangeRange entry of env when present, otherwise from StateTableAccess. The method
		/// returns null both when the template has no definition and when filling succeeds. A
		/// non-null RuleException means records could not be created.
		/// </summary>
		public static RuleException FillSerialView(IAppContext env, StateTableTransReader seriesRecord, bool possiblyBeyondView) {
			var cr = env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange) ?? StateTableAccess.ChangeRangeFromEnv(env);

			var session = env.Find<IApiSession>(RuleArgNames.Session);
			// Without a change range nothing can be written, so this throws instead of returning a
			// RuleException like the rest of the method.
			if(cr == null) {
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}
			// A range that is committing but is not inside a save context is rejected with the
			// same message.
			if (cr.IsInCommitting && !cr.IsInSaveContext) {
				throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}

			var defDb = seriesRecord.Key.DefDb();
			var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			// The template flag set to 1 marks this record as its own
			// template.
			var template = seriesRecord.ValueType<byte>(cr, defDb.FieldsFId(FKenns.FlagTemplate), session) == 1
				? seriesRecord
				: seriesRecord.GetSerienTemplate(cr, session, restrictionOptions);

			// The definition is read from the template and not from seriesRecord, so every member
			// of a series is extended by the same definition.
			var dsde = StateTableAccess.GetFieldValue<string>(env, FKenns.FieldSeriesDefinition, template);

			if (string.IsNullOrEmpty(dsde)) {
				return null;
			}

			var dsd = new DateSeriesDefinition(dsde);

			return FillSerialView(dsd, template, env, cr, possiblyBeyondView);
		}

		/// <summary>
		/// Finds the series record with the latest plan date, excluding the template, and creates
		/// one record from the template for each date SeriesGenerator yields after that plan date.
		/// possiblyBeyondView selects 1 instead of 0 as the last argument to GetSeriesDates.
		/// Returns null on success, or when the latest record has no plan date. Otherwise it
		/// returns the first RuleException raised while creating.
		/// </summary>
		public static RuleException FillSerialView(DateSeriesDefinition dsd, StateTableTransReader serieTemplate, IAppContext env, ChangeRangeAdapter changeRange, bool possiblyBeyondView) {
			if(serieTemplate == null) {
				throw new ArgumentNullException("serieTemplate");
			}
			try {
				var defdb = DefUtils.DefDb(serieTemplate.Key.DefDbTableNo);
				var seriesGuidField = defdb.FieldsFId(FKenns.SeriesGuid);
				var session = env.Find<IApiSession>(RuleArgNames.Session);

				// The GUID is read untyped and bound as the SQL parameter "seriesGuid" below.
				object seriesGuid = serieTemplate.Value<object>(changeRange, seriesGuidField, session);

				// The parameter names used in the filter text ("seriesGuid", "flagTemplate") must
				// match the names in args below. The filter selects records of the same series
				// whose template flag is not "1".
				var compSeries1 = FilterApiHelper.BuildCompare(serieTemplate.Key.DefDbTableNo, FKenns.SeriesGuid, "seriesGuid", "=");
				var compSeriesTemplate = FilterApiHelper.BuildCompare(serieTemplate.Key.DefDbTableNo, FKenns.FlagTemplate, "flagTemplate", "!=", true);
				var compare = $"{compSeries1} AND {compSeriesTemplate}";
				SqlArgSet args = [
						new("seriesGuid", seriesGuid),
						new("flagTemplate", "1")
				];

				// InternalRetrieveFirst with a descending order on the plan date returns the
				// series member with the latest plan date, which is the base for the next
				// generated dates.
				var good = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveFirst(serieTemplate.Key.DefDbTableNo, -1, compare, args, new FIdOrderSet() { new FIdOrder(DbOrder.Descending, FKenns.FieldSeriesPlanDate) }, env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

				// With no non-template member there is no base date, and code 100085 is returned.
				if(good == null) {
					return new RuleException("PeriodicUpdate", 100085, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2081#Es wurde kein Termin zur aktuellen Serie gefunden."));
				}

				var lastDate = good.ValueType<DateTime>(changeRange, defdb.FieldsFId(FKenns.FieldSeriesPlanDate), session);

				// A latest record without a plan date produces no new records, and the method
				// falls through to return null.
				if(lastDate.HasValue) {
					var baseDate = lastDate.Value;

					// Each generated pair is keyed by the plan date, and its DateSeriesItem gives
					// the start. The first failure returns at once, and records already created
					// stay in the change range.
					foreach(var dateItem in SeriesGenerator.GetSeriesDates(dsd, baseDate, possiblyBeyondView ? 1 : 0)) {
						var ret = CreateNewTransWithTemplate(changeRange, defdb, serieTemplate, env, dateItem, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
						
						if (ret != null) {
							return ret;
						}
					}
				}
			} catch(Exception ex) {
				// Any exception, including those from the filter call, becomes code 100082 with
				// the exception text appended.
				return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100082, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Erstellt eine Serienbewegung auf basis der Vorlagebewegung
		/// </summary>
		/// <param name="cr">Savescope</param>
		/// <param name="defDb">DefDb zur Bearbeitung des Datensatzes</param>
		/// <param name="env">Appcontext</param>
		/// <param name="serieTemplate">Serienvorlagebewegung</param>
		/// <param name="restrictionOptions">Rechte- und Mandatenprüfung</param>
		/// <returns>Fehlermeldung beim Anlegen des Datensatzes, falls ein Fehler aufgetreten ist</returns>
		public static RuleException CreateNewTransWithTemplate(ChangeRangeAdapter cr, DefDb defDb, StateTableTransReader serieTemplate, IAppContext env, KeyValuePair<DateTime, DateSeriesItem> dt, IApiSession session, RestrictionSet restrictionOptions = null) {
			var sec = SecurityToken.FromThread();
			// The new record is created under the template's parent and linked to the template
			// before the UpdateSeriesElement rule runs on it.
			var newRecord1 = (StateTableTransReader)cr.Create(defDb, session, serieTemplate.Parent(cr, session), null, null, null, null, null, null, null, null, restrictionOptions, null);
			
			newRecord1.SetSerienTemplate(cr, session, serieTemplate, restrictionOptions);
			try {
				// The child context registers the new record as CurrentRecord and its table number
				// as TransTableNo, then includes env for everything else. UpdateSeriesElement
				// reads CurrentRecord, ChangeRange and Session from this context.
				var dacInnerCtx = new DictionaryAppContext();
				var dacInner = dacInnerCtx;
				dacInner.Add(newRecord1, RuleArgNames.CurrentRecord, Side.Both);
				dacInner.Add(newRecord1.Key.DefDbTableNo, RuleArgNames.TransTableNo, Side.Client);
				dacInner.Include(env);
				// A false rule result and any exception thrown by the rule both end in code
				// 100086.
				if (!UpdateSeriesElement(dacInnerCtx, serieTemplate)) {
					return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100086, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2082#Beim Ausführen der Regel 'UpdateSeriesElement' ist ein Fehler aufgetreten."));
				}
			} catch {
				return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100086, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2082#Beim Ausführen der Regel 'UpdateSeriesElement' ist ein Fehler aufgetreten."));
			}
			
			var dsdf = defDb.FieldsFId(FKenns.FieldSeriesDefinition);
			// The template's definition string is copied verbatim, together with the generated
			// plan date dt.Key, so the new record belongs to the same series definition.
			var dsdfe = serieTemplate.Value<string>(cr, dsdf, session);
			
			var setVals = new List<FieldValue>() { new(dsdf, dsdfe), new(defDb.FieldsFId(FKenns.FieldSeriesPlanDate), dt.Key)};

			var dsd = new DateSeriesDefinition(dsdfe);

			// When the current definition part computes the duration itself, start is
			// dt.Value.Start and end comes from GetEndDateCalculatedByDefinition. Otherwise
			// CollectStartAndEndValues moves the template's span to the new start.
			if (dsd.Current.IsDurationCalculatedByDefinition) {
				DateTime? endDate = GetEndDateCalculatedByDefinition(dsd, dt.Value.Start);

				var fieldDateDate = defDb.FieldsFId(FKenns.FieldStartDateDate);
				setVals.Add(new FieldValue(fieldDateDate, dt.Value.Start));

				var fieldEndDate = defDb.FieldsFId(FKenns.FieldEndDateDate);
				setVals.Add(new FieldValue(fieldEndDate, endDate));
			} else {
				CollectStartAndEndValues(session, cr, serieTemplate, dt.Value.Start, ref setVals);
			}
			// setVals already holds the definition and the plan date at this point, so the check
			// always runs.
			if(setVals.Count > 0) {
				if (!cr.Check(session, newRecord1, true, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), true, false, setVals.ToArray()))
				{
					// Es muss ausführlich auf eventuelle Fehler geprüft werden
					var sb = new StringBuilder();
					// Messages are flattened over all records and fields and only errors are kept.
					// Each tooltip is formatted with its values and lines are joined with CRLF
					// into the 100082 message.
					foreach (var message in cr.Messages().SelectMany(message => message.Value.Values).Where(mess => mess.IsError))
					{
						sb.AppendFormat("{0}\r\n", String.Format(message.FieldToolTip, message.Values));
					}
					return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100082, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + sb);
				}
			}
			return null;
		}

		/// <summary>
		/// Deletes every non-template series record whose plan date lies before baseDate's day,
		/// counting the deletions. countDeletedTrans is set to 0 first so it is assigned even when
		/// an exception is caught. In that case it holds the number deleted before the failure.
		/// Returns null on success and code 100082 with the exception text otherwise.
		/// </summary>
		public static RuleException DeleteOlderSerieData(IAppContext env, ChangeRangeAdapter changeRange, StateTableTransReader serieTemplate, DateTime baseDate, out int countDeletedTrans) {
			countDeletedTrans = 0;
			try {
				var defDb = DefUtils.DefDb(serieTemplate.Key.DefDbTableNo);
				var seriesGuidField = defDb.FieldsFId(FKenns.SeriesGuid);
				var session = env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session);
				var restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

				object seriesGuid = serieTemplate.Value<object>(changeRange, seriesGuidField, session);
				var compSeries1 = FilterApiHelper.BuildCompare(serieTemplate.Key.DefDbTableNo, FKenns.SeriesGuid, "seriesGuid", "=");
				// The comparison uses baseDate.Date with "<". For example, a base on day 10 at
				// 14:00 compares against day 10 at midnight, so a record planned on day 10 stays.
				var compDate = FilterApiHelper.BuildCompare(serieTemplate.Key.DefDbTableNo, FKenns.FieldSeriesPlanDate, "baseDate", "<");
				var compSeriesTemplate = FilterApiHelper.BuildCompare(serieTemplate.Key.DefDbTableNo, FKenns.FlagTemplate, "flagTemplate", "!=", true);
				var compare = $"{compSeries1} AND {compDate} AND {compSeriesTemplate}";
				SqlArgSet args = [
						new("seriesGuid", seriesGuid),
						new("baseDate", baseDate.Date),
						new("flagTemplate", "1")
				];

				// Results are ordered by plan date descending, so the newest of the older records
				// is deleted first.
				var goods = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveAll(serieTemplate.Key.DefDbTableNo, -1, compare, args, new FIdOrderSet() { new FIdOrder(DbOrder.Descending, FKenns.FieldSeriesPlanDate) }, env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

				foreach(var good in goods) {
					changeRange.Delete(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, good);
					countDeletedTrans++;
				}
			} catch(Exception ex) {
				return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100082, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Snaps execDate to a reference point that depends on the interval type and day type. It
		/// then asks SeriesGenerator.GetNextCalcDate for the next calculation date after that
		/// point, using the definition's interval and valid day type. Throws ArgumentNullException
		/// for a null definition.
		/// </summary>
		public static DateTime GetCalcDateFromExecDate(DateSeriesDefinition dsd, DateTime execDate) {
			if(dsd == null) {
				throw new ArgumentNullException("dsd");
			}
			switch(dsd.IntervalType) {
				case IntervalTypes.Daily:
					switch(dsd.DaylyDayType) {
						case DaylyDayTypes.Last:
							// Daily/Last: the date is moved only when a correction type is set and
							// the date is not valid for the definition's calendar.
							if(dsd.ValidDayCorrType != ValidDayCorrTypes.None && !IsValidDate(execDate, dsd.ValidDayType, dsd.Calendar)) {
								GetValidDate(execDate, ref execDate, dsd.ValidDayType, dsd.ValidDayCorrType, dsd.Calendar);
							}
							break;
						// NextWorkday steps backwards to the nearest business day, and
						// PreviousWorkday steps backwards to the nearest non-business day. With
						// Previus, GetValidDate always ends with true, so its result is not needed
						// here.
						case DaylyDayTypes.NextWorkday:
							GetValidDate(execDate, ref execDate, ValidDayTypes.BusinessDay, ValidDayCorrTypes.Previus, dsd.Calendar);
							break;
						case DaylyDayTypes.PreviousWorkday:
							GetValidDate(execDate, ref execDate, ValidDayTypes.NotBusinessDay, ValidDayCorrTypes.Previus, dsd.Calendar);
							break;
					}
					break;
				case IntervalTypes.Weekly:
					// Weekly Monday or Sunday types go through BaseCalcDateUpdateBasisNotPlanned.
					// Every other weekly type is reduced to the first day of execDate's week.
					if(dsd.WeeklyDayType == WeeklyDayTypes.Monday || dsd.WeeklyDayType == WeeklyDayTypes.Sunday) {
						execDate = SeriesGenerator.BaseCalcDateUpdateBasisNotPlanned(execDate, execDate, dsd, true);
					} else {
						execDate = SeriesGenerator.FirstDayOfWeek(execDate);
					}
					break;
				case IntervalTypes.Monthly:
					// Monthly First uses the generator's base calculation. Every other monthly
					// type starts from the first of execDate's month.
					execDate = dsd.MonthlyDayType == MonthlyDayTypes.First ? SeriesGenerator.BaseCalcDateUpdateBasisNotPlanned(execDate, execDate, dsd, true) : new DateTime(execDate.Year, execDate.Month, 1);
					break;
				case IntervalTypes.Yearly:
					// Yearly FirstWorkday uses the generator's base calculation. Every other
					// yearly type starts from the first day of execDate's month, not of its year.
					execDate = dsd.YearlyDayType == YearlyDayTypes.FirstWorkday ? SeriesGenerator.BaseCalcDateUpdateBasisNotPlanned(execDate, execDate, dsd, true) : new DateTime(execDate.Year, execDate.Month, 1);
					break;
			}

			execDate = SeriesGenerator.GetNextCalcDate(execDate, dsd, dsd.Intervall, dsd.ValidDayType);
			return execDate;
		}

		/// <summary>
		/// Returns the 1-based position of calcDate among the dates generated from the definition's
		/// own start, comparing date parts only. For example, with generated days 1, 8 and 15 and
		/// calcDate on day 8, the result is 2. When nothing matches, the result is the number of
		/// generated dates, and when nothing is generated it is 0.
		/// </summary>
		public static int GetPositionOfCalcDateInSerie(DateSeriesDefinition dsd, DateTime calcDate) {
			if(dsd == null) {
				throw new ArgumentNullException("dsd");
			}
			bool setViewInMonth = false;
			// A ViewInMonths of 0 is replaced by 1 for the generation and restored to 0
			// afterwards. The caller's definition object is therefore changed while this method
			// runs.
			if(dsd.ViewInMonths == 0) {
				setViewInMonth = true;
				if(DateTime.Compare(calcDate, DateTime.Today) > 0) {
					for(DateTime date = DateTime.Today; DateTime.Compare(calcDate, date) > 0; date = date.AddMonths(1)) {
					}
					dsd.ViewInMonths = 1;
				} else {
					dsd.ViewInMonths = 1;
				}
			}

			int position = 0;
			foreach(var key in SeriesGenerator.GetSeriesDates(dsd, null, 1).Keys) {
				position++;
				if(key.Date == calcDate.Date) {
					break;
				}
			}
			if(setViewInMonth) {
				dsd.ViewInMonths = 0;
			}
			return position;
		}

		/// <summary>
		/// BusinessDay and NotBusinessDay ask the calendar API about the named calendar, the second
		/// negating the first. Any other valid day type treats every date as valid.
		/// </summary>
		public static bool IsValidDate(DateTime checkdate, ValidDayTypes validDayType, string calendar) {
			switch(validDayType) {
				case ValidDayTypes.BusinessDay:
					return CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.ICalendarApi>().IsBusinessDay(checkdate, calendar);
				case ValidDayTypes.NotBusinessDay:
					return !CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.ICalendarApi>().IsBusinessDay(checkdate, calendar);
				default:
					return true;
			}
		}

		/// <summary>
		/// Writes the corrected date into validDate and returns true. It returns false, leaving
		/// validDate unchanged, only when checkDate is invalid and corrType is None or
		/// Previus_or_Next. Previus and Forwards step one day at a time until IsValidDate holds.
		/// </summary>
		public static bool GetValidDate(DateTime checkDate, ref DateTime validDate, ValidDayTypes validType, ValidDayCorrTypes corrType, string calendar) {
			switch(corrType) {
				// Next_or_Previus widens one day in both directions per step until either side is
				// valid, and the earlier side wins a tie. For example, if day 10 and day 9 are
				// invalid and day 11 is valid, one step gives previous 9 and next 11, so validDate
				// becomes day 11.
				case ValidDayCorrTypes.Next_or_Previus:
				DateTime previusDate = checkDate;
					DateTime nextDate = checkDate;
					while(!IsValidDate(previusDate, validType, calendar) && !IsValidDate(nextDate, validType, calendar)) {
						previusDate = previusDate.AddDays(-1);
						nextDate = nextDate.AddDays(1);
					}
					if(IsValidDate(previusDate, validType, calendar)) {
						validDate = previusDate;
						return true;
					}
					if(IsValidDate(nextDate, validType, calendar)) {
						validDate = nextDate;
					}
					break;
				default:
					// The inner switch decides per step. None and Previus_or_Next leave at the
					// first invalid date, while Previus and Forwards move one day back or forward.
					while(!IsValidDate(checkDate, validType, calendar)) {
						switch(corrType) {
							case ValidDayCorrTypes.None:
							case ValidDayCorrTypes.Previus_or_Next:
								return false;
							case ValidDayCorrTypes.Previus:
								checkDate = checkDate.AddDays(-1);
								break;
							case ValidDayCorrTypes.Forwards:
								checkDate = checkDate.AddDays(1);
								break;
						}
					}
					validDate = checkDate;
					break;
			}
			return true;
		}

		public static RuleException PeriodicUpdateOld(IAppContext env, StateTableTransReader periodicUpdateRecord, bool periodicUpdatePlanned, DateTime executionDate, ChangeRangeAdapter cr) {
			// Delegates to the private PeriodicUpdate with the planned flag always set. A null
			// record is reported as code 100088 instead of throwing.
			return periodicUpdateRecord != null ? PeriodicUpdate(periodicUpdateRecord, cr, periodicUpdatePlanned, executionDate, env) : new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100088, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2083#Es wurde kein Datensatz zur Fortschreibung übergeben."));
		}

		/// <summary>
		/// Sets dsd.SerieStartDate to one interval after the series occurrence nearest to
		/// executionDate. Without an execution date, the current local time in the time zone of the
		/// thread's security token is used, via NodaTime.
		/// </summary>
		public static void SetDsdStartDateFromExecDate(DateTime? executionDate, ref DateSeriesDefinition dsd) {
			var tz = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
			var execDate = executionDate != null ? executionDate.Value : SystemClock.Instance.GetCurrentInstant().InZone(tz).LocalDateTime.ToDateTimeUnspecified();
			// The start date is set to the execution date first, so the generation below finds the
			// first occurrence from there.
			dsd.SerieStartDate = execDate;

			// On an empty result FirstOrDefault yields a default pair whose key is
			// DateTime.MinValue. The following check treats that as "no occurrence", and execDate
			// stays unchanged.
			var firstbd = SeriesGenerator.GetSeriesDates(dsd, null, 1).FirstOrDefault();
			if (firstbd.Key.Date != new DateTime(1,1,1)) {
				// The previous occurrence is estimated by stepping back one unit of the interval
				// type, not by Intervall units.
				var previusBD = dsd.IntervalType switch {
					IntervalTypes.Yearly => firstbd.Key.AddYears(-1)
					,IntervalTypes.Monthly => firstbd.Key.AddMonths(-1)
					,IntervalTypes.Weekly => firstbd.Key.AddDays(-7)
					,_ => firstbd.Key.AddDays(-1)
				};

				// If the next occurrence is further away in whole days than the previous one, the
				// previous one is used, and a tie keeps the next one. For example, with execution
				// on day 10, next on day 14 and previous on day 7, the differences are 4 and -3;
				// since 4 > 3, day 7 is chosen.
				var differencNext = firstbd.Key - execDate;
				var differencePrevius = previusBD - execDate;
				execDate = differencNext.Days > (-1) * differencePrevius.Days ? previusBD : firstbd.Key;
			}

			// The chosen date is pushed forward by Intervall units of the interval type. For
			// example, Weekly with Intervall 2 adds 14 days.
			dsd.SerieStartDate = dsd.IntervalType switch {
				IntervalTypes.Yearly => execDate.AddYears(dsd.Intervall),
				IntervalTypes.Monthly => execDate.AddMonths(dsd.Intervall),
				IntervalTypes.Weekly => execDate.AddDays(dsd.Intervall * 7),
				_ => execDate.AddDays(dsd.Intervall),
			};
		}

		/// <summary>
		/// Erledigt die Vorarbeit für eine Fortschreibung. Die Fortschreibung wird nach dieser Methode nicht durchgeführt.
		/// </summary>
		/// <param name="env"></param>
		/// <param name="changeRange"></param>
		/// <param name="periodicUpdateRecord"></param>
		/// <param name="periodicUpdateBase">
		/// Bedeutung: 0 --> aus Serie, 1 --> Serienbasis, 2 --> Ausführungsbasis
		/// </param>
		/// <param name="executionDate"></param>
		/// <returns>
		/// a). wenn Fortschreibung nicht möglich:
		///		null
		/// b). wenn Fortschreibung möglich:
		///		Liste der zu löschenden Datensätzen, Vorlage. Es wird nicht gelöscht.
		/// </returns>
		public static Tuple<List<StateTableReader>, StateTableTransReader, DateSeriesDefinition, bool, bool>
			PeriodicUpdateStart(IAppContext env, ChangeRangeAdapter changeRange, StateTableTransReader periodicUpdateRecord
			, int periodicUpdateBase, DateTime executionDate) {

			// Unlike most methods here, a missing change range raises ChangeRangeException.
			if(changeRange == null) {
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}
			// A null record, a table without a definition field, or an empty definition returns
			// null, meaning no periodic update is possible.
			if(periodicUpdateRecord == null) {
				return null;
			}

			var defDb = periodicUpdateRecord.Key.DefDb();
			var fieldSeriesDefinition = defDb.FieldsFId(FKenns.FieldSeriesDefinition);
			if(fieldSeriesDefinition == null) {
				return null;
			}
			string dsdefinition = StateTableAccess.GetFieldValue<string>(env, FKenns.FieldSeriesDefinition, periodicUpdateRecord);
			if(string.IsNullOrEmpty(dsdefinition)) {
				return null;
			}
			bool periodicUpdatePlanned = true;
			var dsd = new DateSeriesDefinition(dsdefinition);
			
			// Base 1 forces the planned basis and base 2 forces the execution basis. Any other
			// value follows the definition's PeriodicUpdateBasisPlanned; for example, base 0 with
			// that flag false gives the execution basis.
			if (periodicUpdateBase != 1) {
				periodicUpdatePlanned = periodicUpdateBase != 2 && dsd.PeriodicUpdateBasisPlanned;
			}

			/*
			 * ermitteln ob Termin "am Ende" ist
			 */
			var seriesEnd = false;
			if(periodicUpdatePlanned) {
				var fieldCalculationDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldSeriesPlanDate, periodicUpdateRecord);

				// No generated date after the current plan date means the series has ended.
				var listBd = SeriesGenerator.GetSeriesDates(dsd, fieldCalculationDate, 1);
				if(listBd.Count == 0) {
					seriesEnd = true;
				} else {

					// The two generations differ only in the last argument. When the first yields
					// more dates than the second, possiblyBeyondView is set for the view check.
					var listAllbd = SeriesGenerator.GetSeriesDates(dsd, fieldCalculationDate, 0);
					var firstBd = listBd.FirstOrDefault();

					// The view check may create series records. If it fails, the whole start
					// returns null.
					if(!CheckSeriesViewBeforePeriodUpdate(env, periodicUpdateRecord, dsd, firstBd, listBd.Count > listAllbd.Count)) {
						return null;
					}
				}
			} else {
				// On the execution basis a count-limited series loses one occurrence before the
				// start date is moved. The changed dsd is returned in the tuple for
				// PeriodicUpdateEnd.
				if(dsd.SerieEndKindType == SerieEndKindTypes.Count) {
					dsd.SerieCount--;
				}
				SetDsdStartDateFromExecDate(executionDate, ref dsd);
				if(SeriesGenerator.GetSeriesDates(dsd, null, 1).Count == 0) {
					seriesEnd = true;
				}
			}
			var seriesGuid = StateTableAccess.GetFieldValueType<Guid>(env, FKenns.SeriesGuid, periodicUpdateRecord);
			var seriesGuidField = defDb.FieldsFId(FKenns.SeriesGuid);
			// Adding one day and querying with "<" finds every series record planned up to and
			// including the current plan date. An empty plan date throws here through .Value.
			DateTime calculationDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldSeriesPlanDate, periodicUpdateRecord).Value.AddDays(1);


			/* 
			 * Bewegungen finden
			 */
			var session = env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session);
			var compSeries1 = FilterApiHelper.BuildCompare(defDb.TableNo, FKenns.SeriesGuid, "seriesGuid", "=");
			var compSeries2 = FilterApiHelper.BuildCompare(defDb.TableNo, FKenns.FieldSeriesPlanDate, "calcDate", "<");
			var compare = $"{compSeries1} AND {compSeries2}";
			SqlArgSet args = [
					new("seriesGuid",seriesGuid),
					new("calcDate", calculationDate.Date)
				];

			// This query is unordered and includes the template. The template is filtered out
			// below by its flag value "1".
			var transReaders = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveAll(defDb.TableNo, -1, compare, args, null, env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

			var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			var template = periodicUpdateRecord.GetSerienTemplate(changeRange, env.Find<IApiSession>(RuleArgNames.Session), restrictionOptions);

			var templateField = DefUtils.Field(periodicUpdateRecord.Key.DefDbTableNo, FKenns.FlagTemplate);
			var listTransWithoutTemplate = new List<StateTableReader>();
			foreach(var trans in transReaders) {
				object istemplate = trans.Value<object>(changeRange, templateField, session);
				if(istemplate == null || istemplate.ToString() != "1") {
					listTransWithoutTemplate.Add(trans);
				}
			}
			// Tuple order: records to delete, template, definition (possibly changed), seriesEnd,
			// planned basis. Nothing has been deleted at this point.
			return Tuple.Create(listTransWithoutTemplate, template, dsd, seriesEnd, periodicUpdatePlanned);
		}


		/// <summary>
		/// nachbearbeitung nach einer eigentlichen Fortschreibung durchführen.
		/// Es ist Abhängig von den Ergebnis von PeriodicUpdateStart
		/// </summary>
		/// <param name="env"></param>
		/// <param name="changeRange"></param>
		/// <param name="periodicUpdateRecord"></param>
		/// <param name="template"></param>
		/// <param name="dsd"></param>
		/// <param name="seriesEnd"></param>
		/// <param name="periodicBaseSerie"></param>
		/// <returns></returns>
		public static bool PeriodicUpdateEnd(IAppContext env, ChangeRangeAdapter changeRange, StateTableTransReader periodicUpdateRecord, StateTableTransReader template, DateSeriesDefinition dsd, bool seriesEnd, bool periodicBaseSerie) {
			var defDb = periodicUpdateRecord.Key.DefDb();
			var session = env.Find<IApiSession>(RuleArgNames.Session);
			// At the end of a series the template and all its records are deleted through
			// DeleteSerie, and its result is returned.
			if(seriesEnd) {
				if(DeleteSerie(SecurityToken.FromThread(), changeRange, template, defDb, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()))) {
					return true;
				}
				return false;
			}

			// The date window from PeriodicUpdateStart is rebuilt and the query repeated here,
			// instead of reusing the list that PeriodicUpdateStart returned.
			var calculationDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldSeriesPlanDate, periodicUpdateRecord).Value.AddDays(1);

			var dsdField = defDb.FieldsFId(FKenns.FieldSeriesDefinition);
			var seriesGuidField = defDb.FieldsFId(FKenns.SeriesGuid);
			var calcDateField = defDb.FieldsFId(FKenns.FieldSeriesPlanDate);

			var seriesGuid = StateTableAccess.GetFieldValueType<Guid>(env, FKenns.SeriesGuid, periodicUpdateRecord);

			var compSeries1 = FilterApiHelper.BuildCompare(defDb.TableNo, FKenns.SeriesGuid, "seriesGuid", "=");
			var compSeries2 = FilterApiHelper.BuildCompare(defDb.TableNo, FKenns.FieldSeriesPlanDate, "calcDate", "<");
			var compare = $"{compSeries1} AND {compSeries2}";
			SqlArgSet args = 
				[
				new("seriesGuid", seriesGuid),
				new("calcDate", calculationDate.Date)
				];

			var transReaders = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveAll(defDb.TableNo, -1, compare, args, null, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
			var templateField = DefUtils.Field(periodicUpdateRecord.Key.DefDbTableNo, FKenns.FlagTemplate);
			foreach(var trans in transReaders) {
				// Only records with a non-empty series GUID whose template flag is not "1" are
				// deleted.
				var curDsd = trans.Value<object>(changeRange, seriesGuidField, session);
				if(curDsd != null && curDsd.ToString().Length > 0) {
					object istemplate = trans.Value<object>(changeRange, templateField, session);
					if(istemplate == null || istemplate.ToString() != "1") {
						changeRange.Delete(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, trans);
					}
				}
			}

			// Only for the execution basis does the template receive the definition string
			// carrying the start date and count changes made in PeriodicUpdateStart.
			if(!periodicBaseSerie) {
				StateTableAccess.SetValue(env, template, new FieldValue(dsdField, dsd.DefinitionString));
			}

			return true;
		}

		/// <summary>
		/// Prüft vor der Fortschreibung anhand der anzuzeigenden Serienbewegungen Anzahl (ViewInMonth), ob der Fortschreibungstermin überhaupt sichtbar wäre.
		/// Falls der Termin nach der letzten vorhandenen Serienbewegung liegt, werden die anzuzeigenden Serienbewegungen per FillSerialView ergänzt.
		/// </summary>
		/// <param name="env">AppContext</param>
		/// <param name="periodicUpdateRecord">Vorlagenbewegung für die Fortschreibung</param>
		/// <param name="dsd">DateSeriesDefinition der Vorlagenbewegung</param>
		/// <param name="periodicUpdateDate">DateSeriesItem des anstehenden Fortschreibungstermins</param> 
		/// <returns>True, wenn der Termin sichtbar ist bzw. die Serienbewegungen erfolgreich angelegt wurden, sonst False.</returns>
		public static bool CheckSeriesViewBeforePeriodUpdate(IAppContext env, StateTableTransReader periodicUpdateRecord, DateSeriesDefinition dsd, KeyValuePair<DateTime, DateSeriesItem> periodicUpdateDate, bool possiblyBeyondView) {
			var defDb = DefUtils.DefDb(periodicUpdateRecord.Key.DefDbTableNo);
			var session = env.Find<IApiSession>(RuleArgNames.Session);
			// The change range is taken through StateTableAccess here, not from the ChangeRange
			// entry.
			var cr = StateTableAccess.ChangeRangeFromEnv(env);
			var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

			// Without a view window (ViewInMonths 0) exactly one record is created for
			// periodicUpdateDate, and the method succeeds when that creation returns no error.
			if(dsd.ViewInMonths == 0) {
				var template = periodicUpdateRecord.GetSerienTemplate(cr, session, restrictionOptions);
				
				if(CreateNewTransWithTemplate(cr, defDb, template, env, periodicUpdateDate, session, restrictionOptions) == null) {
					return true;
				}
				return false;
			}

			var seriesGuid = StateTableAccess.GetFieldValueType<Guid>(env, FKenns.SeriesGuid, periodicUpdateRecord);
			var compSeries1 = FilterApiHelper.BuildCompare(periodicUpdateRecord.Key.DefDbTableNo, FKenns.SeriesGuid, "seriesGuid", "=");
			var compSeriesTemplate = FilterApiHelper.BuildCompare(periodicUpdateRecord.Key.DefDbTableNo, FKenns.FlagTemplate, "flagTemplate", "!=", true);
			var compare = $"{compSeries1} AND {compSeriesTemplate}";
			SqlArgSet args = [
					new("seriesGuid", seriesGuid),
					new("flagTemplate", "1")
				];

			// This fetches the latest non-template series record, as in FillSerialView.
			var last = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveFirst(periodicUpdateRecord.Key.DefDbTableNo, -1, compare, args, new FIdOrderSet() { new FIdOrder(DbOrder.Descending, FKenns.FieldSeriesPlanDate) }, env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

			var lastDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldSeriesPlanDate, last);
			// No record with a plan date means visibility cannot be judged, and the method returns
			// false.
			if(!lastDate.HasValue) {
				return false;
			}

			// A date on or before the latest existing plan date is already covered, and no records
			// are created.
			if(DateTime.Compare(periodicUpdateDate.Key, lastDate.Value) <= 0) {
				return true;
			}

			// Otherwise the view is filled up from the latest record onwards, and success depends
			// on FillSerialView returning null.
			if(FillSerialView(env, periodicUpdateRecord, possiblyBeyondView) == null) {
				return true;
			}
			return false;
		}

		#region Fortschreibung Liste
		/// <summary>
		/// Fortschreibung von allen in der Liste markierten Elemente
		/// temp. werden Überöarameter nicht berücksichtigt. 
		/// </summary>
		/// <param name="changeRange"></param>
		/// <param name="updateList"></param>
		/// <param name="env"></param>
		/// <param name="record"></param>
		/// <returns></returns>
		public static bool PeriodicUpdate(ChangeRangeAdapter changeRange, IList<PeriodicUpdateElement> updateList, IAppContext env, StateTableReader record) {
			if(updateList == null) {
				throw new ArgumentNullException("updateList");
			}
			foreach(var pue in updateList.Where(pue => pue.IsMarked)) {
				if(PeriodicUpdate(pue.TransStateTable, changeRange, pue.PeriodicUpdateBasis?.PeriodBasisPlanned, pue.ExecutionDate, env) != null) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fortschreibung von allen in der Liste markierten Elemente
		/// </summary>
		/// <param name="updateList"></param>
		/// <param name="env"></param>
		/// <param name="cr"></param>
		/// <returns></returns>
		public static bool PeriodicUpdateList(IList<PeriodicUpdateElement> updateList, IAppContext env, ChangeRangeAdapter cr) {
			if(updateList == null) {
				throw new ArgumentNullException("updateList");
			}
			foreach(var pue in updateList.Where(pue => pue.IsMarked)) {
				if(PeriodicUpdate(pue.TransStateTable, cr, pue.PeriodicUpdateBasis?.PeriodBasisPlanned, pue.ExecutionDate, env) != null) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Moves one record's series forward. A record without a series definition is simply
		/// deleted. On the planned basis the view is filled, older records are removed, and the
		/// handled record is either deleted or replaced by the next occurrence. On the execution
		/// basis a new start date and count are computed and written into the template's
		/// definition.
		/// </summary>
		private static RuleException PeriodicUpdate(StateTableTransReader str, ChangeRangeAdapter changeRange, bool? periodicUpdatePlanned, DateTime? execDate, IAppContext env) {
			if(str == null) {
				throw new ArgumentNullException("str");
			}

			var session = env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session);

			var defdb = DefUtils.DefDb(str.Key.DefDbTableNo);
			var dsdField = defdb.FieldsFId(FKenns.FieldSeriesDefinition);
			// The definition field is read twice, once for IsFilled and once for parsing.
			if(dsdField.IsFilled(str.Value<string>(changeRange, dsdField, session))) {
				var dsd = new DateSeriesDefinition(str.Value<string>(changeRange, dsdField, session));

				if(!periodicUpdatePlanned.HasValue) {
					return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100083, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2084#Es ist keine Fortschreibungsbasis angegeben."));
				}

				var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
				var template = str.GetSerienTemplate(changeRange, session, restrictionOptions);
				int countDeletedTrans = 0;
				int sizeNewSerie = 0;
				var fieldCalculationDate = defdb.FieldsFId(FKenns.FieldSeriesPlanDate);
				// calType is the handled record's current plan date, and an empty plan date throws
				// here.
				var calType = str.ValueType<DateTime>(changeRange, fieldCalculationDate, session).Value;

				if(periodicUpdatePlanned.Value) {
					// With a view window, missing records are created first. Then records planned
					// before the handled record's plan date are deleted and counted.
					if(dsd.ViewInMonths > 0) {
						var retView = FillSerialView(dsd, template, env, changeRange, false);

						if(retView != null) {
							return retView;
						}

						DateTime newBaseDate = str.ValueType<DateTime>(changeRange, fieldCalculationDate, session).Value;
						var retDelete = DeleteOlderSerieData(env, changeRange, template, newBaseDate, out countDeletedTrans);

						if(retDelete != null) {
							return retDelete;
						}
					}

					// If later series records already exist, the handled record is only deleted.
					// Otherwise AddTransIfOnlyOneInView creates the next occurrence before
					// deleting it.
					if(TransExistInSerieAfterDate(str, dsd, env)) {
						changeRange.Delete(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, str);
						return null;
					}
					return AddTransIfOnlyOneInView(changeRange, str, template, dsd, env, calType);
				}
				// Execution basis without an execution date uses today.
				if(!execDate.HasValue) {
					execDate = DateTime.Today;
				}

				DateTime calcDate = GetCalcDateFromExecDate(dsd, execDate.Value);

				// ViewInMonths 0 means unbounded, represented by year 9999. Otherwise the end is
				// today plus ViewInMonths, moved to the last day of that month. For example, day
				// 15 two months ahead becomes the first of that month, plus one month, minus one
				// day.
				DateTime endDate = DateTime.Today.AddMonths(dsd.ViewInMonths);
				if(dsd.ViewInMonths == 0) {
					endDate = new DateTime(9999, 01, 01);
				} else {
					if(endDate.AddDays(1).Day != 1) {
						endDate = endDate.AddDays(-endDate.Day + 1);
						endDate = endDate.AddMonths(1);
						endDate = endDate.AddDays(-1);
					}
				}

				// The loop runs only while GetValidDate fails, that is for None or Previus_or_Next
				// corrections. Each pass takes the next calculation date. When the series end is
				// reached, the whole series is deleted, returning null on success and 100087
				// otherwise.
				while(!GetValidDate(calcDate, ref calcDate, dsd.ValidDayType, dsd.ValidDayCorrType, dsd.Calendar)) {
					calcDate = GetCalcDateFromExecDate(dsd, calcDate);
					if(SeriesGenerator.SerieEndReached(calcDate, dsd.SerieEndKindType, dsd.SerieCount, dsd.SerieEndDate, endDate)) {
						if(DeleteSerie(SecurityToken.FromThread(), changeRange, str, defdb, env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()))) {
							return null;
						}
						return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100087, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2086#Beim Löschen der Serie ist ein Fehler aufgetreten."));
					}
				}

				// Remaining occurrences = count − position of the current plan date + 1 − deleted.
				// For example, count 10 and position 4 give 7. countDeletedTrans is always 0 here,
				// because the planned branch returns before reaching this line.
				if(dsd.SerieEndKindType == SerieEndKindTypes.Count) {
					sizeNewSerie = dsd.SerieCount - GetPositionOfCalcDateInSerie(dsd, calType) + 1 - countDeletedTrans;
				}

				dsd.SerieStartDate = calcDate;
				
				// A size of 0 or less leaves SerieCount unchanged.
				if(sizeNewSerie > 0 && dsd.SerieEndKindType == SerieEndKindTypes.Count) {
					dsd.SerieCount = sizeNewSerie;
				}
				
				// The new definition is written into the template. Errors are gathered and
				// formatted the same way as in CreateNewTransWithTemplate.
				if(!changeRange.Check(session, template, true, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, false, new FieldValue(dsdField, dsd.GetDefinitionString()))) {
					// Es muss ausführlich auf eventuelle Fehler geprüft werden
					var sb = new StringBuilder();
					foreach(var message in changeRange.Messages().SelectMany(message => message.Value.Values).Where(mess => mess.IsError)) {
						sb.AppendFormat("{0}\r\n", String.Format(message.FieldToolTip, message.Values));
					}
					return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100082, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + sb);
				}
				return null;
			}

			/*
			 * wenn keine Serie, dann wird zum Schluss immer die Ursprungsbewegung gelöscht!
			 */

			changeRange.Delete(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, str);
			return null;
		}

		/// <summary>
		/// Creates a record for the first occurrence after planDateBefore from the template, then
		/// deletes str. When no occurrence follows, the whole series is deleted instead, returning
		/// null on success and 100087 on failure. Exceptions become code 100082.
		/// </summary>
		private static RuleException AddTransIfOnlyOneInView(
			ChangeRangeAdapter cr, 
			StateTableTransReader str, 
			StateTableTransReader serieTemplate, 
			DateSeriesDefinition dsd, 
			IAppContext env, 
			DateTime planDateBefore
		) {
			if(cr == null) {
				throw new ArgumentNullException("cr");
			}
			if(serieTemplate == null) {
				throw new ArgumentNullException("serietemplate");
			}
			try {
				DefDb defDb = DefUtils.DefDb(serieTemplate.Key.DefDbTableNo);
				Server.DbLayer.Api.Lib.Util.IApiSession session = env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session);

				SortedDictionary<DateTime, DateSeriesItem> seriesDates = SeriesGenerator.GetSeriesDates(dsd, new DateTime?(planDateBefore), 1);
				if(seriesDates.Count == 0) {
					if(!DeleteSerie(SecurityToken.FromThread(), cr, str, defDb, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()))) {
						return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100087, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + LangHelper.T("2086#Beim Löschen der Serie ist ein Fehler aufgetreten."));
					}
					return null;
				}
				var result = CreateNewTransWithTemplate(cr, defDb, serieTemplate, env, seriesDates.First(), session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
				if(result != null) {
					return result;
				}
				// str is deleted only after the new record was created without a RuleException.
				cr.Delete(session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false, str);
				return null;
			} catch(Exception ex) {
				return new CyroTix.Toolkit.Exceptions.RuleException("PeriodicUpdate", 100082, LangHelper.T("2080#Fortschreibung war nicht möglich.") + " " + ex.Message);
			}
		}
		#endregion


		/// <summary>
		/// Returns true only when the definition has a view window and at least one non-template
		/// record of the same series is planned after str's plan date. With ViewInMonths 0 the
		/// answer is always false.
		/// </summary>
		private static bool TransExistInSerieAfterDate(StateTableTransReader str, DateSeriesDefinition dsd, IAppContext env) {
			if(str == null) {
				throw new ArgumentNullException("str");
			}
			if(dsd == null) {
				throw new ArgumentNullException("dsd");
			}
			if(dsd.ViewInMonths > 0) {
				// Here the change range comes from the ChangeRange entry cast to
				// ChangeRangeAdapter, which gives null for other implementations.
				var cr = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
				var defDb = DefUtils.DefDb(str.Key.DefDbTableNo);
				var seriesGuidField = defDb.FieldsFId(FKenns.SeriesGuid);
				var fieldCalculationDate = defDb.FieldsFId(FKenns.FieldSeriesPlanDate);

				var session = env.Find<IApiSession>(RuleArgNames.Session);
				object seriesGuid = str.Value<object>(cr, seriesGuidField, session);
				object calcDate = str.Value<object>(cr, fieldCalculationDate, session);
				var compSeries1 = FilterApiHelper.BuildCompare(str.Key.DefDbTableNo, FKenns.SeriesGuid, "seriesGuid", "=");
				var compSeries2 = FilterApiHelper.BuildCompare(str.Key.DefDbTableNo, FKenns.FieldSeriesPlanDate, "fieldSeriesPlanDate", ">");
				var compSeries3 = FilterApiHelper.BuildCompare(str.Key.DefDbTableNo, FKenns.FlagTemplate, "flag", "!=");
				var compare = $"{compSeries1} AND {compSeries2} AND {compSeries3}";
				SqlArgSet args = [
						new("seriesGuid", seriesGuid),
						new("fieldSeriesPlanDate", calcDate),
						new("flag", "1")
					];
				// This query is called without restriction options, unlike the other filter calls
				// in this class.
				var transes = CallableFactory.Call<CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api.IFilterApi>().InternalRetrieveAll(str.Key.DefDbTableNo, -1, compare, args, null, session);
				if(transes != null && transes.Length != 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds one PeriodicUpdateElement per transaction that has a stored start date and is not
		/// a template. Records with a filled definition become Serie elements and carry next dates
		/// for both bases; the rest become Single. An empty input gives an empty list, and a
		/// missing execution date means today.
		/// </summary>
		public static List<PeriodicUpdateElement> GetListForPeriodicUpdate(ChangeRangeAdapter changeRange, IList<StateTableReader> transes, IList<StateTableReader> markedTranses, DateTime? executionDate, IApiSession session, RestrictionSet restrictionOptions) {
			if(transes == null) {
				throw new ArgumentNullException("transes");
			}
			var list = new List<PeriodicUpdateElement>();
			if(transes.Count == 0) {
				return list;
			}

			var execDate = !executionDate.HasValue ? DateTime.Today : executionDate.Value;

			foreach(var transStateTable in transes) {
				var trans = (StateTableTransReader)((StateTableTransReader)transStateTable).AsImplicit(changeRange, session, restrictionOptions);

				if(trans.DbValue<object>(changeRange, DefUtils.Field(trans.Key.DefDbTableNo, FKenns.FieldStartDateDate), session) != null && !trans.IsTemplate(changeRange, session)) {
					var type = PeriodicUpdateTypes.Single;
					var fieldSeriesDefinition = DefUtils.Field(trans.Key.DefDbTableNo, FKenns.FieldSeriesDefinition);
					if(fieldSeriesDefinition != null) {
						if(fieldSeriesDefinition.IsFilled(trans.Value<object>(changeRange, fieldSeriesDefinition, session))) {
							type = PeriodicUpdateTypes.Serie;
						}
					}

					var trans1 = transStateTable;
					// An element is marked when markedTranses contains a record with the same
					// UniqueId.
					var newMark = markedTranses != null && markedTranses.Any(tr => trans1.Key.UniqueId == tr.Key.UniqueId);

					if(type == PeriodicUpdateTypes.Serie) {
						var dsd = new DateSeriesDefinition(trans.Value<string>(changeRange, fieldSeriesDefinition, session));
						bool periodUpdateBasisPlanned = dsd.PeriodicUpdateBasisPlanned;
						bool basisToPlanned = periodUpdateBasisPlanned;
						var periodicUpdateBasisChangeableField = DefUtils.Field(trans.Key.DefDbTableNo, FKenns.PeriodicUpdateBasisChangeable);
						// When the changeable-basis field is filled, its text is compared with the
						// localized label for the series basis. Only an exact match selects the
						// planned basis.
						if(periodicUpdateBasisChangeableField != null && periodicUpdateBasisChangeableField.IsFilled(trans.Value<object>(changeRange, periodicUpdateBasisChangeableField, session))) {
							basisToPlanned = LangHelper.T("2087#Serienbasis") == trans.Value<string>(changeRange, periodicUpdateBasisChangeableField, session);
						}
						var periodicUpdateBasisChangeable = dsd.PeriodicUpdateBasisChangeable;
						var fieldCalculationDate = DefUtils.Field(trans.Key.DefDbTableNo, FKenns.FieldSeriesPlanDate);
						var calType = trans.ValueType<DateTime>(changeRange, fieldCalculationDate, session);
						// A series record without a plan date aborts the whole build and returns
						// an empty list, discarding elements already collected.
						if(calType == null) {
							return new List<PeriodicUpdateElement>();
						}
						// execCalculationDate is the next planned occurrence after the current
						// plan date, or null when the series has ended.
						var list1 = SeriesGenerator.GetSeriesDates(dsd, calType, 1);
						DateTime? execCalculationDate = null;
						DateTime? execExecutionDate = null;
						if(list1.Count > 0) {
							execCalculationDate = list1.First().Key;
						}
						// The execution-based date is computed only when the definition uses the
						// execution basis or lets the user change the basis. A count-limited
						// series first drops the occurrences up to the current position.
						if(periodUpdateBasisPlanned == false || periodicUpdateBasisChangeable) {
							if(dsd.SerieEndKindType == SerieEndKindTypes.Count) {
								int posInDateSerie = GetPositionOfCalcDateInSerie(dsd, calType.Value);
								dsd.SerieCount = dsd.SerieCount - posInDateSerie + 1;
							}
							var startDate = GetCalcDateFromExecDate(dsd, execDate);

							DateTime endDate = DateTime.Today.AddMonths(dsd.ViewInMonths);
							if(dsd.ViewInMonths == 0) {
								endDate = new DateTime(9999, 01, 01);
							} else {
								if(endDate.AddDays(1).Day != 1) {
									endDate = endDate.AddDays(-endDate.Day + 1);
									endDate = endDate.AddMonths(1);
									endDate = endDate.AddDays(-1);
								}
							}

							// This mirrors the loop in PeriodicUpdate, but reaching the series end
							// only clears execCalculationDate instead of deleting anything.
							while(!GetValidDate(startDate, ref startDate, dsd.ValidDayType, dsd.ValidDayCorrType, dsd.Calendar)) {
								startDate = GetCalcDateFromExecDate(dsd, startDate);
								if(SeriesGenerator.SerieEndReached(startDate, dsd.SerieEndKindType, dsd.SerieCount, dsd.SerieEndDate, endDate)) {
									execCalculationDate = null;
								}
							}

							if(execCalculationDate != null) {
								dsd.SerieStartDate = startDate;
								list1 = SeriesGenerator.GetSeriesDates(dsd, execDate, 1);
								if(list1.Count > 0) {
									execExecutionDate = list1.First().Key;
								}
							}
							// When both bases give the same date, the element is fixed to the
							// planned basis and not changeable. Otherwise, for a fixed basis, the
							// date of the unused basis is cleared.
							if(execCalculationDate != null && execExecutionDate != null && execCalculationDate == execExecutionDate) {
								basisToPlanned = true;
								periodicUpdateBasisChangeable = false;
							} else if(!periodicUpdateBasisChangeable) {
								if(basisToPlanned) {
									execExecutionDate = null;
								} else {
									execCalculationDate = null;
								}
							}
						}
						var periodicBasis = basisToPlanned ? new PeriodicBasisObject(true, LangHelper.T("2087#Serienbasis")) : new PeriodicBasisObject(false, LangHelper.T("2088#Ausführungsbasis"));
						list.Add(new PeriodicUpdateElement(trans, type, newMark, periodicBasis, periodicUpdateBasisChangeable, execCalculationDate, execExecutionDate, execDate));
					} else {
						list.Add(new PeriodicUpdateElement(trans, type, newMark));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds the texts and default button for a dialog that offers the series basis, the
		/// execution basis, or leaving the record unchanged. A record without a series definition
		/// offers deleting it or setting it to done. Otherwise each offered basis gets its next
		/// date, or a series-end notice.
		/// </summary>
		public static void PeriodicUpdateMessageBox(IAppContext env, IRecord periodicUpdateRecord, IRecord executionRecord
			, int periodicUpdateBase, bool deleteSeriesTrans
			, out string title, out string caption
			, out string titleSeriesBase, out string textSeriesBase
			, out string titleExecBase, out string textExecBase
			, out string titleCancel, out string textCancel
			, out int defButton) {
			var predb = periodicUpdateRecord.Key.DefDb();
			var preName = periodicUpdateRecord.Key.DefDb().Singular;
			var exeName = executionRecord.Key.DefDb().Singular;
			title = LangHelper.T("2089#{0} fortschreiben", preName);
			var calcDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldStartDateDate, periodicUpdateRecord);

			// The execution date is the execution record's end date, falling back to its start
			// date.
			var execDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldEndDateDate, executionRecord);
			if(execDate == null) {
				execDate = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldStartDateDate, executionRecord);
			}
			titleSeriesBase = "";
			titleExecBase = "";
			textSeriesBase = "";
			textExecBase = "";

			string dsdefinition = StateTableAccess.GetFieldValue<string>(env, FKenns.FieldSeriesDefinition, periodicUpdateRecord);
			if(string.IsNullOrEmpty(dsdefinition)) {
				if(deleteSeriesTrans) {
					caption = string.Format(LangHelper.T("4952#Diesem Vorgang liegt die Bewegung '{0}' mit Datum '{1}' zugrunde. Diese löschen?"), StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), calcDate.HasValue ? calcDate.Value.ToShortDateString() : "");
					titleSeriesBase = LangHelper.T("2091#{0} löschen", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord));
				} else {
					// The done label comes from a German term entry for the table. Its first entry
					// fills the caption and its DefaultValue fills the title.
					var termEntry = SvoAccessManager.Instance(null)[0].TermEntry("TermsDefinitions.Trans#0.Done", LHLangs.German, predb.TableNo, null);
					var fieldDone = predb.FieldsFId(FKenns.FlagDone);
					caption = string.Format(LangHelper.T("4953#Diesem Vorgang liegt die Bewegung '{0}' mit Datum '{1}' zugrunde. Diese auf '{2}' setzen?"), StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), calcDate.HasValue ? calcDate.Value.ToShortDateString() : "", termEntry.FirstOrDefault());
					titleSeriesBase = LangHelper.T("2094#{0}, {1} = '{2}' setzen", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), fieldDone.Name, termEntry.DefaultValue);
				}
				defButton = 1;
				
			} else {
				caption = string.Format(LangHelper.T("4954#Diesem Vorgang liegt die Serienbewegung '{0}' mit Datum '{1}' zugrunde. Diese fortschreiben?"), StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), calcDate.HasValue ? calcDate.Value.ToShortDateString() : "");
				
				var dsd = new DateSeriesDefinition(dsdefinition);

				var tx = new StringBuilder(LangHelper.T("2096#Intervallart") + " ");
				// Yearly and any other interval type share the default text.
				switch(dsd.IntervalType) {
					case IntervalTypes.Daily:
						tx.Append(LangHelper.T("2097#Täglich"));
						break;
					case IntervalTypes.Weekly:
						tx.Append(LangHelper.T("2098#Wöchentlich"));
						break;
					case IntervalTypes.Monthly:
						tx.Append(LangHelper.T("2099#Monatlich"));
						break;
					default:
						tx.Append(LangHelper.T("2100#Jährlich"));
						break;
				}
				tx.Append(", " + LangHelper.T("2101#Intervall") + ": " + dsd.Intervall);

				/*
				 * prüfen, ob Basis wegen Termin fest auf "In Serie" oder "In Ausführung" gesetzt wird
				 */

				bool periodUpdateBasisPlanned = dsd.PeriodicUpdateBasisPlanned;
				bool periodicUpdateBasisChangeable = dsd.PeriodicUpdateBasisChangeable;

				bool basisPlanned = false;
				bool basisExec = false;

				// Base 1 offers only the series basis and base 2 only the execution basis. Base 3
				// offers both, with the default taken from the definition. Any other value offers
				// the definition's basis, plus the other one when it is changeable. defButton is 2
				// only when both are offered and the definition prefers the execution basis.
				switch(periodicUpdateBase) {
					case 1:
						basisPlanned = true;
						defButton = 1;
						break;
					case 2:
						basisExec = true;
						defButton = 1;
						break;
					case 3:
						basisPlanned = true;
						basisExec = true;
						defButton = periodUpdateBasisPlanned ? 1 : 2;
						break;
					default:
						if(periodUpdateBasisPlanned) {
							basisPlanned = true;
							defButton = 1;
							if(periodicUpdateBasisChangeable) {
								basisExec = true;
							}
						} else {
							basisExec = true;
							if(periodicUpdateBasisChangeable) {
								basisPlanned = true;
								defButton = 2;
							} else {
								defButton = 1;
							}
						}
						break;
				}

				DateTime? calType = StateTableAccess.GetFieldValueType<DateTime>(env, FKenns.FieldSeriesPlanDate, periodicUpdateRecord);
				// For the series basis, dsd is forced to planned. The series ends when no date
				// follows the plan date, or when a count-limited series has one occurrence left.
				if(basisPlanned) {
					if(!periodUpdateBasisPlanned) {
						dsd.PeriodicUpdateBasisPlanned = true;
					}
					var list = SeriesGenerator.GetSeriesDates(dsd, calType, 1);
					bool serieEnd = false;
					if(list.Count == 0) {
						serieEnd = true;
					} else if(dsd.SerieEndKindType == SerieEndKindTypes.Count && dsd.SerieCount == 1) {
						serieEnd = true;
					}

					if(serieEnd) {
						titleSeriesBase = LangHelper.T("2078#Serie beenden");
						textSeriesBase = tx + "\r\n" + LangHelper.T("3154#Das letzte Element der {0}-Serie ist erreicht. Die Serie wird nun gelöscht.", preName) + "\r\n" + LangHelper.T("4956#Fortschreibungsbasis: Serie.");
					} else {
						titleSeriesBase = LangHelper.T("4955#{0} fortschreiben auf den '{1}'.", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), list.FirstOrDefault().Value.Start.ToShortDateString());
						textSeriesBase = tx + "\r\n" + LangHelper.T("4956#Fortschreibungsbasis: Serie.");
					}
				}

				// For the execution basis, dsd is forced to not planned and its start is moved
				// from the execution date. dsd still carries any changes made by the series branch
				// above.
				if(basisExec) {
					if(periodUpdateBasisPlanned) {
						dsd.PeriodicUpdateBasisPlanned = false;
					}
					SetDsdStartDateFromExecDate(execDate, ref dsd);

					var list = SeriesGenerator.GetSeriesDates(dsd, null, 1);
					bool serieEnd = false;
					if(list.Count == 0) {
						serieEnd = true;
					} else if(dsd.SerieEndKindType == SerieEndKindTypes.Count && dsd.SerieCount == 1) {
						serieEnd = true;
					}

					if(serieEnd) {
						titleExecBase = LangHelper.T("2078#Serie beenden");
						// "[-]" stands in the target date slot when the series ends.
						textExecBase = tx + "\r\n" + LangHelper.T("3154#Das letzte Element der {0}-Serie ist erreicht. Die Serie wird nun gelöscht.", preName) + "\r\n" + LangHelper.T("4957#Fortschreiben auf {0}, Fortschreibungsbasis ist {1} [{2}].", "[-]", exeName, execDate.HasValue ? execDate.Value.ToShortDateString() : "");
					} else {
						titleExecBase = LangHelper.T("4955#{0} fortschreiben auf den '{1}'.", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord), list.FirstOrDefault().Value.Start.ToShortDateString());
						textExecBase = tx + "\r\n" + LangHelper.T("4957#Fortschreiben auf {0}, Fortschreibungsbasis ist {1} [{2}].", list.FirstOrDefault().Value.Start.ToShortDateString(), exeName, execDate.HasValue ? execDate.Value.ToShortDateString() : "");
					}
				}
			}
			// The cancel texts are always filled, whatever the other branches chose.
			titleCancel = LangHelper.T("4995#{0} belassen", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord));
			textCancel = LangHelper.T("4996#{0} bleibt unverändert.", StateTableAccess.GetFieldValue<string>(env, FKenns.SubjectText, periodicUpdateRecord));
		}

		/// <summary>
		/// Deletes every record of the series and then the template, using str itself when its
		/// template flag is set. Returns false when no template is found. Otherwise it returns
		/// whether the change range reports no error. When no change range is passed, a temporary
		/// client or server range is created and disposed afterwards.
		/// </summary>
		public static bool DeleteSerie(CyroTix.Framework.Session.SecurityToken securityToken, ChangeRangeAdapter changeRange, StateTableTransReader str, DefDb defdb, IApiSession session, RestrictionSet restrictionOptions) {
			var istemplate = str.ValueType<bool>(changeRange, defdb.FieldsFId(FKenns.FlagTemplate), session);
			var template = (istemplate.HasValue && istemplate.Value) ? str : str.GetSerienTemplate(changeRange, session, restrictionOptions);
			if (template == null) {
				return false;
			}
			ChangeRangeAdapter chr = changeRange;
			var chrWasNull = chr == null;
			if(chr == null) {
				// CallableFactory.IsClient decides between a client-side and a server-side change
				// range.
				if(CallableFactory.IsClient) {
					chr = new ClientChangeRange(null, session, LockPriority.Normal);
				} else {
					chr = new ServerChangeRange(null, session, LockPriority.Normal);
				}
			}
			var seriesRecords = template.GetSeriesRecords(chr, session, restrictionOptions);
			foreach(var tr in seriesRecords) {
				chr.Delete(session, restrictionOptions, false, tr);
			}
			chr.Delete(session, restrictionOptions, false, template);
		
			var ret = !chr.GetHasError();
			if(chrWasNull) {
				chr.Dispose();
			}
			return ret;
		}

		/// <summary>
		/// Turns the series records into independent records by clearing the series GUID,
		/// definition, number and plan date, then deletes the template. The first failed Check
		/// returns false, and records cleared before it keep their cleared values in the change
		/// range.
		/// </summary>
		public static bool DissolveSerie(ChangeRangeAdapter changeRange, StateTableTransReader str, IApiSession session, RestrictionSet restrictionOptions) {
			StateTableTransReader template = str.GetSerienTemplate(changeRange, session, restrictionOptions);
			if(template == null) {
				return false;
			}
			foreach(StateTableTransReader serieTrans in template.GetSeriesRecords(changeRange, session, restrictionOptions)) {
				var seriesGuidField = DefUtils.Field(str.Key.DefDbTableNo, FKenns.SeriesGuid);
				var seriesDefinitionField = DefUtils.Field(str.Key.DefDbTableNo, FKenns.FieldSeriesDefinition);
				var seriesNumberField = DefUtils.Field(str.Key.DefDbTableNo, FKenns.FieldSeriesNumber);
				var calculationField = DefUtils.Field(str.Key.DefDbTableNo, FKenns.FieldSeriesPlanDate);
				if(!changeRange.Check(session, serieTrans, true, restrictionOptions, true, false, new FieldValue(seriesGuidField, null), new FieldValue(seriesDefinitionField, ""), new FieldValue(seriesNumberField, ""), new FieldValue(calculationField, null))) {
					return false;
				}
			}
			changeRange.Delete(session, restrictionOptions, false, template);
			if(changeRange.GetHasError()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scans the change range for templates of series-capable tables that were modified or
		/// deleted, and runs CheckSavingSerieTemplate on each. Returns true if at least one of
		/// those checks returned true. securityToken, ruleCall, session and restrictionOptions are
		/// passed through.
		/// </summary>
		public static bool ValidateSerie(CyroTix.Framework.Session.SecurityToken securityToken, ChangeRangeAdapter changeRange, string userId, Func<StateTableReader, StateTableReader, bool> ruleCall, IApiSession session, RestrictionSet restrictionOptions) {
			var needCheck = false;
			// The records are copied to an array before the loop, because the loop body creates
			// and deletes records through the same change range.
			var newRecords = changeRange.Records.ToArray();
			foreach(var record in newRecords) {
				DefDb defdb;
				// Alle Bewegungen durchgehen:
				if(record.Type != StateTableType.StateTableTrans) {
					continue;
				}

				defdb = DefUtils.DefDb(record.Key.DefDbTableNo);
				var seriesGuidField = defdb.FieldsFId(FKenns.SeriesGuid);
				var istemplate = defdb.FieldsFId(FKenns.FlagTemplate);
				var template = record.ValueType<bool>(changeRange, istemplate, session);

				// Bedingungen definieren: die Tabelle besitzt ein Seriendefinitions-Feld, ein Termin-Feld und ein Serien-Guid-Feld, die Bewegung ist als Vorlage gekennzeichnet.
				if(template == null || defdb.FieldsFId(FKenns.FieldSeriesDefinition) == null || defdb.FieldsFId(FKenns.FieldSeriesPlanDate) == null || seriesGuidField == null) {
					continue;
				}

				// Sollte eine Bedingung nicht erfüllt wird, hat diese Bewegung in der Regel keine Serienbedeutung, und kann ignoriert werden.
				if(!template.Value) {
					continue;
				}

				// During an import, a template is skipped when the same batch already holds a
				// non-template record of its table with the same series GUID, so imported series
				// records are not regenerated. The context is recognized by its full type name as
				// a string.
				if (changeRange.DataContext != null 
				    && changeRange.DataContext.GetType().FullName == "CyroTix.Import.Common.ImportSettings.ImportSettingContext"
				    && newRecords.Any( r => r.Key.DefDbTableNo == record.Key.DefDbTableNo && !r.IsTemplate(changeRange, session) && r.ValueType<Guid>(changeRange, seriesGuidField, session).HasValue && (r.ValueType<Guid>(changeRange, seriesGuidField, session) == record.ValueType<Guid>(changeRange, seriesGuidField, session))))
				{
					continue;
				}

				var trans = record as StateTableTransReader;
				// Only templates that are modified or deleted in this change range are processed.
				if(!changeRange.IsInModificationsOrDeletions(trans)) {
					continue;
				}

				//Serie wurde geändert
				if(!CheckSavingSerieTemplate(securityToken, changeRange, trans, ruleCall, session, restrictionOptions)) {
					continue;
				}
				needCheck = true;

			}
			return needCheck;
		}

		/// <summary>
		/// Returns false for templates listed in PreventSeriesUpdateSingles and assigns a new
		/// series GUID when none exists. When the definition changed, an empty definition deletes
		/// the series. Otherwise the records are regenerated, reusing modified records whose plan
		/// date still fits. When the definition is unchanged, it returns true only if there are
		/// series records and ruleCall accepts every one.
		/// </summary>
		private static bool CheckSavingSerieTemplate(CyroTix.Framework.Session.SecurityToken securityToken, ChangeRangeAdapter changeRange, StateTableTransReader tmpl, Func<StateTableReader, StateTableReader, bool> ruleCall, IApiSession session, RestrictionSet restrictionOptions) {
			var tmplKey = new GlobalKey(tmpl);
			if(changeRange.PreventSeriesUpdateSingles != null && changeRange.PreventSeriesUpdateSingles.Contains(tmplKey)) {
				return false;
			}
			var templDefDb = DefUtils.DefDb(tmpl.Key.DefDbTableNo);
			var seriesGuidField = templDefDb.FieldsFId(FKenns.SeriesGuid);
			var seriesGuid = tmpl.ValueType<Guid>(changeRange, seriesGuidField, session);
			if(!seriesGuid.HasValue) {
				// The new GUID is set implicitly on the template, but seriesGuid stays null. Reuse
				// of old records below is therefore skipped in this call.
				tmpl.SetValueImplicit(changeRange, session, new FieldValue(seriesGuidField, Guid.NewGuid()));
			}
			var calcField = templDefDb.FieldsFId(FKenns.FieldSeriesPlanDate);
			var dsdField = templDefDb.FieldsFId(FKenns.FieldSeriesDefinition);
			var dsdVal = tmpl.Value<string>(changeRange, dsdField, session);
			var serieTransMod = tmpl.GetSeriesRecords(changeRange, session, null);
			// Deleted records and the template itself are removed from the candidate list.
			serieTransMod.RemoveAll(r => (changeRange.IsRecordDeleted(r)) || r.Key.UniqueId == tmpl.Key.UniqueId);
			if(changeRange.IsChanged(tmpl, dsdField, session)) {
				var dsdVal1 = tmpl.Value<object>(changeRange, dsdField, session);
				// An emptied definition deletes the whole series, with null restriction options.
				if(dsdVal1 == null) {
					// Alle Bewegungen löschen
					return DeleteSerie(securityToken, changeRange, tmpl, templDefDb, session, null);
				}
				// erstelle aus der alten und neuen Serien-Einstellung Unterschiede für das Löschen und (Neu-)Anlegen
				var newArr = serieTransMod.Where(r => !changeRange.IsInModificationsOrDeletions(r)).ToArray();
				var oldTransList = serieTransMod.Except(newArr).ToList();
				changeRange.Delete(session, null, false, newArr);
				var dsd = new DateSeriesDefinition(dsdVal);
				var firstDate = dsd.SerieStartDate;
				// GetBaseDate steps back from the definition's start date, and generation
				// continues from that base.
				var baseDate = GetBaseDate(firstDate, dsd);
				var series = SeriesGenerator.GetSeriesDates(dsd, baseDate, 1);
				var curDsd = templDefDb.FieldsFId(FKenns.FieldStartDateDate);

				foreach(var dateItem in series) {
					StateTableTransReader newRecord1 = null;
					if(seriesGuid != null) {
						foreach(var os in oldTransList) {
							if(os != null) {
								var guid = os.ValueType<Guid>(changeRange, seriesGuidField, session);
								// An old entry is reused only if its plan date matches this
								// generated date, or if it has no plan date. Otherwise the next
								// old entry is checked.
								if(seriesGuid == guid) {
									var os1Dat = os.ValueType<DateTime>(changeRange, calcField, session);
									if(os1Dat.HasValue && os1Dat.Value != dateItem.Key) {
										continue;
									}
									newRecord1 = os;
									break;
								}
							}
						}
					}

					// A new record is created under the template's parent, linked to the template,
					// given the template's document links and passed through ruleCall. A false
					// rule result aborts with false before any values are set.
					if(newRecord1 == null) {
						newRecord1 = (StateTableTransReader)changeRange.Create(templDefDb, session, tmpl.Parent(changeRange, session), null, null, null, null, null, null, null, null, restrictionOptions, null);
						newRecord1.SetSerienTemplate(changeRange, session, tmpl, restrictionOptions);
						CallableFactory.Call<IRecordApi>().CopyDocumentLinks(session, changeRange.InstanceId, tmpl.Key, newRecord1.Key);
						if(!ruleCall(newRecord1, tmpl)) {
							return false;
						}
						var fieldValues = new List<FieldValue>() { new(dsdField, dsdVal), new(templDefDb.FieldsFId(FKenns.FieldSeriesPlanDate), dateItem.Key) };
						if(dsd.Current.IsDurationCalculatedByDefinition) {
							DateTime? endDate = GetEndDateCalculatedByDefinition(dsd, dateItem.Value.Start);
							
							fieldValues.Add(new FieldValue(curDsd, dateItem.Value.Start));

							var fieldEndDate = templDefDb.FieldsFId(FKenns.FieldEndDateDate);
							fieldValues.Add(new FieldValue(fieldEndDate, endDate));
						} else {
							CollectStartAndEndValues(session, changeRange, tmpl, dateItem.Value.Start, ref fieldValues);
						}
						// Definition, plan date and start/end values are applied by Check. Its
						// result is not tested here; errors are read back through GetHasError
						// below.
						changeRange.Check(session, newRecord1, true, null, true, false, fieldValues.ToArray());
					} else {
						// A reused record leaves the list, so it cannot match a later date and is
						// not deleted at the end.
						oldTransList.Remove(newRecord1);
					}
					// The first record with an error returns false, and old records still in
					// oldTransList are then not deleted.
					if(changeRange.GetHasError(newRecord1, session)) {
						return false;
					}
				}
				changeRange.Delete(session, null, false, oldTransList.ToArray());
			} else {
				// All stops at the first record ruleCall rejects, and an empty series yields
				// false.
				return serieTransMod.Any() && serieTransMod.All(r => ruleCall(r, tmpl));
			}
			return true;
		}

		/// <summary>
		/// Moves the template's duration onto startDate by adding start date, end date and both
		/// time intervals to setVals. Nothing is added when the table lacks a start or end date
		/// field. The time intervals are read only when both time fields exist, and stay null
		/// otherwise.
		/// </summary>
		public static void CollectStartAndEndValues(IApiSession session, ChangeRangeAdapter changeRange, IRecord tmpl, DateTime startDate, ref List<FieldValue> setVals) {
			var defDb = DefUtils.DefDb(tmpl.Key.DefDbTableNo);
			var curDsd = defDb.FieldsFId(FKenns.FieldStartDateDate);
			var endDateField = defDb.FieldsFId(FKenns.FieldEndDateDate);
			var calcIntervalStart = defDb.FieldsFId(FKenns.FieldStartDateTime);
			var calcIntervalEnd = defDb.FieldsFId(FKenns.FieldEndDateTime);
			Intervall? startInterval = null;
			Intervall? endInterval = null;
			if(calcIntervalStart != null && calcIntervalEnd != null) {
				startInterval = tmpl.ValueType<Intervall>(changeRange, calcIntervalStart, session);
				endInterval = tmpl.ValueType<Intervall>(changeRange, calcIntervalEnd, session);
			}

			if(curDsd != null && endDateField != null) {
				DateTime? oldCalcStart = tmpl.ValueType<DateTime>(changeRange, curDsd, session);
				DateTime? oldCalcEnd = tmpl.ValueType<DateTime>(changeRange, endDateField, session);
				// Example: template from day 1 to day 3 with whole-day times gives 3 days, so a
				// new start on day 10 ends on day 12. With start time 9:00 the count is 2, and day
				// 10 again ends on day 12.
				var diffDays = CalculateNumberOfDays(oldCalcStart, oldCalcEnd, startInterval, endInterval);
				var newEndDate = CalculateEndDate(startDate, startInterval, endInterval, diffDays);
				setVals.Add(new FieldValue(curDsd, startDate));
				setVals.Add(new FieldValue(endDateField, newEndDate));
				if(calcIntervalStart != null) {
					setVals.Add(new FieldValue(calcIntervalStart, startInterval));
				}
				if(calcIntervalEnd != null) {
					setVals.Add(new FieldValue(calcIntervalEnd, endInterval));
				}
			}
		}

		/// <summary>
		/// Returns an end date derived from the definition. A Weekly interval, and Monthly or
		/// Yearly LastWeek, end six days after the first day of startDate's week. Monthly and
		/// Yearly LastDay end on the last day of startDate's month. Yearly SameDate ends on the
		/// last day of startDate's year. Every other combination gives null, which callers store as
		/// the end date.
		/// </summary>
		public static DateTime? GetEndDateCalculatedByDefinition(DateSeriesDefinition dsd, DateTime startDate) {
			switch (dsd.IntervalType) {
				case IntervalTypes.Weekly:
					var startWeeklyDate = SeriesGenerator.FirstDayOfWeek(startDate);
					return startWeeklyDate.AddDays(6);
				case IntervalTypes.Monthly:	
					switch (dsd.Monthly.MonthlyDayType) {
						case MonthlyDayTypes.LastWeek:
							var startMonthyDate = SeriesGenerator.FirstDayOfWeek(startDate);
							return startMonthyDate.AddDays(6);
						case MonthlyDayTypes.LastDay:
							return new DateTime(startDate.Year, startDate.Month, DateTime.DaysInMonth(startDate.Year, startDate.Month));
					}
					break;
				case IntervalTypes.Yearly:
					switch (dsd.Yearly.YearlyDayType) {
						case YearlyDayTypes.LastWeek:
							var startWeekDate = SeriesGenerator.FirstDayOfWeek(startDate);
							return startWeekDate.AddDays(6);
						case YearlyDayTypes.LastDay:
							// Example: start on day 17 goes back to day 1, forward one month and
							// back one day, which is the month's last day.
							var firstDate = startDate.AddDays(-startDate.Day + 1);
							firstDate = firstDate.AddMonths(1);
							return firstDate.AddDays(-1);
						case YearlyDayTypes.SameDate:
							// Going back to the first day of the year, forward one year and back
							// one day gives the year's last day.
							var firstDate2 = startDate.AddDays(-startDate.DayOfYear + 1);
							firstDate2 = firstDate2.AddYears(1);
							return firstDate2.AddDays(-1);
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Counts days between two dates. Whole-day spans (no start time or 0:00, no end time or
		/// 24:00) count inclusively, adding 1. For example, day 1 to day 3 gives 3 whole-day, but 2
		/// with times. Returns null when either date is missing.
		/// </summary>
		public static int? CalculateNumberOfDays(DateTime? startDate, DateTime? endDate, Intervall? startTime, Intervall? endTime) {
			if(startDate != null && endDate != null) {
				if((startTime == null || startTime.Value.Hours == 0 && startTime.Value.Minutes == 0) && (endTime == null || endTime.Value.Hours == 24 && endTime.Value.Minutes == 0)) {
					return endDate.Value.Subtract(startDate.Value).Days + 1;
				}
				return endDate.Value.Subtract(startDate.Value).Days;
			}
			return null;
		}

		/// <summary>
		/// Inverse of CalculateNumberOfDays. A whole-day span ends numberOfDays − 1 days after the
		/// start, and a timed span ends numberOfDays after it. Without a day count, a whole-day
		/// span gives null and a timed span ends on the start date.
		/// </summary>
		public static DateTime? CalculateEndDate(DateTime startDate, Intervall? startTime, Intervall? endTime, int? numberOfDays) {
			if((startTime == null || startTime.Value.Hours == 0 && startTime.Value.Minutes == 0) && (endTime == null || endTime.Value.Hours == 24 && endTime.Value.Minutes == 0)) {
				if(numberOfDays != null) {
					return startDate.AddDays(numberOfDays.Value - 1);
				}
				return null;
			}
			if(numberOfDays != null) {
				return startDate.AddDays(numberOfDays.Value);
			}
			return startDate;
		}

		/// <summary>
		/// Returns a base date just before firstDate for series generation. For most types it is
		/// the day before firstDate, and for week-based types the day before firstDate's week
		/// starts. For LastDay types, firstDate on day 17 steps back 18 days, to the day before the
		/// previous month's last day. Yearly SameDate uses the last day of the previous year.
		/// </summary>
		public static DateTime? GetBaseDate(DateTime firstDate, DateSeriesDefinition dsd) {
			switch(dsd.IntervalType) {
				case IntervalTypes.Daily:
					return new DateTime?(firstDate.AddDays(-1.0));
				case IntervalTypes.Weekly:
					switch(dsd.WeeklyDayType) {
						case WeeklyDayTypes.WholeWeek:
							return new DateTime?(SeriesGenerator.FirstDayOfWeek(firstDate).AddDays(-1.0));
						default:
							return new DateTime?(firstDate.AddDays(-1.0));
					}
				case IntervalTypes.Monthly:
					switch(dsd.MonthlyDayType) {
						case MonthlyDayTypes.LastWeek:
							return new DateTime?(SeriesGenerator.FirstDayOfWeek(firstDate).AddDays(-1.0));
						case MonthlyDayTypes.LastDay:
							return new DateTime?(firstDate.AddDays(-(firstDate.Day + 1)));
						default:
							return new DateTime?(firstDate.AddDays(-1.0));
					}
				case IntervalTypes.Yearly:
					switch(dsd.YearlyDayType) {
						case YearlyDayTypes.LastWeek:
							return new DateTime?(SeriesGenerator.FirstDayOfWeek(firstDate).AddDays(-1.0));
						case YearlyDayTypes.LastDay:
							return new DateTime?(firstDate.AddDays(-(firstDate.Day + 1)));
						case YearlyDayTypes.SameDate:
							return new DateTime?(new DateTime(firstDate.Year, 1, 1).AddDays(-1.0));
						default:
							return new DateTime?(firstDate.AddDays(-1.0));
					}
				default:
					return new DateTime?(firstDate.AddDays(-1.0));
			}
		}

		public static bool CallSystemDataUpdateSeriesElement(IAppContext env, int? objTableNo, int? transTableNo, IRecord record, IRecord template) {
			// The rule receives the template as a name/value pair "seriestemplate". The result is
			// cast to bool, so a non-bool rule result throws.
			object[] parameters = {"seriestemplate",template};
			// The UTrans flag is derived from the record type.
			return (bool)AppRuntimeFactory.Instance().Execute(objTableNo, transTableNo, "0.Data.UpdateSeriesElement", env, record.Type == StateTableType.StateTableUTrans, parameters);
		}

		/// <summary>
		/// Reads the current record, change range and session from env, derives the object and
		/// transaction table numbers, and runs the UpdateSeriesElement rule with seriesTemplate.
		/// </summary>
		public static bool UpdateSeriesElement(IAppContext env, StateTableReader seriesTemplate) {
			var record = env.Find<IRecord>(RuleArgNames.CurrentRecord);
			var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			var session = env.Find<IApiSession>(RuleArgNames.Session);
			var (objTableNo, transTableNo) = GetObjectTransDefNo(changeRange, record, session);
			if(env == null) {
				throw new ArgumentNullException("env");
			}

			return CallSystemDataUpdateSeriesElement(env, objTableNo, transTableNo, record, seriesTemplate);
		}

		/// <summary>
		/// Returns null for a null record, a table without a definition field, or a null definition
		/// value. Otherwise it returns the record's series template when one is found, or the
		/// record itself when none is.
		/// </summary>
		public static StateTableReader GetSeriesDefinitionRecord(IAppContext env, StateTableTransReader record) {
			if(record == null) {
				return null;
			}
			var session = env.Find<Server.DbLayer.Api.Lib.Util.IApiSession>(RuleArgNames.Session);
			var dsdField = record.Key.DefDb().FieldsFId(FKenns.FieldSeriesDefinition);

			if(dsdField == null) {
				return null;
			}
			if(StateTableAccess.GetFieldValue<string>(env, FKenns.FieldSeriesDefinition, record)  == null) {
				return null;
			}

			var istemplate = StateTableAccess.GetFieldValueType<bool>(env, FKenns.FlagTemplate, null);
			if(istemplate != null && istemplate.Value) {
				return record;
			}

			var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			var restrictedRecord = record.GetSerienTemplate(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange), session, restrictionOptions);

			if(restrictedRecord == null) {
				return record;
			}

			return restrictedRecord;
		}

		/// <summary>
		/// Ins and Del records use their own table as the object table. Trans records take it from
		/// their ObjTableNo field and UTrans records from their ChildTableNo field, both with their
		/// own table as the transaction table. Other types, or a null record, give two nulls.
		/// </summary>
		internal static Tuple<int?, int?> GetObjectTransDefNo(ChangeRangeAdapter changeRange, IRecord record, IApiSession session) {
			if(record == null) {
				return new Tuple<int?, int?>(null, null);
			}

			int? transTableNo = null, objTableNo = null;

			switch(record.Type) {
				case StateTableType.StateTableIns:
				case StateTableType.StateTableDel:
					objTableNo = record.Key.DefDbTableNo;
					break;
				case StateTableType.StateTableTrans:
					objTableNo = record.ValueType<int>(changeRange, DefUtils.Field(record.Key.DefDbTableNo, FKenns.ObjTableNo), session);
					transTableNo = record.Key.DefDbTableNo;
					break;
				case StateTableType.StateTableUTrans:
					objTableNo = record.ValueType<int>(changeRange, DefUtils.Field(record.Key.DefDbTableNo, FKenns.ChildTableNo), session);
					transTableNo = record.Key.DefDbTableNo;
					break;
			}

			return new Tuple<int?, int?>(objTableNo, transTableNo);
		}

		/// <summary>
		/// Copies field values from source to target, converting UTrans records to their trans
		/// first, then copies document links and moves the target's end date. Non-internal and
		/// multilingual fields are copied when filter accepts them. Subject number, plan date,
		/// primary key and template flag are never copied. When serieDefinitionChanged is false,
		/// only fields modified on source in this change range are copied.
		/// </summary>
		public static void CopyValues(IAppContext env, StateTableReader source, StateTableReader target, Func<int, int, bool> filter, IApiSession session, bool serieDefinitionChanged = true, bool isUtrans = false) {
			if(source == null) {
				throw new Exception("Quelldatensatz wurde nicht übergeben");
			}

			if(target == null) {
				throw new Exception("Zieldatensatz wurde nicht übergeben");
			}
			var changeRange = StateTableAccess.ChangeRangeFromEnv(env);
			var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

			if(source is StateTableUTransReader utrans1) {
				source = utrans1.AsTrans(changeRange, session, restrictionOptions);
			}

			if(source == null) {
				throw new Exception("UTrans-Quelldatensatz hat keine ChildTrans");
			}

			if(target is StateTableUTransReader utrans) {
				target = utrans.AsTrans(changeRange, session, restrictionOptions);
			}

			if(target == null) {
				throw new Exception("UTrans-Zieldatensatz hat keine ChildTrans");
			}

			var setVals = new List<FieldValue>();
			var defDb = source.Key.DefDb();
			// In the modified-fields mode, start and end dates are skipped only for UTrans; in the
			// full mode they are always skipped.
			if(!serieDefinitionChanged) {
				ChangeContainer changes;
				var gkey = new GlobalKey(source.Key);
				if(changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(gkey, out changes))
				{
					foreach(var change in changes.Modifications)
					{
						if (!defDb.FieldsFId(change.Value.FId).IsInternal || defDb.FieldsFId(change.Value.FId).IsMultiLang)
						{
							if (filter(source.Key.DefDbTableNo, change.Value.FId) && change.Value.FId != (int)FKenns.SubjectNumber && change.Value.FId != (int)FKenns.FieldSeriesPlanDate && change.Value.FId != defDb.PkField.FId && change.Value.FId != (int)FKenns.FlagTemplate)
							{
								if(!isUtrans || change.Value.FId != (int)FKenns.FieldStartDateDate)
								{
									if(!isUtrans || change.Value.FId != (int)FKenns.FieldEndDateDate)
									{
										setVals.Add(change.Value);
									}
								}
							}
						}
					}
				}
			} else {
				foreach (var field in source.Key.DefDb().Fields) {
					if (!field.IsInternal || field.IsMultiLang) {
						if(filter(source.Key.DefDbTableNo, field.FId) && field.FId != (int)FKenns.SubjectNumber && field.FId != (int)FKenns.FieldSeriesPlanDate && field.FId != defDb.PkField.FId && field.FId != (int)FKenns.FlagTemplate && field.FId != (int)FKenns.FieldStartDateDate && field.FId != (int)FKenns.FieldEndDateDate) {
							setVals.Add(new FieldValue(field, source.Value<object>(changeRange, field, session)));
						}
					}
				}
				
			}
			CallableFactory.Call<IRecordApi>().CopyDocumentLinks(session, changeRange.InstanceId, source.Key, target.Key);

			if(setVals.Any()) {
				changeRange.Check(session, target, true, restrictionOptions, true, false, setVals.ToArray());
			}

			// Datumsfelder anpassen:
			var dsdField = source.Key.DefDb().FieldsFId(FKenns.FieldStartDateDate);
			var endDateField = source.Key.DefDb().FieldsFId(FKenns.FieldEndDateDate);
			if(dsdField == null || endDateField == null) {
				return;
			}

			var v1 = source.Value<object>(changeRange, dsdField, session);
			DateTime dsdOld;
			// Values are parsed through ToString and DateTime.TryParse. Any missing or unparsable
			// value ends the method without changing the end date.
			if(v1 == null || !DateTime.TryParse(v1.ToString(), out dsdOld)) {
				return;
			}
			var endDateOld = source.Value<object>(changeRange, endDateField, session);
			DateTime endOld;
			if(endDateOld == null || !DateTime.TryParse(endDateOld.ToString(), out endOld)) {
				return;
			}
			var diff = endOld - dsdOld;

			// neues Startdatum des Ziels
			var dsdNew1 = target.Value<object>(changeRange, FKenns.FieldStartDateDate, session);
			DateTime dsdNew;
			if(dsdNew1 == null || !DateTime.TryParse(dsdNew1.ToString(), out dsdNew)) {
				return;
			}
			var endDateNew = dsdNew + diff;

			changeRange.Check(session, target, true, restrictionOptions, true, false, new FieldValue(target.Key.DefDb().FieldsFId(FKenns.FieldEndDateDate), endDateNew));
		}

		/// <summary>
		/// Holt aus der Serie von S immer die Vorlagebewegung oder ggf. die S, wenn S die Vorlagebewegung ist. Aus dem (bis evtl.) Filter, werden nur die Felder kopiert die zulässig sind.
		/// </summary>
		/// <param name="env">AppContext</param>
		/// <param name="changeRange">SaveContext</param>
		/// <param name="record">Ausgewählte Bewegung für die PU</param>
		/// <param name="filter">Filter um die zu kopierenden Felder von der Quelle zum Ziel einzuschränken bzw. zu bestimmen.</param>
		/// <returns>Vorlagebewegung, ggf. die von dem Datensatz bzw. die zu kopierenden Felder sind in der Vorlagebewegung aktualisiert worden.</returns>
		public static StateTableTransReader GetTemplate(IAppContext env, ChangeRangeAdapter changeRange, StateTableTransReader record, Func<int, int, bool> filter, IApiSession session) {
			var defDb = DefUtils.DefDb(record.Key.DefDbTableNo) as DefDbTrans;
			if(defDb == null) {
				return null;
			}

			RestrictionSet restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			// An existing template is returned unchanged, and only a missing one is built below.
			var template = record.GetSerienTemplate(changeRange, session, restrictions);

			if(template == null) {
				// The new template is created under the record's parent, filled through
				// CopyValues, given the record's start and end dates, and then linked back from
				// the record.
				template = (StateTableTransReader)changeRange.Create(defDb, session, record.Parent(changeRange, session), null, null, null, null, null, null, null, null, restrictions, null);

				// copy...
				CopyValues(env, record, template, filter, session);
				var curVal = new List<FieldValue>();
				var sd = record.Value<object>(changeRange, FKenns.FieldStartDateDate, session);
				DateTime begDate;
				if(sd != null && DateTime.TryParse(sd.ToString(), out begDate)) {
					curVal.Add(new FieldValue(record.Key.DefDb().FieldsFId(FKenns.FieldStartDateDate), begDate));
				}
				var ed = record.Value<object>(changeRange, FKenns.FieldEndDateDate, session);
				DateTime endDate;
				if(ed != null && DateTime.TryParse(ed.ToString(), out endDate)) {
					curVal.Add(new FieldValue(record.Key.DefDb().FieldsFId(FKenns.FieldEndDateDate), endDate));
				}
				changeRange.Check(session, template, false, restrictions, true, false, curVal.ToArray());
				record.SetSerienTemplate(changeRange, session, template, restrictions);

				//Rekursiv bei Child Transaktionen vorgehen...
				var utRights = CyroTix.Toolkit.Session.RightsSettings.GetRightSettings();
				// Child UTrans tables are copied under the new template, skipping tables without
				// view rights on the client. Tables where neither the UTrans nor its child has a
				// series GUID field are also skipped.
				foreach(var utj in defDb.UTranses) {
					DefDbUTrans utd = utj.UTrans;
					if(CallableFactory.IsClient && !utRights.CheckTableRight(CyroTix.Toolkit.Session.TableRights.View, utd.TableNo)) {
						continue;
					}
					if(utd.FieldsFId(FKenns.SeriesGuid) == null && utd.Child.FieldsFId(FKenns.SeriesGuid) == null) {
						continue;
					}
					foreach(var utdRecord in record.UTrans(changeRange, utd.TableNo, session, restrictions, false, false, false)) {
						if(utdRecord != null) {
							var utTargetRecord = changeRange.Create(utd, session, template, null, null, null, null, ((StateTableUTransReader)utdRecord).GetParent(changeRange, session), null, null, null, restrictions, null);
							CopyValues(env, utdRecord, utTargetRecord, filter, session);
							// ohne Guid neue anlegen:
							Guid newGuid = Guid.NewGuid();
							// Source and copy share a newly generated GUID, which ties each UTrans
							// copy to its origin.
							changeRange.SetValueImplicit(utdRecord, session, new FieldValue(utd.FieldsFId(FKenns.SeriesGuid), newGuid));
							changeRange.SetValueImplicit(utTargetRecord, session, new FieldValue(utd.FieldsFId(FKenns.SeriesGuid), newGuid));
						}
					}
				}
			}

			if(template == null) {
				throw new Exception("Unbekannter Fehler beim Initialisieren der Vorlage");
			}
			return template;
		}

		/// <summary>
		/// Wendet die Vorlagebewegung (tmpl) auf die Bewegung (record) an: die Regel 'UpdateSeriesElement' wird ausgeführt
		/// und die Datumsfelder werden bei geänderter Seriendefinition bzw. geänderter Vorlagebewegung neu gesetzt.
		/// </summary>
		/// <param name="env">AppContext</param>
		/// <param name="changeRange">SaveContext</param>
		/// <param name="tmpl">Serienvorlagebewegung aktuelle Serie (von record)</param>
		/// <param name="record">Zielbewegung</param>
		/// <param name="isSerieDefChanged">Wenn die Definition sich geändert hat, werden die Datumsfeldern auf Basis der neuen Definition bestumt. Sonst werden die Datumwerden nur angepasst.</param>
		public static void ApplyTemplateToCard(IAppContext env, ChangeRangeAdapter changeRange, StateTableTransReader tmpl, StateTableTransReader record, Func<int, int, bool> filter, bool isSerieDefChanged, RestrictionSet restrictions) {
			if(tmpl == null) {
				throw new ArgumentNullException("tmpl", "Darf nicht NULL sein");
			}

			var defDb = DefUtils.DefDb(tmpl.Key.DefDbTableNo);
			var session = env.Find<IApiSession>(RuleArgNames.Session);

			var dsdField = defDb.FieldsFId(FKenns.FieldSeriesDefinition);
			var fieldCalculationDate = defDb.FieldsFId(FKenns.FieldSeriesPlanDate);
			string dsde = tmpl.Value<string>(changeRange, dsdField, session);
			if(string.IsNullOrEmpty(dsde)) {
				return;
			}

			DictionaryAppContext dictCtx = new DictionaryAppContext();
			dictCtx.Add(record, RuleArgNames.CurrentRecord, Side.Both);
			dictCtx.Add(tmpl, RuleArgNames.SeriesTemplate, Side.Both);
			dictCtx.Include(env);
			object[] parameters = {"seriestemplate", tmpl};
			// The rule gets the parent table number, the record's own table, the UTrans flag and
			// the template as "seriestemplate".
			AppRuntimeFactory.Instance().Execute(record.GetParentTableNo(session), record.Key.DefDbTableNo, "0.Data.UpdateSeriesElement", dictCtx, record.Type == StateTableType.StateTableUTrans, parameters);

			// Datumsfelder neu setzen:
			if(!isSerieDefChanged && !changeRange.IsInModificationsOrDeletions(tmpl)) { // Definition nicht geändert -> hier beenden:
				return;
			}

			var dsd = new DateSeriesDefinition(dsde);
			if(!dsd.ValidDateSerie) {
				throw new Exception("6237#Aus den Einstellungen konnten keine gültigen Termine ermittelt werden!");
			}

			var firstDate = (DateTime?)dsd.SerieStartDate;
			bool useEnvDate = true;

			// The stored definition is compared with the current one. With an unchanged start
			// date, the earliest plan date among the existing series records is used as the first
			// date instead of the definition's start.
			var oldDsde = ((StateTableReader)tmpl).DbValue<string>(changeRange, dsdField, session) ?? "";
			if(oldDsde.Length > 0) {
				var oldDsd = new DateSeriesDefinition(oldDsde);
				// nehme DB-Vergleichsdate...
				useEnvDate = dsd.SerieStartDate != oldDsd.SerieStartDate;
			}

			if(!useEnvDate) {
				firstDate = tmpl.GetSeriesRecords(changeRange, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())).Select(rec => new { trans = rec, calcDate = rec.ValueType<DateTime>(changeRange, fieldCalculationDate, session) }).Where(c => c.calcDate.HasValue).Select(c => c.calcDate).OrderBy(l => l).FirstOrDefault();
			}
			// wenn nicht die Serienbasis angegeben ist, muss eine neue Basis gefunden werden. Sie Funktion GetBaseDate...
			DateTime? baseDate = GetBaseDate(firstDate.Value, dsd);
			var series = SeriesGenerator.GetSeriesDates(dsd, baseDate, 1);
			if(series == null || series.Count == 0) {
				throw new Exception("6237#Aus den Einstellungen konnten keine gültigen Termine ermittelt werden!");
			}
			// The record's plan date becomes the first generated date.
			var setVals = new List<FieldValue> { new(fieldCalculationDate, series.First().Key) };

			// Startdatum:
			var curDate = record.ValueType<DateTime>(changeRange, defDb.FieldsFId(FKenns.FieldStartDateDate), session);

			// With an existing start and an unchanged definition, the record keeps its start and
			// only its end is recalculated. Otherwise the start moves to the first generated
			// occurrence.
			if(curDate.HasValue && !isSerieDefChanged) {
				if(dsd.Current.IsDurationCalculatedByDefinition) {
					DateTime? endDate = GetEndDateCalculatedByDefinition(dsd, curDate.Value);

					var fieldEndDate = defDb.FieldsFId(FKenns.FieldEndDateDate);
					setVals.Add(new FieldValue(fieldEndDate, endDate));
				} else {
					CollectStartAndEndValues(session, changeRange, tmpl, curDate.Value, ref setVals);
				}
			}
			else {
				curDate = series.First().Value.Start;
				if(dsd.Current.IsDurationCalculatedByDefinition) {
					DateTime? endDate = GetEndDateCalculatedByDefinition(dsd, curDate.Value);

					setVals.Add(new FieldValue(defDb.FieldsFId(FKenns.FieldStartDateDate), curDate));

					var fieldEndDate = defDb.FieldsFId(FKenns.FieldEndDateDate);
					setVals.Add(new FieldValue(fieldEndDate, endDate));
				} else {
					CollectStartAndEndValues(session, changeRange, tmpl, series.First().Value.Start, ref setVals);
				}
			}
			// All date values are applied in one Check on record.
			changeRange.Check(session, record, true, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), true, false, setVals.ToArray());
		}

	}
}
