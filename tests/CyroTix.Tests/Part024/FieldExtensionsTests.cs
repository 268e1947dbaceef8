/*
 * Checks the Field extension methods that test, convert, format, compare and give SQL defaults for
 * values of each FieldType, on fields made by NewField that differ only in type and id. The
 * constructor sets the current culture to invariant and Dispose puts back the one it found; xUnit
 * creates a new instance per test, so every test starts with invariant parsing, and tests that
 * need another culture pass it in or set it themselves. Check runs IsValueCompliant, which may
 * replace the value through ref, and returns both the verdict and the converted value. One test
 * also checks PeriodicBasisObject's change events.
 */
using System;
using System.Globalization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit.DB;
using CyroTix.Vfm.Common.StateTables;
using Xunit;

namespace CyroTix.Tests.Part024
{
    /// <summary>
    /// The type rules of FieldExtensions on fields of 006's field types (the legacy names mapped).
    /// </summary>
    public class FieldExtensionsTests : IDisposable
    {
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public FieldExtensionsTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
        }

        private static Field NewField(FieldType type, int fId = 4711)
        {
            // The id is cast from a plain int, and the other arguments stay fixed, so only type
            // and id vary between fields.
            return new Field(null, (FKenns)fId, 0, "F" + fId, type, 0, false, true, false, false);
        }

        private static (bool ok, object value) Check(FieldType type, object value)
        {
            // value is passed by ref, so the tuple carries the converted form; for example, "42"
            // comes back as 42L for Number.
            var ok = NewField(type).IsValueCompliant(ref value);
            return (ok, value);
        }

