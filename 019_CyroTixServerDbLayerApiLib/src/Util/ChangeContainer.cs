/*
 * Holds one record's pending change state: three flags, per-field check messages and per-field
 * modifications keyed by int, plus the record itself. An instance can be built from a record,
 * which starts with an empty modification map, or empty, or as a copy of another container. It
 * serializes itself through ISerializable, packing the three flags into one byte under key "b" and
 * storing messages, record and modifications under "m", "r" and "c".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    [Serializable]
    public sealed class ChangeContainer : ISerializable
    {
        /// <summary>
        /// Bit masks for the packed flag byte; each flag owns a distinct bit, so Created plus
        /// Locked encodes as 1 | 4 = 5.
        /// </summary>
        private const byte CreatedBit = 1;
        private const byte IsCardChangedBit = 2;
        private const byte LockedBit = 4;

        public ChangeContainer(IRecord record)
        {
            Record = record;
            // Only this constructor creates Modifications; the parameterless one leaves both
            // dictionaries null.
            Modifications = new Dictionary<int, FieldValueWithBeforeValue>();
        }

        public ChangeContainer()
        {
        }

        /// <summary>
        /// Copies the flags and gives the copy its own Messages and Modifications dictionaries with
        /// the same entries, so adding or removing keys on one does not change the other. Null
        /// dictionaries stay null, and the Record reference is shared.
        /// </summary>
        public ChangeContainer(ChangeContainer cloneMe)
        {
            IsCardChanged = cloneMe.IsCardChanged;
            Created = cloneMe.Created;
            Locked = cloneMe.Locked;

            // verschachtelten Container duplizieren
            if (cloneMe.Messages != null)
            {
                Messages = new Dictionary<int, FieldCheckMessage>(cloneMe.Messages);
            }

            if (cloneMe.Modifications != null)
            {
                Modifications = new Dictionary<int, FieldValueWithBeforeValue>(cloneMe.Modifications);
            }

            Record = cloneMe.Record;
        }

        /// <summary>
        /// Deserialization counterpart of GetObjectData, so its keys and bit masks must match that
        /// method; a byte of 3 yields Created and IsCardChanged true, Locked false.
        /// </summary>
        public ChangeContainer(SerializationInfo info, StreamingContext context)
        {
            // Dekodieren der Werte
            var l = info.GetByte("b");
            IsCardChanged = (l & IsCardChangedBit) == IsCardChangedBit;
            Created = (l & CreatedBit) == CreatedBit;
            Locked = (l & LockedBit) == LockedBit;
            Messages = (Dictionary<int, FieldCheckMessage>)info.GetValue("m", typeof(Dictionary<int, FieldCheckMessage>));
            Modifications = (Dictionary<int, FieldValueWithBeforeValue>)info.GetValue("c", typeof(Dictionary<int, FieldValueWithBeforeValue>));
            Record = (IRecord)info.GetValue("r", typeof(IRecord));
        }

        public bool Created { get; set; }
        public bool IsCardChanged { get; set; }
        public Dictionary<int, FieldCheckMessage> Messages { get; set; }
        public Dictionary<int, FieldValueWithBeforeValue> Modifications { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// Settable only from the constructors.
        /// </summary>
        public IRecord Record { get; private set; }

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Kodieren der Werte für die Serialisierung, um Platz zu sparen...
            byte l = 0;
            if (IsCardChanged)
            {
                l |= IsCardChangedBit;
            }

            if (Created)
            {
                l |= CreatedBit;
            }

            if (Locked)
            {
                l |= LockedBit;
            }

            info.AddValue("b", l);
            info.AddValue("m", Messages);
            info.AddValue("r", Record);
            info.AddValue("c", Modifications);
        }

        #endregion ISerializable
    }
}
