/*
 * One serializable key and value pair for an import header attribute. ToKeyValuePair turns it back
 * into a framework pair, for example when the list form is read into a dictionary.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    [Serializable]
    [LanronoSerializable]
    public class ImportSourceHeaderAttribute
    {
        public ImportSourceHeaderAttribute()
        {
        }

        public ImportSourceHeaderAttribute(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public object Value { get; set; }

        public KeyValuePair<string, object> ToKeyValuePair()
        {
            return new KeyValuePair<string, object>(Key, Value);
        }
    }
}
