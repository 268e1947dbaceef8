/*
 * Holds a per-message map from integer ids (or ContextId values) to arbitrary objects, plus two
 * thread-static slots for the current call's payload and the one to send back. It serializes
 * itself as a count under "c" plus one value/key pair per entry under index-based names. The
 * serialization constructor rebuilds the map from that same layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.Network.Lib.Message
{
    [LanronoSerializable]
    public sealed class ContextPayload : ISerializable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own value, starting as null.
        /// </summary>
        [ThreadStatic]
        public static ContextPayload CurrentPayload = null;

        [ThreadStatic]
        public static ContextPayload ReturnPayload = null;

        private readonly Dictionary<int, object> _payloads = new Dictionary<int, object>();

        public ContextPayload()
        {

        }

        public ContextPayload(SerializationInfo info, StreamingContext context)
        {
            var keys = info.GetInt32("c");
            for (var i = 0; i < keys; i++)
            {
                var key = info.GetInt32(i + "k");
                var value = info.GetValue(i + "p", typeof(object));
                this.Set(key, value);
            }
        }

        public static ContextPayload GetOrCreateReturnPayload()
        {
            // Lazily creates the current thread's return payload on first request and reuses it
            // afterwards.
            return ReturnPayload ?? (ReturnPayload = new ContextPayload());
        }

        public object Get(int payloadId)
        {
            object result;
            if (this._payloads.TryGetValue(payloadId, out result) == false)
            {
                return null;
            }
            return result;
        }

        public object Get(ContextId id)
        {
            return this.Get((int)id);
        }

        /// <summary>
        /// A missing entry, or one of another type, is replaced by the result of create(). For
        /// example, an id holding a string that is asked for as a List gets a new list stored over
        /// it.
        /// </summary>
        public T Get<T>(ContextId id, Func<T> create) where T : class
        {
            var result = this.Get(id) as T;
            if (result == null)
            {
                result = create();
                this.Set(id, result);
            }
            return result;
        }

        public void Set(ContextId id, object payload)
        {
            Set((int)id, payload);
        }

        public void Set(int payloadId, object payload)
        {
            // The indexer overwrites an existing id instead of throwing.
            this._payloads[payloadId] = payload;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("c", this._payloads.Count);
            var counter = 0;
            foreach (var key in this._payloads.Keys)
            {
                var subKey = counter.ToString(CultureInfo.InvariantCulture);
                info.AddValue(subKey + "p", this._payloads[key]);
                info.AddValue(subKey + "k", key);
                counter++;
            }
        }
    }
}
