/*
 * Subclasses StateTableData for keys whose DefDbTableNo is 1. Each of the three building
 * constructors first hands its key, and any source data, to the base. It then throws
 * ArgumentException for any other table number, so the base constructor has already run by the
 * time a key is rejected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data
{
    public sealed class StateTableLinkData : StateTableData
    {
        public StateTableLinkData(StateTableKey key) : base(key)
        {
            if (key.DefDbTableNo != 1)
            {
                throw new ArgumentException("defdb is not T_Trans_Link");
            }
        }

        public StateTableLinkData(StateTableKey key, StateTableData data) : base(key, data)
        {
            if (key.DefDbTableNo != 1)
            {
                throw new ArgumentException("defdb is not T_Trans_Link");
            }
        }

        public StateTableLinkData(StateTableKey key, Dictionary<int, object> data) : base(key, data)
        {
            if (key.DefDbTableNo != 1)
            {
                throw new ArgumentException("defdb is not T_Trans_Link");
            }
        }

        /// <summary>
        /// Rebuilds the object from serialized form through the base alone, with no table-number
        /// check.
        /// </summary>
        public StateTableLinkData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
