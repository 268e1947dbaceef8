/*
 * Holds one record's field values as a map from field id to value, keyed by a StateTableKey, and
 * most dictionary accesses go through one lock. Serialization depends on the side. The server
 * writes a flags byte, the web-client sync flag, the key and only the fields the current rights
 * allow to be read. A client writes only the key. On deserialization a client takes the sent
 * values, while the server, given just a key and no values, loads the record by unique id through
 * IRecordApi.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using CyroTix.Framework;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data
{
  [DebuggerDisplay("StateTable: {Key}")]
  [Serializable]
  public abstract class StateTableData :
    ISerializable,
    ISyncWithWebClient
  {
    /// <summary>
    /// Bit 1 of the serialized byte b carries DrawnFieldsValid: true writes 1, and on reading, 1
    /// &amp; 1 == 1 restores true.
    /// </summary>
    [NonSerialized]
    private const byte DrawnFieldsValidBit = 1;

    /// <summary>
    /// Set whenever a value is written or the dictionary is replaced; it is cleared only by
    /// ResetSyncWithWebClientFlag or the SyncWithWebClient setter.
    /// </summary>
    private bool _syncWithWebClientFlag;
    internal StateTableKey ReaderKey;

    internal bool DrawnFieldsValid { get; set; }

    private Dictionary<int, object> _fieldValueData = new Dictionary<int, object>();

    #region locking
    [NonSerialized]
    private readonly object _fieldLock = new object();
    #endregion

    protected StateTableData(StateTableKey key)
    {
      Guard.NotNull("readerKey may never be Null", key);

      ReaderKey = key;
    }

    protected StateTableData(StateTableKey key, StateTableData data) : this(key)
    {
      SetFieldDataDictionary(data);
    }
    protected StateTableData(StateTableKey key, Dictionary<int, object> data) : this(key)
    {
      SetFieldDataDictionary(data);
    }

    /// <summary>
    /// The key constructor runs first, then Deserialize fills the values. The field initializer has
    /// already created an empty dictionary, and that emptiness is what makes the server load the
    /// record.
    /// </summary>
    protected StateTableData(SerializationInfo info, StreamingContext context)
      : this((StateTableKey)info.GetValue("Key", typeof(StateTableKey)))
    {
      Deserialize(info);
    }

    /// <summary>
    /// Only overwrites field ids that are already present; missing ids are ignored, not added.
    /// </summary>
    public void ReplaceDataValues(Dictionary<int, object> dbValues)
    {
      lock (_fieldLock)
      {
        foreach (KeyValuePair<int, object> items in dbValues)
        {
          if (_fieldValueData.ContainsKey(items.Key))
            _fieldValueData[items.Key] = items.Value;
        }
      }
    }

    public void InitEmpty()
    {
      lock (_fieldLock)
      {
        if (_fieldValueData == null)
          _fieldValueData = new Dictionary<int, object>();
      }
    }

    public bool ExistsFieldData(int fId)
    {
      lock (_fieldLock)
      {
        return _fieldValueData.ContainsKey(fId);
      }
    }

    public bool IsEmpty()
    {
      lock (_fieldLock)
      {
        return _fieldValueData.Count == 0;
      }
    }

    /// <summary>
    /// Takes the other object's dictionary itself rather than a copy, so both instances then share
    /// the same field values; a null dictionary is replaced with a new empty one.
    /// </summary>
    protected void SetFieldDataDictionary(StateTableData data)
    {
      var fieldData = data._fieldValueData;

      if (fieldData == null)
        fieldData = new Dictionary<int, object>();

      SetFieldDataDictionary(fieldData);
    }

    /// <summary>
    /// Replacing the values marks the object for web-client sync and clears DrawnFieldsValid.
    /// </summary>
    internal void SetFieldDataDictionary(Dictionary<int, object> newDict)
    {
      lock (_fieldLock)
      {
        _syncWithWebClientFlag = true;
        DrawnFieldsValid = false;
        _fieldValueData = newDict;
      }
    }


    /// <summary>
    /// Set a value for specific field.
    /// </summary>
    /// <param name="fId">FieldId</param>
    /// <param name="value">field value</param>
    public void SetFieldValue(int fId, object value)
    {
      if (fId > 100000 && fId < 200000)
      {
        int? id = (int?)value;
      }

      lock (_fieldLock)
      {
        _syncWithWebClientFlag = true;
        if (!_fieldValueData.TryGetValue(fId, out var _))
          _fieldValueData.Add(fId, value);
        else
          _fieldValueData[fId] = value;
      }
    }

    /// <summary>
    /// Returns null both for a missing field and for a stored null; ExistsFieldData tells the two
    /// apart.
    /// </summary>
    public object GetFieldValue(int fId)
    {
      lock (_fieldLock)
      {
        return _fieldValueData.TryGetValue(fId, out var value) ? value : null;
      }
    }

    public void RemoveFieldValue(int fId)
    {
      lock (_fieldLock)
      {
        _fieldValueData.Remove(fId);
      }
    }

    public virtual void Deserialize(SerializationInfo info)
    {
      lock (_fieldLock)
      {
        if (CallableFactory.IsClient)
        {
          byte deSerializationByte = info.GetByte("b");
          _syncWithWebClientFlag = info.GetBoolean("c");

          DrawnFieldsValid = (deSerializationByte & DrawnFieldsValidBit) == DrawnFieldsValidBit;
          lock (_fieldLock)
            _fieldValueData = (Dictionary<int, object>)info.GetValue("Data", typeof(Dictionary<int, object>));
        }
        else
        {
          // Only a null or empty dictionary triggers the load, and if no record is found the
          // values stay as they are. The nested SetFieldDataDictionary call takes the same lock
          // again, which Monitor allows on the same thread.
          if ((_fieldValueData == null) || (_fieldValueData.Count == 0))
          {
            StateTableReader res = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(Key.DefDbTableNo, Key.UniqueId, null, null, CallSource.Server, false);
            if (res != null)
              SetFieldDataDictionary(res.Inner);
          }
        }
      }
    }


    public virtual void Serialize(SerializationInfo info)
    {
      if (CallableFactory.IsClient)
      {
        // A client sends only the key, so the receiving server reloads the values itself.
        info.AddValue("Key", Key, typeof(StateTableKey));
      }
      else
      {
        lock (_fieldLock)
        {
          byte serializationByte = 0;
          if (DrawnFieldsValid)
          {
            serializationByte |= DrawnFieldsValidBit;
          }

          info.AddValue("b", serializationByte, typeof(byte));
          info.AddValue("c", _syncWithWebClientFlag, typeof(bool));

          info.AddValue("Key", Key, typeof(StateTableKey));
          RightsSettings rightSettings = RightsSettings.GetRightSettings();
          // Fields without read right for this table are dropped from the sent copy; the stored
          // dictionary keeps them.
          var dic = _fieldValueData.Where(f => rightSettings.CheckFieldRight(FieldRights.Read, Key.DefDbTableNo, f.Key)).ToDictionary(x => x.Key, y => y.Value);
          info.AddValue("Data", dic, typeof(Dictionary<int, object>));
        }
      }
    }

    public virtual void UpdateDbValues(SerializationInfo info)
    {
      Deserialize(info);
    }

    /// <summary>
    /// True only while the dictionary is null; InitEmpty creates an empty one in that case.
    /// </summary>
    public bool FirstCreation
    {
      get
      {
        lock (_fieldLock)
        {
          return _fieldValueData == null;
        }
      }
    }

    public StateTableKey Key { get { return ReaderKey; } }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      Serialize(info);
    }

    virtual public void ResetSyncWithWebClientFlag()
    {
      _syncWithWebClientFlag = false;
    }

    public bool SyncWithWebClient
    {
      get { return _syncWithWebClientFlag; }
      set { _syncWithWebClientFlag = value; }
    }

    /// <summary>
    /// Derived only from the key's unique id, so two objects for the same record give the same
    /// value.
    /// </summary>
    public int HashCode => Key.UniqueId.GetHashCode();
  }
}
