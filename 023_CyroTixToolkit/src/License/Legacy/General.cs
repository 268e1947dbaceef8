/*
 * Holds the general license settings of an Opp and exposes them to XML serialization and to change
 * listeners. Enum settings are kept as typed properties marked XmlIgnore. Their string twins,
 * DbType2Xml and ProgVersion, carry the OppAttributes keys into and out of XML through
 * Enum2AttribHelper. ShouldSerialize methods drop zero counts and the NamedUser model from the
 * output. Most setters raise PropertyChanged, some before and some after storing the value, so a
 * handler that reads the property may still see the old one.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using CyroTix.Framework;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.License.Legacy
{
    [LanronoSerializable]
    public class General : INotifyPropertyChanged
    {
        private DbTypes _dataBase;
        private int _numberofDashboardUsers;
        private string _programRestriction;

        [XmlIgnore]
        private bool _demoVersion;

        private DateTime _expityDate;
        private int _numberofLicenses;
        private int _numberOfTransTypes;
        private bool _changeSystemScripts;
        private int _numberOfObjectTypes;
        private int _numberofWebLicenses;
        private int _numberOfMobileLicenses;
        private int _numberOfGenericLicenses;
        private int _numberOfReservedForFatClient;
        private LicensingModel _licensingModel;

        public General()
        {
        }

        /// <summary>
        /// With init true, this gives the demo set: the demo flag, client ability, 30 object types,
        /// 15 trans types and NumberOfObjects 0, which serializes as "Unlimited". With init false,
        /// it gives a non-demo set with 25 objects and no object or trans types.
        /// </summary>
        public General(bool init)
        {
            ExpiryDate = new DateTime(2019, 12, 31);
            DisplayName = "lanrono";
            ProgramVersion = ProgramVersions.Vers1000;
            NumberOfLicenses = 1;
            NumberOfWebLicenses = 1;
            DataBase = DbTypes.MsSql;
            NumberOfDashboardUsers = 0;
            ChangeSystemScripts = false;
            if (init)
            {
                DemoVersion = true;
                NumberOfObjects = 0;
                ClientAbility = true;
                NumberOfObjectTypes = 30;
                NumberOfTransTypes = 15;
            }
            else
            {
                DemoVersion = false;
                NumberOfObjects = 25;
                ClientAbility = false;
                NumberOfObjectTypes = 0;
                NumberOfTransTypes = 0;
            }
        }

        [XmlElement]
        public bool DemoVersion
        {
            get { return _demoVersion; }
            set
            {
                OnPropertyChanged("DemoVersion");
                _demoVersion = value;
            }
        }

        [XmlElement("DisplayName")]
        public string DisplayName
        {
            get;
            set;
        }

        [XmlElement]
        public DateTime ExpiryDate
        {
            get { return _expityDate; }
            set
            {
                OnPropertyChanged("ExpiryDate");
                _expityDate = value;
            }
        }

        [XmlIgnore]
        public DbTypes DataBase
        {
            get { return _dataBase; }
            set
            {
                OnPropertyChanged("DataBase");
                _dataBase = value;
            }
        }

        /// <summary>
        /// This is the XML form of DataBase. It is written as the enum's first OppAttributes key
        /// and read back through GetOppEnum, which also tries the second key; text that matches no
        /// key makes the DbTypes cast throw.
        /// </summary>
        [XmlElement("DataBase")]
        public string DbType2Xml
        {
            get { return ((string)Enum2AttribHelper.Convert(DataBase)); }
            set
            {
                OnPropertyChanged("DbType2Xml");
                DataBase = (DbTypes)Enum2AttribHelper.GetOppEnum(value, typeof(DbTypes), 0);
            }
        }

        [XmlElement]
        public string ProgramRestriction
        {
            get { return _programRestriction; }
            set
            {
                OnPropertyChanged("ProgramRestriction");
                _programRestriction = value;
            }
        }

        [XmlIgnore]
        public ProgramVersions ProgramVersion { get; set; }

        /// <summary>
        /// Uses the same key mapping as DbType2Xml, for ProgramVersion. Its setter raises a change
        /// for ProgramVersion, the typed property, rather than for ProgVersion.
        /// </summary>
        [XmlElement("ProgramVersion")]
        public string ProgVersion
        {
            get { return (string)Enum2AttribHelper.Convert(ProgramVersion); }
            set
            {
                OnPropertyChanged("ProgramVersion");
                ProgramVersion = (ProgramVersions)Enum2AttribHelper.GetOppEnum(value, typeof(ProgramVersions), 0);
            }
        }

        [XmlIgnore]
        public int NumberOfObjects { get; set; }

        /// <summary>
        /// Zero or negative object counts are written as "Unlimited", and reading any non-numeric
        /// text, that word included, stores 0. So 0 round-trips, but -5 comes back as 0.
        /// </summary>
        [XmlElement("NumberOfObjects")]
        public string NumberOfObj
        {
            get
            {
                if (NumberOfObjects > 0)
                {
                    return NumberOfObjects.ToString();
                }
                return "Unlimited";
            }
            set
            {
                int num;
                NumberOfObjects = int.TryParse(value, out num) ? num : 0;
            }
        }

        public LicensingModel LicenseModel
        {
            get { return _licensingModel; }
            set
            {
                _licensingModel = value;
                OnPropertyChanged("LicenseModel");
            }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerialize{Property} to decide whether to write a property; the
        /// NamedUser model is left out of the XML.
        /// </summary>
        public bool ShouldSerializeLicenseModel()
        {
            if (_licensingModel == LicensingModel.NamedUser)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Negative values are clamped to 0. Lowering this count does not re-clamp
        /// ReservedForFatClient.
        /// </summary>
        public int NumberOfGenericLicenses
        {
            get { return _numberOfGenericLicenses; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                _numberOfGenericLicenses = value;
                OnPropertyChanged("NumberOfGenericLicenses");
            }
        }

        public bool ShouldSerializeNumberOfGenericLicenses()
        {
            if (_numberOfGenericLicenses == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The value is kept between 0 and NumberOfGenericLicenses as it stands at the time of the
        /// set: with 5 generic licenses, setting 8 stores 5. Set NumberOfGenericLicenses first, or
        /// the reserved count is clamped against the old total, which is 0 on a new instance.
        /// </summary>
        public int ReservedForFatClient
        {
            get { return _numberOfReservedForFatClient; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                _numberOfReservedForFatClient = (value > NumberOfGenericLicenses ? NumberOfGenericLicenses : value);
                OnPropertyChanged("ReservedForFatClient");
            }
        }

        public bool ShouldSerializeReservedForFatClient()
        {
            if (ReservedForFatClient == 0)
            {
                return false;
            }
            return true;
        }

        [XmlElement]
        public int NumberOfLicenses
        {
            get { return _numberofLicenses; }
            set
            {
                _numberofLicenses = value;
                OnPropertyChanged("NumberOfLicenses");
            }
        }

        [XmlElement]
        public int NumberOfWebLicenses
        {
            get { return _numberofWebLicenses; }
            set
            {
                _numberofWebLicenses = value;
                OnPropertyChanged("NumberOfWebLicenses");
            }
        }

        [XmlElement]
        public int NumberOfMobileLicenses
        {
            get { return _numberOfMobileLicenses; }
            set
            {
                _numberOfMobileLicenses = value;
                OnPropertyChanged("NumberOfMobileLicenses");
            }
        }

        public bool ShouldSerializeNumberOfMobileLicenses()
        {
            if (NumberOfMobileLicenses == 0)
            {
                return false;
            }
            return true;
        }

        [XmlElement]
        public bool ClientAbility { get; set; }

        [XmlElement]
        public int NumberOfDashboardUsers
        {
            get { return _numberofDashboardUsers; }
            set
            {
                _numberofDashboardUsers = value;
                OnPropertyChanged("NumberOfDashboardUsers");
            }
        }

        [XmlElement]
        public int NumberOfObjectTypes
        {
            get { return _numberOfObjectTypes; }
            set
            {
                _numberOfObjectTypes = value;
                OnPropertyChanged("NumberOfObjectTypes");
            }
        }

        [XmlElement]
        public int NumberOfTransTypes
        {
            get { return _numberOfTransTypes; }
            set
            {
                OnPropertyChanged("NumberOfTransTypes");
                _numberOfTransTypes = value;
            }
        }

        [XmlElement]
        public bool ChangeSystemScripts
        {
            get { return _changeSystemScripts; }
            set
            {
                OnPropertyChanged("ChangeSystemScripts");
                _changeSystemScripts = value;
            }
        }

        /// <summary>
        /// The field: target puts LanronoNonSerialized on the event's backing delegate field rather
        /// than on the event.
        /// </summary>
        [field: LanronoNonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Copies the listed settings into a new instance through its setters. DataBase is then
        /// re-mapped through its XML twin, while ProgVersion is followed by a direct ProgramVersion
        /// assignment. NumberOfObjects is assigned after NumberOfObj so the exact value survives:
        /// -3 becomes "Unlimited", then 0, then -3 again. LicenseModel and the generic, fat-client
        /// and mobile counts are not copied and keep their defaults.
        /// </summary>
        public General Clone()
        {
            return new General
            {
                ChangeSystemScripts = ChangeSystemScripts,
                ClientAbility = ClientAbility,
                DataBase = DataBase,
                DbType2Xml = DbType2Xml,
                DemoVersion = DemoVersion,
                DisplayName = DisplayName,
                ExpiryDate = ExpiryDate,
                NumberOfDashboardUsers = NumberOfDashboardUsers,
                NumberOfLicenses = NumberOfLicenses,
                NumberOfObj = NumberOfObj,
                NumberOfObjectTypes = NumberOfObjectTypes,
                NumberOfObjects = NumberOfObjects,
                NumberOfTransTypes = NumberOfTransTypes,
                NumberOfWebLicenses = NumberOfWebLicenses,
                ProgVersion = ProgVersion,
                ProgramRestriction = ProgramRestriction,
                ProgramVersion = ProgramVersion
            };
        }
    }
}
