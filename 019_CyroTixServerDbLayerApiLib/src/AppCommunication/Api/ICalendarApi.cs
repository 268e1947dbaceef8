/*
 * Declares a calendar service contract. It lists calendar names, returns holiday dates, classifies
 * a date as business day, weekend or holiday, and reads week settings. Every per-calendar member
 * takes an optional calendar name that defaults to null.
 */
#region Using

using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.Util;

#endregion


namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    #region Enum

    /// <summary>
    /// Result type of GetDayType, with one value for each of the three Is… predicates.
    /// </summary>
    public enum CalendarDayType
    {
        BusinessDay,
        Weekend,
        Holiday
    }

    #endregion


    public interface ICalendarApi
    {
        #region Methods

        List<string> GetCalendars();

        List<DateTime> GetHolidays(string calendar = null);

        bool IsBusinessDay(DateTime testDate, string calendar = null);

        bool IsHoliday(DateTime testDate, string calendar = null);

        bool IsWeekend(DateTime testDate, string calendar = null);

        CalendarDayType GetDayType(DateTime testDate, string calendar = null);

        DayOfWeek GetFirstDayOfWeek(string calendar = null);

        System.Globalization.CalendarWeekRule GetCalendarWeekRule(string calendar = null);

        void ClearCache();

        #endregion Methods
    }
}