        [Fact]
        public void PeriodicBasisObject_TellsOfSelectingAndDeselecting()
        {
            var basis = new CyroTix.Vfm.Common.Series.PeriodicBasisObject(true, "Serienbasis");
            var changes = 0;
            basis.PropertyChanged += (sender, e) => changes++;
            basis.IsSelected = true;
            basis.IsSelected = false;
            // Each change of IsSelected raises PropertyChanged once, so selecting and then
            // deselecting counts 2.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void IsValueCompliant_CurrencyRoundsHalvesAwayFromZero()
        {
            // 2.345 rounds to 2.35 and -2.345 to -2.35, so halves go away from zero; rounding to
            // even would give 2.34.
            Assert.Equal((true, (object)2.35m), Check(FieldType.Currency, 2.345m));
            Assert.Equal((true, (object)(-2.35m)), Check(FieldType.Currency, -2.345m));
            // NaN is accepted and becomes null.
            Assert.Equal((true, (object)null), Check(FieldType.Currency, double.NaN));
        }

        [Fact]
        public void IsValueCompliant_NumberIsLongAndSmallNumberIsInt()
        {
            Assert.Equal((true, (object)42L), Check(FieldType.Number, "42"));
            // 3.9 becomes 3, so Number cuts off the fraction rather than rounding.
            Assert.Equal((true, (object)3L), Check(FieldType.Number, 3.9m));
            Assert.False(Check(FieldType.Number, "4x").ok);
            // A long passed to a SmallNumber field comes back as an int.
            Assert.Equal((true, (object)7), Check(FieldType.SmallNumber, 7L));
        }

        [Fact]
        public void IsValueCompliant_BoolTakesOnlyZeroOrOneAsNumber()
        {
            Assert.Equal((true, (object)true), Check(FieldType.Bool, 1));
            Assert.Equal((true, (object)false), Check(FieldType.Bool, "False"));
            // As a number, Bool accepts only 0 and 1, so 2 is refused.
            Assert.False(Check(FieldType.Bool, 2).ok);
        }

        [Fact]
        public void IsValueCompliant_TimeStopsAt24HoursButDurationDoesNot()
        {
            Assert.False(Check(FieldType.Time, "25:00").ok);
            var duration = Check(FieldType.Duration, "25:00");
            Assert.True(duration.ok);
            // "25:00" becomes 25 x 60 = 1500 minutes, while Time refuses the same text.
            Assert.Equal(25 * 60, ((Intervall)duration.value).TotalMinutes);
            // "90:" is read as 90 hours.
            Assert.Equal(90 * 60, ((Intervall)Check(FieldType.Duration, "90:").value).TotalMinutes);
        }

        [Fact]
        public void IsValueCompliant_TextRules()
        {
            Assert.True(Check(FieldType.EMail, "max.muster@example.org").ok);
            Assert.False(Check(FieldType.EMail, "max.muster").ok);
            // Empty e-mail text is accepted and becomes null.
            Assert.Equal((true, (object)null), Check(FieldType.EMail, ""));
            // A number given to a String field becomes its text.
            Assert.Equal((true, (object)"12"), Check(FieldType.String, 12));
            Assert.False(Check(FieldType.Date, new DateTime(1700, 1, 1)).ok);
            var g = Guid.NewGuid();
            Assert.Equal((true, (object)g), Check(FieldType.Guid, g.ToString()));
        }

        [Fact]
        public void FormatLhToDb_StoresDurationsAsMinutesAndDatesWithoutTime()
        {
            // A duration is stored as its count of minutes, as text.
            Assert.Equal("90", NewField(FieldType.Duration).FormatLhToDb(new Intervall(90.0)));
            Assert.Equal(new DateTime(2024, 5, 6), NewField(FieldType.Date).FormatLhToDb(new DateTime(2024, 5, 6, 13, 14, 0)));
            // An empty string is stored as null.
            Assert.Null(NewField(FieldType.String).FormatLhToDb(""));
            // The mandant column (550) never stores null.
            Assert.Equal(0, NewField(FieldType.SmallNumber, 550).FormatLhToDb(null));
        }

        [Fact]
        public void FormatUserToLh_ParsesInTheGivenCulture()
        {
            var de = CultureInfo.GetCultureInfo("de-DE");

            // de-DE reads the comma as the decimal separator.
            Assert.Equal(1234.5m, NewField(FieldType.Decimal).FormatUserToLh(de, "1234,5"));
            Assert.Equal(true, NewField(FieldType.Bool).FormatUserToLh(de, "1"));
            // Text that is no date gives null rather than an exception.
            Assert.Null(NewField(FieldType.Date).FormatUserToLh(de, "kein Datum"));
        }

        [Fact]
        public void ValueEqualsAndComparer_CompareNumbersAsNumbers()
        {
            var number = NewField(FieldType.Number);

            // Currency equality ignores tiny differences, so 1.0 and 1.00000000001 are equal.
            Assert.True(NewField(FieldType.Currency).ValueEquals(1.0, 1.00000000001));
            // For strings, empty and null are equal, and an int 5 equals a long 5 for Number.
            Assert.True(NewField(FieldType.String).ValueEquals("", null));
            Assert.True(number.ValueEquals(5, 5L));
            Assert.True(number.ValueComparer(2L, 10L) < 0);
            Assert.True(NewField(FieldType.String).ValueComparer("b", "A") > 0);
        }

        [Fact]
        public void ValueComparer_OrdersDecimalsWrittenInTheCurrentCulture()
        {
            // Replaces the invariant culture set by the constructor; Dispose still puts back the
            // original.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");

            // Under de-DE, 1.5 must still sort before 12 when both are compared as decimals.
            Assert.True(NewField(FieldType.Decimal).ValueComparer(1.5m, 12m) < 0);
        }

        [Fact]
        public void FormatLhToUser_ShowsABoolAsOneOrZero()
        {
            // true shows as "1" and false as "0", not as "True" or "False".
            Assert.Equal("1", NewField(FieldType.Bool).FormatLhToUser(CultureInfo.InvariantCulture, true));
            Assert.Equal("0", NewField(FieldType.Bool).FormatLhToUser(CultureInfo.InvariantCulture, false));
        }

        [Fact]
        public void DefaultValue_IsTheSqlDefaultOfTheType()
        {
            // Defaults are SQL literal text: a quoted zero, a quoted empty string, a quoted fixed
            // date, and the newid() call for Guid.
            Assert.Equal("'0'", NewField(FieldType.Currency).DefaultValue());
            Assert.Equal("''", NewField(FieldType.Telephone).DefaultValue());
            Assert.Equal("'1753.01.01'", NewField(FieldType.Date).DefaultValue());
            Assert.Equal("newid()", NewField(FieldType.Guid).DefaultValue());
        }
    }
}
