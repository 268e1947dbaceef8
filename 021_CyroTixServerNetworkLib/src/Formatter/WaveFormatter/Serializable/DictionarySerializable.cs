/*
 * Handles Dictionary<TKey,TValue> and qualifying subclasses by writing keys and values as two
 * parallel object arrays, "Keys" and "Values", where index i of one belongs to index i of the
 * other. Fill runs the parameterless constructor on the existing instance and re-adds each pair.
 * The rebuilt dictionary therefore uses whatever comparer that constructor sets up.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public class DictionarySerializable : IFixedSerializable
  {
    public void Fill(SerializationInfo info, object target)
    {
      // Running the constructor in place is what prepares the dictionary before any Add.
      target.GetType().GetConstructor(new Type[0]).Invoke(target, new object[0]);

      IDictionary dictionary = target as IDictionary;
      if (dictionary == null)
        throw new ArgumentException("object should be IDictionary but is: " + target.GetType());

      object[] keys = info.GetValue("Keys", typeof(object[])) as object[];
      if (keys == null)
        throw new ArgumentException("serializationInfo for Dictionary doesn't contain 'Keys'");
      object[] values = info.GetValue("Values", typeof(object[])) as object[];
      if (values == null)
        throw new ArgumentException("serializationInfo for Dictionary doesn't contain 'Values'");
      // Arrays of different lengths are rejected here, before any pair is added.
      if (keys.Length != values.Length)
        throw new SerializationException("Keys and Values should have the same length");

      for (int i = 0; i < keys.Length; i++)
      {
        object key = keys[i];
        object value = values[i];
        // IDictionary.Add throws on a duplicate key, so repeated keys in the data fail at this
        // point.
        dictionary.Add(key, value);
      }
    }

    public void GetObjectData(SerializationInfo info, object target)
    {
      IDictionary dictionary = target as IDictionary;

      object[] keys = new object[dictionary.Count];
      object[] values = new object[dictionary.Count];

      // One pass over Keys with a lookup for each key keeps the arrays aligned; for example, {a:1,
      // b:2} becomes Keys [a, b] and Values [1, 2].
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

    /// <summary>
    /// GetConstructor with an empty type array finds only a public parameterless instance
    /// constructor, and the exact Dictionary`2 type skips that test.
    /// </summary>
    public bool IsSerializable(object o, Type targetType)
    {
      // a subclass (as SerializableDictionary) with a parameterless constructor the same way: the runtime's own
      // serialization of a dictionary writes its comparer, which this runtime cannot read back
      for (Type type = targetType; type != null; type = type.BaseType)
        if (type.Namespace == "System.Collections.Generic" && type.Name == "Dictionary`2" && (type == targetType || targetType.GetConstructor(new Type[0]) != null))
          return true;

      return false;
    }
  }
}
