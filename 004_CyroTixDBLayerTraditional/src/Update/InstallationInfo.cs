/*
 * Holds per-installation metadata (dates, version, currencies, languages, hashes, transaction
 * ids), stored as info.xml in a data directory through XmlSerializerCache. CreateOrDefault, Create
 * and CreateFromXml load it, and ToFile and Write save it. CheckInstall compares a loaded copy
 * with the running product version and with the update-step hash from UpdateResolver, rewriting
 * the file only when everything matches but the release differs. Verify keeps MainLanguage out of
 * Languages and runs after deserializing, on assigning Languages and after each serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

namespace CyroTix.DBLayer.Traditional.Update
{
    [XmlRoot]
    public sealed class InstallationInfo : IComparable<InstallationInfo>
    {
        /// <summary>
        /// DefaultValue marks the value XmlSerializer treats as default and leaves out of the
        /// output; the same holds for the other DefaultValue properties below.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime UpdateDate { get; set; }

        [DefaultValue(typeof(DateTime), "")]
        public DateTime LastBackupDate { get; set; }

        [DefaultValue(typeof(DateTime), "")]
        public DateTime CreationDate { get; set; }

        [DefaultValue(typeof(DateTime), "")]
        public DateTime LastActivationDate { get; set; }

        [DefaultValue(typeof(DateTime), "")]
        public DateTime LastChangeDate { get; set; }

        [DefaultValue(0.0)]
        public double LastBackupDuration { get; set; }

        /// <summary>
        /// Not serialized directly; FileVersion carries it as the Version element.
        /// </summary>
        [XmlIgnore]
        public LhVersion Version { get; set; }

        /// <summary>
        /// Returns null while Version is unset, so no Version element is written. Assigning parses
        /// the string into a new LhVersion.
        /// </summary>
        [XmlElement("Version")]
        public string FileVersion
        {
            get
            {
                return Version?.ToString(false);
            }
            set { Version = new LhVersion(value); }
        }

        [XmlElement]
        public LHCurrencies MainCurrency { get; set; } = LHCurrencies.Euro;

        /// <summary>
        /// Defaults used until a non-empty locale or language is assigned.
        /// </summary>
        private string _defaultLocale="de-DE";
        private string _mainLanguage= "de";

        [XmlElement]
        public string MainLanguage
        {
            get { return _mainLanguage; }
            // Null or empty values are ignored, so the previous language, initially "de", stays. A
            // non-empty value replaces only the language, not DefaultLocale.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                _mainLanguage = value;
                if (string.IsNullOrEmpty(_mainLanguage))
                {
                    _mainLanguage = "de";
                    _defaultLocale = "de-DE";
                }
            }
        }

        [XmlElement]
        public string DefaultLocale
        {
            get { return _defaultLocale; }
            // Null or empty values are ignored, keeping the previous locale.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                _defaultLocale = value;
            }
        }

        [DefaultValue(null)]
        public Guid? TransactionListener { get; set; }

        [DefaultValue(null)]
        public Guid? TransactionSender { get; set; }

        [DefaultValue(0)]
        public int TransactionListenerNumber { get; set; }

        [DefaultValue(0)]
        public int TransactionSenderNumber { get; set; }

        [XmlElement("Hash")]
        public string Hash { get; set; } = "";

        [XmlElement("SystemPackageHash")]
        public string SystemPackageHash { get; set; } = "";

        public string DefDbHash { get; set; } = "";

        public string LastUpgradeVersion { get; set; }

        public MultiLang.MultiLangString LastTranslation { get; set; }

        /// <summary>
        /// Never null: the setter swaps a null assignment for an empty list.
        /// </summary>
        private List<string> _languages = new List<string>();

        [DefaultValue((string)null)]
        public List<string> Languages
        {
            get { return _languages; }
            set
            {
                // After storing, Verify drops the main language. Assigning ["de","en"] while
                // MainLanguage is "de" leaves ["en"].
                _languages = value;
                if (value == null)
                {
                    _languages = new List<string>();
                }
                Verify();
            }
        }
      
        [XmlElement]
        [DefaultValue(new LHCurrencies[] { })]
        public LHCurrencies[] SideCurrencies { get; set; } = new LHCurrencies[0];

        /// <summary>
        /// List.Remove stops at the first match, so a list holding the main language twice keeps
        /// one copy.
        /// </summary>
        private void Verify()
        {
            if (Languages.Contains(MainLanguage))
            {
                Languages.Remove(MainLanguage);
            }
        }

        /// <summary>
        /// Compares other against this, the reverse of the usual order, so sorting with this
        /// comparer puts higher versions first; a null other throws.
        /// </summary>
        public int CompareTo(InstallationInfo other)
        {
            return other.Version.CompareTo(Version);
        }

        public string ToXmlString()
        {
            using (var ms = new MemoryStream())
            {
                XmlSerializerCache.Serialize(ms, this);
                // Runs after serializing, so it changes Languages for later use, not the XML
                // already in the stream.
                Verify();
                // Convert to string
                var arr = ms.GetBuffer();
                // GetBuffer returns the whole internal buffer, which can be longer than the data,
                // so only ms.Length bytes are decoded.
                var str = new string(System.Text.Encoding.UTF8.GetChars(arr, 0, (int)ms.Length));
                ms.Close();
                return str;
            }
        }

        public void ToFile(string dataPath)
        {
            try
            {
                // Errors such as an unwritable directory are logged and swallowed, so callers get
                // no failure signal. Unlike Write, the text skips FixMsNameSpaces.
                File.WriteAllText(System.IO.Path.Combine(dataPath, "info.xml"), ToXmlString());
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to write info.xml", LogCategories.Info);
            }
        }

        public static InstallationInfo CreateOrDefault(string dataPath)
        {
            // A null or empty path or an absent info.xml yields a new default instance; otherwise
            // the file is loaded through Create.
            if (string.IsNullOrEmpty(dataPath))
            {
                return new InstallationInfo();
            }
            var filepath = System.IO.Path.Combine(dataPath, "info.xml");
            // This check uses File.Exists directly, while Create checks and reads again through
            // IFileOperationApi.
            if (!File.Exists(filepath))
            {
                return new InstallationInfo();
            }
            return Create(dataPath);
        }

        public static InstallationInfo Create(string dataPath)
        {
            var filepath = System.IO.Path.Combine(dataPath, "info.xml");
            // Existence check and read go through the IFileOperationApi from CallableFactory; an
            // absent file gives null rather than an exception.
            var fileOperationApi = CallableFactory.Call<IFileOperationApi>();
            return !fileOperationApi.FileExists(filepath) ? null : CreateFromXml(fileOperationApi.FileReadAllLines(filepath));
        }

        public static InstallationInfo CreateFromXml(string content)
        {
            // Verify runs on the result so a file listing the main language in Languages loads
            // without it; a null result passes through.
            var x = XmlSerializerCache.Deserialize<InstallationInfo>(content);
            x?.Verify();
            return x;
        }

        /// <summary>
        /// Throws or returns silently on a higher store version, a lower store version or a hash
        /// mismatch; only when all match is the file rewritten, and only if the release differs. A
        /// missing info.xml is treated like a lower store version.
        /// </summary>
        public static void CheckInstall(string dataPath, bool throwException)
        {
            // A null result means info.xml is absent, reported with the same message as a lower
            // stored version.
            var info = Create(dataPath);
            if (info == null)
            {
                if (throwException)
                {
                    throw new InstallIdUpdateException("5856#Ihre Datenwelt hat eine niedrigere Version als ihr lanronoServer bitte führen Sie das Update im DataManagement aus.");
                }
                return;
            }

            // Version of the running server, compared both ways with the stored Version.
            var version = new LhVersion(Util.GetProductVersion());

            if (Util.IsVersionHigher(info.Version, version))
            {
                if (throwException)
                {
                    throw new InstallIdUpdateException("5855#Ihre Datenwelt hat eine höhere Version als der lanronoServer bitte updaten Sie den lanronoServer.");
                }
                else
                {
                    return;
                }
            }
            if (Util.IsVersionHigher(version, info.Version))
            {
                if (throwException)
                {
                    throw new InstallIdUpdateException("5856#Ihre Datenwelt hat eine niedrigere Version als ihr lanronoServer bitte führen Sie das Update im DataManagement aus.");
                }
                else
                {
                    return;
                }
            }
            // Hash over the Guids of every attributed update step found by UpdateResolver; a
            // stored hash from a different set of steps counts as an outdated data store.
            var hash = UpdateResolver.Resolve(SecurityToken.InstallIdFromThread()).Hash;
            if (hash != info.Hash)
            {
                if (throwException)
                {
                    throw new InstallIdUpdateException("5856#Ihre Datenwelt hat eine niedrigere Version als ihr lanronoServer bitte führen Sie das Update im DataManagement aus.");
                }
                else
                {
                    return;
                }
            }
            // Version and hash match here. The file is rewritten only when IsEqualRelease reports
            // a different release, storing the product version through Write, which also stamps
            // LastChangeDate.
            if (Util.IsEqualRelease(info.Version, version)) { return;}
            info.Version = version;
            info.Write(dataPath);
        }

        public void Write(string dataPath)
        {
            // Stamped before serializing, so the written file carries the time of this write.
            LastChangeDate = DateTime.Now;
            using (var ms = new MemoryStream())
            {
                XmlSerializerCache.Serialize(ms, this);
                Verify();
                // Convert to string
                var arr = ms.GetBuffer();
                var str = new string(System.Text.Encoding.UTF8.GetChars(arr, 0, (int)ms.Length));
                // Unlike ToFile, write errors propagate. The text passes through FixMsNameSpaces
                // and is saved as UTF-8.
                System.IO.File.WriteAllText(System.IO.Path.Combine(dataPath, "info.xml"), XmlSerializationUtils.FixMsNameSpaces(str), Encoding.UTF8);
                ms.Close();
            }
        }
    }
}
