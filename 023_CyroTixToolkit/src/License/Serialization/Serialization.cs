/*
 * Converts license sections between domain objects and a JSON document and signs them with RSA
 * over SHA-1. Each writer stores a section under its root key and stores a Base64 signature of the
 * section's indented JSON text under a sibling key ending in "Signature". Each signed reader
 * rebuilds the object and checks that signature against the section's ToString() text, which
 * Newtonsoft also indents, so both sides hash identical bytes. SignCombinedSignatures then signs
 * all the section signatures together. The signed readers return the data with a SignatureValid
 * flag instead of throwing on a bad signature.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License.Legacy;

namespace CyroTix.Toolkit.License.Serialization
{
    public static class JsonLicenseSerializerHelper
    {
        /// <summary>
        /// Any root key ending in this suffix is included in the combined signature. RootSignature
        /// ends differently, so it is never part of its own input.
        /// </summary>
        public const string SignatureSuffix = "Signature";
        public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public const string RootCustomerKey = "customer";
        public const string RootMetaInformationKey = "meta";
        public const string RootFeaturesKey = "features";
        public const string RootPackagesKey = "packages";
        public const string RootSignature = "signatureFull";
        public const string RootLanguages = "languages";
        public const string RootObjTables = "objTables";
        public const string RootCatTables = "catTables";
        public const string RootRecordCountConstraints = "recordCountConstraints";
        public const string RootLicenseType = "licenseType";

        // customer members
        private const string CustomerIdKey = "customerId";
        private const string CustomerNameKey = "name";
        private const string CustomerProductIdKey = "productId";
        private const string CustomerAddressKey = "address";
        private const string CustomerZipCodeKey = "zipCode";
        private const string CustomerCityKey = "city";
        private const string CustomerCountryKey = "country";

        // meta information members
        private const string MetaInformationCreateBy = "createdBy";
        private const string MetaInformationCreatedDateTime = "createdDateTime";
        private const string MetaInformationRemarks = "remarks";
        private const string MetaInformationValidUntil = "validUntil";
        private const string MetaInformationBranding = "branding";

        /// <summary>
        /// Unlike the other readers, a missing or non-object customer section throws instead of
        /// returning null, so a license must carry one. Absent members read as null.
        /// </summary>
        public static JsonLicenseSerializerResult<Customer> CustomerFromJson(JObject source, X509Certificate2 publicKey)
        {
            var customerSection = source[RootCustomerKey] as JObject;
            if (customerSection == null)
                throw new InvalidDataException("the json license  has an invalid format");

            var result = new Customer
            {
                CustomerId = customerSection[CustomerIdKey]?.ToString(),
                Name = customerSection[CustomerNameKey]?.ToString(),
                ProductId = customerSection[CustomerProductIdKey]?.ToString(),
                Address = customerSection[CustomerAddressKey]?.ToString(),
                ZipCode = customerSection[CustomerZipCodeKey]?.ToString(),
                City = customerSection[CustomerCityKey]?.ToString(),
                Country = customerSection[CustomerCountryKey]?.ToString()
            };

            // Checks the signature under "customerSignature", which is the key CustomerToJson
            // writes.
            return new JsonLicenseSerializerResult<Customer>
            {
                Result = result,
                SignatureValid = VerifySignature(source["customerSignature"]?.ToString(), customerSection.ToString(), publicKey)
            };
        }

        /// <summary>
        /// Returns null when the meta section is absent. If the section exists, both date members
        /// are required, and a missing or unparsable value throws ArgumentException.
        /// </summary>
        public static JsonLicenseSerializerResult<MetaInformation> MetaInformationFromJson(JObject source, X509Certificate2 publicKey)
        {
            var metaSection = source[RootMetaInformationKey] as JObject;
            if (metaSection == null) return null;

            var result = new MetaInformation
            {
                CreatedBy = metaSection[MetaInformationCreateBy]?.ToString(),
                Remarks = metaSection[MetaInformationRemarks]?.ToString()
            };

            // Parses with the invariant culture, the same culture MetaInformationToJson uses to
            // format dates, so the text reads back the same way on any machine locale.
            if (!DateTime.TryParse(metaSection[MetaInformationCreatedDateTime]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var creationDateTime))
                throw new ArgumentException("unable to parse meta information creation datetime: "+ metaSection[MetaInformationCreatedDateTime]);
            result.CreationDateTime = creationDateTime;

            if (!DateTime.TryParse(metaSection[MetaInformationValidUntil]?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var validUntil))
                throw new ArgumentException("unable to parse meta information valid until: " + metaSection[MetaInformationValidUntil]);
            result.ValidUntil = validUntil;

            result.Branding = metaSection[MetaInformationBranding]?.ToString();

            return new JsonLicenseSerializerResult<MetaInformation>()
            {
                Result = result,
                SignatureValid = VerifySignature(source["metaSignature"]?.ToString(), metaSection.ToString(), publicKey)
            };
        }
        /// <summary>
        /// Writes the meta section and signs it. The section must not change after signing, or
        /// metaSignature no longer matches what MetaInformationFromJson re-serializes.
        /// </summary>
        public static void MetaInformationToJson(JObject target, MetaInformation meta, X509Certificate2 privateKey)
        {
            var section = new JObject
            {
                [MetaInformationCreateBy] = meta.CreatedBy,
                [MetaInformationRemarks] = meta.Remarks,
                [MetaInformationCreatedDateTime] = meta.CreationDateTime.ToString(CultureInfo.InvariantCulture),
                [MetaInformationValidUntil] = meta.ValidUntil.ToString(CultureInfo.InvariantCulture),
            };
            // Branding is omitted when it is empty or equals this literal, so reading such a
            // license back yields a null Branding.
            if (!string.IsNullOrEmpty(meta.Branding) && meta.Branding != "lanrono")
                section[MetaInformationBranding] = meta.Branding;
            target[RootMetaInformationKey] = section;
            target["metaSignature"] = Sign(section, privateKey);
        }

        /// <summary>
        /// Writes all seven customer members, with null ones stored as JSON null, so the signed
        /// text has the same shape CustomerFromJson later re-serializes for verification.
        /// </summary>
        public static void CustomerToJson(JObject target, Customer customer, X509Certificate2 privateKey)
        {
            JObject section = new JObject
            {
                [CustomerIdKey] = customer.CustomerId,
                [CustomerNameKey] = customer.Name,
                [CustomerProductIdKey] = customer.ProductId,
                [CustomerAddressKey] = customer.Address,
                [CustomerZipCodeKey] = customer.ZipCode,
                [CustomerCityKey] = customer.City,
                [CustomerCountryKey] = customer.Country
            };
            target[RootCustomerKey] = section;
            target["customerSignature"] = Sign(section, privateKey);
        }

        /// <summary>
        /// Returns false for a null or empty signature. A value that is not Base64 throws
        /// FormatException. The token is serialized indented so the bytes match what Sign hashed.
        /// </summary>
        internal static bool VerifySignature(string base64Signature, JToken obj, X509Certificate2 publicKey)
        {
            if (string.IsNullOrEmpty(base64Signature)) return false;
            var signature = Convert.FromBase64String(base64Signature);
            var data = Encoding.UTF8.GetBytes(obj.ToString(Formatting.Indented));
            // Casts the certificate's public key to RSACryptoServiceProvider, so verification
            // works only with certificates that expose that provider type.
            return ((RSACryptoServiceProvider)publicKey.PublicKey.Key).VerifyData(data, new SHA1CryptoServiceProvider(), signature);
        }

        /// <summary>
        /// String overload used by the section readers, which pass section.ToString(), and by the
        /// combined check, which passes its CRLF-joined string.
        /// </summary>
        internal static bool VerifySignature(string base64Signature, string data, X509Certificate2 publicKey)
        {
            if (string.IsNullOrEmpty(base64Signature)) return false;
            var signature = Convert.FromBase64String(base64Signature);
            return ((RSACryptoServiceProvider)publicKey.PublicKey.Key).VerifyData(Encoding.UTF8.GetBytes(data), new SHA1CryptoServiceProvider(), signature);
        }

        /// <summary>
        /// Throws ArgumentException before any serialization when the certificate carries no
        /// private key.
        /// </summary>
        internal static string Sign(JToken obj, X509Certificate2 privateKey)
        {
            if (!privateKey.HasPrivateKey) throw new ArgumentException("invalid private key");
            var data = Encoding.UTF8.GetBytes(obj.ToString(Formatting.Indented));
            return Convert.ToBase64String(((RSACryptoServiceProvider)privateKey.PrivateKey).SignData(data, new SHA1CryptoServiceProvider()));
        }

        internal static string Sign(string stringToSign, X509Certificate2 privateKey)
        {
            if (!privateKey.HasPrivateKey) throw new ArgumentException("invalid private key");
            var data = Encoding.UTF8.GetBytes(stringToSign);
            return Convert.ToBase64String(((RSACryptoServiceProvider)privateKey.PrivateKey).SignData(data, new SHA1CryptoServiceProvider()));
        }

        /// <summary>
        /// Must run after every section writer, because it reads only the signature keys present at
        /// that moment; a section written later is not covered. Sorting the keys makes the result
        /// depend on key names, not insertion order.
        /// </summary>
        internal static void SignCombinedSignatures(JObject target, X509Certificate2 privateKey)
        {
            List<string> signatureKeys = new List<string>();

            foreach (var keyval in target)
            {
                if (keyval.Key.EndsWith(SignatureSuffix))
                {
                    signatureKeys.Add(keyval.Key);
                }
            }
            signatureKeys.Sort();

            StringBuilder combinedSignature = new StringBuilder();
            foreach (var signatureKey in signatureKeys)
            {
                // Each signature's text is followed by CRLF. With customerSignature = A and
                // featuresSignature = B, the signed string is "A\r\nB\r\n".
                combinedSignature.Append(target[signatureKey]);
                combinedSignature.Append("\r\n");
            }

            // Stored under RootSignature, whose name does not end in the suffix, so running this
            // again signs the same input.
            target[RootSignature] = Sign(combinedSignature.ToString(), privateKey);
        }

        /// <summary>
        /// Rebuilds the same sorted, CRLF-joined string as SignCombinedSignatures and checks it
        /// against RootSignature. Returns false when that key is missing or empty. Any added or
        /// changed key ending in the suffix changes the string and fails the check.
        /// </summary>
        internal static bool VerifyCombinedSignatures(JObject target, X509Certificate2 publicKey)
        {
            var rootSignature = target[RootSignature]?.ToString() ?? "";
            if (string.IsNullOrEmpty(rootSignature))
            {
                return false;
            }

            List<string> signatureKeys = new List<string>();

            foreach (var keyval in target)
            {
                if (keyval.Key.EndsWith(SignatureSuffix))
                {
                    signatureKeys.Add(keyval.Key);
                }
            }
            signatureKeys.Sort();

            StringBuilder combinedSignature = new StringBuilder();
            foreach (var signatureKey in signatureKeys)
            {
                combinedSignature.Append(target[signatureKey]);
                combinedSignature.Append("\r\n");
            }
            return VerifySignature(rootSignature, combinedSignature.ToString(), publicKey);
        }

        /// <summary>
        /// Returns null when the array is missing. Entries that do not parse as LHLangs are dropped
        /// silently. The signature still covers the raw array, so a dropped entry does not affect
        /// verification.
        /// </summary>
        public static JsonLicenseSerializerResult<LHLangs[]> LanguagesFromJson(JToken source, X509Certificate2 publicKey)
        {
            var languageSection = source[RootLanguages] as JArray;
            if (languageSection == null)
                return null;

            var langs = new List<LHLangs>();
            foreach (var langToken in languageSection)
            {
                if (Enum.TryParse(langToken?.ToString() ?? "", out LHLangs lang))
                    langs.Add(lang);
            }

            return new JsonLicenseSerializerResult<LHLangs[]>()
            {
                Result = langs.ToArray(),
                SignatureValid = VerifySignature(source["languagesSignature"]?.ToString(), languageSection.ToString(), publicKey)
            };
        }
        public static void LanguagesToJson(JObject target, ICollection<LHLangs> languages, X509Certificate2 privateKey)
        {
            // A null collection is written as an empty array, which is still signed.
            languages = languages ?? new LHLangs[0];
            var langSection = new JArray();
            foreach (var l in languages)
                langSection.Add(l.ToString());
            target[RootLanguages] = langSection;
            target["languagesSignature"] = Sign(langSection, privateKey);
        }

        /// <summary>
        /// Follows the same pattern as LanguagesFromJson: returns null when the section is absent,
        /// skips unknown names, and checks "featuresSignature" against the whole array.
        /// </summary>
        public static JsonLicenseSerializerResult<FeatureEnum[]> FeatureEnumFromJson(JObject source, X509Certificate2 publicKey)
        {
            var featureSection = source[RootFeaturesKey] as JArray;
            if (featureSection == null)
                return null;

            var features = new List<FeatureEnum>();
            foreach (var featureToken in featureSection)
            {
                if (Enum.TryParse(featureToken?.ToString() ?? "", out FeatureEnum feature))
                    features.Add(feature);
            }

            return new JsonLicenseSerializerResult<FeatureEnum[]>()
            {
                SignatureValid = VerifySignature(source["featuresSignature"]?.ToString() ?? "", featureSection?.ToString(), publicKey),
                Result = features.ToArray()
            };
        }
        public static void FeatureEnumToJson(JObject target, ICollection<FeatureEnum> features, X509Certificate2 privateKey)
        {
            features = features ?? new FeatureEnum[0];
            var featureSection = new JArray();
            foreach (var f in features)
                featureSection.Add(f.ToString());
            target[RootFeaturesKey] = featureSection;
            target["featuresSignature"] = Sign(featureSection, privateKey);
        }

        /// <summary>
        /// Converts each element with an explicit int cast, which throws for non-numeric tokens. No
        /// signature is checked here; NumbersFromJson is the verified counterpart.
        /// </summary>
        public static int[] PackagesFromJson(JArray features)
        {
            List<int> result = new List<int>();
            foreach (var f in features)
            {
                int pkg = (int)f;
                result.Add(pkg);
            }
            return result.ToArray();

        }


        /// <summary>
        /// Generic writer for integer arrays. The signature key is sectionName plus the suffix, so
        /// "packages" gives "packagesSignature", the key NumbersFromJson reads back.
        /// </summary>
        public static void NumbersToJson(JObject target, string sectionName, ICollection<int> packages, X509Certificate2 privateKey)
        {
            packages = packages ?? new int[0];
            var packageSection = new JArray();
            foreach (var p in packages)
                packageSection.Add(p);
            target[sectionName] = packageSection;
            target[sectionName+SignatureSuffix] = Sign(packageSection, privateKey);
        }
        /// <summary>
        /// Returns null when the section is missing or not an array. An element that cannot be cast
        /// to int throws instead of being skipped.
        /// </summary>
        public static JsonLicenseSerializerResult<int[]> NumbersFromJson(JObject source, string sectionName, X509Certificate2 publicKey)
        {
            var packageSection = source[sectionName] as JArray;
            if (packageSection == null)
                return null;

            var numbers = new List<int>();
            foreach (var numberToken in packageSection)
            {
                numbers.Add((int)numberToken);
            }

            return new JsonLicenseSerializerResult<int[]>()
            {
                Result = numbers.ToArray(),
                SignatureValid = VerifySignature(source[sectionName+SignatureSuffix]?.ToString(), packageSection.ToString(), publicKey)
            };
        }
        /// <summary>
        /// JSON object names must be strings, so integer keys are written as text: {5: 10} becomes
        /// {"5": 10}. The section is signed under sectionName plus the suffix.
        /// </summary>
        public static void NumberDictionaryToJson(JObject target, string sectionName, IReadOnlyDictionary<int, int> numbersDict, X509Certificate2 privateKey)
        {
            numbersDict = numbersDict ?? new Dictionary<int, int>();
            var dictSection = new JObject();
            foreach (var kv in numbersDict)
                dictSection[kv.Key.ToString()] = kv.Value;
            target[sectionName] = dictSection;
            target[sectionName + SignatureSuffix] = Sign(dictSection, privateKey);
        }

        /// <summary>
        /// Reverses NumberDictionaryToJson by converting each name and value back with
        /// Convert.ToInt32. A name or value that does not convert throws, and null is returned when
        /// the section is absent.
        /// </summary>
        public static JsonLicenseSerializerResult<Dictionary<int, int>> NumberDictionaryFromJson(JObject source, string sectionName, X509Certificate2 publicKey)
        {
            var dictSection = source[sectionName] as JObject;
            if (dictSection == null)
                return null;

            var numbersDict = new Dictionary<int, int>();
            foreach (var kv in dictSection)
            {
                int key = Convert.ToInt32(kv.Key);
                numbersDict[key] = Convert.ToInt32(kv.Value);
            }

            return new JsonLicenseSerializerResult<Dictionary<int, int>>()
            {
                Result = numbersDict,
                SignatureValid = VerifySignature(source[sectionName+SignatureSuffix]?.ToString(), dictSection.ToString(), publicKey)
            };
        }
        /// <summary>
        /// Reads an array of {table, childTables} objects into a map from table number to its set
        /// of child tables. Array entries that are not objects are skipped. A repeated table number
        /// keeps the last entry, and duplicate children collapse in the HashSet.
        /// </summary>
        public static JsonLicenseSerializerResult<Dictionary<int, HashSet<int>>> TablesFromJson(JObject source, string sectionName, X509Certificate2 publicKey)
        {
            var tableSection = source[sectionName] as JArray;
            if (tableSection == null)
                return null;

            var numbersDict = new Dictionary<int, HashSet<int>>();
            foreach (var token in tableSection)
            {
                if (token is JObject obj)
                {
                    int t = (int) obj["table"];
                    JArray children = (JArray)obj["childTables"];
                    var set = new HashSet<int>();
                    foreach (var child in children)
                    {
                        set.Add((int)child);
                    }
                    numbersDict[t] = set;
                }
            }

            return new JsonLicenseSerializerResult<Dictionary<int, HashSet<int>>>()
            {
                Result = numbersDict,
                SignatureValid = VerifySignature(source[sectionName+SignatureSuffix]?.ToString(), tableSection.ToString(), publicKey)
            };
        }
                /// <summary>
                /// Inverse of TablesFromJson. Each map entry becomes {"table": key, "childTables":
                /// [...]}, and a null child set is written as an empty array. The whole array is
                /// signed under sectionName plus the suffix.
                /// </summary>
                public static void TablesToJson(JObject target, string sectionName, IReadOnlyDictionary<int, HashSet<int>> objCatTables, X509Certificate2 privateKey)
        {
            var text = new JArray();

            foreach (var kv in objCatTables)
            {
                var obj = new JObject();
                obj["table"] = kv.Key;
                var children = new JArray();
                foreach(var pair in kv.Value ?? new HashSet<int>())
                    children.Add(pair);
                obj["childTables"] = children;
                text.Add(obj);
            }
            target[sectionName] = text;
            target[sectionName + SignatureSuffix] = Sign(text, privateKey);
        }
    }

    /// <summary>
    /// Readers fill Result even when verification fails, so callers must check SignatureValid
    /// before relying on the data.
    /// </summary>
    public class JsonLicenseSerializerResult<T>
    {
        public bool SignatureValid;
        public T Result;
    }
}
