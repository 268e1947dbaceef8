/*
 * Defines the named-user license as a LicenseAdapter subclass and ties it to the
 * "namedUserLicense" type tag. Merging, JSON reading and signed JSON writing are all delegated to
 * the generic adapter helpers, with NamedUserLicense passed as the type.
 */
using CyroTix.Toolkit.License;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using CyroTix.Toolkit.License.Serialization;

namespace CyroTix.Toolkit.License.NamedUser
{
    public class NamedUserLicense : LicenseAdapter
    {
        public NamedUserLicense() : base()
        {

        }

        /// <summary>
        /// Delegates merging to the base helper and passes NamedUserLicense as the type argument.
        /// </summary>
        public override ILicense Merge(ILicense otherLicense)
        {
            return InnerMerge<NamedUserLicense>(otherLicense);
        }
    }

    public static class NamedUserLicenseJsonLicenseSerializer
    {
        /// <summary>
        /// Passed to both the reader and the writer, so a license written here is read back under
        /// the same type tag.
        /// </summary>
        public const string NamedUserLicenseType = "namedUserLicense";
        public static ILicense FromJson(Newtonsoft.Json.Linq.JObject obj, X509Certificate2 publicKey)
        {
            return LicenseAdapterJsonSerializer.FromJson<NamedUserLicense>(NamedUserLicenseType, obj, publicKey);
        }

        public static string ToString(ILicense license, X509Certificate2 privateKey)
        {
            return LicenseAdapterJsonSerializer.ToString(NamedUserLicenseType, license, privateKey);
        }
    }
}
