/*
 * Delegates and the IFixedSerializable contract for SerializationInfo-based handling:
 * IsSerializable decides per object and target type, while GetObjectData and Fill exchange data
 * between a SerializationInfo and a target object.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
    public delegate void FillObject(SerializationInfo info, object target);

    public delegate void GetObjectData(SerializationInfo info, object target);

    public interface IFixedSerializable
    {
        bool IsSerializable(object o, Type targetType);

        void GetObjectData(SerializationInfo info, object target);

        void Fill(SerializationInfo info, object target);
    }
}
