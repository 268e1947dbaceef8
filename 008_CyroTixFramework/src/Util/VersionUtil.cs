/*
 * Derives the product version from this assembly's qualified type name and reads publisher details
 * from its AssemblyMetadata attributes. Each value is cached in a static field after the first
 * successful lookup. IsCompatible checks other versions against that product version.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace CyroTix.Framework.Util
{
    public class VersionUtil
    {
        private static volatile Version _productVersion = null;
        private static readonly Regex VersionRegex = new Regex("Version=([0-9]+.[0-9]+\\.[0-9]+\\.[0-9]+)");

        private static volatile string _publisher;
        private static volatile string _companyAddress;
        private static volatile string _companyUrl;
        private static volatile string _companyTelephone;

        public static bool IsCompatible(Version otherVersion)
        {
            return IsCompatible(GetProductVersion(), otherVersion);
        }

        public static bool IsCompatible(Version v1, Version v2)
        {
            // We currently follow [MAJOR].[MINOR].[BUILD].[REVISION] format, whereas REVISION is only compared < version 11.

            if (v1.Major != v2.Major)
                return false;
            if (v1.Minor != v2.Minor)
                return false;
            if (v1.Build != v2.Build)
                return false;
            if (v1.Major < 11 && v1.Revision != v2.Revision)
                return false;

            return true;
        }

        public static Version GetProductVersion()
        {
            // Computed once and then cached; concurrent first calls may each compute it, but all
            // store the same value.
            if (_productVersion == null)
            {
                var typeName = typeof(VersionUtil).AssemblyQualifiedName;
                // The assembly-qualified name carries a Version=a.b.c.d part, and group 1 captures
                // the four numbers.
                var match = VersionRegex.Match(typeName);
                _productVersion = new Version(match.Groups[1].Value);
            }
            return _productVersion;
        }

        public static string Publisher
        {
            // A missing attribute yields null, which is not cached, so the lookup runs again on
            // every read.
            get { return _publisher ?? (_publisher = GetAssemblyMetaAttribute("Company")); }
        }
        public static string PublisherAddress
        {
            get { return _companyAddress ?? (_companyAddress = GetAssemblyMetaAttribute("CompanyAddress")); }
        }

        public static string PublisherUrl
        {
            get { return _companyUrl ?? (_companyUrl = GetAssemblyMetaAttribute("CompanyUrl")); }
        }
        public static string PublisherTelephone
        {
            get { return _companyTelephone ?? (_companyTelephone = GetAssemblyMetaAttribute("CompanyTelephone")); }
        }

        /// <summary>
        /// Missing parts show up as empty text, because string concatenation treats null as empty.
        /// </summary>
        public static string PublisherNameAndAddress => Publisher + ", " + PublisherAddress;

        public static string PublisherNameAndAddressAndUrl => Publisher + ", " + PublisherAddress + " | " +  PublisherUrl;
        public static string PublisherNameAndAddressAndTelephone => Publisher + ", " + PublisherAddress + ","+ PublisherTelephone;

        /// <summary>
        /// Finds the first AssemblyMetadata attribute on the executing assembly whose key argument
        /// equals name and returns its value argument, or null when there is none.
        /// </summary>
        private static string GetAssemblyMetaAttribute(string name)
        {
            var attribute = Assembly.GetExecutingAssembly().CustomAttributes
                .Where(x => x.AttributeType == typeof(AssemblyMetadataAttribute))
                .Where(x => x.ConstructorArguments.Count > 0 && (x.ConstructorArguments[0].Value as string ?? "") == name)
                .FirstOrDefault();

            return attribute?.ConstructorArguments[1].Value as string;
        }
    }
}
