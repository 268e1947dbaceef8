/*
 * Handles ReadOnlyDictionary`2, writing it as parallel "Keys" and "Values" arrays as
 * DictionarySerializable does. Fill rebuilds a Dictionary<TKey,TValue> of the matching type and
 * adds the pairs. It then runs the read-only dictionary's first declared constructor on the
 * existing instance with that dictionary. The Dictionary type is found by rewriting the read-only
 * type's assembly-qualified name and is cached per type.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class ReadOnlyDictionarySerializable : IFixedSerializable
  {
    private const string ObjectModelAssembly = "System.ObjectModel";
    private const string DictionaryType = "System.Collections.ObjectModel.ReadOnlyDictionary";

    private static readonly ConcurrentDictionary<Type, Type> ReadOnlyDictionaryTypeCache = new ConcurrentDictionary<Type, Type>();

    public void Fill(SerializationInfo info, object target)
    {
      object[] keys = info.GetValue("Keys", typeof(object[])) as object[];
      if (keys == null)
        throw new ArgumentException("serializationInfo for Dictionary doesn't contain 'Keys'");
      object[] values = info.GetValue("Values", typeof(object[])) as object[];
      if (values == null)
        throw new ArgumentException("serializationInfo for Dictionary doesn't contain 'Values'");
      if (keys.Length != values.Length)
        throw new SerializationException("Keys and Values should have the same length");

      // The parameterless Activator call gives the new dictionary its default comparer.
      IDictionary dictionary = (IDictionary)Activator.CreateInstance(GetDictionaryType(target.GetType()));

      for (int i = 0; i < keys.Length; i++)
      {
        object key = keys[i];
        object value = values[i];
        // IDictionary.Add throws if the key arrays contain a duplicate.
        dictionary.Add(key, value);
      }

      target.GetType().GetTypeInfo().DeclaredConstructors.First().Invoke(target, new object[] { dictionary });
    }

    public void GetObjectData(SerializationInfo info, object target)
    {
      IDictionary dictionary = target as IDictionary;

      object[] keys = new object[dictionary.Count];
      object[] values = new object[dictionary.Count];

      int i = 0;
      foreach (object key in dictionary.Keys)
      {
        keys[i] = key;
        values[i] = dictionary[key];
        i++;
      }

      info.AddValue("Keys", keys);
      info.AddValue("Values", values);
    }

    public bool IsSerializable(object o, Type targetType)
    {
      return IsReadOnlyDictionary(targetType);
    }

    public static bool IsReadOnlyDictionary(Type targetType)
    {
      if (targetType.Namespace == "System.Collections.ObjectModel" && targetType.Name == "ReadOnlyDictionary`2")
        return true;

      return false;
    }

    public static Type GetDictionaryType(Type readonlyType)
    {
      if (ReadOnlyDictionaryTypeCache.TryGetValue(readonlyType, out var result))
        return result;

      int len = DictionaryType.Length;
      string name = readonlyType.AssemblyQualifiedName;
      // The ReadOnlyDictionary prefix is swapped for the Dictionary prefix, keeping the rest. For
      // example, "...ReadOnlyDictionary`2[[K],[V]], System.ObjectModel, ..." becomes
      // "System.Collections.Generic.Dictionary`2[[K],[V]], System.ObjectModel, ...".
      string targetType = "System.Collections.Generic.Dictionary" + name.Substring(len, name.Length - len);
      // If the read-only type comes from System.ObjectModel, that name is its last occurrence, at
      // the end, and is swapped for System.Collections. If the name holds no System.ObjectModel,
      // it stays as it is.
      int index = targetType.LastIndexOf(ObjectModelAssembly);
      if (index > -1)
        targetType = targetType.Substring(0, index) + "System.Collections" + targetType.Substring(index + ObjectModelAssembly.Length, targetType.Length - ObjectModelAssembly.Length - index);
      result = Type.GetType(targetType);
      // A null result from Type.GetType is cached as well.
      ReadOnlyDictionaryTypeCache[readonlyType] = result;
      return result;
    }
  }
}
