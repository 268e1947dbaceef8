/*
 * Writes one object to the formatter stream, choosing its encoding in a fixed order. A null gets a
 * Null marker. A primitive gets a Primitive marker followed by the value. Otherwise the object
 * goes to array serialization, then to a type with an IFixedSerializable handler, else to standard
 * field serialization.
 */
using System;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action
{
  internal sealed class SerializeObjectAction : ISerializeAction
  {
    public SerializeObjectAction(object o)
    {
      TargetObject = o;
      // The type check runs when the action is created, so an unsupported type fails while the
      // action is queued rather than when it runs.
      FormatterUtil.CheckUnsupportedTypes(TargetObject);
    }

    public object TargetObject { get; }

    public void Execute(FormatterContext context)
    {
      if (TargetObject == null)
      {
        context.Stream.WriteByte((byte)FormatterType.Null);
        return;
      }

      var targetType = TargetObject.GetType();

      if (context.HandleAsPrimitive(targetType))
      {
        context.Stream.WriteByte((byte)FormatterType.Primitive);
        context.WritePrimitive(targetType, TargetObject);
        return;
      }

      // Arrays are tested before the handler lookup, so an array never reaches an
      // IFixedSerializable handler.
      if (TargetObject is Array array)
      {
        WaveFormatter.ArraySerialize(context, array);
      }
      else if (Serializable.SerializableUtil.GetSerializableMethod(TargetObject, targetType) != null)
      {
        WaveFormatter.SerializableSerialization(context, TargetObject);
      }
      else
        WaveFormatter.StandardSerialization(context, TargetObject);
    }
  }
}
