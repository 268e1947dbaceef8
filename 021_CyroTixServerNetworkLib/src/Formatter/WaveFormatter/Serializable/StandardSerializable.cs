/*
 * Fallback handler for any object implementing ISerializable. It writes through the object's own
 * GetObjectData. It reads by running the type's serialization constructor, taking
 * SerializationInfo and StreamingContext, on the existing instance. Both directions use a
 * StreamingContext with all states set.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class StandardSerializable : IFixedSerializable
  {
    public static readonly StreamingContext StreamingContext = new StreamingContext(StreamingContextStates.All);

    public void Fill(SerializationInfo info, object target)
    {
      Type targetType = target.GetType();
      ConstructorInfo serCtor = FormatterUtil.GetSerializationConstructor(targetType);
      // A type without a serialization constructor fails here, with its name in the message.
      if (serCtor == null)
        throw new ArgumentException("type: " + targetType.AssemblyQualifiedName + " does not contain a serialization constructor");
      serCtor.Invoke(target, new object[] { info, StreamingContext });
    }

    public void GetObjectData(SerializationInfo info, object target)
    {
      ISerializable s = (target as ISerializable);

      if (s == null)
        throw new ArgumentException("object of type: " + target.GetType() + " is not ISerializable and no hardcoded way to serialize it found");

      s.GetObjectData(info, StreamingContext);
    }

    public bool IsSerializable(object o, Type targetType)
    {
      // The decision rests on the instance, not on targetType.
      if (o is ISerializable)
        return true;

      return false;
    }
  }
}
