/*
 * Handles List`1 by writing its items as an object array under "values". Fill finds the list
 * type's constructor taking one int and runs it on the existing instance with the item count as
 * capacity, then adds the items. Constructors that are found are cached per closed list type in a
 * static dictionary shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class GenericListSerializable : IFixedSerializable
  {
    /// <summary>
    /// Only successful lookups are stored, so a type without an int constructor is searched again
    /// on every call.
    /// </summary>
    private static ConcurrentDictionary<Type, ConstructorInfo> _constructor = new ConcurrentDictionary<Type, ConstructorInfo>();

    public void Fill(SerializationInfo info, object target)
    {
      object[] values = (object[])info.GetValue("values", typeof(object[]));
      if (values == null)
        throw new SerializationException("values not found");

      ConstructorInfo ctor = FindConstructor(target.GetType());
      // The capacity equals the item count; for example, 3 items give capacity 3, so the adds
      // below fit without growing the list.
      ctor.Invoke(target, new object[] {values.Length});

      IList list = target as IList;
      if (list == null)
        throw new ArgumentException("object should be ICollection but is: " + target.GetType());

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
      if (targetType.Namespace == "System.Collections.Generic" && targetType.Name == "List`1")
        return true;

      return false;
    }

    private static ConstructorInfo FindConstructor(Type targetType)
    {
      if (_constructor.TryGetValue(targetType, out var ctor))
        return ctor;

      // DeclaredConstructors also lists non-public constructors; the first one with a single int
      // parameter is taken.
      IEnumerable<ConstructorInfo> ctors = targetType.GetTypeInfo().DeclaredConstructors;

      foreach (var constructorInfo in ctors)
      {
        ParameterInfo[] parameters = constructorInfo.GetParameters();
        if (parameters.Length == 1 && parameters[0].ParameterType == typeof(int))
        {
          // Two threads may both search and store for the same type; each stores the constructor
          // found for that type.
          _constructor[targetType] = constructorInfo;
          return constructorInfo;
        }
      }

      return null;
    }
  }
}
