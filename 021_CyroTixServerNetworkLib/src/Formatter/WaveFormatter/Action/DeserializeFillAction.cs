/*
 * Deferred reading step that looks up the IFixedSerializable handler for an already created object
 * and lets it fill that object from the collected SerializationInfo.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action
{
  internal sealed class DeserializeFillAction : ISerializeAction
  {
    private readonly object _targetObject;
    private readonly SerializationInfo _info;

    internal DeserializeFillAction(object o, SerializationInfo info)
    {
      _targetObject = o;
      _info = info;
    }

    public void Execute(FormatterContext context)
    {
      // The handler is chosen by the runtime type of the created object, not by any declared type.
      Type targetType = _targetObject.GetType();
      Serializable.IFixedSerializable serMethod = Serializable.SerializableUtil.GetSerializableMethod(_targetObject, targetType);
      serMethod.Fill(_info, _targetObject);
    }
  }
}
