/*
 * Describes a type's fields for the wave formatter. The sender writes the type, reference id and
 * each field's name and type once, then writes each instance as values in that field order. The
 * receiver rebuilds the description by matching names and exact field types against its local
 * type. Fields it cannot match keep a null entry plus the sent type, so their values are still
 * read and thrown away to keep the stream aligned. Serialize pairs with Deserialize and
 * SerializeObject with DeserializeObject; the receiver's dictionary is filled in the order names
 * arrived, and values are read back by walking it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Container
{
  public class ObjectDescription
  {
    private readonly Type _targetType;
    private readonly Dictionary<string, FieldInfo> _fields = new Dictionary<string, FieldInfo>();
    /// <summary>
    /// Set only by Deserialize: it maps each unmatched field name to the type the sender named; it
    /// is null for descriptions built by either constructor.
    /// </summary>
    private Dictionary<string, Type> _unknownFieldTypes;

    public ObjectDescription(Type targetType, long referenceId)
    {
      _targetType = targetType;
      // Keys come from GetMemberName, so inherited fields get a prefixed key; if two fields
      // produce the same key, the indexer keeps the last.
      foreach (FieldInfo fieldInfo in FormatterUtil.GetFieldList(targetType))
      {
        string key = GetMemberName(_targetType, fieldInfo);
        _fields[key] = fieldInfo;
      }
      Id = referenceId;
    }

    /// <summary>
    /// Uses the given dictionary as is, including null entries for unmatched fields.
    /// </summary>
    public ObjectDescription(Type targetType, long referenceId, Dictionary<string, FieldInfo> fields)
    {
      Id = referenceId;
      _fields = fields;
      _targetType = targetType;
    }

    public long Id { get; }

    public Type TargetType => _targetType;

    public int Count => _fields.Count;

    public void Serialize(FormatterContext context)
    {
      var stream = context.Stream;
      context.WriteType(_targetType);
      PrimitiveSerialization.WriteReference(stream, Id);
      // The count is sent as a ushort, and the reader loops that many times reading a name and a
      // type.
      PrimitiveSerialization.WriteUShort(stream, (ushort)_fields.Count);
      foreach (var member in _fields)
      {
        context.WriteString(member.Key);
        context.WriteType(member.Value.FieldType);
      }
    }

    public static ObjectDescription Deserialize(FormatterContext context)
    {
      var stream = context.Stream;
      Type targetType = context.ReadType();
      long id = PrimitiveSerialization.ReadReference(stream);
      var count = PrimitiveSerialization.ReadUShort(stream);

      // These are the fields of the type as resolved on the receiving side.
      FieldInfo[] members = FormatterUtil.GetFieldList(targetType);
      var fields = new Dictionary<string, FieldInfo>();
      var unknownFieldTypes = new Dictionary<string, Type>();

      for (int i = 0; i < count; i++)
      {
        string name = context.ReadString();
        Type type = context.ReadType();
        foreach (FieldInfo member in members)
        {
          // A match needs both the same key and the exact same field type; a field whose type
          // differs on the two sides is treated as unknown.
          if (GetMemberName(targetType, member) == name && type == member.FieldType)
          {
            fields[name] = member;
            break;
          }
        }
        // A null entry marks a field this side cannot set, and its sent type is kept so the value
        // can still be skipped.
        if (fields.ContainsKey(name) == false)
        {
          fields[name] = null;
          unknownFieldTypes[name] = type;
        }
      }

      return new ObjectDescription(targetType, id, fields) { _unknownFieldTypes = unknownFieldTypes };
    }

    public void SerializeObject(FormatterContext context, object graph)
    {
      // The reference id of this particular instance comes from the context, not the description's
      // Id; the out flag is discarded.
      long id = context.GetObjectId(graph, out _);
      var stream = context.Stream;

      PrimitiveSerialization.WriteReference(stream, id);
      foreach (var field in _fields)
      {
        // Entries with no local field write a Hole byte in place of a value.
        if (field.Value == null)
        {
          stream.WriteByte((byte)FormatterType.Hole);
          continue;
        }
        object memberObject = field.Value.GetValue(graph);
        // Primitive fields are written raw without a head; all others go through WriteHead.
        if (context.HandleAsPrimitive(field.Value.FieldType))
        {
          if (field.Value != null)
            context.WritePrimitive(field.Value.FieldType, memberObject);
          else
            stream.WriteByte((byte)FormatterType.NotSet);
        }
        else
          context.WriteHead(memberObject);
      }
    }

    public object DeserializeObject(FormatterContext context)
    {
      var stream = context.Stream;
      long id = PrimitiveSerialization.ReadReference(context.Stream);

      // important: This reference has to be in the list before the object is deserialized
      object result = context.GetOrCreateObject(id, _targetType);

      foreach (var field in _fields)
      {
        if (field.Value == null)
        {
          // a field this side doesn't have: the sender wrote its value by the type its description named
          Type unknownType = _unknownFieldTypes[field.Key];
          // The value is read only to advance the stream and is then discarded.
          if (context.HandleAsPrimitive(unknownType))
            context.ReadPrimitive(unknownType);
          else
            context.ReadHead();
          continue;
        }
        // Primitive fields are read raw, matching the headless write in SerializeObject.
        if (context.HandleAsPrimitive(field.Value.FieldType))
        {
          if (field.Value != null)
          {
            object value = context.ReadPrimitive(field.Value.FieldType);
            field.Value.SetValue(result, value);
          }
          else
            stream.WriteByte((byte)FormatterType.NotSet);
        }
        else
        {
          // ReadHead reads whatever WriteHead produced for the field, and reflection stores it on
          // the object.
          object value = context.ReadHead();
          field.Value.SetValue(result, value);
        }
      }
      return result;
    }

    /// <summary>
    /// Inherited fields get their declaring type's name as a prefix. With targetType Derived, a
    /// field Name declared on Base gives "Base_Name", while one declared on Derived stays "Name".
    /// Each side computes this with its own types.
    /// </summary>
    internal static string GetMemberName(Type targetType, FieldInfo member)
    {
      string memberName = member.Name;
      if (targetType != member.DeclaringType && member.DeclaringType != null)
        memberName = member.DeclaringType.Name + "_" + memberName;
      return memberName;
    }
  }
}
