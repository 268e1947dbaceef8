using System;
using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Concurrent;
using CyroTix.Toolkit.License.Legacy;
using CyroTix.Toolkit.License.Minimal;
using CyroTix.Toolkit.License.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyroTix.Tests.Part023
{
    public class LicenseTests
    {
        /// <summary>
        /// The JSON carries content but no signature, and the reader must not grant any of that
        /// content.
        /// </summary>
        private static JObject UnsignedLicenseJson()
        {
            return new JObject
            {
                ["licenseType"] = "concurrentLicense",
                ["customer"] = new JObject { ["customerId"] = "4711", ["name"] = "Someone" },
                ["meta"] = new JObject { ["createdDateTime"] = "2026-01-01T00:00:00Z", ["validUntil"] = "2099-12-31T00:00:00Z" },
                ["features"] = new JArray("SystemScripter", "MultiClientSupport", "Web"),
                ["objTables"] = new JArray(new JObject { ["table"] = 126, ["childTables"] = new JArray(2000) }),
                ["catTables"] = new JArray(),
                ["languages"] = new JArray("French"),
                ["packages"] = new JArray(1500),
                ["recordCountConstraints"] = new JObject(),
                ["concurrentLicenseCount"] = new JObject { ["windowsClientCount"] = 50, ["webClientCount"] = 50, ["mobileClientCount"] = 50 },
            };
        }

        /// <summary>
        /// The fixture grants table 126 with child 2000, package 1500, French, and 1 web and 1
        /// mobile client. It caps table 126 at 10 records and lets the caller choose the signature
        /// flag, the Windows client count and the expiry.
        /// </summary>
        private static ConcurrentLicense Filled(bool signatureValid, int windowsClients, DateTime validUntil, params FeatureEnum[] features)
        {
            var license = new ConcurrentLicense();
            license.Fill(new Customer { CustomerId = "4711" }, new MetaInformation { ValidUntil = validUntil }, features,
                new Dictionary<int, HashSet<int>> { { 126, new HashSet<int> { 2000 } } }, new Dictionary<int, HashSet<int>>(),
                new[] { 1500 }, windowsClients, 1, 1, new[] { LHLangs.French }, new Dictionary<int, int> { { 126, 10 } }, signatureValid);
            return license;
        }

        [Fact]
        public void UnsignedJsonLicense_IsRead_ButGrantsNothing()
        {
            // The unsigned license is read and keeps its customer id, but its features, packages
            // and client counts are dropped.
            var license = Assert.IsType<ConcurrentLicense>(JsonLicenseSerializer.FromString(UnsignedLicenseJson().ToString(), null));

            Assert.False(license.SignatureValid);
            Assert.Equal("4711", license.Customer.CustomerId);
            Assert.Empty(license.Features);
            Assert.Empty(license.Packages);
            Assert.Equal(0, license.WindowsClientCount);

            var guard = new ConcurrentLicenseGuard("inst23", "4711", license);
            Assert.False(guard.IsValidLicense());
            Assert.False(guard.FeatureLicensed(FeatureEnum.SystemScripter));
            Assert.False(guard.ClientAbility());
            Assert.False(guard.IsObjectLicensed(126));
            Assert.False(guard.IsPackageLicensed(1500));
            Assert.False(guard.LanguageLicensed(LHLangs.French));
            Assert.Equal(LicenseLoginCheckResult.InvalidLicense, guard.CanCreateSession(null, "anna", 1, TokenSource.FatClient));
        }

        [Fact]
        public void ExpiredLicense_IsNotValid()
        {
            // The license expired yesterday, so it is invalid and refuses sessions.
            var guard = new ConcurrentLicenseGuard("inst23", "4711", Filled(true, 5, DateTime.UtcNow.Date.AddDays(-1)));
            Assert.False(guard.IsValidLicense());
            Assert.Equal(LicenseLoginCheckResult.InvalidLicense, guard.CanCreateSession(null, "anna", 1, TokenSource.FatClient));
        }

        [Fact]
        public void ValidLicense_GrantsItsContent_AndNothingElse()
        {
            var guard = new ConcurrentLicenseGuard("inst23", "4711", Filled(true, 5, DateTime.UtcNow.Date.AddDays(30), FeatureEnum.MultiClientSupport));

            Assert.True(guard.IsValidLicense());
            Assert.True(guard.ClientAbility());
            Assert.False(guard.IsSystemScripter());
            Assert.True(guard.IsObjectLicensed(126));
            Assert.False(guard.IsObjectLicensed(127));
            Assert.True(guard.IsTransLicensed(126, 2000));
            Assert.False(guard.IsTransLicensed(126, 2001));
            Assert.True(guard.IsPackageLicensed(1500));
            // Package 1 counts as licensed without being listed, unlike 1501.
            Assert.True(guard.IsPackageLicensed(1));
            Assert.False(guard.IsPackageLicensed(1501));
            // German is granted although only French is listed, while Spanish is not.
            Assert.True(guard.LanguageLicensed(LHLangs.German));
            Assert.False(guard.LanguageLicensed(LHLangs.Spanish));
            // With the limit of 10 for table 126, a count of 9 still allows a record and 10 does
            // not.
            Assert.True(guard.CanCreateRecord(126, 9));
            Assert.False(guard.CanCreateRecord(126, 10));
        }

        [Fact]
        public void Merge_AddsGrantsOfValidLicenses_IgnoresUnsignedOnes()
        {
            var first = Filled(true, 5, DateTime.UtcNow.Date.AddDays(30), FeatureEnum.Web);
            var second = Filled(true, 3, DateTime.UtcNow.Date.AddDays(60), FeatureEnum.Bim);

            var merged = Assert.IsType<ConcurrentLicense>(first.Merge(second));
            // Client counts add up (5 + 3 = 8), the later expiry of 60 days wins, and both expiry
            // dates are kept.
            Assert.Equal(8, merged.WindowsClientCount);
            Assert.Contains(FeatureEnum.Web, merged.Features);
            Assert.Contains(FeatureEnum.Bim, merged.Features);
            Assert.Equal(second.ExpiryDate, merged.ExpiryDate);
            Assert.Equal(2, merged.AllLicenseExpiryDates.Count);

            // An unsigned license is ignored on either side of Merge, and the signed instance
            // itself comes back unchanged.
            var forged = Filled(false, 1000, DateTime.UtcNow.Date.AddDays(60), FeatureEnum.SystemScripter);
            Assert.Same(first, first.Merge(forged));
            Assert.Same(first, forged.Merge(first));
        }

        [Fact]
        public void MinimalGuard_DeniesEverything()
        {
            var guard = MinimalLicenseGuard.Instance;
            Assert.False(guard.IsValidLicense());
            Assert.False(guard.FeatureLicensed(FeatureEnum.Demo));
            Assert.False(guard.IsObjectLicensed(126));
            // The minimal guard reports UserLimitHit, not InvalidLicense.
            Assert.Equal(LicenseLoginCheckResult.UserLimitHit, guard.CanCreateSession(null, "anna", 1, TokenSource.Mobile));
        }
    }
}
