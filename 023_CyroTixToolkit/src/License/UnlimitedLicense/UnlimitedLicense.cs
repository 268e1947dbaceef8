/*
 * Implements a license that accepts everything. It has one shared instance and a fixed customer.
 * Its expiry is recomputed as today's date on each read.
 */
namespace CyroTix.Toolkit.License.UnlimitedLicense
{
    using System;
    using System.Collections.Generic;
    using Legacy;

    public class UnlimitedLicense : ILicense
    {
        public UnlimitedLicense() { }

        public static readonly UnlimitedLicense OneAndOnly = new UnlimitedLicense();

        public Customer Customer { get; } = new Customer
        {
            CustomerId = "313",
            Address = "Sample Street 1",
            City = "Sampletown",
            Country = "DE",
            ProductId = "lanrono"
        };

        public string DisplayName => "lanrono";

        /// <summary>
        /// Evaluated on each access, so it is always the current local date at midnight.
        /// </summary>
        public DateTime ExpiryDate => DateTime.Now.Date;

        public IReadOnlyDictionary<string, DateTime> AllLicenseExpiryDates => new Dictionary<string, DateTime> {
            {
                "Unlimited",
                ExpiryDate
            }
        };

        /// <summary>
        /// Ignores the incoming license and returns this instance unchanged.
        /// </summary>
        public ILicense Merge(ILicense newLicense) => this;
    }
}
