/*
 * Reads and writes concurrent licenses as JSON under the type tag concurrentLicense, delegating to
 * LicenseAdapterJsonSerializer. Input goes from FromString to FromStream to FromJson, which parses
 * into a JObject and hands it over with the given public key.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTix.Toolkit.License.Concurrent
{
	public static class ConcurrentLicenseJsonSerializer
	{
	    public const string ConcurrentLicenseType = "concurrentLicense";
        /// <summary>
        /// The string is encoded as UTF-8 into a MemoryStream, so FromStream reads it back with the
        /// StreamReader's default UTF-8 decoding.
        /// </summary>
        public static ILicense FromString(string content, X509Certificate2 publicKey)
        {
            using (MemoryStream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                return FromStream(inputStream, publicKey);
            }
        }

        public static ILicense FromStream(Stream inputStream, X509Certificate2 publicKey)
        {
            // Disposing the StreamReader also closes inputStream, so callers cannot reuse the
            // stream afterwards.
            using (StreamReader reader = new StreamReader(inputStream))
            {
                string json = reader.ReadToEnd();
                var result = JObject.Parse(json);
                return FromJson(result, publicKey);
            }
        }
	    
        public static ILicense FromJson(JObject obj, X509Certificate2 publicKey)
        {
            return LicenseAdapterJsonSerializer.FromJson<ConcurrentLicense>(ConcurrentLicenseType, obj, publicKey);
        }
		
		
		/// <summary>
		/// Serializes under the same type tag that FromJson reads, so output from this method goes
		/// back in through FromString.
		/// </summary>
		public static string ToString(ConcurrentLicense license, X509Certificate2 privateKey)
		{
		    return LicenseAdapterJsonSerializer.ToString(ConcurrentLicenseType, license, privateKey);
		}

     
	}
}
