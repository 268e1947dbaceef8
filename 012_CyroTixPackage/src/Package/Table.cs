/*
 * Describes one database table of a package: its number, field list, tags, and whether all of its
 * data is taken along, plus runtime-only display data. XML serialization writes Id and GetAllData
 * as attributes and each field as a Field element. Name, DataCount and DataEntities are ignored by
 * XML serialization and serve only the UI. Tables sort by name in ordinal order, and DataCount
 * changes notify bound views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Toolkit.Lists;

namespace CyroTix.Package.Package
{
  [Serializable]
  public class Table : IComparable, INotifyPropertyChanged
  {
    #region Fields
    private readonly bool _isObject;
    private bool _getAllData;
    private int _dataCount;
    #endregion Fields

    #region Constructor
    public Table()
    {
      // DataEntities starts empty rather than null in both constructors.
      DataEntities = new ObservableCollection<Entity>();
    }

    /// <summary>
    /// Only this constructor sets the object flag; the parameterless one leaves it false, which
    /// selects the catalog icon and tooltip.
    /// </summary>
    public Table(int tableNo, string name, bool isObject, bool getAllData)
    {
      Id = tableNo;
      Name = name;
      _isObject = isObject;
      GetAllData = getAllData;
      DataEntities = new ObservableCollection<Entity>();
    }
    #endregion Constructor

    #region Properties
    [XmlAttribute]
    public int Id { get; set; }

    public string Icon => _isObject ? "\\res\\pe_object_16" : "\\res\\pe_catalog_16";
    public string IconTooltip => _isObject ? "1878#Objekt" : "1879#Katalog";

    [XmlElement("Field")]
    public List<Field> Fields { get; set; }

    public List<string> Tags { get; set; }

    public SerializableSortedList<int, string> FieldTags { get; set; }
    public SerializableSortedList<int, string> TransTags { get; set; }

    [XmlIgnore]
    public string Name { get; set; }

    /// <summary>
    /// With DefaultValue(false), XmlSerializer omits the attribute when the value is false. Unlike
    /// DataCount, setting this raises no PropertyChanged.
    /// </summary>
    [DefaultValue(false)]
    [XmlAttribute]
    public bool GetAllData
    {
      get
      {
        return _getAllData;
      }
      set
      {
        _getAllData = value;
      }
    }

    [XmlIgnore]
    public int DataCount
    {
      get { return _dataCount; }
      set
      {
        _dataCount = value;
        // CallerMemberName supplies "DataCount" as the property name.
        OnPropertyChanged();
      }
    }

    [XmlIgnore]
    public ObservableCollection<Entity> DataEntities { get; set; }

    public List<Guid> DataGuids { get; set; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// A null or non-Table argument sorts after this one (-1). Otherwise names compare ordinally,
    /// so "B" sorts before "a" and a null Name sorts first.
    /// </summary>
    public int CompareTo(object obj)
    {
      var table = (obj as Table);
      if (table == null)
      {
        return -1;
      }
      return string.CompareOrdinal(Name, table.Name);
    }
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      var handler = PropertyChanged;
      handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion Methods
  }
}
