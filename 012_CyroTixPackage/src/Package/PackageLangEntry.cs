/*
 * Holds one language-specific string keyed by a numeric language id. Change notifications from
 * that string are forwarded as a change of LangString, so a binding to the entry refreshes when
 * its text is edited. The event's backing field is kept out of binary serialization, so
 * subscribers are not serialized with the entry.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Package.Package
{
  [Serializable]
  public sealed class PackageLangEntry : INotifyPropertyChanged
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
    private int _langId;
    private MultiLangString _langString;
    #endregion Fields

    #region Constructor
    public PackageLangEntry(int langId)
    {
      LangId = langId;
    }

    /// <summary>
    /// XmlSerializer needs this parameterless form; LangId stays 0 until it is set.
    /// </summary>
    public PackageLangEntry()
    {
    }
    #endregion Constructor

    #region Properties
    [XmlAttribute]
    public int LangId
    {
      get { return _langId; }
      set
      {
        _langId = value;
        OnPropertyChanged(nameof(LangId));
      }
    }

    public MultiLangString LangString
    {
      // Created lazily, so reading never yields null.
      get { return _langString ?? (_langString = new MultiLangString()); }
      set
      {
        // A null assignment is ignored when a string already exists. With none yet, it only raises
        // the notification, and the getter later creates an empty string.
        if (value == null)
        {
          if (_langString != null)
            return;
        }
        else
        {
          _langString = value;
          _langString.PropertyChanged += LangStringPropertyChanged;
        }
        OnPropertyChanged(nameof(LangString));
      }
    }

    private void LangStringPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      OnPropertyChanged(nameof(LangString));
    }
    #endregion Properties

    #region Methods

    /// <summary>
    /// LangId 3 gives "3 - " followed by the string's explicit string conversion.
    /// </summary>
    public override string ToString()
    {
      return LangId + " - " + (string)LangString;
    }
    #endregion Methods
  }
}
