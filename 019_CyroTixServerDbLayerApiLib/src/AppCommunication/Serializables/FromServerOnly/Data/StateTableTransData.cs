/*
 * Carries state-table data for keys whose DefDb() is a DefDbTrans, plus two StateTableTransReader
 * values for the main side and the other side. The building constructors check the key kind after
 * the base has run and throw ArgumentException when it differs. The overrides extend the base's
 * SerializationInfo handling: Serialize adds both sides after the base values. Deserialize and
 * UpdateDbValues both read the sides back through one shared helper, so the entry names must match
 * in both directions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data
{
    public sealed class StateTableTransData : StateTableData
    {
        /// <summary>
        /// Public and null until set or read back, and written to the stream even when null.
        /// </summary>
        public StateTableTransReader TransRecordMainSide;
        public StateTableTransReader TransRecordOtherSide;

        public StateTableTransData(StateTableKey key) : base(key)
        {
            if (!(key.DefDb() is DefDbTrans))
            {
                throw new ArgumentException("defdb is not a trans but it should be a trans");
            }
        }

        public StateTableTransData(StateTableKey key, StateTableData data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbTrans))
            {
                throw new ArgumentException("defdb is not a trans but it should be a trans");
            }
        }

        public StateTableTransData(StateTableKey key, Dictionary<int, object> data) : base(key, data)
        {
            if (!(key.DefDb() is DefDbTrans))
            {
                throw new ArgumentException("defdb is not a trans but it should be a trans");
            }
        }

        public StateTableTransData(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void UpdateDbValues(SerializationInfo info)
        {
            base.UpdateDbValues(info);
            DeserializeTransData(info);
        }

        public override void Serialize(SerializationInfo info)
        {
            base.Serialize(info);

            info.AddValue("TransRecordMainSide", TransRecordMainSide, typeof(StateTableTransReader));
            info.AddValue("TransRecordOtherSide", TransRecordOtherSide, typeof(StateTableTransReader));

        }

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
            DeserializeTransData(info);
        }

        /// <summary>
        /// GetValue throws if an entry is missing, and the as cast turns a stored value of another
        /// type into null rather than throwing.
        /// </summary>
        private void DeserializeTransData(SerializationInfo info)
        {
            TransRecordMainSide = info.GetValue("TransRecordMainSide", typeof(StateTableTransReader)) as StateTableTransReader;
            TransRecordOtherSide = info.GetValue("TransRecordOtherSide", typeof(StateTableTransReader)) as StateTableTransReader;
        }
    }
}
