using System;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable
{
  public static class SerializableUtil
  {
    // everything that should be serialized in a special way as GenericList or ReadOnlyCollection
    // has to be at the beginning of the array
    private static readonly IFixedSerializable[] FixedSerializationMethods = new IFixedSerializable[]
      {
        new ReadOnlyCollectionSerializable(),
        new ReadOnlyDictionarySerializable(),
        new DictionarySerializable(),
        new GenericListSerializable(),
        new BindingListSerializable(),
        new ExceptionSerializable(),
        new StandardSerializable(),
      };

    /// <summary>
    /// The first match wins. ExceptionSerializable precedes StandardSerializable, so matching
    /// exceptions take the message path even though they are ISerializable. Null means no fixed
    /// method applies.
    /// </summary>
    public static IFixedSerializable GetSerializableMethod(object o, Type targetType)
    {
      foreach (IFixedSerializable serializable in FixedSerializationMethods)
      {
        if (serializable.IsSerializable(o, targetType))
          return serializable;
      }
      return null;
    }
  }
}
