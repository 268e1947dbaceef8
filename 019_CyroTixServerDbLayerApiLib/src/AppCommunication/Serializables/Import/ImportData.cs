/*
 * Serializable key-value bag for import data, pre-seeded with an empty SysError list under
 * "SysErrors"; Set overwrites existing keys and Get returns null for absent keys.
 */
using System;
using System.Collections.Generic;

using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import {
  [Serializable]
  public class ImportData {
    public Dictionary<string, object> Dictionary = new Dictionary<string, object>();

    public ImportData() {
      Dictionary["SysErrors"] = new List<SysError>();
    }

    public void Set(string key, object value) {
      Dictionary[key] = value;
    }

    public object Get(string key) {
      if (!Dictionary.ContainsKey(key)) {
        return null;
      }
      return Dictionary[key];
    }
  }
}
