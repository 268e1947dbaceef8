/*
 * Stores how one web service is imported: its URI, name prefix, WSDL file, import type, source and
 * timestamp, plus a transient Update flag. Uri, Prefix, ImportType and Update raise
 * PropertyChanged when set, while WsdlFileName, Source and TimeStamp change silently. Equality,
 * the == and != operators and ordering all go through CompareTo. CompareTo compares
 * case-insensitively with the invariant culture and ignores TimeStamp and Update, so two configs
 * that differ only in those count as equal.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.Package.WebService;

namespace CyroTix.Package.Package
{
  [Serializable]
  public class WebServiceConfig : INotifyPropertyChanged, IComparable
  {
    #region Events
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion Events

    #region Fields
    private string _uri;
    private string _prefix;
    private string _wsdlFileName;
    private string _source;
    private string _timeStamp;

    /// <summary>
    /// New configs default to a service reference import.
    /// </summary>
    private WebServiceImportType _importType = WebServiceImportType.ServiceReference;

    private bool _update;
    #endregion Fields

    #region Properties
    [XmlElement("Uri")]
    public string Uri
    {
      get { return _uri; }
      set
      {
        _uri = value;
        OnPropertyChanged(nameof(Uri));
      }
    }

    [XmlElement("Prefix")]
    public string Prefix
    {
      get { return _prefix; }
      set
      {
        _prefix = value;
        OnPropertyChanged(nameof(Prefix));
      }
    }

    [XmlElement("WsdlFileName")]
    public string WsdlFileName
    {
      get { return _wsdlFileName; }
      set
      {
        _wsdlFileName = value;
      }
    }

    [XmlElement("ImportType")]
    public WebServiceImportType ImportType
    {
      get { return _importType; }
      set
      {
        _importType = value;
        OnPropertyChanged(nameof(ImportType));
      }
    }

    [XmlElement("Source")]
    public string Source
    {
      get { return _source; }
      set { _source = value; }
    }

    [XmlElement("TimeStamp")]
    public string TimeStamp
    {
      get { return _timeStamp; }
      set { _timeStamp = value; }
    }

    /// <summary>
    /// Not written to XML, so it is false again after deserializing.
    /// </summary>
    [XmlIgnore]
    public bool Update
    {
      get { return _update; }
      set
      {
        _update = value;
        OnPropertyChanged(nameof(Update));
      }
    }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Returns false for null or for another type. Otherwise the two are equal when CompareTo gives
    /// 0; for example, Uri "Svc" and "SVC" with everything else matching are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      var wsc = obj as WebServiceConfig;
      if (wsc == null)
      {
        return false;
      }

      return CompareTo(wsc) == 0;
    }

    /// <summary>
    /// The casts to object keep the null checks from recursing into this operator. Two nulls are
    /// equal, and a null right side is caught by Equals returning false.
    /// </summary>
    public static bool operator ==(WebServiceConfig wsc1, WebServiceConfig wsc2)
    {
      if (((object)wsc1) == null)
      {
        return ((object)wsc2) == null;
      }

      return wsc1.Equals(wsc2);
    }

    public static bool operator !=(WebServiceConfig wsc1, WebServiceConfig wsc2)
    {
      return !(wsc1 == wsc2);
    }

    /// <summary>
    /// XORs case-insensitive hashes of Uri, WsdlFileName and Prefix with ImportType's hash; a null
    /// or empty string adds 0. Source is left out, so configs that differ only in Source share a
    /// hash but still compare unequal.
    /// </summary>
    public override int GetHashCode()
    {
      return (string.IsNullOrEmpty(Uri) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Uri)) ^ ImportType.GetHashCode()
             ^ (string.IsNullOrEmpty(WsdlFileName) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(WsdlFileName))
             ^ (string.IsNullOrEmpty(Prefix) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(Prefix));
    }
    #endregion Methods

    #region Interface Impl.

    /// <summary>
    /// Shows only the prefix, URI and import type, e.g. "[ws, Svc, ServiceReference]".
    /// </summary>
    public override string ToString()
    {
      return $"[{Prefix}, {Uri}, {ImportType}]";
    }


    /// <summary>
    /// Orders by Uri, then ImportType, WsdlFileName, Source and Prefix, returning at the first
    /// difference. A null or non-WebServiceConfig argument gives -1, and a null string sorts before
    /// any non-null one.
    /// </summary>
    public int CompareTo(object obj)
    {
      var wsc = obj as WebServiceConfig;
      if (wsc == null)
      {
        return -1;
      }
      int res;
      res = string.Compare(Uri, wsc.Uri, StringComparison.InvariantCultureIgnoreCase);
      if (res != 0)
      {
        return res;
      }
      res = ImportType.CompareTo(wsc.ImportType);
      if (res != 0)
      {
        return res;
      }
      res = string.Compare(WsdlFileName, wsc.WsdlFileName, StringComparison.InvariantCultureIgnoreCase);
      if (res != 0)
      {
        return res;
      }
      res = string.Compare(Source, wsc.Source, StringComparison.InvariantCultureIgnoreCase);
      if (res != 0)
      {
        return res;
      }
      return string.Compare(Prefix, wsc.Prefix, StringComparison.InvariantCultureIgnoreCase);
    }
    #endregion Interface Impl.
  }
}
