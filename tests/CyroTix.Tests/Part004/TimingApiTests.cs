using System;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using Unity;
using CyroTix.Framework.Currency;
using Xunit;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The Cron brick of the beat rules: when it fires and the same-minute guard.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class TimingApiTests
    {
        /// <summary>
        /// Runs the test under a bound token, in a container that holds culture settings. The
        /// Collection attribute keeps these tests from running in parallel with others that
        /// reinitialise UnityBase.
        /// </summary>
        private static T WithToken<T>(Func<T> test)
        {
            var container = new UnityContainer();
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            UnityBase.Reinit(container);
            var token = new SecurityToken("planner", "test004timing", 1, "de-DE", "DEF", TokenSource.System, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "1");
            try
            {
                using (token.Bind())
                {
                    return test();
                }
            }
            finally
            {
                // Restores the default container even when the test throws.
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void Cron_WithAnyTimeFiresOnceInAMinute()
        {
            var id = Guid.NewGuid().ToString();
            // If the clock passes a minute boundary between the two calls, the second call may
            // fire, so it is checked only when the minute is unchanged.
            var minuteBefore = DateTime.Now.Minute;

            // Both calls use the same id, and the same-minute guard applies to it.
            var first = WithToken(() => TimingApi.Instance.Cron(null, id, null, "*", null, null, null));
            var second = WithToken(() => TimingApi.Instance.Cron(null, id, null, "*", null, null, null));

            Assert.True(first);
            if (DateTime.Now.Minute == minuteBefore)
            {
                Assert.False(second);
            }
        }

        [Fact]
        public void Cron_OtherMinutesDoNotFire()
        {
            var now = DateTime.Now;
            // These minutes are never the current one. At minute 50 this gives "10,30".
            var minutes = (now.Minute + 20) % 60 + "," + (now.Minute + 40) % 60;

            Assert.False(WithToken(() => TimingApi.Instance.Cron(null, Guid.NewGuid().ToString(), minutes, null, null, null, null)));
        }

        [Fact]
        public void Cron_DayOfMonthWithoutMonthIgnoresTheWeekday()
        {
            var now = DateTime.Now;
            // DayOfWeek runs 0 to 6, so this gives 1 to 7. Wednesday (3) gives 6.
            var otherWeekday = ((int)now.DayOfWeek + 2) % 7 + 1;

            // A day of month without a month fires even though the weekday does not match.
            Assert.True(WithToken(() => TimingApi.Instance.Cron(null, Guid.NewGuid().ToString(), null, null, now.Day.ToString(), null, otherWeekday.ToString())));
        }
    }
}
