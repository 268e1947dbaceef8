using System;
using System.Linq;
using CyroTix.DBLayer.Traditional.Serie;
using CyroTix.Vfm.Common.Types;
using Xunit;

namespace CyroTix.Tests.Part004
{
    public class DateSeriesTests
    {
        /// <summary>
        /// A monthly series on the 15th, every month, ending after a count. Its start on 20 Jan
        /// 2027 is already past the 15th.
        /// </summary>
        private static DateSeriesDefinition Monthly15th(int count) => new DateSeriesDefinition
        {
            IntervalType = IntervalTypes.Monthly,
            Intervall = 1,
            SerieStartDate = new DateTime(2027, 1, 20),
            SerieEndKindType = SerieEndKindTypes.Count,
            SerieCount = count,
            MonthlyDayType = MonthlyDayTypes.FixCalculation,
            MonthlyFixDay = true,
            MonthlyFixDayNumber = 15,
            PeriodicUpdateBasisPlanned = true,
            ViewInMonths = 0
        };

        [Fact]
        public void DefinitionString_RoundTripsThroughTheStringConstructor()
        {
            var dsd = Monthly15th(3);
            dsd.Calendar = "DE";
            dsd.ValidDayType = ValidDayTypes.BusinessDay;
            dsd.ValidDayCorrType = ValidDayCorrTypes.Forwards;
            dsd.SetWeekDays(DayOfWeek.Wednesday);

            // DefinitionString must hold every field, since the string constructor rebuilds the
            // whole definition from it.
            var read = new DateSeriesDefinition(dsd.DefinitionString);

            Assert.True(read.ValidDateSerie);
            Assert.Equal(dsd.GetDefinitionString(), read.GetDefinitionString());
            Assert.Equal(IntervalTypes.Monthly, read.IntervalType);
            Assert.Equal(new DateTime(2027, 1, 20), read.SerieStartDate);
            Assert.Equal(15, read.MonthlyFixDayNumber);
            Assert.Equal("DE", read.Calendar);
            Assert.True(read.Wednesday);
            Assert.False(read.Monday);
            // A non-numeric Intervall marks the definition invalid instead of throwing.
            Assert.False(new DateSeriesDefinition("IntervalType=Monthly;Intervall=x").ValidDateSerie);
        }

        [Fact]
        public void MonthlySeries_OnTheFixedDay_StartsInTheNextMonthWhenTheDayHasPassed()
        {
            // The 15th has already passed on the start date, so the first date is 15 Feb, and a
            // count of 3 stops at 15 Apr. Fixed-day dates carry no end.
            var dates = SeriesGenerator.GetSeriesDates(Monthly15th(3), null, 10);

            Assert.Equal(new[] { new DateTime(2027, 2, 15), new DateTime(2027, 3, 15), new DateTime(2027, 4, 15) }, dates.Keys.ToArray());
            Assert.All(dates.Values, item => Assert.Null(item.End));
        }

        [Fact]
        public void CalendarMonthSeries_EndsEachDateOnTheMonthsLastDay()
        {
            var dsd = Monthly15th(2);
            dsd.MonthlyDayType = MonthlyDayTypes.CalendarMonth;
            // A calendar-month series keys each date on the 1st of its month. Feb 2028 is a leap
            // month, so its end falls on the 29th.
            dsd.SerieStartDate = new DateTime(2028, 2, 10);

            var dates = SeriesGenerator.GetSeriesDates(dsd, null, 10);

            Assert.Equal(new[] { new DateTime(2028, 2, 1), new DateTime(2028, 3, 1) }, dates.Keys.ToArray());
            Assert.Equal(new DateTime(2028, 2, 29), dates[new DateTime(2028, 2, 1)].End);
            Assert.True(dsd.Current.IsDurationCalculatedByDefinition);
        }
    }
}
