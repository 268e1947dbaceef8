/*
 * Keeps script sources by id and server library definitions by name for one install, serialized as
 * parallel arrays through ISerializable. Preload loads a locally persisted copy and compares its
 * Hash with the server's hash for mobile scripts. On a match that copy becomes the static
 * instance. Otherwise scripts are loaded from the server and persisted, then either become the
 * instance or refresh the existing one. Load and Resolve then read the scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ZalroNor;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.Lib.Packages;
using CyroTix.Process.Lib.Server;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Process.Lib.Cache
{
    public class ScriptCache : ISerializable, IScriptSourceLoader
    {
        private Dictionary<string, string> _cache;
        private Dictionary<string, ServerLibDefinition> _serverLibRules;

        /// <summary>
        /// Shared instance set by Preload; null until Preload has run.
        /// </summary>
        private static ScriptCache _instance;

        /// <summary>
        /// Memoized by Hash and overwritten only by Preload's copy step.
        /// </summary>
        private string _hash;
        private string _installId;

        public ScriptCache() { }

        public ScriptCache(string installId, Dictionary<string, string> scripts, Dictionary<string, ServerLibDefinition> serverLibRules)
        {
            _installId = installId;
            _cache = scripts;
            _serverLibRules = serverLibRules;
        }

        public ScriptCache(SerializationInfo info, StreamingContext context)
        {
            _cache = new Dictionary<string, string>();
            _serverLibRules = new Dictionary<string, ServerLibDefinition>();

            // Scripts and names are parallel arrays paired by index, as are libserver and
            // libserverscript. A null libserver array leaves the library map empty.
            var scripts = (string[])info.GetValue("scripts", typeof(string[]));
            _installId = (string)info.GetValue("installId", typeof(string));
            var names = (string[])info.GetValue("names", typeof(string[]));

            var libServers = (string[])info.GetValue("libserver", typeof(string[]));
            var libScripts = (ServerLibDefinition[])info.GetValue("libserverscript", typeof(ServerLibDefinition[]));
            for (int i = 0; i < scripts.Length; i++)
            {
                _cache[names[i]] = scripts[i];
            }

            if (libServers != null)
            {
                for (int i = 0; i < libServers.Length; i++)
                {
                    _serverLibRules[libServers[i]] = libScripts[i];
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("installId", _installId);
            // Dictionary Keys and Values enumerate in matching order, which keeps these arrays
            // paired for the constructor above.
            info.AddValue("scripts", _cache.Values.ToArray());
            info.AddValue("names", _cache.Keys.ToArray());
            info.AddValue("libserver", _serverLibRules.Keys.ToArray());
            info.AddValue("libserverscript", _serverLibRules.Values.ToArray());
        }

        public string Resolve(string id)
        {
            // Exact-case lookup, unlike Load, which lowercases the id first. A missing id gives
            // null.
            if (_cache.TryGetValue(id, out string result))
            {
                return result;
            }

            return null;
        }

        public string Hash {
            get {
                if (_hash != null)
                {
                    return _hash;
                }
                var buffer = new StringBuilder();
                // Sorting keys makes the hash independent of insertion order. For example, entries
                // b→x and a→y concatenate to a_yb_x before hashing.
                var scriptids = _cache.Keys.OrderBy(x => x).ToArray();
                for (var i = 0; i < scriptids.Length; ++i)
                {
                    buffer.Append(scriptids[i] + "_" + _cache[scriptids[i]]);
                }
                _hash = Sha256.Hash(buffer.ToString());
                return _hash;
            }
        }

        public static ScriptCache Preload(string installId)
        {
            // see if we have a valid local cache
            var pers = UnityBase.Resolve<ILocalScriptCachePersister>();
            // installId only selects the local copy; both server calls ask for Mobile-scope
            // scripts.
            var localCache = pers.Load(installId);
            if (localCache != null)
            {
                // if so, check hash with server
                var api = CallableFactory.Call<IProcessApi>();
                var newhash = api.ScriptsHash(ScriptScope.Mobile);

                // On a match the local copy replaces _instance wholesale, including its library
                // map.
                if (newhash == localCache.Hash)
                {
                    // valid local cache content, use it
                    _instance = localCache;
                    return _instance;
                }
            }
            // no local cache or outdated, load it from the server
            var instance = CallableFactory.Call<IProcessApi>().LoadScripts(ScriptScope.Mobile);
            pers.Persist(instance);
            // When an instance already exists, only its hash and scripts are replaced, so existing
            // references see the new scripts. Its library map and install id are kept.
            if (_instance == null)
            {
                _instance = instance;
            }
            else
            {
                _instance._hash = instance._hash;
                _instance._cache = instance._cache;
            }
            return _instance;
        }

        public static ScriptCache Instance {
            get { return _instance; }
        }

        public IScriptSource Load(string id)
        {
            // Only ids whose lowercase form matches a stored key are found; a missing id gives
            // null.
            id = id.ToLower();
            return _cache.TryGetValue(id, out string source) ? new ScriptSource(id, source) : null;
        }

        public Dictionary<string, ServerLibDefinition> ServerLibs
        {
            get
            {
                return _serverLibRules;
            }
        }

        public string[] ScriptList
        {
            get
            {
                return _cache.Keys.ToArray();
            }
        }
    }
}
