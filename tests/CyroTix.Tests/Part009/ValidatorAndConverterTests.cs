using System.Globalization;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Converters;
using Xunit;

namespace CyroTix.Tests.Part009
{
    public class ValidatorAndConverterTests
    {
        [Fact]
        public void PhoneNumber_IsStoredInItsInternationalForm()
        {
            // Spaces are removed and the country code is kept: "+49 30 901820" gives
            // "+4930901820".
            var result = PhoneNumberValidator.GetValidatedNumber("+49 30 901820");
            Assert.True(result.IsValid);
            Assert.Equal("+4930901820", result.ValidatedNumber);
        }

        [Theory]
        [InlineData("")]
        [InlineData("keine Nummer")]
        [InlineData("+49 1")]
        public void PhoneNumber_NotANumberIsInvalid(string input)
        {
            // Too short a number fails like text that is no number, and an invalid result carries
            // no number.
            var result = PhoneNumberValidator.GetValidatedNumber(input);
            Assert.False(result.IsValid);
            Assert.Null(result.ValidatedNumber);
        }

        [Fact]
        public void InverseBoolean_TreatsAMissingValueAsFalse()
        {
            var converter = new InverseBooleanConverter();
            Assert.Equal(false, converter.Convert(true, typeof(bool), null, CultureInfo.InvariantCulture));
            // Null counts as false, so it converts to true.
            Assert.Equal(true, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
