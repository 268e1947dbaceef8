using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License.Legacy;

namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// Base of the signed (json) licenses: what the license grants, read by <see cref="LicenseAdapterJsonSerializer"/>.
    /// A license whose signature is not valid grants nothing: only its customer and meta information are kept.
    /// </summary>
    public abstract class LicenseAdapter : ILicense
    {
        private HashSet<FeatureEnum> _features = new HashSet<FeatureEnum>();
        private Dictionary<int, HashSet<int>> _objAndChildTables = new Dictionary<int, HashSet<int>>();
        private Dictionary<int, HashSet<int>> _catAndChildTables = new Dictionary<int, HashSet<int>>();
        private HashSet<int> _packages = new HashSet<int>();
        private HashSet<LHLangs> _languages = new HashSet<LHLangs>();
        private Dictionary<int, int> _tableRecordCountConstraints = new Dictionary<int, int>();
        private Dictionary<string, DateTime> _expiryDates = new Dictionary<string, DateTime>();

        /// <summary>
        /// The licensee.
        /// </summary>
        public Customer Customer { get; private set; }

        /// <summary>
        /// Validity, creation and branding of the license.
        /// </summary>
        public MetaInformation Meta { get; private set; }

        /// <summary>
        /// Whether all signatures of the license were valid.
        /// </summary>
        public bool SignatureValid { get; private set; }

        /// <summary>
        /// Licensed features.
        /// </summary>
        public ICollection<FeatureEnum> Features => _features;

        /// <summary>
        /// Licensed object tables with their licensed child (trans) tables.
        /// </summary>
        public IReadOnlyDictionary<int, HashSet<int>> ObjAndChildTables => _objAndChildTables;

        /// <summary>
        /// Licensed catalog tables with their licensed child (trans) tables.
        /// </summary>
        public IReadOnlyDictionary<int, HashSet<int>> CatAndChildTables => _catAndChildTables;

        /// <summary>
        /// All licensed child (trans) tables of objects and catalogs.
        /// </summary>
        public ICollection<int> AllTranses => new HashSet<int>(_objAndChildTables.Values.Concat(_catAndChildTables.Values).SelectMany(t => t));

        /// <summary>
        /// Licensed packages.
        /// </summary>
        public ICollection<int> Packages => _packages;

        /// <summary>
        /// Licensed languages (besides German and English).
        /// </summary>
        public ICollection<LHLangs> Languages => _languages;

        /// <summary>
        /// Highest number of records per table, for the limited tables.
        /// </summary>
        public IReadOnlyDictionary<int, int> TableRecordCountConstraints => _tableRecordCountConstraints;

        /// <summary>
        /// Licensed desktop (windows) clients.
        /// </summary>
        public int WindowsClientCount { get; private set; }

        /// <summary>
        /// Licensed web clients.
        /// </summary>
        public int WebClientCount { get; private set; }

        /// <summary>
        /// Licensed mobile clients.
        /// </summary>
        public int MobileClientCount { get; private set; }

        /// <inheritdoc />
        public string DisplayName => string.IsNullOrEmpty(Meta?.Branding) ? Customer?.Name : Meta.Branding;

        /// <inheritdoc />
        public DateTime ExpiryDate => Meta?.ValidUntil ?? DateTime.MinValue;

        /// <inheritdoc />
        public IReadOnlyDictionary<string, DateTime> AllLicenseExpiryDates => _expiryDates;

        /// <summary>
        /// Whether the signatures are valid and the license has not expired.
        /// </summary>
        public bool IsValid => SignatureValid && ExpiryDate >= DateTime.UtcNow.Date;

        /// <summary>
        /// Fills the license with what was read. Without valid signature nothing is granted.
        /// </summary>
        public void Fill(Customer customer, MetaInformation meta, FeatureEnum[] features, Dictionary<int, HashSet<int>> objTables,
            Dictionary<int, HashSet<int>> catTables, int[] packages, int windowsClientCount, int webClientCount, int mobileClientCount,
            LHLangs[] languages, Dictionary<int, int> recordCountConstraints, bool signatureValid)
        {
            Customer = customer;
            Meta = meta;
            SignatureValid = signatureValid;
            _expiryDates = new Dictionary<string, DateTime> { { GetType().Name, ExpiryDate } };
            if (!signatureValid)
                return;

            _features = new HashSet<FeatureEnum>(features ?? new FeatureEnum[0]);
            _objAndChildTables = LicenseHelper.MergeTableStructure(objTables ?? new Dictionary<int, HashSet<int>>(), new Dictionary<int, HashSet<int>>());
            _catAndChildTables = LicenseHelper.MergeTableStructure(catTables ?? new Dictionary<int, HashSet<int>>(), new Dictionary<int, HashSet<int>>());
            _packages = new HashSet<int>(packages ?? new int[0]);
            _languages = new HashSet<LHLangs>(languages ?? new LHLangs[0]);
            _tableRecordCountConstraints = new Dictionary<int, int>(recordCountConstraints ?? new Dictionary<int, int>());
            WindowsClientCount = windowsClientCount;
            WebClientCount = webClientCount;
            MobileClientCount = mobileClientCount;
        }

        /// <inheritdoc />
        public abstract ILicense Merge(ILicense otherLicense);

        /// <summary>
        /// Merges a further license of the same kind: grants and client counts add up, the later expiry counts.
        /// A license without valid signature adds nothing; one of another kind cannot be merged (null).
        /// </summary>
        protected ILicense InnerMerge<T>(ILicense otherLicense) where T : LicenseAdapter, new()
        {
            var other = otherLicense as T;
            if (other == null)
                return null;
            if (!other.SignatureValid)
                return this;
            if (!SignatureValid)
                return other;

            var merged = new T
            {
                Customer = Customer,
                Meta = other.ExpiryDate > ExpiryDate ? other.Meta : Meta,
                SignatureValid = true,
                _features = new HashSet<FeatureEnum>(_features.Concat(other._features)),
                _objAndChildTables = LicenseHelper.MergeTableStructure(_objAndChildTables, other._objAndChildTables),
                _catAndChildTables = LicenseHelper.MergeTableStructure(_catAndChildTables, other._catAndChildTables),
                _packages = new HashSet<int>(_packages.Concat(other._packages)),
                _languages = new HashSet<LHLangs>(_languages.Concat(other._languages)),
                _tableRecordCountConstraints = LicenseHelper.MergeTableRecordConstraint(_tableRecordCountConstraints, other._tableRecordCountConstraints),
                WindowsClientCount = WindowsClientCount + other.WindowsClientCount,
                WebClientCount = WebClientCount + other.WebClientCount,
                MobileClientCount = MobileClientCount + other.MobileClientCount,
            };
            merged._expiryDates = new Dictionary<string, DateTime>();
            foreach (var pair in _expiryDates.Concat(other._expiryDates))
            {
                var key = pair.Key;
                for (var i = 2; merged._expiryDates.ContainsKey(key); i++)
                    key = pair.Key + " " + i;
                merged._expiryDates[key] = pair.Value;
            }

            return merged;
        }
    }
}
