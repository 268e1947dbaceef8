/*
 * Converts licenses to and from JSON and picks the concrete serializer by license type. When
 * writing, the object's runtime type decides; when reading, the "licenseType" property does.
 * Unknown types give null in both directions. FromDirectory loads every file with the lhlic
 * extension, in the order given by sorting their paths, and folds them into one license through
 * ILicense.Merge.
 */
namespace CyroTix.Toolkit.License.Serialization
{
    using Concurrent;
    using NamedUser;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Framework.Logging;
    using Newtonsoft.Json.Linq;

    public static class JsonLicenseSerializer
    {
        public const string LicenseExtension = "lhlic";

        public const string MainLicense = "license." + LicenseExtension;

        public static string ToString(ILicense license, X509Certificate2 privateKey)
        {
            // Only ConcurrentLicense and NamedUserLicense are recognized, and any other ILicense
            // gives null.
            if (license is ConcurrentLicense concurrentLicense)
                return ConcurrentLicenseJsonSerializer.ToString(concurrentLicense, privateKey);

            if (license is NamedUserLicense namedUserLicense)
                return NamedUserLicenseJsonLicenseSerializer.ToString(namedUserLicense, privateKey);

            return null;
        }

        public static ILicense FromString(string json, X509Certificate2 publicKey)
        {
            var jObject = JObject.Parse(json);
            // A missing property becomes the empty string and falls to the default case, so an
            // untyped license reads as null rather than throwing. Malformed JSON still throws from
            // JObject.Parse.
            var licenseType = jObject["licenseType"]?.ToString() ?? "";
            switch (licenseType)
            {
                case "namedUserLicense":
                    return NamedUserLicenseJsonLicenseSerializer.FromJson(jObject, publicKey);
                case "concurrentLicense":
                    return ConcurrentLicenseJsonSerializer.FromJson(jObject, publicKey);
                default:
                    return null;
            }
        }

        public static ILicense FromFile(string path, X509Certificate2 publicKey)
        {
            try
            {
                var json = File.ReadAllText(path);
                return FromString(json, publicKey);
            }
            catch (Exception ex)
            {
                // The error is logged with the path and then rethrown, so the caller still sees
                // the failure.
                LogWrapper.LogException(ex, "unable to load license from: " + path);
                throw;
            }
        }

        public static ILicense FromDirectory(string path, X509Certificate2 publicKey)
        {
            LogWrapper.Write("loading licenses from: " + path, LogCategories.Debug);
            try
            {
                var licenseFiles = new List<string>();
                // Returns null when no license file exists. A missing directory throws, and the
                // exception is logged and rethrown below.
                licenseFiles.AddRange(Directory.GetFiles(path, "*." + LicenseExtension));
                // Sorting uses the default string comparer, and the file that comes first becomes
                // the base the others are merged into.
                licenseFiles.Sort();

                if (licenseFiles.Count == 0)
                    return null;

                var resultLicense = FromFile(licenseFiles[0], publicKey);

                licenseFiles.RemoveAt(0);
                foreach (var licenseFile in licenseFiles)
                {
                    // A file that fails to load is not caught by the inner try, so it aborts the
                    // whole directory load. Only failures inside Merge are logged and skipped.
                    var license = FromFile(licenseFile, publicKey);
                    try
                    {
                        // A null merge result keeps the license accumulated so far.
                        var mergedLicense = resultLicense.Merge(license);
                        if (mergedLicense != null)
                            resultLicense = mergedLicense;
                    }
                    catch (Exception ex)
                    {
                        LogWrapper.LogException(ex, "unable to merge license");
                    }
                }

                return resultLicense;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to load license from directory: " + path);
                throw;
            }
        }
    }
}
