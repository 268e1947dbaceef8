using System;
using System.Collections.Generic;
using CyroTix.Toolkit.License.Legacy;

namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// A license of an installation.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// Name shown for the license.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The licensee.
        /// </summary>
        Customer Customer { get; }

        /// <summary>
        /// Date until which the license is valid.
        /// </summary>
        DateTime ExpiryDate { get; }

        /// <summary>
        /// Expiry dates of all licenses merged into this one, by license.
        /// </summary>
        IReadOnlyDictionary<string, DateTime> AllLicenseExpiryDates { get; }

        /// <summary>
        /// Combines this license with a further license of the installation; null if they cannot be combined.
        /// </summary>
        ILicense Merge(ILicense newLicense);
    }
}
