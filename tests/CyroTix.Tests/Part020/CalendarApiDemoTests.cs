using System;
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
                SecurityToken.ClientToken = server.SignIn();
                var calendar = server.Call<ICalendarApi>();

                Assert.False(calendar.IsBusinessDay(new DateTime(2026, 10, 3), "DE"));
                Assert.Equal(CalendarDayType.Holiday, calendar.GetDayType(new DateTime(2026, 10, 3), "DE"));
                Assert.True(calendar.IsBusinessDay(new DateTime(2026, 10, 5), "DE"));
                Assert.False(calendar.IsBusinessDay(new DateTime(2026, 10, 4), "DE"));
            }
            finally
            {
                SecurityToken.ClientToken = null;
            }
        }
    }
}
