/*
 * Supplies a fallback license and guard that grant nothing. MinimalLicense never expires and
 * reports a fixed customer record. MinimalLicenseGuard refuses every permission query, reports
 * demo mode and rejects logins as over the user limit. Both are shared singletons, and the guard's
 * License property returns the license singleton.
 */
using System;
using CyroTix.Framework;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.License.Legacy;
using System.Collections.Generic;

namespace CyroTix.Toolkit.License.Minimal
{
    public class MinimalLicense : ILicense
    {
        public static readonly MinimalLicense Instance = new MinimalLicense();

        public string DisplayName => "lanrono";

        /// <summary>
        /// Reads the static field when called, so it is already set even though Instance is
        /// declared and initialized above _defaultCustomer.
        /// </summary>
        public Customer Customer => _defaultCustomer;

        public DateTime ExpiryDate => DateTime.MaxValue;

        /// <summary>
        /// Builds a new single-entry dictionary on every access, so later reads never see changes
        /// made through an earlier result.
        /// </summary>
        public IReadOnlyDictionary<string, DateTime> AllLicenseExpiryDates => new Dictionary<string, DateTime>() { { "Minimal", DateTime.MaxValue } };

        private static readonly Customer _defaultCustomer = new Customer()
        {
            Address = "Example Street 1",
            City = "Exampletown",
            CustomerId = "CyroTix",
            ZipCode = "00000"
        };
        /// <summary>
        /// Discards this instance and returns the incoming license, so the first real license that
        /// is merged in replaces this fallback completely.
        /// </summary>
        public ILicense Merge(ILicense newLicense)
        {
            return newLicense;
        }
    }

    public class MinimalLicenseGuard : ILicenseGuard
    {
        public static readonly MinimalLicenseGuard Instance = new MinimalLicenseGuard();
        /// <summary>
        /// Always hands out the shared MinimalLicense, so anything inspecting the guard's license
        /// sees the never-expiring fallback with its fixed customer.
        /// </summary>
        public ILicense License => MinimalLicense.Instance;

        public bool CanCreateRecord(int tblNo, int existingCount)
        {
            return false;
        }

        /// <summary>
        /// Reports the user limit as hit whatever the arguments are, so no session can be opened
        /// while this guard is active.
        /// </summary>
        public LicenseLoginCheckResult CanCreateSession(ISecurityTokenAuthenticator authenticator, string username, int mandantId, TokenSource source)
        {
            return LicenseLoginCheckResult.UserLimitHit;
        }

        public bool ClientAbility()
        {
            return false;
        }

        public bool FeatureLicensed(FeatureEnum feature)
        {
            return false;
        }

        public string GetSessionInfo(ISecurityTokenAuthenticator authenticator)
        {
            return "Invalid or non existing license";
        }

        public bool IsCatalogLicensed(int catalogTblNo)
        {
            return false;
        }

        /// <summary>
        /// This is the only yes/no check here that answers true; the other boolean queries in this
        /// guard return false.
        /// </summary>
        public bool IsDemo()
        {
            return true;
        }

        public bool IsObjectLicensed(int objTblNo)
        {
            return false;
        }

        public bool IsPackageLicensed(int packageId)
        {
            return false;
        }

        public bool IsSystemScripter()
        {
            return false;
        }

        public bool IsTransLicensed(int transTblNo)
        {
            return false;
        }

        public bool IsTransLicensed(int parentTblNo, int transTblNo)
        {
            return false;
        }

        public bool IsValidCustomer(string customerId)
        {
            return false;
        }

        public bool IsValidLicense()
        {
            return false;
        }

        public bool LanguageLicensed(LHLangs lang)
        {
            return false;
        }
    }
}
