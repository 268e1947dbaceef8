/*
 * Holds the state of one wave-format serialization or deserialization pass over a single stream:
 * string and type interning, object identity tables, type descriptions and the containers of
 * deferred actions. WriteHead writes a compact header for each value and inlines primitives. A
 * reference-type object gets a full header only the first time it is seen and a back-reference
 * after that, while its body is deferred through the action queue. ReadHead reverses this by
 * creating the object or looking it up from the header. Each distinct string, including each type
 * name, is written once and then referred to by numeric id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Text;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Container;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public class FormatterContext
    {
        /// <summary>
        /// Process-wide caches shared by every context, hence concurrent; they hold mapped type
        /// names and resolved types so name mapping and reflection run once per type.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> ReadTypeCache = new ConcurrentDictionary<string, Type>();
        private static readonly ConcurrentDictionary<Type, string> WriteTypeCache = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// Write-side string interning: each new string gets id Count+1, so ids start at 1 and 0
        /// stays free to mean null.
        /// </summary>
        internal Dictionary<string, long> StringHashset = new Dictionary<string, long>();
        /// <summary>
        /// Read-side table from reference id to the object created or registered for it;
        /// back-references are resolved through it.
        /// </summary>
        internal Dictionary<long, object> ObjTable = new Dictionary<long, object>();

        /// <summary>
        /// Read-side counterpart of StringHashset, filled as each string arrives with its bytes.
        /// </summary>
        private readonly Dictionary<long, string> _stringTable = new Dictionary<long, string>();
        /// <summary>
        /// Counter for description ids; it starts at 0 and is separate from the object ids handed
        /// out by the ObjectIDGenerator.
        /// </summary>
        private long _referenceId;

        /// <summary>
        /// Descriptions are indexed both by id and by type, and GetOrCreateDescription and
        /// AddDescription update both tables together.
        /// </summary>
        private readonly Dictionary<long, ObjectDescription> _referenceObjectDescriptionTable = new Dictionary<long, ObjectDescription>();
        private readonly Dictionary<Type, ObjectDescription> _typeObjectDescriptionTable = new Dictionary<Type, ObjectDescription>();

        /// <summary>
        /// Deferred body actions come back out in the order they were enqueued.
        /// </summary>
        private readonly Queue<ISerializeAction> _actionQueue = new Queue<ISerializeAction>();
        /// <summary>
        /// Despite their names, the pre-post and post containers are stacks, so their actions come
        /// back last in, first out.
        /// </summary>
        private readonly Stack<ISerializeAction> _prePostQueue = new Stack<ISerializeAction>();
        private readonly Stack<ISerializeAction> _postQueue = new Stack<ISerializeAction>();

        public FormatterContext(Stream stream)
        {
            Stream = stream;
        }

        /// <summary>
        /// The post-increment returns the current value, so the first call yields 0, the next 1,
        /// and so on.
        /// </summary>
        internal long GetNextId()
        {
            return _referenceId++;
        }

        /// <summary>
        /// ObjectIDGenerator tracks instances by reference identity, so two equal but distinct
        /// objects get different ids; first is true only on the first call for an instance.
        /// </summary>
        internal long GetObjectId(object o, out bool first)
        {
            return _idGenerator.GetId(o, out first);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that was never registered;
        /// it does not return null.
        /// </summary>
        internal object GetObjectById(long refId)
        {
            return (ObjTable[refId]);
        }

        /// <summary>
        /// An object already registered under the id is returned unchanged. Otherwise a new
        /// instance of targetType is made through FormatterUtil and registered at once, so later
        /// references to the same id resolve to this instance.
        /// </summary>
        internal object GetOrCreateObject(long refId, Type targetType)
        {
            if (ObjTable.TryGetValue(refId, out object obj))
            {
                return (obj);
            }
            obj = FormatterUtil.GetObjectFor(targetType);
            ObjTable[refId] = obj;
            return obj;
        }

        /// <summary>
        /// Same contract for arrays: rankLen holds each dimension's length, and the constructor for
        /// that rank gets one boxed int per dimension, e.g. rank 2 with rankLen {2, 3} is invoked
        /// with (2, 3).
        /// </summary>
        internal object GetOrCreateArrayObject(long refId, Type targetType, int rank, int[] rankLen)
        {
            if (ObjTable.TryGetValue(refId, out object obj))
            {
                return (obj);
            }

            ConstructorInfo tc = FormatterUtil.GetArrayConstructor(targetType, rank);
            Array o;
            if (rank == 1)
            {
                o = (Array)tc.Invoke(new object[] { rankLen[0] });
            }
            else
            {
                object[] parameters = new object[rank];
                for (int i = 0; i < rank; i++)
                {
                    parameters[i] = rankLen[i];
                }
                o = (Array)tc.Invoke(parameters);
            }
            ObjTable[refId] = o;
            return o;
        }

        /// <summary>
        /// Replaces any entry already registered under the same id.
        /// </summary>
        internal void RegisterObject(long refId, object obj) 
        { 
            ObjTable[refId] = obj;
        }

        internal Stream Stream { get; }

        internal void Enqueue(ISerializeAction action)
        {
            _actionQueue.Enqueue(action);
        }

        /// <summary>
        /// Returns null on empty instead of throwing, so callers can loop until null; the post and
        /// pre-post variants follow the same rule.
        /// </summary>
        internal ISerializeAction Dequeue()
        {
            if (_actionQueue.Count == 0)
            {
                return (null);
            }
            return (_actionQueue.Dequeue());
        }

        internal void EnqueuePost(ISerializeAction action)
        {
            _postQueue.Push(action);
        }

        internal ISerializeAction DequeuePost()
        {
            if (_postQueue.Count == 0)
            {
                return (null);
            }
            return (_postQueue.Pop());
        }

        internal void EnqueuePrepost(ISerializeAction action)
        {
            _prePostQueue.Push(action);
        }

        internal ISerializeAction DequeuePrePost()
        {
            if (_prePostQueue.Count == 0)
            {
                return (null);
            }
            return (_prePostQueue.Pop());
        }

        /// <summary>
        /// Ids from this generator start at 1 and are independent of the description ids from
        /// _referenceId.
        /// </summary>
        private readonly ObjectIDGenerator _idGenerator = new ObjectIDGenerator();

        /// <summary>
        /// The first request for a type creates a description with the next id and stores it under
        /// both type and id; first reports whether it was just created.
        /// </summary>
        internal ObjectDescription GetOrCreateDescription(Type targetType, out bool first)
        {
            
            if (_typeObjectDescriptionTable.TryGetValue(targetType, out ObjectDescription od))
            {
                first = false;
                return (od);
            }
            first = true;
            od = new ObjectDescription(targetType, GetNextId());
            _typeObjectDescriptionTable[targetType] = od;
            _referenceObjectDescriptionTable[od.Id] = od;
            return od;
        }

        /// <summary>
        /// Lookup only: both overloads return null instead of creating a description when nothing
        /// is stored.
        /// </summary>
        internal ObjectDescription GetDescription(Type targetType)
        {
            if (!_typeObjectDescriptionTable.TryGetValue(targetType, out ObjectDescription od))
            {
                return null;
            }
            return od;
        }

        internal ObjectDescription GetDescription(long referenceId)
        {
            if (!_referenceObjectDescriptionTable.TryGetValue(referenceId, out ObjectDescription od))
            {
                return null;
            }
            return od;
        }

        /// <summary>
        /// Registers an existing description under its own id and type, replacing any earlier entry
        /// for either key.
        /// </summary>
        internal void AddDescription(ObjectDescription desc)
        {
            _referenceObjectDescriptionTable[desc.Id] = desc;
            _typeObjectDescriptionTable[desc.TargetType] = desc;
        }

        /// <summary>
        /// Header per case: null writes a Null marker; a primitive writes ObjectBoxed, its type and
        /// its value; a struct goes to WaveFormatter.StructSerialization; any other object writes
        /// ObjectFirst, SimpleArrayFirst or ArrayFirst with id and type the first time, and
        /// ObjectReference with only its id afterwards.
        /// </summary>
        internal void WriteHead(object val)
        {
            // The surrogate replaces the value before anything else, so the type, the id and the
            // header all describe the surrogate and not the original.
            val = FormatterUtil.SurrogateObject(val);
            Stream targetStream = Stream;
            if (val == null)
            {
                targetStream.WriteByte((byte)FormatterType.Null);
                return;
            }
            Type type = val.GetType();

            // The types accepted by HandleAsPrimitive are written inline at every occurrence and
            // never get an object id; strings are still shared through WriteString's interning.
            if (HandleAsPrimitive(type))
            {
                WriteMarker(FormatterType.ObjectBoxed);
                WriteType(type);
                WritePrimitive(type, val);
                return;
            }

            // Struct values bypass the id tracking below.
            if (TypeUtil.IsStruct(type))
            {
                WaveFormatter.StructSerialization(this, val);
                return;
            }

            bool first;
            long referenceId = GetObjectId(val, out first);
            // Only the header is written now and the body is deferred through the action queue. A
            // cycle leading back to this object therefore finds it already numbered and emits a
            // reference instead of recursing.
            if (first)
            {
                if (type.IsArray)
                {
                    Array arr = (Array)val;
                    // A one-dimensional array writes only its length, through WriteReference, and
                    // ReadHead reads it back with ReadReference.
                    if (arr.Rank == 1)
                    {
                        Stream.WriteByte((byte)FormatterType.SimpleArrayFirst);
                        PrimitiveSerialization.WriteReference(Stream, referenceId);
                        WriteType(type);
                        PrimitiveSerialization.WriteReference(Stream, arr.Length);
                        Enqueue(new SerializeObjectAction(val));
                    }
                    else
                    {
                        Stream.WriteByte((byte)FormatterType.ArrayFirst);
                        PrimitiveSerialization.WriteReference(Stream, referenceId);
                        WriteType(type);
                        // Multi-dimensional arrays write the rank as a ushort and then each
                        // dimension's length as an int, e.g. a [2,3] array writes 2, then 2 and 3.
                        int rank = arr.Rank;
                        PrimitiveSerialization.WriteUShort(Stream, (ushort)rank);
                        for (int i = 0; i < rank; i++)
                        {
                            PrimitiveSerialization.WriteInt(Stream, arr.GetLength(i));
                        }
                        Enqueue(new SerializeObjectAction(val));
                    }
                }
                else
                {
                    Type realType = val.GetType();
                    targetStream.WriteByte((byte)FormatterType.ObjectFirst);
                    PrimitiveSerialization.WriteReference(targetStream, referenceId);
                    WriteType(realType);

                    Enqueue(new SerializeObjectAction(val));
                }
            }
            else
            {
                // On a repeat occurrence only the id is written, and the reader resolves it
                // through ObjTable.
                targetStream.WriteByte((byte)FormatterType.ObjectReference);
                PrimitiveSerialization.WriteReference(targetStream, referenceId);
            }
        }

        /// <summary>
        /// When formatterType is NotSet the marker is read from the stream; otherwise the caller
        /// has already consumed it and passes it in.
        /// </summary>
        internal object ReadHead(FormatterType formatterType = FormatterType.NotSet)
        {
            Stream targetStream = Stream;

            FormatterType flag = formatterType == FormatterType.NotSet ? ReadMarker() : formatterType;

            switch (flag)
            {
                case FormatterType.Null:
                    return (null);
                case FormatterType.UnknownType:
                    return null;
                case FormatterType.ObjectBoxed:
                    Type primitiveType = ReadType();
                    return ReadPrimitive(primitiveType);
                // WaveFormatter handles the serializable, description, value and array markers for
                // their effect on this context, and this method returns null for them, as it does
                // for Null and UnknownType.
                case FormatterType.ObjectSerializable:
                    WaveFormatter.SerializableDeserialization(this);
                    return null;
                case FormatterType.ObjectDescription:
                case FormatterType.ObjectValues:
                    WaveFormatter.StandardDeserialization(this, flag);
                    return null;
                case FormatterType.Array:
                    WaveFormatter.ArrayDeserialize(this, flag);
                    return null;
                // The empty instance is created and registered under its id before anything else
                // is read, so later references to the same id resolve to it.
                case FormatterType.ObjectFirst:
                    {
                        long refId = PrimitiveSerialization.ReadReference(targetStream);
                        Type sourceType = ReadType();
                        return GetOrCreateObject(refId, sourceType);
                    }
                case FormatterType.ArrayFirst:
                    {
                        long refId = PrimitiveSerialization.ReadReference(Stream);
                        Type sourceType = ReadType();
                        ushort rank = PrimitiveSerialization.ReadUShort(Stream);
                        int[] rankLen = new int[rank];
                        for (int i = 0; i < rank; i++)
                        {
                            rankLen[i] = PrimitiveSerialization.ReadInt(Stream);
                        }
                        return GetOrCreateArrayObject(refId, sourceType, rank, rankLen);
                    }
                case FormatterType.SimpleArrayFirst:
                    {
                        long refId = PrimitiveSerialization.ReadReference(Stream);
                        Type sourceType = ReadType();
                        // The count is read with ReadReference because WriteHead wrote arr.Length
                        // with WriteReference, and it is narrowed back to int.
                        int count = (int)PrimitiveSerialization.ReadReference(Stream);
                        return GetOrCreateArrayObject(refId, sourceType, 1, new int[]{count});
                    }
                case FormatterType.ObjectReference:
                    {
                        long refId = PrimitiveSerialization.ReadReference(targetStream);
                        return GetObjectById(refId);
                    }
                case FormatterType.Struct:
                case FormatterType.StructDescription:
                    return WaveFormatter.StructDeserialization(this, flag);
            }
            throw new NotSupportedException("unsupported flag: " + flag);
        }

        /// <summary>
        /// RuntimeType is matched by name because it is the non-public class behind Type objects;
        /// this sends Type values down the primitive path, where WritePrimitive writes them as type
        /// names.
        /// </summary>
        internal bool HandleAsPrimitive(Type type)
        {
            return type.IsEnum || type.IsPrimitive ||
                   (type.Name == "RuntimeType" && type.Namespace == "System") ||
                   type == typeof(string) ||
                   type == typeof(decimal) ||
                   type == typeof(DateTime) ||
                   type == typeof(DBNull) ||
                   type == typeof(System.Globalization.CultureInfo) ||
                   type == typeof(Guid);
        }

       
        /// <summary>
        /// Each distinct string is written once as id, length and bytes; later writes of it emit
        /// only the id, and null emits id 0. In a fresh context, writing "abc" twice gives id 1,
        /// length 3 and the three bytes, then id 1 alone.
        /// </summary>
        public void WriteString(string str, Encoding encoding = null)
        {
            Dictionary<string, long> hTable = StringHashset;
            if (str == null)
            {
                PrimitiveSerialization.WriteReference(Stream, 0);
                return;
            }
            if (hTable.TryGetValue(str, out long hashValue))
            {
                PrimitiveSerialization.WriteReference(Stream, hashValue);
                return;
            }

            // Ids follow the table's count and the table never shrinks, so every id is unique
            // within the context.
            hashValue = hTable.Count + 1;
            hTable[str] = hashValue;
            PrimitiveSerialization.WriteReference(Stream, hashValue);
            // The encoding is not recorded in the stream and only matters on the first write of a
            // string, so the reader must pass the same encoding to ReadString; null means UTF-8.
            byte[] data = encoding?.GetBytes(str) ?? Encoding.UTF8.GetBytes(str);
            PrimitiveSerialization.WriteULong(Stream, (uint)data.Length);
            Stream.Write(data, 0, data.Length);
        }

        public string ReadString(Encoding encoding = null)
        {
            // Id 0 means null. A known id returns the cached string without reading further,
            // because the bytes follow only the first occurrence.
            long id = PrimitiveSerialization.ReadReference(Stream);
            if (id == 0)
            {
                return null;
            }
            Dictionary<long, string> lTable = _stringTable;
            if (lTable.TryGetValue(id, out string line))
            {
                return line;
            }
            
            ulong length = PrimitiveSerialization.ReadULong(Stream);
            byte[] data = new byte[length];
            // ReadExactly throws at end of stream instead of filling the buffer only partly.
            Stream.ReadExactly(data, 0, (int) length);
            line = encoding?.GetString(data, 0, data.Length) ?? Encoding.UTF8.GetString(data, 0, data.Length);
            lTable[id] = line;
            return line;
        }

        public FormatterType ReadMarker()
        {
            return ((FormatterType) Stream.ReadByte());
        }

        public void WriteMarker(FormatterType marker)
        {
            Stream.WriteByte((byte) marker);
        }

      
        /// <summary>
        /// A short name from TypeShortener is used if there is one; otherwise the
        /// assembly-qualified name is mapped for the remote side once per type and cached. Either
        /// way the name goes through WriteString, so a repeated type costs only its id.
        /// </summary>
        public void WriteType(Type type)
        {
            string typeName = FormatterUtil.TypeShortener(type);
            if (typeName != null)
            {
                WriteString(typeName);
                return;
            }
            typeName = WriteTypeCache.GetOrAdd(type, (key) =>
            {
                return (WaveFormatterTypeMapper.Map(type.AssemblyQualifiedName, TypeMappingDirection.LocalToRemote));
            });

            WriteString(typeName);
        }

        public Type ReadType()
        {
            // A null name, which is string id 0, means the stream carried no type, and that is an
            // error here.
            string typeName = ReadString();
            if (typeName == null)
            {
                throw new SerializationException("no type found");
            }
            Type t = FormatterUtil.TypeUnshortener(typeName);
            if (t != null)
            {
                return t;
            }
            
            // Resolution tries the unshortener first, then Type.GetType on the mapped name. An
            // unresolvable name throws, and because the factory throws, GetOrAdd stores nothing
            // for it.
            return ReadTypeCache.GetOrAdd(typeName,
                (key) =>
                    {
                        string item = WaveFormatterTypeMapper.Map(typeName, TypeMappingDirection.RemoteToLocal);
                        Type t2 = Type.GetType(item);
                        if (t2 == null)
                        {
                            throw new ArgumentException("type: " + item + " not found");
                        }
                        return (t2);
                    });
        }

        /// <summary>
        /// Each supported type has one fixed encoding, and ReadPrimitive reads it back with the
        /// matching branch; any other type throws.
        /// </summary>
        internal void WritePrimitive(Type targetType, object value)
        {
            Stream targetStream = Stream;
            TypeInfo typeInfo = targetType.GetTypeInfo();
            if (targetType == typeof(int))
            {
                PrimitiveSerialization.WriteInt(targetStream, (int)value);
                return;
            }
            if (targetType == typeof(bool))
            {
                PrimitiveSerialization.WriteBool(targetStream, (bool)value);
                return;
            }
            if (targetType == typeof(char))
            {
                PrimitiveSerialization.WriteChar(targetStream, (char)value);
                return;
            }
            if (targetType == typeof(long))
            {
                PrimitiveSerialization.WriteLong(targetStream, (long)value);
                return;
            }
            if (targetType == typeof(float))
            {
                PrimitiveSerialization.WriteFloat(targetStream, (float)value);
                return;
            }
            if (targetType == typeof(short))
            {
                PrimitiveSerialization.WriteShort(targetStream, (short)value);
                return;
            }
            if (targetType == typeof(double))
            {
                PrimitiveSerialization.WriteDouble(targetStream, (double)value);
                return;
            }
            if (targetType == typeof(decimal))
            {
                PrimitiveSerialization.WriteDecimal(targetStream, (decimal)value);
                return;
            }
            if (targetType == typeof(byte))
            {
                // A byte is one raw stream byte; sbyte below reinterprets the same bits, so -1
                // travels as 0xFF and reads back as -1.
                Stream.WriteByte((byte)value);
                return;
            }

            if (targetType == typeof(ulong))
            {
                PrimitiveSerialization.WriteULong(targetStream, (ulong)value);
                return;
            }
            if (targetType == typeof(ushort))
            {
                PrimitiveSerialization.WriteUShort(targetStream, (ushort)value);
                return;
            }
            if (targetType == typeof(string))
            {
                WriteString((string)value);
                return;
            }
            if (targetType == typeof(uint))
            {
                PrimitiveSerialization.WriteUInt(targetStream, (uint)value);
                return;
            }
            if (targetType == typeof(Type)
                || (targetType.Name == "RuntimeType" && targetType.Namespace == "System")
                || (targetType.Name == "MonoType" && targetType.Namespace == "System"))
            {
                WriteType((Type)value);
                return;
            }
            // Enums travel as an Int32 through Convert.ToInt32 and come back through
            // Enum.ToObject; a value outside the Int32 range, such as a large value of a
            // long-backed enum, throws OverflowException here.
            if (typeInfo.IsEnum)
            {
                PrimitiveSerialization.WriteInt(targetStream, Convert.ToInt32(value));
                return;
            }

            // DBNull has no payload; the reader rebuilds DBNull.Value from the type alone.
            if (targetType == typeof(DBNull))
            {
                return;
            }
            if (targetType == typeof(DateTime))
            {
                var a = (DateTime)value;
                // ToBinary keeps the DateTimeKind along with the ticks, and FromBinary in
                // ReadPrimitive restores both.
                PrimitiveSerialization.WriteLong(targetStream, a.ToBinary());
                return;
            }
            if (targetType == typeof(sbyte))
            {
                Stream.WriteByte((byte)Convert.ToSByte(value));
                return;
            }
            if (targetType == typeof(System.Globalization.CultureInfo))
            {
                System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)value;
                // A culture is sent by its name and rebuilt with new CultureInfo(name) when read.
                WriteString(ci.Name, Encoding.UTF8);
                return;
            }
            if (targetType == typeof(Guid))
            {
                Guid guid = (Guid)value;
                PrimitiveSerialization.WriteGuid(targetStream, guid);
                return;
            }
            throw new ArgumentException("trying to serialize unsupported primitive type: " + targetType);
        }

        /// <summary>
        /// The caller must already have read the type, as ReadHead does in its ObjectBoxed case;
        /// this method reads only the value encoded for that type.
        /// </summary>
        internal object ReadPrimitive(Type primitiveType)
        {
            Stream targetStream = Stream;
            object ret;
            TypeInfo typeInfo = primitiveType.GetTypeInfo();
            if (primitiveType == typeof(int))
            {
                ret = PrimitiveSerialization.ReadInt(targetStream);
            }
            else
            if (primitiveType == typeof(bool))
            {
                ret = PrimitiveSerialization.ReadBool(targetStream);
            }
            else
            if (primitiveType == typeof(char))
            {
                ret = PrimitiveSerialization.ReadChar(targetStream);
            }
            else
            if (primitiveType == typeof(long))
            {
                ret = PrimitiveSerialization.ReadLong(targetStream);
            }
            else
            if (primitiveType == typeof(float))
            {
                ret = PrimitiveSerialization.ReadFloat(targetStream);
            }
            else
            if (primitiveType == typeof(short))
            {
                ret = PrimitiveSerialization.ReadShort(targetStream);
            }
            else
            if (primitiveType == typeof(double))
            {
                ret = PrimitiveSerialization.ReadDouble(targetStream);
            }
            else
            if (primitiveType == typeof(decimal))
            {
                ret = PrimitiveSerialization.ReadDecimal(targetStream);
            }
            else
            if (primitiveType == typeof(byte))
            {
                ret = (byte)Stream.ReadByte();
            }
            else
            if (primitiveType == typeof(ulong))
            {
                ret = PrimitiveSerialization.ReadULong(targetStream);
            }
            else
            if (primitiveType == typeof(ushort))
            {
                ret = PrimitiveSerialization.ReadUShort(targetStream);
            }
            else
            if (primitiveType == typeof(uint))
            {
                ret = PrimitiveSerialization.ReadUInt(targetStream);
            }
            else
            if (primitiveType == typeof(string))
            {
                ret = ReadString();
            }
            else
            if (primitiveType == typeof(Type))
            {
                ret = ReadType();
            }
            else
            if (primitiveType == typeof(sbyte))
            {
                ret = (sbyte)(byte)Stream.ReadByte();
            }
            else
            if (typeInfo.IsEnum)
            {
                int val = PrimitiveSerialization.ReadInt(targetStream);
                ret = Enum.ToObject(primitiveType, val);
            }
            else
            if (primitiveType == typeof(DBNull))
            {
                ret = DBNull.Value;
            }
            else
            if (primitiveType == typeof(DateTime))
            {
                ret = DateTime.FromBinary(PrimitiveSerialization.ReadLong(targetStream));
            }
            else if (primitiveType == typeof(System.Globalization.CultureInfo))
            {
                ret = new System.Globalization.CultureInfo(ReadString(Encoding.UTF8));
            }
            else if (primitiveType == typeof(Guid))
            {
                ret = PrimitiveSerialization.ReadGuid(targetStream);
            }
            else
            {
                throw new ArgumentException("trying to serialize unsupported primitive type: " + primitiveType);
            }

            return ret;
        }
    }
}
