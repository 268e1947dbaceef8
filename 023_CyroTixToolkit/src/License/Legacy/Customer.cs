/*
 * Holds one customer's licence details as seven string properties plus a DongleVerified flag, and
 * raises PropertyChanged whenever any property is set. The seven strings are written as XML
 * elements, while DongleVerified is left out of XML. Constructors give a customer with null, empty
 * or fixed sample values, and Clone makes a new customer from the string properties.
 */
using CyroTix.Framework.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CyroTix.Toolkit.License.Legacy
{
    [LanronoSerializable]
    public class Customer : INotifyPropertyChanged
    {
        private string _name;
        private string _customerId;
        private string _productId;
        private string _adress;
        private string _zipCode;
        private string _city;
        private string _country;
        private bool _dongleVerified;

        /// <summary>
        /// The field: target applies the attribute to the compiler-generated delegate field that
        /// holds the event's subscribers, not to the event itself.
        /// </summary>
        [field: LanronoNonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers this returns without doing anything; otherwise it passes the given
        /// property name to every handler.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; this one leaves every string
        /// field null and DongleVerified false.
        /// </summary>
        public Customer()
        {
        }

        /// <summary>
        /// True fills in fixed sample values and false sets every string to empty, so neither path
        /// leaves a string null. Each assignment goes through its setter and raises
        /// PropertyChanged, but a new object has no subscribers yet.
        /// </summary>
        public Customer(bool init)
        {
            if (init)
            {
                Name = "Vorführversion";
                CustomerId = "313";
                ProductId = "313";
                Address = "Beispiel Software GmbH";
                ZipCode = "12345";
                City = "Musterstadt";
                Country = "D";
            }
            else
            {
                Name = "";
                CustomerId = "";
                ProductId = "";
                Address = "";
                ZipCode = "";
                City = "";
                Country = "";
            }
        }

        [XmlElement]
        public string Name
        {
            get => _name;
            // The setter raises the event even when the new value equals the current one; every
            // other setter follows the same pattern.
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [XmlElement]
        public string CustomerId
        {
            get => _customerId;
            set
            {
                _customerId = value;
                OnPropertyChanged("CustomerId");
            }
        }

        [XmlElement]
        public string ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        [XmlElement]
        public string Address
        {
            get => _adress;
            set
            {
                _adress = value;
                OnPropertyChanged("Address");
            }
        }

        [XmlElement]
        public string ZipCode
        {
            get => _zipCode;
            set
            {
                _zipCode = value;
                OnPropertyChanged("ZipCode");
            }
        }

        [XmlElement]
        public string City
        {
            get => _city;
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        [XmlElement]
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// XmlIgnore keeps this flag out of XML, so after XML deserialization it is false until it
        /// is set again.
        /// </summary>
        [XmlIgnore]
        public bool DongleVerified
        {
            get => _dongleVerified;
            set
            {
                _dongleVerified = value;
                OnPropertyChanged("DongleVerified");
            }
        }

        /// <summary>
        /// DongleVerified is not copied, so the clone always starts with it false; handlers
        /// subscribed to this object are not carried over either.
        /// </summary>
        public Customer Clone()
        {
            return new Customer()
            {
                Address = Address,
                City = City,
                CustomerId = CustomerId,
                Name = Name,
                ProductId = ProductId,
                ZipCode = ZipCode,
                Country = Country
            };
        }
    }
}
