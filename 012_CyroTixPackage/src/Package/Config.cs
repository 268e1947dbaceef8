using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;

namespace CyroTix.Package.Package
{
    /// <summary>
    /// Package metadata serialised to the package's XML config file.
    /// </summary>
    [Serializable]
    public class Config
    {
        private string _customerId;

        /// <summary>
        /// Defaults to the server's major.minor with ".0.0" appended, for example 7.3.0.0. The
        /// server is called through IAdminApi on every construction, including deserialisation.
        /// </summary>
        public string Version { get; set; } = CallableFactory.Call<IAdminApi>().GetServerVersion().Major + "." + CallableFactory.Call<IAdminApi>().GetServerVersion().Minor + ".0.0";

        public Config()
        {
            // Constructor defaults; a package starts as Untested with empty multilingual texts.
            // DataExportTables, the Guid lists and Dependencies stay null.
            Author = "Sample Vendor Ltd";
            CreationDate = DateTime.Now;
            DeltaDefViewDraft = new List<DeltaDefViewDraft>();
            PackageState = PackageStates.Untested;
            Summary = new MultiLangString();
            Description = new MultiLangString();
            Name = new MultiLangString();
            DefaultFolder = new MultiLangString();
            Usage = new MultiLangString();
        }

        [XmlAttribute]
        public int Id { get; set; }

        public MultiLangString Name { get; set; }
        
        public MultiLangString Summary { get; set; }
        
        public MultiLangString Description { get; set; }

        public string Author { get; set; }

        public int GlobalVersion { get; set; }

        public string ServerVersion { get; set; }

        public string BrickVersion { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastSaveDate { get; set; }

        public MultiLangString DefaultFolder { get; set; }

        public MultiLangString Usage { get; set; }

        public Dependencies Dependencies { get; set; }

        public Dependencies Optionals { get; set; }

        /// <summary>
        /// A package containing <see cref="DeltaDefViewDraft"/>.
        /// </summary>
        /// <remarks>
        /// The <see cref="DeltaDefViewDraft"/> will keep the changes from a
        /// <see cref="View"/>.
        /// </remarks>
        public List<DeltaDefViewDraft> DeltaDefViewDraft { get; set; }

        public List<ObjCatTable> DataExportTables { get; set; }

        public List<Guid> SelectionIds { get; set; }

        public List<Guid> ExportComponentsIds { get; set; }

        public List<Guid> DashboardIds { get; set; }

        public List<Guid> ImportSchemasIds { get; set; }

        public List<Guid> ImportSettingsIds { get; set; }

        public List<Guid> ImportOptionsIds { get; set; }

        public MultiLangString LastTranslation { get; set; }

        [XmlIgnore]
        public string Path { get; set; }

        /// <summary>
        /// True when Id is in the system or customer package lists of the license helper; it is not
        /// stored in the XML.
        /// </summary>
        [XmlIgnore]
        public bool IsSystem
        {
            get
            {
                return LicenseHelper.SystemPackages.Any(x => x == Id) ||
                    LicenseHelper.CustomerPackages.Any(x => x == Id);
            }
        }

        /// <summary>
        /// Gets or sets the CustomerId.
        /// To prevent generating data in the XML Config file e.g. "CustomerId" : ""
        /// in the Packages Json file, the property will be serialized if it is a
        /// non-empty string. In the UI -sometimes- the value is empty "", we
        /// are interested in the value is null or non-empty e.g. "Id".
        /// </summary>
        [DefaultValue(null)]
        public string CustomerId
        {
            get { return _customerId; }
            // An empty string is stored as null so that, together with DefaultValue(null), the
            // element is left out when serialising.
            set { _customerId = string.IsNullOrEmpty(value) ? null : value; }
        }

        [XmlAttribute("Status")]
        public PackageStates PackageState { get; set; }

        public string Signature { get; set; }

        public List<WebServiceConfig> WebServiceConfigs { get; set; }

        /// <summary>
        /// Deserialises the XML config by file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        public static Config FromXmlFile(string fileName)
        {
            // Path is taken from the file name and is never read from the XML.
            var config = XmlSerializerCache.DeserializeFromFile<Config>(fileName, null);
            if (config != null)
                config.Path = fileName;
            return config;
        }
    }
}
