/*
 * Serializable state for a record being deleted: four settable flags and the record, with
 * IsCardChanged fixed to true. The flags are packed into one byte under key "b" and the record is
 * stored under "r".
 */
using System;
using System.Runtime.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    [Serializable]
    public sealed class DeletionContainer : ISerializable
    {
        /// <summary>
        /// Five distinct bits; IsCardChangedBit is written but not read back, because the property
        /// is constant.
        /// </summary>
        private const byte DeletionBit = 1;
        private const byte DeletingBit = 2;
        private const byte CreatedBit = 4;
        private const byte IsCardChangedBit = 8;
        private const byte LockedBit = 16;

        public DeletionContainer(IRecord record)
        {
            Record = record;
        }

        public DeletionContainer()
        {
        }

        /// <summary>
        /// With byte 5 (1 | 4), Deletion and Created become true while Deleting and Locked stay
        /// false.
        /// </summary>
        public DeletionContainer(SerializationInfo info, StreamingContext context)
        {
            // Dekodieren der Werte
            var l = info.GetByte("b");
            Deletion = (l & DeletionBit) == DeletionBit;
            Deleting = (l & DeletingBit) == DeletingBit;
            Created = (l & CreatedBit) == CreatedBit;
            Locked = (l & LockedBit) == LockedBit;
            Record = (IRecord)info.GetValue("r", typeof(IRecord));
        }

        public bool Deletion { get; set; }
        public bool Deleting { get; set; }
        public bool Created { get; set; }
        public bool IsCardChanged { get { return true; } }
        public bool Locked { get; set; }
        public IRecord Record { get; private set; }

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Kodieren der Werte für die Serialisierung, um Platz zu sparen...
            byte l = 0;
            // Always true, so every serialized byte has bit 8 set; with only Deleting set the byte
            // is 2 | 8 = 10.
            if (IsCardChanged)
            {
                l |= IsCardChangedBit;
            }

            if (Created)
            {
                l |= CreatedBit;
            }

            if (Deletion)
            {
                l |= DeletionBit;
            }

            if (Deleting)
            {
                l |= DeletingBit;
            }

            if (Locked)
            {
                l |= LockedBit;
            }

            info.AddValue("b", l);
            info.AddValue("r", Record);
        }

        #endregion ISerializable
    }
}
