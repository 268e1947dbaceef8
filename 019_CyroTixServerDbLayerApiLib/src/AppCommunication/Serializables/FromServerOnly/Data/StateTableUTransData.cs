/*
 * Restricts StateTableData to keys whose DefDb() result is a DefDbUTrans. Each building
 * constructor hands its key, and any source record or int-keyed dictionary, to the base. It throws
 * ArgumentException afterwards when the key's kind differs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data
{
    public sealed class StateTableUTransData : StateTableData
    {
        public StateTableUTransData(StateTableKey key) : base(key)
        {
            if (!(key.DefDb() is DefDbUTrans))
            {
                throw new ArgumentException("defdb is not a utrans but it should be a utrans");
            }
        }

        public StateTableUTransData(StateTableKey key, StateTableData data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbUTrans))
            {
                throw new ArgumentException("defdb is not a utrans but it should be a utrans");
            }
        }

        public StateTableUTransData(StateTableKey key, Dictionary<int, object> data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbUTrans))
            {
                throw new ArgumentException("defdb is not a utrans but it should be a utrans");
            }
        }

        /// <summary>
        /// There is no kind check here, so a deserialized instance is accepted without its key
        /// being tested.
        /// </summary>
        public StateTableUTransData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
