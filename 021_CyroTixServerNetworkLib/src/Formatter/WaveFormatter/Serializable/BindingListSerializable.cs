/*
 * IFixedSerializable handler for BindingList`1. It writes the items as one object array under
 * "values". On read, it runs the parameterless constructor on the existing instance and then adds
 * the items back one by one.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class BindingListSerializable : IFixedSerializable
  {
    public void Fill(SerializationInfo info, object target)
    {
      // ConstructorInfo.Invoke with a target runs the constructor on this instance in place,
      // setting up its state before Add is used.
      target.GetType().GetConstructor(new Type[0]).Invoke(target, new object[0]);
      IList list = target as IList;
      if (list == null)
        throw new ArgumentException("object should be ICollection but is: " + target.GetType());

      object[] values = (object[])info.GetValue("values", typeof(object[]));
      if (values == null)
        throw new SerializationException("values not found");

      for (int i = 0; i < values.Length; i++)
        list.Add(values[i]);
    }

    public void GetObjectData(SerializationInfo info, object target)
    {
      IList list = target as IList;
      if (list == null)
        throw new ArgumentException("object should be ICollection but is: " + target.GetType());

      object[] values = new object[list.Count];

      for (int i = 0; i < list.Count; i++)
        values[i] = list[i];

      info.AddValue("values", values, typeof(object[]));
    }

    public bool IsSerializable(object o, Type targetType)
    {
      // The match is by namespace and generic name, so every BindingList<T> qualifies but
      // subclasses do not.
      if (targetType.Namespace == "System.ComponentModel" && targetType.Name == "BindingList`1")
        return true;

      return false;
    }
  }
}
