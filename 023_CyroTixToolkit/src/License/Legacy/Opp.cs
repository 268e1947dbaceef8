/*
 * Holds one legacy license as an XML-serializable object and moves it between files, XML text and
 * a signed form. OppSerializeToXml normalizes the instance and serializes it. It hashes the root
 * element's inner XML with SHA-384, encrypts that hash with TripleDES keyed from the customer's
 * ProductId, stores the result as Signature and serializes again. OppDeserializeFromXml reads the
 * text back, marks every trans type checked, fills the old id lists from their newer Item forms
 * and replaces a placeholder country. Clone and Merge combine two licenses for the ILicense
 * members, which expose the lists as arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
// ReSharper disable InconsistentNaming

namespace CyroTix.Toolkit.License.Legacy {
	/// <summary>
	/// OPP Struktur
	/// </summary>
	[LanronoSerializable]
	public sealed class Opp : ILicense {
		/// <summary>
		/// Display-name prefix that switches on the blank-customer handling in both
		/// OppSerializeToXml and OppDeserializeFromXml.
		/// </summary>
		public const string Ps3Version10 = "PSwave";

		#region Constructor

		/// <summary>
		/// Standardkonstruktor
		/// </summary>
		public Opp() {
			// Clone copies no Signature, so clones keep this default.
			Signature = "none";
		}

		#endregion

		#region Properties
		/// <summary>
		/// Attribut "GeneralInfo" des Typs "General"
		/// </summary>
		public General GeneralInfo { get; set; }

		/// <summary>
		/// Attribut "Customer" des Typs "Customer"
		/// </summary>
		public Customer Customer { get; set; }

		/// <summary>
		/// Attribut "Objects" des Typs "List"
		/// </summary>
		public List<Item> Objects { get; set; }

		/// <summary>
		/// Attribut "Catalogs" des Typs "List"
		/// </summary>
		public List<Item> Catalogs { get; set; }

		/// <summary>
		/// Attribut "Features" des Typs "List"
		/// </summary>
		public List<Feature> Features { get; set; }

		/// <summary>
		/// Attribut "Interfaces" des Typs "List"
		/// </summary>
		public List<int> Interfaces {
			// Here and in Tester, every read returns a new empty list and the setter discards what
			// it receives, so the property never holds entries, whatever the XML contains.
			get {
				return new List<int>();
			}
			set {
				// Ignoriert
			}
		}

		/// <summary>
		/// Attribut "Tester" des Typs "List"
		/// </summary>
		public List<int> Tester {
			get {
				return new List<int>();
			}
			set {
				// Ignoriert
			}
		}

		/// <summary>
		/// Attribut "Packages" des Typs "List"
		/// </summary>
		public List<int> Packages { get; set; }

		/// <summary>
		/// Attribut "PackagesNew" des Typs "List"
		/// </summary>
		public List<Item> PackagesNew { get; set; }

		/// <summary>
		/// Attribut "Languages" des Typs "List"
		/// </summary>
		public List<int> Languages { get; set; }

		/// <summary>
		/// Attribut "LanguagesNew" des Typs "List"
		/// </summary>
		public List<Item> LanguagesNew { get; set; }

		/// <summary>
		/// Attribut "Signature" des Typs "string"
		/// </summary>
		public string Signature { get; set; }
		#endregion

		#region Hash Codierung

		/// <summary>
		/// Byte counts after which EncodeHash inserts a dash; reaching the last one, 16, restarts
		/// the count.
		/// </summary>
		private static readonly List<int> Trenners = new List<int> { 4, 6, 8, 10, 16 };

		/// <summary>
		/// Writes each byte as two uppercase hex digits and adds a dash after the byte counts
		/// listed in trenners; reaching the last listed count resets i, so the pattern repeats.
		/// With Trenners and a 48-byte input, each 16-byte run becomes 8-4-4-4-12 hex digits,
		/// giving three such groups joined by dashes, the final dash trimmed and the whole wrapped
		/// in braces. A null trenners gives plain hex in braces.
		/// </summary>
		private static string EncodeHash(IEnumerable<byte> hash, IList<int> trenners) {
			StringBuilder sb = new StringBuilder();
			int i = 0;
			foreach (byte b in hash) {
				sb.Append(String.Format("{0:X2}", b));
				i++;
				if (trenners != null) {
					if (trenners.Contains(i)) sb.Append("-");
					if (i == trenners[trenners.Count - 1]) i = 0;
				}
			}
			return "{" + sb.ToString().TrimEnd('-') + "}";   // Klammern
		}

		/// <summary>
		/// Hashes only the root element's inner XML, which leaves out the root's own attributes;
		/// ChildNodes[1] expects an XML declaration as node 0.
		/// </summary>
		private static string CryptedHash(string key, string content) {
			// reduce the xml to the content of the root node only for hash calculation
			using(StringReader sr = new StringReader(content)) {
				XmlDocument doc = new XmlDocument();
				doc.Load(sr);
				content = doc.ChildNodes[1].InnerXml;
			}

			byte[] merge_key_crypt;
			byte[] content_hash;
			byte[] hashCode;
			{
				// generate key
				merge_key_crypt = HashAlgorithm.Create("MD5").ComputeHash(Encoding.UTF8.GetBytes(key));

				// generate content hash
				content_hash = HashAlgorithm.Create("SHA384").ComputeHash(Encoding.UTF8.GetBytes(content));

				// encrypt content hash with generated key
				hashCode = new byte[content_hash.Length];

				// The 16-byte MD5 of key is the TripleDES key; the 48-byte SHA-384 digest is a
				// whole number of 8-byte blocks, so it goes through one TransformBlock call into a
				// buffer of equal length.
				using (TripleDES tripleDES = TripleDES.Create("TripleDES")) {
					tripleDES.Key = merge_key_crypt;
					tripleDES.IV = new byte[8];
					for(int i = 0; i < 8; i++) tripleDES.IV[i] = merge_key_crypt[i];

					tripleDES.CreateEncryptor().TransformBlock(content_hash, 0, content_hash.Length, hashCode, 0);
				}
			}

			return EncodeHash(hashCode, Trenners);
		}

		/// <summary>
		/// Berechnet den hashing Wert des Inhaltes einer gegebenen Instanz
		/// </summary>
		/// <param name="opp"></param>
		/// <returns></returns>
		public static string GetHashContent(Opp opp) {
			// Applies the same removals as OppDeserializeFromXml (the "??" country placeholder and
			// an empty Languages element) and returns the root's inner XML without encrypting it.
			string oppXml = SerializeToXml(opp);
			oppXml = oppXml.Replace("<Country>??</Country>", "");
			oppXml = oppXml.Replace("<Languages />", "");
			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(oppXml))) {
				XmlDocument doc = new XmlDocument();
				ms.Seek(0, SeekOrigin.Begin);
				doc.Load(ms);
				return doc.ChildNodes[1].InnerXml;
			}
		}

		/// <summary>
		/// Serialisiert eine gegebene Instanz in eine XML repraesentation
		/// </summary>
		/// <param name="opp">Instanz</param>
		/// <returns>Serialisierung</returns>
		private static string SerializeToXml(Opp opp) {
			// Requests UTF-8 without a byte-order mark.
			return XmlSerializerCache.Serialize(opp, new UTF8Encoding(false));
		}

		/// <summary>
		/// Deserialisiert eine Instanz von Opp aus einem XML-String
		/// 
		/// Einträge mit FeatureEnum.Invalid werden aus den Features entfernt
		/// </summary>
		/// <param name="xml">Xml String</param>
		/// <returns>Deserialisierte Instanz</returns>
		private static Opp DeserializeFromXml(String xml) {
			Opp data = XmlSerializerCache.Deserialize<Opp>(xml);

			// Features must be non-null here; feature lists read from XML thus carry no Invalid
			// entries.
			data.Features.RemoveAll(f => f.Name == FeatureEnum.Invalid);

			return data;
		}

		/// <summary>
		/// Copies each item and feature through its own Clone and the id lists value by value; a
		/// null list stays null. Customer and GeneralInfo must be non-null. PackagesNew and
		/// LanguagesNew are left null.
		/// </summary>
		public Opp Clone() {
			Opp data = new Opp();
			if (Catalogs != null) {
				data.Catalogs = new List<Item>();
				foreach (Item item in Catalogs) {
					data.Catalogs.Add(item.Clone());
				}
			}
			data.Customer = Customer.Clone();
			if (Features != null) {
				data.Features = new List<Feature>();
				foreach (Feature item in Features) {
					data.Features.Add(item.Clone());
				}
			}
			data.GeneralInfo = GeneralInfo.Clone();
			if (Objects != null) {
				data.Objects = new List<Item>();
				foreach (Item item in Objects) {
					data.Objects.Add(item.Clone());
				}
			}
			if (Packages != null) {
				data.Packages = new List<int>();
				foreach (int item in Packages) {
					data.Packages.Add(item);
				}
			}
			if (Languages != null) {
				data.Languages = new List<int>();
				foreach (int item in Languages) {
					data.Languages.Add(item);
				}
			}
			return data;
		}

		#endregion

		#region OPP Methods

		/// <summary>
		/// Liest eine Datei im Format UTF8 ein
		/// </summary>
		/// <param name="fileName">Datei</param>
		/// <returns>Inhalt der Datei</returns>
		public static string ReadRaw(string fileName)
        {
            // The UTF8 byte-order mark (BOM) is the byte sequence 0xEF,0xBB,0xBF
            using (FileStream FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader StreamReader = new StreamReader(FS, Encoding.UTF8, true))
                return StreamReader.ReadToEnd();
        }

        /// <summary>
        /// Swaps the two schema namespace declarations so xsi comes before xsd; null or empty text
        /// is returned as is.
        /// </summary>
        public static string FixMsNameSpaces(string content) {
            if(string.IsNullOrEmpty(content)) return content;
            return content.Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"");
        }
        /// <summary>
		/// Liefert die OPP-Instanz als XML String ueber Serialisierung
		/// </summary>
		/// <param name="opp">OPP-Instanz</param>
		/// <returns>XML String</returns>
		public static string OppSerializeToXml(Opp opp, bool withSigning, bool oldStyle = false) {

			// These steps change the caller's instance: sorting fixes the element order, and an
			// empty Languages list becomes null so it is not written.
			opp.Packages?.Sort();
			opp.Languages?.Sort();
			if (opp.Languages != null && opp.Languages.Count == 0) {
				opp.Languages = null;
			}

           // Read before the customer may be swapped out, so the signing key comes from the real
           // customer.
           var productId = opp.Customer.ProductId;
			Customer tmpCustomer = new Customer();
			// For display names starting with Ps3Version10, the hashed XML is built with a blank
			// Customer; the real one waits in tmpCustomer and is put back after signing.
			if (opp.GeneralInfo.DisplayName.StartsWith(Ps3Version10)) {
				// Sonderbehandlung für Ps3Version1.0
				tmpCustomer = opp.Customer;
				opp.Customer = new Customer();
			}

            // sicherstellen das codierte Demopp eine corerechte Kennzeichnung erhalten
            if (opp.Customer.CustomerId != null)
                opp.GeneralInfo.DemoVersion = opp.Customer.CustomerId.Equals("313");

			// Blanking Signature keeps any earlier signature out of the hashed text;
			// OppDeserializeFromXml blanks it the same way when checkSigning is set.
			if (withSigning) {
				opp.Signature = "";
			}

			// Only this first serialization is hashed.
			String xml = FixMsNameSpaces(SerializeToXml(opp));
			xml = xml.Replace("<Languages />", "");

			var overrideCountry = opp.Customer.Country;
			// In oldStyle mode the element holding the current country is cut from the hashed
			// text, and the written output is serialized with Country null before the value is put
			// back on the caller's object.
			if (oldStyle) {
				xml = xml.Replace("<Country>" + overrideCountry + "</Country>", "");
			}

			// With withSigning false, the existing Signature is written unchanged.
			if(withSigning) opp.Signature = CryptedHash(productId, xml);

			if (opp.GeneralInfo.DisplayName.StartsWith(Ps3Version10)) {
				// Sonderbehandlung für Ps3Version1.0
				opp.Customer = tmpCustomer;
			}

			if (oldStyle) {
				opp.Customer.Country = null;
			}
			// Second serialization, now carrying the new Signature and the restored customer; this
			// is what the caller receives.
			var resultXml = FixMsNameSpaces(SerializeToXml(opp));

			if (oldStyle) {
				opp.Customer.Country = overrideCountry;
			}

			return resultXml;
		}

		/// <summary>
		/// Liest eine OPP-Datei ein
		/// </summary>
		/// <param name="filePath">Datei</param>
		/// <returns>OPP Instanz</returns>
		public static Opp OppDeserializeFromFile(string filePath) {
            // Detects a byte-order mark and uses the default flags, so checkSigning is on.
            using (FileStream FS = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (StreamReader StreamReader = new StreamReader(FS, Encoding.UTF8, true))
                return OppDeserializeFromXml(StreamReader.ReadToEnd());
		}

		/// <summary>
		/// Liest eine Opp-Datei auf Basis des xml String ein
		/// </summary>
		/// <param name="xml">XML String</param>
		/// <returns>OPP Instanz</returns>
		public static Opp OppDeserializeFromXml(string xml, bool checkSigning = true, bool isOppEdit = false) {
			Opp opp = DeserializeFromXml(xml);

			// Items without Transes are skipped.
			if(opp.Objects != null) {
				foreach(Item item in opp.Objects) {
					if(item.Transes == null) continue;
					foreach(TransTypes tr in item.Transes) {
						tr.IsChecked = true;
					}
				}
			}
			if(opp.Catalogs != null) {
				foreach(Item item in opp.Catalogs) {
					if(item.Transes == null) continue;
					foreach(TransTypes tr in item.Transes) {
						tr.IsChecked = true;
					}
				}
			}

			var tmpSignature = opp.Signature;

			// Clears the in-memory Signature to match the empty value OppSerializeToXml hashes;
			// the value read from the file remains in tmpSignature.
			if (checkSigning) {
				opp.Signature = "";
			}

			#region Behandlung für altes Lizenzformat
			// For the old format, a missing or empty Packages or Languages list is rebuilt from
			// the Ids in PackagesNew or LanguagesNew, which must then be non-null. Example:
			// PackagesNew with Ids 3 and 7 gives Packages [3, 7].
			if(opp.Packages == null || opp.Packages.Count == 0) {
				opp.Packages = new List<int>();
				opp.Packages.AddRange(opp.PackagesNew.Select(item => item.Id));
			}
			if(opp.Languages == null || opp.Languages.Count == 0) {
				opp.Languages = new List<int>();
				opp.Languages.AddRange(opp.LanguagesNew.Select(item => item.Id));
			}
			#endregion
			{
			    var productId = opp.Customer.ProductId;
				Customer tmpCustomer = new Customer();
				// Mirrors the blank-customer swap in OppSerializeToXml before serializing.
				if(opp.GeneralInfo.DisplayName.StartsWith(Ps3Version10)) {
					// Sonderbehandlung für Ps3Version1.0
					tmpCustomer = opp.Customer;
					opp.Customer = new Customer();
				}

				String oppXml = SerializeToXml(opp);
				// A "??" country counts as unset. Once the real customer is back, it is replaced
				// by the current region's two-letter code, with DE written as D; a region such as
				// AT stays AT.
				bool emptyCountry = oppXml.Contains("<Country>??</Country>");
				oppXml = oppXml.Replace("<Country>??</Country>", "");
				oppXml = oppXml.Replace("<Languages />", "");

				if(opp.GeneralInfo.DisplayName.StartsWith(Ps3Version10)) {
					// Sonderbehandlung für Ps3Version1.0
					opp.Customer = tmpCustomer;
				}

				if(emptyCountry) {
					RegionInfo ri = RegionInfo.CurrentRegion;

					opp.Customer.Country = ri.TwoLetterISORegionName.Equals("DE") ? "D" : ri.TwoLetterISORegionName;
				}
			}

			// Sets the LHLang application name only when a display name is present.
			if (opp.GeneralInfo != null && !string.IsNullOrEmpty(opp.GeneralInfo.DisplayName) )
				CyroTix.MultiLang.LHLang.AppName = opp.GeneralInfo.DisplayName; 
			return opp;
		}
		#endregion

		#region ILicense
		public int[] AvailableObjects() {
			return (from x in Objects select x.Id).ToArray(); ;
		}
		public int[] AvailableCatalogs() {
			return (from x in Catalogs select x.Id).ToArray();
		}

		public MultiLang.LHLangs[] AvailableLangs() {
			return (from x in Languages select (MultiLang.LHLangs)x).ToArray();
		}
		public int[] AvailablePackages() {
			return Packages.ToArray();
		}
		public FeatureEnum[] AvailableFeatures() {
			return (from x in Features select x.Name).ToArray();
		}
		public string DisplayName { get { return GeneralInfo.DisplayName; } }
		public DateTime ExpiryDate { get { return GeneralInfo.ExpiryDate; } }
		/// <summary>
		/// Builds a new single-entry dictionary on each read, holding ExpiryDate under a fixed key.
		/// </summary>
		public IReadOnlyDictionary<string, DateTime> AllLicenseExpiryDates => new Dictionary<string, DateTime> {{"L&H.oppx", ExpiryDate}};

		/// <summary>
		/// Returns null for a non-Opp argument. Otherwise it works on a clone of this license and
		/// returns the clone unchanged when customer ids or demo flags differ, so licenses of
		/// different customers are not combined.
		/// </summary>
		public ILicense Merge(ILicense newLic) {
			Opp otherOpp = newLic as Opp;
			if(otherOpp == null) {
				return null;
			}
			Opp newOpp = Clone();
			if(newOpp.Customer.CustomerId != otherOpp.Customer.CustomerId) {
				return newOpp;
			}
			if(newOpp.GeneralInfo.DemoVersion != otherOpp.GeneralInfo.DemoVersion) {
				return newOpp;
			}
			if(!newOpp.GeneralInfo.ChangeSystemScripts && otherOpp.GeneralInfo.ChangeSystemScripts) {
				newOpp.GeneralInfo.ChangeSystemScripts = true;
			}
			// Catalogs and objects are joined by Id. New ids are added as clones; for ids already
			// present, only trans types with unknown Ids are appended, as the same instances. The
			// other side's matching item must have Transes set.
			if(otherOpp.Catalogs != null && otherOpp.Catalogs.Count > 0) {
				if(newOpp.Catalogs == null) {
					newOpp.Catalogs = new List<Item>();
				}
				foreach(Item item in otherOpp.Catalogs) {
					if(newOpp.Catalogs.All(c => c.Id != item.Id)) {
						newOpp.Catalogs.Add(item.Clone());
					} else {
						var catalog = newOpp.Catalogs.First(c => c.Id == item.Id);
						foreach(TransTypes transTypese in item.Transes) {
							if(catalog.Transes == null) {
								catalog.Transes = new List<TransTypes>();
							}
							if(catalog.Transes.All(t => t.Id != transTypese.Id)) {
								catalog.Transes.Add(transTypese);
							}
						}
					}
				}
			}
			if(otherOpp.Objects != null && otherOpp.Objects.Count > 0) {
				if(newOpp.Objects == null) {
					newOpp.Objects = new List<Item>();
				}
				foreach(Item item in otherOpp.Objects) {
					if (newOpp.Objects.All(c => c.Id != item.Id)) {
						newOpp.Objects.Add(item.Clone());
					} else {
						var obj = newOpp.Objects.First(c => c.Id == item.Id);
						foreach (TransTypes transTypese in item.Transes) {
							if(obj.Transes == null) {
								obj.Transes = new List<TransTypes>();
							}
							if(obj.Transes.All(t => t.Id != transTypese.Id)) {
								obj.Transes.Add(transTypese);
							}
						}
					}
				}
			}
			// Features are joined by Name, packages and languages by value; existing entries keep
			// their order and new ones follow.
			if(otherOpp.Features != null && otherOpp.Features.Count > 0) {
				if(newOpp.Features == null) {
					newOpp.Features = new List<Feature>();
				}
				foreach(Feature item in otherOpp.Features) {
					if(newOpp.Features.All(f => f.Name != item.Name)) {
						newOpp.Features.Add(item.Clone());
					}
				}
			}
			if(otherOpp.Packages != null && otherOpp.Packages.Count > 0) {
				if(newOpp.Packages == null) {
					newOpp.Packages = new List<int>();
				}
				foreach(int item in otherOpp.Packages) {
					if(newOpp.Packages.All(f => f != item)) {
						newOpp.Packages.Add(item);
					}
				}
			}
			if(otherOpp.Languages != null && otherOpp.Languages.Count > 0) {
				if(newOpp.Languages == null) {
					newOpp.Languages = new List<int>();
				}
				foreach(int item in otherOpp.Languages) {
					if(newOpp.Languages.All(f => f != item)) {
						newOpp.Languages.Add(item);
					}
				}
			}
			// With equal licensing models, each count takes the larger value. Otherwise a Contract
			// side wins: this license on Contract with 10 licenses and the other on another model
			// with 50 gives 10, and if neither is Contract the counts become 0.
			// NumberOfGenericLicenses is not set in that branch and keeps this license's value.
			if(otherOpp.GeneralInfo.LicenseModel == GeneralInfo.LicenseModel) {
				newOpp.GeneralInfo.NumberOfDashboardUsers = Math.Max(otherOpp.GeneralInfo.NumberOfDashboardUsers, GeneralInfo.NumberOfDashboardUsers);
				newOpp.GeneralInfo.NumberOfLicenses = Math.Max(otherOpp.GeneralInfo.NumberOfLicenses, GeneralInfo.NumberOfLicenses);
				newOpp.GeneralInfo.NumberOfWebLicenses = Math.Max(otherOpp.GeneralInfo.NumberOfWebLicenses, GeneralInfo.NumberOfWebLicenses);
				newOpp.GeneralInfo.NumberOfMobileLicenses = Math.Max(otherOpp.GeneralInfo.NumberOfMobileLicenses, GeneralInfo.NumberOfMobileLicenses);
				newOpp.GeneralInfo.NumberOfGenericLicenses = Math.Max(otherOpp.GeneralInfo.NumberOfGenericLicenses, GeneralInfo.NumberOfGenericLicenses);
			} else {
				// oppx für Verträge haben immer Vorrang
				newOpp.GeneralInfo.NumberOfDashboardUsers = otherOpp.GeneralInfo.LicenseModel == LicensingModel.Contract
					? otherOpp.GeneralInfo.NumberOfDashboardUsers 
					: GeneralInfo.LicenseModel == LicensingModel.Contract
						? GeneralInfo.NumberOfDashboardUsers
						: 0;
				newOpp.GeneralInfo.NumberOfLicenses = otherOpp.GeneralInfo.LicenseModel == LicensingModel.Contract
					? otherOpp.GeneralInfo.NumberOfLicenses
					: GeneralInfo.LicenseModel == LicensingModel.Contract
						? GeneralInfo.NumberOfLicenses
						: 0;
				newOpp.GeneralInfo.NumberOfWebLicenses = otherOpp.GeneralInfo.LicenseModel == LicensingModel.Contract
					? otherOpp.GeneralInfo.NumberOfWebLicenses
					: GeneralInfo.LicenseModel == LicensingModel.Contract
						? GeneralInfo.NumberOfWebLicenses
						: 0;
				newOpp.GeneralInfo.NumberOfMobileLicenses = otherOpp.GeneralInfo.LicenseModel == LicensingModel.Contract
					? otherOpp.GeneralInfo.NumberOfMobileLicenses
					: GeneralInfo.LicenseModel == LicensingModel.Contract
						? GeneralInfo.NumberOfMobileLicenses
						: 0;
			}
			return newOpp;
		}
		#endregion
	}
}
