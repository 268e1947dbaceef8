/*
 * Keeps named values in a stack of dictionary levels. AddLevel opens a new innermost level, Add
 * writes into it, and Find searches from the innermost level outward, so inner names shadow outer
 * ones. A level must be added before the first Add, and RemoveLevel never removes the last level.
 * The sync hash combines every entry on all levels.
 */
using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Serialization;

namespace ZalroNor.Context.Impl
{
    public class LetStackContext : ISyncWithWebClient
    {
        private bool _syncWithWebClient;

        readonly Stack<Dictionary<string, object>> _contextStack = new Stack<Dictionary<string, object>>();

        public void AddLevel(Dictionary<string, object> newLevel = null)
        {
            // A caller-supplied dictionary is pushed as it is, so later changes to it show
            // through.
            if (newLevel == null) newLevel = new Dictionary<string, object>();

            _contextStack.Push(newLevel);
        }

        public bool RemoveLevel()
        {
            // Refuses to pop the last level and returns false, so one level always remains once
            // one has been added.
            if (_contextStack.Count <= 1)
            {
                return false;
            }
            _contextStack.Pop();

            return true;
        }


        public void Add(string name, object value)
        {
           
            // Peek throws InvalidOperationException on an empty stack, and Dictionary.Add throws
            // ArgumentException for a name already on this level. Outer levels may hold the same
            // name.
            _contextStack.Peek().Add(name, value);
        }


        public object Find(string id)
        {
            foreach (var context in _contextStack)
            {
                if (context.ContainsKey(id))
                    return context[id];
            }

            return null;
        }
        public T Find<T>(string name)
        {
            foreach (var context in _contextStack)
            {
                // Entries of another type, or null ones, are skipped and the search continues
                // outward. For example, an inner x="a" and an outer x=5 make Find<int>("x") return
                // 5.
                if (context.ContainsKey(name) && context[name] is T)
                    return (T)context[name];
            }

            return default(T);
        }

        public Stack<Dictionary<string, object>> LetContextStack
        {
            get { return this._contextStack; }
        }

        #region ISyncWithWebClient
        public void ResetSyncWithWebClientFlag()
        {
            this._syncWithWebClient = false;
        }
        /// <summary>
        /// Gets or sets a value indicating whether [sync with web client].
        /// </summary>
        /// <value><c>true</c> if [sync with web client]; otherwise, <c>false</c>.</value>
        public bool SyncWithWebClient { get { return this._syncWithWebClient; } set { this._syncWithWebClient = value; } }

        public int HashCode
        {
            get { 
                
                int hashCode = 0;
                foreach (var context in _contextStack)
                {
                    foreach (var kvp in context)
                    {
                        // Each entry hashes as key*31+value, with null counting as 0, and wraps on
                        // overflow. XOR makes the result independent of entry and level order.
                        hashCode ^= unchecked(kvp.Key.GetHashCode() * 31 + (kvp.Value == null ? 0 : kvp.Value.GetHashCode()));
                    }
                }
                return hashCode;
            }
        }

        #endregion
    }
}
