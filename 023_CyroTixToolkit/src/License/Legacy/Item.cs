/*
 * Represents one selectable entry with its trans types, XML attributes for id, maximum and
 * workstation counts, and UI flags that are not serialized. The Transes setter subscribes to each
 * trans type's PropertyChanged. When a trans type's IsChecked changes, the item checks itself and
 * recomputes AllTransesString as the checked ids in parentheses. Items sort by Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.License.Legacy
{
    [XmlType(TypeName = "Item")]
    [LanronoSerializable]
    public class Item : INotifyPropertyChanged, IComparable
    {
        private bool _isSystem;
        private bool _isEnabled;
        private bool _isChecked;
        private volatile List<TransTypes> _transes;
        private string _allTransString;

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int Maximum { get; set; }

        [XmlAttribute("Name")]
        public string OppName { get; set; }

        [XmlAttribute("Views")]
        [DefaultValue(0)]
        public int CountViewWorkstations { get; set; }

        [DefaultValue(0)]
        [XmlAttribute("Mains")]
        public int CountMainWorkstations { get; set; }

        public List<TransTypes> Transes
        {
            // The getter creates an empty list on first read, so callers never see null. Entries
            // added through Add, as the Opp merge does, bypass the setter and get no change
            // handler.
            get { return _transes ?? (_transes = new List<TransTypes>()); }
            set
            {
                _transes = value;
                if (value == null)
                {
                    return;
                }
                // Every entry is hooked, but the summary is rebuilt only when at least one entry
                // is checked; with none checked, AllTransesString keeps its previous value. Each
                // rebuild walks the whole list, so checked ids 3 and 7 give "(3,7)" whichever
                // entry triggered it.
                foreach (var trans in value)
                {
                    trans.PropertyChanged += TransTypePropertyChanged;
                    if (!trans.IsChecked)
                    {
                        continue;
                    }

                    _allTransString = "(";
                    foreach (var transTypese in _transes.Where(transTypese => transTypese.IsChecked))
                    {
                        _allTransString += transTypese.Id + ",";
                    }
                    if (string.IsNullOrEmpty(_allTransString))
                    {
                        return;
                    }
                    _allTransString = _allTransString.Substring(0, _allTransString.Length - 1) + ")";
                    AllTransesString = _allTransString;
                }
            }
        }

        public Item()
        {
            IsEnabled = true;
        }

        [XmlIgnore]
        public object Tag { get; set; }

        [XmlIgnore]
        public string Name { get; set; }

        [XmlIgnore]
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        [XmlIgnore]
        public bool SetStandardValues { get; set; }

        [XmlIgnore]
        public bool IsSystem
        {
            get { return _isSystem; }
            set
            {
                _isSystem = value;
                OnPropertyChanged("IsSystem");
            }
        }

        [XmlIgnore]
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private void TransTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsChecked")
            {
                return;
            }

            // An empty list leaves both the item's check state and the summary untouched.
            if (Transes.Count == 0)
            {
                return;
            }

            var transTypes = sender as TransTypes;
            if (transTypes != null)
            {
                // Checking a trans type checks the item, but unchecking the last one does not
                // uncheck it.
                if (transTypes.IsChecked && !IsChecked)
                {
                    IsChecked = true;
                }
            }

            _allTransString = "(";
            foreach (var transTypese in _transes.Where(transTypese => transTypese.IsChecked))
            {
                _allTransString += transTypese.Id + ",";
            }
            if (string.IsNullOrEmpty(_allTransString))
            {
                return;
            }
            // Cutting the last character removes the trailing comma. With no checked entry it
            // removes the "(" itself and yields ")", which the AllTransesString setter turns into
            // an empty string.
            _allTransString = _allTransString.Substring(0, _allTransString.Length - 1) + ")";
            AllTransesString = _allTransString;
        }

        [XmlIgnore]
        public string AllTransesString
        {
            get
            {
                return _allTransString;
            }
            set
            {
                _allTransString = value;
                if (value == ")")
                {
                    _allTransString = "";
                }
                OnPropertyChanged("AllTransesString");
            }
        }

        [XmlIgnore]
        public string InterfaceEnumName { get; set; }

        [XmlIgnore]
        public string FeatureEnumName { get; set; }

        [XmlIgnore]
        public bool IsDefault { get; set; }

        [field: LanronoNonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Copies the scalar values and gives the copy its own list of cloned trans types, while
        /// Tag is shared by reference. The new list is assigned while still empty and then filled
        /// with Add, so the copy gets no handlers on its trans types.
        /// </summary>
        public Item Clone()
        {
            var itemClone = new Item
            {
                AllTransesString = AllTransesString,
                FeatureEnumName = FeatureEnumName,
                Id = Id,
                InterfaceEnumName = InterfaceEnumName,
                IsChecked = IsChecked,
                IsDefault = IsDefault,
                IsEnabled = IsEnabled,
                Maximum = Maximum,
                Name = Name,
                OppName = OppName,
                Tag = Tag,
                CountMainWorkstations = CountMainWorkstations,
                CountViewWorkstations = CountViewWorkstations
            };
            if (Transes != null)
            {
                itemClone.Transes = new List<TransTypes>();
                foreach (TransTypes t in Transes)
                {
                    itemClone.Transes.Add(t.Clone());
                }
            }
            return itemClone;
        }

        /// <summary>
        /// A null or non-Item argument compares as equal rather than throwing; otherwise items are
        /// ordered by ascending Id.
        /// </summary>
        public int CompareTo(object obj)
        {
            var item = obj as Item;
            if (item == null)
            {
                return 0;
            }
            return Id.CompareTo(item.Id);
        }
    }
}
