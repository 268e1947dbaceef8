/*
 * Implements ICalendarApi by forwarding each call to the injected proxy's FakeInvoke, passing the
 * method's own name as a string followed by its arguments, then casting the returned object to the
 * interface's return type. The proxy is the only state.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
	// ReSharper disable once RedundantExtendsListEntry
	public class CalendarApiMockUp : ICalendarApi
	{
		private readonly IProxy _proxy;

		public CalendarApiMockUp(IProxy proxy)
		{
			_proxy = proxy;
		}

		public List<string> GetCalendars()
		{
			// If the proxy returns an object of another type, the cast throws
			// InvalidCastException. For the bool and enum methods below, a null result also throws
			// when it is unboxed.
			return (List<string>)_proxy.FakeInvoke("GetCalendars");
		}

		public List<DateTime> GetHolidays(string calendar)
		{
			return (List<DateTime>)_proxy.FakeInvoke("GetHolidays", calendar);
		}

		public bool IsBusinessDay(DateTime testDate, string calendar)
		{
			return (bool)_proxy.FakeInvoke("IsBusinessDay", testDate, calendar);
		}

		public bool IsHoliday(DateTime testDate, string calendar)
		{
			return (bool)_proxy.FakeInvoke("IsHoliday", testDate, calendar);
		}

		public bool IsWeekend(DateTime testDate, string calendar)
		{
			return (bool)_proxy.FakeInvoke("IsWeekend", testDate, calendar);
		}

		public CalendarDayType GetDayType(DateTime testDate, string calendar)
		{
			return (CalendarDayType)_proxy.FakeInvoke("GetDayType", testDate, calendar);
		}

		public DayOfWeek GetFirstDayOfWeek(string calendar)
		{
			return (DayOfWeek)_proxy.FakeInvoke("GetFirstDayOfWeek", calendar);
		}

		public System.Globalization.CalendarWeekRule GetCalendarWeekRule(string calendar)
		{
			return (System.Globalization.CalendarWeekRule)_proxy.FakeInvoke("GetCalendarWeekRule", calendar);
		}

		public void ClearCache()
		{
			_proxy.FakeInvoke("ClearCache");
		}
	}
}
