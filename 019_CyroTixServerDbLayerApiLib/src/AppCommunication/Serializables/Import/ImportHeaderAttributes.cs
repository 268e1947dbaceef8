/*
 * Stores an import's header attributes by string key in a dictionary. It converts them to and from
 * the list form used to pass them around. Setting a key that already exists overwrites its value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    [Serializable]
    public class ImportHeaderAttributes
    {
        public Dictionary<string, object> Dictionary = new Dictionary<string, object>();

        public void Set(string key, object value)
        {
            Dictionary[key] = value;
        }

        public object Get(string key)
        {
            // A missing key returns null, the same as a key whose stored value is null.
            return (Dictionary.ContainsKey(key)) ? Dictionary[key] : null;
        }

        public static ImportHeaderAttributes FromList(ImportSourceHeaderAttributesList list)
        {
            var attributes = list?.ToList();
            // A null list gives null here, not an empty set.
            if(attributes == null) return null;

            var hAttrs = new ImportHeaderAttributes();
            foreach (var keyValue in attributes)
            {
                hAttrs.Set(keyValue.Key, keyValue.Value);
            }

            return hAttrs;
        }

        public ImportSourceHeaderAttributesList ToList()
        {
            return new ImportSourceHeaderAttributesList(Dictionary.ToList());
        }
    }
}
