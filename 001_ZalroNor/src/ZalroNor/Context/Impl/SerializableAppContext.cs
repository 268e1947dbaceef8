/*
 * Flattens an IAppContext tree into serializable dictionaries during construction. RuleArgNames
 * values go into Values, and the entries of a ParameterContext found under RuleParameters go into
 * ParameterValues. Each non-null value is passed through
 * AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel and its SerializeableDebugValue is
 * stored, while null values become the string "NULL". After construction the object is a snapshot:
 * its IAppContext lookups return nothing, Add and Include do nothing, and several members throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZalroNor.Context;
using ZalroNor.Debugger;
using CyroTix.Framework.Session;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Context.Impl
{
    [Serializable]
    public sealed class SerializableAppContext : IAppContext
    {
        /// <summary>
        /// Seed list of keys that are never copied into Values. Each instance copies it, because
        /// the walk adds every key it meets.
        /// </summary>
        private static readonly List<RuleArgNames> ExcludesStatic = new List<RuleArgNames>()
                                                                       {
                                                                           RuleArgNames.FieldWatchBreakSignalName,
                                                                           RuleArgNames.DebuggerCallStack,
                                                                           RuleArgNames.DebuggerCallStack, 
                                                                           RuleArgNames.DebuggerCallStack,
                                                                           RuleArgNames.DebuggerCallStack,
                                                                           RuleArgNames.DebuggerCallStack
                                                                       };
        /// <summary>
        /// Per-instance exclusions that grow during the walk. IsExcluded adds each new key, so a
        /// key already seen at an outer level is skipped in the add-ons.
        /// </summary>
        private readonly List<RuleArgNames> _excludes;        


        public SerializableAppContext()
        {
            // The default constructor leaves Values and ParameterValues null.
            this._excludes = new List<RuleArgNames>(ExcludesStatic);
        }

        public SerializableAppContext(IAppContext env, bool isServer)
        {
            this._excludes = new List<RuleArgNames>(ExcludesStatic);

            // Parameters are copied into their own string-keyed dictionary; the RuleParameters
            // key itself is skipped in Values.
            if (env.Find(RuleArgNames.RuleParameters) is ParameterContext)
            {
                // ParameterValues stays null when RuleParameters holds no ParameterContext.
                ParameterValues = new SerializableDictionary<string, object>();

                var context = env.Find(RuleArgNames.RuleParameters) as ParameterContext;
                if (context != null)
                    ExtractParamaterContext(context, ParameterValues);
            }
            
            // ServerSide is set before the walk, so a value from the context for that key is
            // never copied.
            this.Values = new SerializableDictionary<RuleArgNames, object>
                              {
                                  {RuleArgNames.ServerSide, isServer}
                              };

            // Walks env and its add-ons depth-first, using the default flags.
            RecurseAddOns(env, Values);
        }

        public SerializableDictionary<RuleArgNames, object> Values { get; set; }

        public SerializableDictionary<string, object> ParameterValues { get; set; }

        private void ExtractParamaterContext(ParameterContext env, SerializableDictionary<string, object> collection)
        {
            foreach (var key in env.Keys)
            {
                // Keys come from a snapshot array, so a null here means a stored null value, not a
                // missing key.
                var th = env.Find(key);
                if (th == null)
                {
                    if (!collection.ContainsKey(key))
                        collection.Add(key, "NULL");
                    continue;
                }

                // The current thread's security token is passed along with each value.
                var newObject = AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(SecurityToken.FromThread(), env, th, th.GetType());

                if (!collection.ContainsKey(key))
                    collection.Add(key, newObject.SerializeableDebugValue);

            }
        }

        private void RecurseAddOns(IAppContext env, SerializableDictionary<RuleArgNames, object> collection, bool norecurse = false, bool isParametercontext = false)
        {
            if (env.Keys != null)
            {
                foreach (var key in env.Keys)
                {
                    // Checked before the RuleParameters test, so RuleParameters also becomes
                    // excluded once it has been seen.
                    if (IsExcluded(key, isParametercontext)) continue;

                    if (key == RuleArgNames.RuleParameters)
                        continue;

                    var th = env.Find(key);
                    if (th == null)
                    {
                        if (!collection.ContainsKey(key))
                            collection.Add(key, "NULL");
                        continue;
                    }

                    
                    var newObject = AppRuntimeDebugger.CheckSerializableAttributAndDebugViewModel(SecurityToken.FromThread(), env, th, th.GetType());
                    
                    // The first writer wins: a value already in collection, such as ServerSide or
                    // a value from an outer level, is kept.
                    if (!collection.ContainsKey(key))
                        collection.Add(key, newObject.SerializeableDebugValue);
                }
            }
            // Stops at this level when the add-ons are null or either flag is set. Nested calls
            // pass neither flag, so they always descend.
            if ((env.AddOns == null) | norecurse | isParametercontext) return;

            foreach (var addOn in env.AddOns)
            {
                RecurseAddOns(addOn, collection);
            }
        }

        
        private bool IsExcluded(RuleArgNames key, bool isParametercontext)
        {
            // With the flag set nothing is excluded, and the exclusion list is not extended.
            if (isParametercontext) return false;

            if (this._excludes.Contains(key))
                return true;

            // Marks the key as seen, so this check also de-duplicates keys across levels.
            this._excludes.Add(key);
            
            return false;
        }




        public void Set(RuleArgNames id, object value)
        {
            throw new NotImplementedException();
        }

        public void GetKeyDump(SortedSet<string> dumpSet, string prefix = "")
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lookups always miss: Find, Find&lt;T&gt;, Keys and AddOns report nothing for any id,
        /// since the captured data lives only in Values and ParameterValues.
        /// </summary>
        public object Find(RuleArgNames id)
        {
            return null;
        }

        public object Find(RuleArgNames id, out bool found)
        {
            found = false;

            return null;
        }

        public T Find<T>(RuleArgNames name)
        {
            return default(T);
        }

        public void Include(IAppContext addon)
        {

        }

        public bool TryFindSubContext(Type type, out IAppContext context)
        {
            context = null;

            return false;
        }

        public IEnumerable<IAppContext> AddOns
        {
            get { yield break; }
        }

        public IEnumerable<RuleArgNames> Keys { get { yield break; } }

        /// <summary>
        /// Ignored; nothing is added after construction.
        /// </summary>
        public void Add(object target, RuleArgNames id, Side side = Side.Server)
        {
            
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            throw new NotImplementedException();
        }

        public IAppContext BuildAndRemove(params RuleArgNames[] ids)
        {
            throw new NotImplementedException();
        }
    }
}
