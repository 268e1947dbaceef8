/*
 * Narrows StateTableData to keys whose DefDb() result is a DefDbObjCat. Each of the three building
 * constructors passes its arguments to the base first. It then throws ArgumentException if the key
 * resolves to any other kind, including null, because the is test fails on null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data
{
    [Serializable]
    public sealed class StateTableObjCatData : StateTableData
    {
        public StateTableObjCatData(StateTableKey key) : base(key)
        {
            if (!(key.DefDb() is DefDbObjCat))
            {
                throw new ArgumentException("defdb is not a objcat but it should be a objcat");
            }
        }

        public StateTableObjCatData(StateTableKey key, StateTableData data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbObjCat))
            {
                throw new ArgumentException("defdb is not a objcat but it should be a objcat");
            }
        }

        public StateTableObjCatData(StateTableKey key, Dictionary<int, object> data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbObjCat))
            {
                throw new ArgumentException("defdb is not a objcat but it should be a objcat");
            }
        }

        /// <summary>
        /// The deserialization path relies on the base and repeats no kind check on the key.
        /// </summary>
        public StateTableObjCatData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
