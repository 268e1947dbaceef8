/*
 * Holds string-keyed parameter values in one dictionary; Add overwrites an existing id, and Find
 * returns null for a missing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.Toolkit.Consts;

namespace ZalroNor.Context.Impl
{
    /// <summary>
    /// For every half-dynamic method invocation we need a valid parameter mapping for calling the correct methods.
    /// </summary>
    [Serializable]
    public sealed class ParameterContext
    {
        Dictionary<string, object> _innerDict = new Dictionary<string, object>();

        public void Add(object value, string id)
        {
            // The arguments come as value then id, the reverse of the dictionary indexer.
            _innerDict[id] = value;
        }

        public bool ContainsKey(string id)
        {
            return _innerDict.ContainsKey(id);
        }

        public void Remove(string id)
        {
            _innerDict.Remove(id);
        }

        public string[] Keys
        {
            // Snapshot array, so callers can remove keys while iterating it.
            get { return _innerDict.Keys.ToArray(); }
        }

        public object Find(string name)
        {
            object found;
            if (_innerDict.TryGetValue(name, out found))
                return found;

            return null;
        }


        /// <summary>
        /// Always throws NotImplementedException.
        /// </summary>
        public string Dump(string[] keys, bool ignoreKeys = false)
        {
            throw new NotImplementedException("not implemented yet");
        }


        public Dictionary<string, object> ToDictionary()
        {
            // Shallow copy: a new dictionary holding the same value objects.
            return _innerDict.ToDictionary(x => x.Key, y => y.Value);
        }
    }
}
