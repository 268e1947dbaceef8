/*
 * Handles ReadOnlyCollection`1, whose items travel as an object array under "values". Fill builds
 * a List<T> of the same element type sized to the item count and fills it. It then runs the
 * collection's first declared constructor on the existing instance with that list as the only
 * argument. The matching List<T> type is derived from the read-only type's assembly-qualified name
 * and cached.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Linq;
using System.Collections;
using System.Collections.Concurrent;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class ReadOnlyCollectionSerializable : IFixedSerializable
  {
    private const string ReadOnlyCollectionType = "System.Collections.ObjectModel.ReadOnlyCollection";
    /// <summary>
    /// Maps each closed read-only type to its List&lt;T&gt; type; entries are never removed.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Type> ReadOnlyListTypeCache = new ConcurrentDictionary<Type, Type>();

    public void Fill(SerializationInfo info, object target)
    {
      object[] values = (object[])info.GetValue("values", typeof(object[]));
      if (values == null)
        throw new SerializationException("values not found");

      // The second argument to Activator is the List<T> capacity, set to the item count.
      IList list = (IList)Activator.CreateInstance(GetListType(target.GetType()), values.Length);
      if (list == null)
        throw new ArgumentException("object should be ICollection but is: " + target.GetType());

      for (int i = 0; i < values.Length; i++)
        list.Add(values[i]);

      // The first declared constructor is invoked with the filled list as its single argument.
      target.GetType().GetTypeInfo().DeclaredConstructors.First().Invoke(target, new object[] { list });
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
      return IsReadyOnlyCollection(targetType);
    }

    public static bool IsReadyOnlyCollection(Type targetType)
    {
      if (targetType.Namespace == "System.Collections.ObjectModel" && targetType.Name == "ReadOnlyCollection`1")
        return true;

      return false;
    }

    public static Type GetListType(Type readonlyType)
    {
      if (ReadOnlyListTypeCache.TryGetValue(readonlyType, out var result))
        return result;

      int len = ReadOnlyCollectionType.Length;
      string name = readonlyType.AssemblyQualifiedName;

      // The prefix "System.Collections.ObjectModel.ReadOnlyCollection" is cut from the
      // assembly-qualified name and replaced with the List prefix, keeping the generic arguments
      // and assembly part. For example, "...ReadOnlyCollection`1[[System.Int32, ...]], mscorlib,
      // ..." becomes "System.Collections.Generic.List`1[[System.Int32, ...]], mscorlib, ...". A
      // null result from Type.GetType is cached too.
      result = Type.GetType("System.Collections.Generic.List" + name.Substring(len, name.Length - len));
      ReadOnlyListTypeCache[readonlyType] = result;
      return result;
    }
  }
}
