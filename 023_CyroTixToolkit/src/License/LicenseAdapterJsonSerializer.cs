/*
 * Converts a license to and from JSON in which each section carries its own signature made with
 * the given certificate. ToString writes the license type, then each section through the helper
 * methods, then the nested client counts with their own signature, and then a combined signature.
 * FromJson reads the same layout back and returns null when the type, meta information, features
 * or client counts cannot be read. A failed signature does not stop parsing. It only clears the
 * validity flag that is handed to the new license through Fill.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License.Serialization;
using Newtonsoft.Json.Linq;

namespace CyroTix.Toolkit.License
{
    public static class LicenseAdapterJsonSerializer
    {
        /// <summary>
        /// Keys of the nested object that holds the per-client counts. Both directions use these
        /// constants, so written and read JSON stay in step.
        /// </summary>
        public const string ConcurrentLicenseWindowsClientCountKey = "windowsClientCount";
        public const string ConcurrentLicenseWebClientCountKey = "webClientCount";
        public const string ConcurrentLicenseMobileClientCountKey = "mobileClientCount";
        public const string RootConcurrentLicenseCountKey = "concurrentLicenseCount";

        /// <summary>
        /// T is built with new() and filled from the parsed sections. The caller passes the type
        /// string that T is expected to carry.
        /// </summary>
        public static ILicense FromJson<T>(string typeString, JObject obj, X509Certificate2 publicKey) where T : LicenseAdapter, new()
        {
            var typeName = obj["licenseType"]?.ToString() ?? "";
            // A type mismatch returns null before any signature is checked.
            if(typeName != typeString) return null;

            // Each section's signature result is AND-ed into one flag. For example, valid customer
            // and meta signatures but a bad features signature leave the flag false, yet the
            // license is still built and returned.
            var signatureValid = JsonLicenseSerializerHelper.VerifySignature(obj["licenseTypeSignature"]?.ToString() ?? "", typeName, publicKey);
            
            var customerResult = JsonLicenseSerializerHelper.CustomerFromJson(obj, publicKey);
            signatureValid &= customerResult.SignatureValid;

            var metaResult = JsonLicenseSerializerHelper.MetaInformationFromJson(obj, publicKey);
            // Only meta and features can return null here; the other section results are used as
            // returned.
            if (metaResult == null) return null;
            signatureValid &= metaResult.SignatureValid;

            var featuresResult = JsonLicenseSerializerHelper.FeatureEnumFromJson(obj, publicKey);
            if (featuresResult == null) return null;
            signatureValid &= featuresResult.SignatureValid;

            var objTableResult = JsonLicenseSerializerHelper.TablesFromJson(obj, "objTables", publicKey);
            signatureValid &= objTableResult.SignatureValid;

            var catTableResult = JsonLicenseSerializerHelper.TablesFromJson(obj, "catTables", publicKey);
            signatureValid &= catTableResult.SignatureValid;

            var langsResult = JsonLicenseSerializerHelper.LanguagesFromJson(obj, publicKey);
            signatureValid &= langsResult.SignatureValid;

            var packagesResult = JsonLicenseSerializerHelper.NumbersFromJson(obj, "packages", publicKey);
            signatureValid &= packagesResult.SignatureValid;

            var constraintResult = JsonLicenseSerializerHelper.NumberDictionaryFromJson(obj, "recordCountConstraints", publicKey);
            signatureValid &= constraintResult.SignatureValid;
            
            var obj2 = obj[RootConcurrentLicenseCountKey] as JObject;
            if (obj2 == null) return null;

            // These casts from JToken throw when a count is missing or not an integer, rather than
            // returning null.
            var windowsCount = (int) obj2[ConcurrentLicenseWindowsClientCountKey];
            var webCount = (int) obj2[ConcurrentLicenseWebClientCountKey];
            var mobileCount = (int) obj2[ConcurrentLicenseMobileClientCountKey];
            // The && operator skips this verification once the flag is already false; the outcome
            // stays false either way.
            signatureValid = signatureValid && JsonLicenseSerializerHelper.VerifySignature(obj["concurrentLicenseCountSignature"]?.ToString() ?? "", obj2, publicKey);
            
            // This final check covers the combined signature that ToString writes after all the
            // section signatures.
            signatureValid = signatureValid && JsonLicenseSerializerHelper.VerifyCombinedSignatures(obj, publicKey);

            var license = new T();
            license.Fill(customerResult.Result, metaResult.Result, featuresResult.Result, objTableResult.Result,
                catTableResult.Result, packagesResult.Result, windowsCount, webCount, mobileCount,
                langsResult.Result, constraintResult.Result, signatureValid);
            
            return license;
        }

        public static string ToString(string typeString, ILicense license, X509Certificate2 privateKey)
        {
            // Only LicenseAdapter instances can be serialized, because the section values are read
            // from its properties.
            var adapter = license as LicenseAdapter;
            if (adapter == null)
                throw new NotSupportedException("this serializer cannot serialize an license of the type: " + license.GetType());
            
            var obj = new JObject
            {
                ["licenseType"] = typeString,
                ["licenseTypeSignature"] = JsonLicenseSerializerHelper.Sign(typeString, privateKey)
            };
            // Each helper adds its section and its signature into the same obj that is returned at
            // the end.
            JsonLicenseSerializerHelper.CustomerToJson(obj, adapter.Customer, privateKey);
            JsonLicenseSerializerHelper.MetaInformationToJson(obj, adapter.Meta, privateKey);
            JsonLicenseSerializerHelper.FeatureEnumToJson(obj, adapter.Features, privateKey);
            JsonLicenseSerializerHelper.TablesToJson(obj, "objTables", adapter.ObjAndChildTables, privateKey);
            JsonLicenseSerializerHelper.TablesToJson(obj, "catTables", adapter.CatAndChildTables, privateKey);
            JsonLicenseSerializerHelper.LanguagesToJson(obj, adapter.Languages, privateKey);
            JsonLicenseSerializerHelper.NumbersToJson(obj, "packages", adapter.Packages, privateKey);
            JsonLicenseSerializerHelper.NumberDictionaryToJson(obj, "recordCountConstraints", adapter.TableRecordCountConstraints, privateKey);
            
            var obj2 = new JObject
            {
                [ConcurrentLicenseWindowsClientCountKey] = adapter.WindowsClientCount,
                [ConcurrentLicenseWebClientCountKey] = adapter.WebClientCount,
                [ConcurrentLicenseMobileClientCountKey] = adapter.MobileClientCount
            };
            // The counts are nested in one object so that the single signature on the next line
            // covers all three of them.
            obj[RootConcurrentLicenseCountKey] = obj2;
            obj["concurrentLicenseCountSignature"] = JsonLicenseSerializerHelper.Sign(obj2, privateKey);
            
            // Signs all of the elements above signatures to make sure that these signatures 
            // where not substituted by other license-like json with valid signatures
            JsonLicenseSerializerHelper.SignCombinedSignatures(obj, privateKey);

            // The serialized object includes every signature, ready to be read back by FromJson
            // with the matching public key.
            return obj.ToString();
        }

    }
}
