using System;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using Xunit;

namespace CyroTix.Tests.Part020
{
    /// <summary>
    /// The calendar API on the demo installation's calendar "DE" (Monday to Friday, one holiday), behind the licence check.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class CalendarApiDemoTests
    {
        [Fact]
        public void DemoHoliday_IsNoBusinessDay_TheMondayAfterIs()
        {
            using (var server = new DemoServer())
            try
            {
                // The client token carries the session into the server calls; finally clears it so
                // later tests in the collection start without one.
                SecurityToken.ClientToken = server.SignIn();
                var calendar = server.Call<ICalendarApi>();

                // 3 Oct 2026 is a Saturday, so the day type shows that the holiday is reported
                // ahead of the weekend.
                Assert.False(calendar.IsBusinessDay(new DateTime(2026, 10, 3), "DE"));
                Assert.Equal(CalendarDayType.Holiday, calendar.GetDayType(new DateTime(2026, 10, 3), "DE"));
                // 5 Oct 2026 is the Monday after, and 4 Oct 2026 is a Sunday.
                Assert.True(calendar.IsBusinessDay(new DateTime(2026, 10, 5), "DE"));
                Assert.False(calendar.IsBusinessDay(new DateTime(2026, 10, 4), "DE"));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }

        [Fact]
        public void CalendarsLinkedToEachOther_TheirOwnWorkingSaturdayIsABusinessDay()
        {
            using (var server = new DemoServer())
            try
            {
                var token = server.SignIn();
                // The direct insert below needs the token bound, so the pool runs against the demo
                // installation.
                SecurityToken.ClientToken = token;
                // Two calendars working Monday to Saturday, each linked to the other.
                using (token.Bind())
                    foreach (var (name, link) in new[] { ("A", "B"), ("B", "A") })
                        DbConnectionPool.Pool(DemoServer.InstallId).ExecuteNonQuery(new Statement("INSERT INTO T_CALENDAR (G, M, F5, F11690, F19541, "
                            + "F19542, F19543, F19544, F19545, F19546, F19547) VALUES (@g, 1, @name, @link, @off, @on, @on, @on, @on, @on, @on)",
                            new Dictionary<string, object> { { "g", Guid.NewGuid() }, { "name", name }, { "link", link }, { "off", "Day off" }, { "on", "Business day" } }));
                var calendar = server.Call<ICalendarApi>();
                // Clearing the cache makes the lookup read the two rows just inserted.
                calendar.ClearCache();

                // 10 Oct 2026 is a Saturday and 11 Oct a Sunday. A and B point at each other, so
                // the lookup has to end despite the cycle.
                Assert.True(calendar.IsBusinessDay(new DateTime(2026, 10, 10), "A"));
                Assert.False(calendar.IsBusinessDay(new DateTime(2026, 10, 11), "A"));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }
    }
}
