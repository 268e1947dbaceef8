/*
 * Serializable list of header attribute pairs. It is built from key and value pairs and can be
 * turned back into them. ImportHeaderAttributes.ToList creates it from the dictionary contents,
 * and ImportHeaderAttributes.FromList reads it back through ToList.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Import
{
    [LanronoSerializable]
    public class ImportSourceHeaderAttributesList
    {
        private readonly List<ImportSourceHeaderAttribute> _values;
        public ImportSourceHeaderAttributesList()
        {
            _values = new List<ImportSourceHeaderAttribute>();
        }

        public ImportSourceHeaderAttributesList(IList<KeyValuePair<string, object>> keyValue)
        {
            // A null input gives an empty list, so _values is never null after construction.
            // Duplicate keys are kept as separate entries.
            _values = keyValue == null
                ? new List<ImportSourceHeaderAttribute>()
                : keyValue.Select(x => new ImportSourceHeaderAttribute(x.Key, x.Value)).ToList();
        }

        public void Add(KeyValuePair<string, object> value)
        {
            _values.Add(new ImportSourceHeaderAttribute(value.Key, value.Value));
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it change this object.
        /// </summary>
        public List<ImportSourceHeaderAttribute> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Builds a new list of pairs on each call, in the stored order.
        /// </summary>
        public List<KeyValuePair<string, object>> ToList()
        {
            return _values?.Select(x => x.ToKeyValuePair()).ToList();
        }
    }
}
