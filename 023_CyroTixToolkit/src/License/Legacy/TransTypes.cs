/*
 * Describes one transaction type with its Id, limit and workstation counts, stored as XML
 * attributes of a Trans element. UI state such as the check flag, names, flags and a tag is kept
 * out of the XML by XmlIgnore. IsChecked raises PropertyChanged for data binding. Instances sort
 * by Id in descending order, and Clone makes a copy for editing.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.License.Legacy
{
    [LanronoSerializable()]
    [XmlType("Trans")]
    public class TransTypes : INotifyPropertyChanged, IComparable
    {
        [XmlAttribute]
        public int Id { get; set; }

        /// <summary>
        /// With DefaultValue(0), XmlSerializer leaves the attribute out when the value is 0, and a
        /// missing attribute reads back as 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Maximum { get; set; }

        [XmlAttribute("Name")]
        public string OppName { get; set; }

        /// <summary>
        /// Anzahl der Rechner, die die ClientSoftware anstatt des MainClients haben müssen, 
        /// um speziell diesen Transaktions-Typen zu führen.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int CountViewWorkstations { get; set; }

        /// <summary>
        /// Anzahl der Rechner, die den MainClient haben müssen, um den speziellen Transaktionstyp zu führen
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int CountMainWorkstations { get; set; }

        /// <summary>
        /// Backing field for IsChecked; its setter raises PropertyChanged even when the value does
        /// not change.
        /// </summary>
        private bool _isChecked;
        [XmlIgnore]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        [XmlIgnore]
        public string GermanName { get; set; }

        [XmlIgnore]
        public bool IsStandard { get; set; }
        [XmlIgnore]
        public bool IsSystem { get; set; }

        /// <summary>
        /// The field: target puts LanronoNonSerialized on the compiler-generated delegate field, so
        /// subscribers are not serialized with the object.
        /// </summary>
        [field: LanronoNonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        [XmlIgnore]
        public object Tag { get; set; }

        #region IComparable implementation

        /// <summary>
        /// Sorts higher Ids first: with this.Id 3 and other Id 5 it returns 1, so this item comes
        /// after the item with Id 5. Null or non-TransTypes arguments return -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            TransTypes casted = obj as TransTypes;
            if (casted == null)
                return -1;
            if (casted.Id != this.Id)
            {
                if (casted.Id > this.Id)
                    return 1;
                else return -1;
            }
            return 0;
        }

        #endregion
        
        /// <summary>
        /// The copy is shallow for Tag, which refers to the same object. Setting IsChecked in the
        /// initializer raises PropertyChanged on the new instance, which has no subscribers yet.
        /// </summary>
        public TransTypes Clone()
        {
            return new TransTypes()
            {
				GermanName = this.GermanName,
                Id = this.Id,
                IsChecked = this.IsChecked,
                IsStandard = this.IsStandard,
                Maximum = this.Maximum,
				OppName = this.OppName,
                Tag = this.Tag,
                CountMainWorkstations = this.CountMainWorkstations,
                CountViewWorkstations = this.CountViewWorkstations,
            };
        }
    }
}
