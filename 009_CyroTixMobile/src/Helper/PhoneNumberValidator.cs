/*
 * Checks a phone number with the PhoneNumbers library and returns an immutable result that holds a
 * validity flag and, when the number is valid, its E.164 form.
 */
namespace CyroTix.Mobile.Helper
{
    using PhoneNumbers;

    /// <summary>
    /// PhoneNumberValidator.
    /// </summary>
    public static class PhoneNumberValidator
    {
        #region Methods

        /// <summary>
        /// Gets the validated number.
        /// </summary>
        /// <param name="number">Number.</param>
        public static PhoneValidationResult GetValidatedNumber(string number)
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // "US" is used as the region only for numbers written without a leading '+' and
                // country code.
                var phoneNumber = phoneUtil.Parse(number, "US");
                // A number that parses but is not valid gives a false result with no number.
                return phoneUtil.IsValidNumber(phoneNumber)
                           ? new PhoneValidationResult(true, phoneUtil.Format(phoneNumber, PhoneNumberFormat.E164))
                           : new PhoneValidationResult(false);
            }
            catch (NumberParseException)
            {
                // Text that cannot be parsed as a phone number gives the same false result instead
                // of throwing.
                return new PhoneValidationResult(false);
            }
        }

        #endregion
    }

    /// <summary>
    /// PhoneValidationResult.
    /// </summary>
    public struct PhoneValidationResult
    {
        /// <summary>
        /// The number defaults to null, so failed results carry no number.
        /// </summary>
        public PhoneValidationResult(bool isValid, string validatedNumber = null)
        {
            this.IsValid = isValid;
            this.ValidatedNumber = validatedNumber;
        }

        public bool IsValid { get; }

        public string ValidatedNumber { get; }
    }
}
