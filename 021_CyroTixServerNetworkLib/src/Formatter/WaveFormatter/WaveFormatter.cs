/*
 * Turns an object graph into a stream and back. Serialize writes the format version, then works
 * through a queue of actions seeded with the root, each of which writes part of the graph and may
 * queue more, and finishes with an end marker. Deserialize checks the version, reads the root and
 * every following head up to the end marker, then runs two deferred queues: the fill actions
 * queued by SerializableDeserialization first, then the IDeserializationCallback notifications.
 * The Array, Serializable, Struct and Standard helpers write and read each kind of value: a
 * marker, a reference or description id, then the values.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Action;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Container;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter.Serializable;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public static class WaveFormatter
    {
        /// <summary>
        /// Written first in every stream and compared on read. Any other value makes Deserialize
        /// throw before anything else is read.
        /// </summary>
        public const int WaveFormatterVersion = 25;
        public static void Serialize(Stream stream, object graph)
        {
            FormatterContext context = new FormatterContext(stream);

            PrimitiveSerialization.WriteInt(stream, WaveFormatter.WaveFormatterVersion);

            ISerializeAction action = new SerializeRootAction(graph);
            context.Enqueue(action);
            // Actions may queue further actions while they run, so the loop ends only when the
            // queue is empty.
            while((action = context.Dequeue()) != null)
            {
                action.Execute(context);
            }
            context.WriteMarker(FormatterType.EndMarker);
        }
        public static object Deserialize(System.IO.Stream stream)
        {
            FormatterContext context = new FormatterContext(stream);
            int fv = PrimitiveSerialization.ReadInt(stream);
            if (fv != WaveFormatter.WaveFormatterVersion)
            {
                throw new System.Runtime.Serialization.SerializationException("lanrono formatter version doesn't match: "+fv+" expected: "+WaveFormatter.WaveFormatterVersion);
            }
            // The root comes from the first head. The later heads, up to the end marker, are read
            // only for their effect on the context.
            object root = context.ReadHead(FormatterType.NotSet);
            FormatterType marker;
            while((marker = context.ReadMarker()) != FormatterType.EndMarker)
            {
                context.ReadHead(marker);
            }
            ISerializeAction action;
            // All queued fill actions run before any callback, so every object filled from a
            // SerializationInfo has its values before an IDeserializationCallback runs.
            while((action = context.DequeuePrePost()) != null)
            {
                action.Execute(context);
            }
            while((action = context.DequeuePost()) != null)
            {
                action.Execute(context);
            }

            return root;
        }
        internal static void ArraySerialize(FormatterContext context, Array ar)
        {
            bool first;
            // Only the marker and the id are written here, not the dimensions. ArrayDeserialize
            // looks the array up by that id and takes its shape from the object it finds.
            long arrayId = context.GetObjectId(ar, out first);
            context.WriteMarker(FormatterType.Array);
            PrimitiveSerialization.WriteReference(context.Stream, arrayId);
            Type contentType = ar.GetType().GetElementType();
            // A one-dimensional byte[] is copied as raw bytes with no per-element encoding, and
            // the reader reads exactly ar.Length bytes back.
            if (contentType == typeof(byte) && ar.Rank == 1)//single-dimensional byte array
            {
                context.Stream.Write((byte[])ar, 0, ar.Length);
            }
            else if (context.HandleAsPrimitive(contentType))
            {
                // foreach walks the array in row-major order, last index fastest, which is the
                // order the index counter in ArrayDeserialize follows.
                foreach (var x in ar)
                {
                    context.WritePrimitive(contentType, x);
                }
            }
            else
            {
                foreach (var x in ar)
                {
                    context.WriteHead(x);
                }
            }
        }
        internal static void ArrayDeserialize(FormatterContext context, FormatterType marker)
        {
            if (marker != FormatterType.Array)
            {
                throw new NotSupportedException("marker is not supported");
            }
            // The array is looked up by id, so it must already be registered with its final
            // dimensions before this runs. Its lengths decide how many elements are read.
            long arrayId = PrimitiveSerialization.ReadReference(context.Stream);
            Array ar = (Array)context.GetObjectById(arrayId);
            int rank = ar.Rank;
            var dimension = new int[rank];
            for (int i = 0; i < rank; i++)
            {
                dimension[i] = ar.GetLength(i);
            }
            int[] currentIndex = new int[rank];
            Type contentType = ar.GetType().GetElementType();
            if (contentType == typeof(byte) && rank == 1)//single-dimensional byte array
            {
                context.Stream.ReadExactly((byte[])ar, 0, ar.Length);
            }
            else if (context.HandleAsPrimitive(contentType))
            {
                foreach (var x in ar)
                {
                    ar.SetValue(context.ReadPrimitive(contentType), currentIndex);
                    // currentIndex advances like an odometer. In a 2 by 3 array, [0,2] becomes
                    // [0,3]; since 3 % 3 == 0, the last index resets and carries, giving [1,0]. A
                    // zero-length dimension means foreach never runs, so the modulo never divides
                    // by zero.
                    for (int i = rank - 1; i >= 0; i--)
                    {
                        currentIndex[i]++;
                        if (currentIndex[i] % dimension[i] != 0)
                        {
                            break;
                        }
                        else
                        {
                            currentIndex[i] = 0;
                        }
                    }
                }
            }
            else
            {
                foreach (var x in ar)
                {
                    // Non-primitive elements are read as full heads, which may refer to objects
                    // that have not been filled yet.
                    var o = context.ReadHead(FormatterType.NotSet);
                    ar.SetValue(o, currentIndex);
                    for (int i = rank - 1; i >= 0; i--)
                    {
                        currentIndex[i]++;
                        if (currentIndex[i] % dimension[i] != 0)
                        {
                            break;
                        }
                        else
                        {
                            currentIndex[i] = 0;
                        }
                    }
                }
            }
        }
        internal static void SerializableSerialization(FormatterContext context, object o)
        {
            context.Stream.WriteByte((byte)FormatterType.ObjectSerializable);

            Type t = o.GetType();
            bool first;
            long objectId = context.GetObjectId(o, out first);
            PrimitiveSerialization.WriteReference(context.Stream, objectId);
            SerializationInfo info = new SerializationInfo(t, new FormatterConverter(), false);
            var method = SerializableUtil.GetSerializableMethod(o, t);
            method.GetObjectData(info, o);
            // The member count comes first, as a ushort, so the reader knows how many name, type
            // and value entries follow.
            PrimitiveSerialization.WriteUShort(context.Stream, (ushort)info.MemberCount);
            var numerator = info.GetEnumerator();
            while (numerator.MoveNext())
            {
                var current = numerator.Current;
                context.WriteString(current.Name, null);
                context.WriteType(current.ObjectType);
                // Values the context handles as primitives are written inline. Everything else is
                // written as a head, which the reader takes back with ReadHead.
                if (context.HandleAsPrimitive(current.ObjectType))
                {
                    context.WritePrimitive(current.ObjectType, current.Value);
                }
                else
                {
                    context.WriteHead(current.Value);
                }
            }



        }
        internal static void SerializableDeserialization(FormatterContext context)
        {
            // The object already exists under this id. This method only gathers the values it will
            // later be filled with.
            long objectId = PrimitiveSerialization.ReadReference(context.Stream);
            object o = context.GetObjectById(objectId);
            var info = new SerializationInfo(o.GetType(), new FormatterConverter(), false);
            ushort size = PrimitiveSerialization.ReadUShort(context.Stream);
            for (int i = 0; i < size; i++)
            {
                string name = context.ReadString(null);
                Type t = context.ReadType();
                if (context.HandleAsPrimitive(t))
                {
                    object primitive = context.ReadPrimitive(t);
                    // Primitives are added with the type read from the stream, so the
                    // SerializationInfo entry records the type that was sent.
                    info.AddValue(name, primitive, t);
                }
                else
                {
                    object oo = context.ReadHead(FormatterType.NotSet);
                    info.AddValue(name, oo);
                }
            }

            IDeserializationCallback cb;
            if ((cb = o as IDeserializationCallback) != null)
            {
                // The callback is only queued here. Deserialize runs it from the post queue after
                // every fill action has finished.
                context.EnqueuePost(new DeserializeCallbackAction(cb));
            }
            // Filling is deferred, and Deserialize runs it only after it has read the whole stream
            // up to the end marker.
            context.EnqueuePrepost(new DeserializeFillAction(o, info));
        }
        internal static void StructSerialization(FormatterContext context, object g)
        {

            Type t = g.GetType();
            bool first;
            // A type's description is written once per context, under a StructDescription marker,
            // the first time the type appears. Later values of that type carry only the
            // description id.
            ObjectDescription description = context.GetOrCreateDescription(t, out first);
            if (first)
            {
                context.Stream.WriteByte((byte)FormatterType.StructDescription);
                description.Serialize(context);
            }
            context.Stream.WriteByte((byte)FormatterType.Struct);
            // The id is written with WriteLong and read back with ReadReference, which uses the
            // same long encoding.
            PrimitiveSerialization.WriteLong(context.Stream, description.Id);
            description.SerializeObject(context, g);
        }
        internal static object StructDeserialization(FormatterContext context, FormatterType marker)
        {
            ObjectDescription description;
            // A description, when present, comes directly before its Struct marker, so after
            // registering it the next byte is read as that marker.
            if (marker == FormatterType.StructDescription)
            {
                description = ObjectDescription.Deserialize(context);
                context.AddDescription(description);
                marker = (FormatterType)context.Stream.ReadByte();
            }
            if (marker != FormatterType.Struct)
            {
                throw new NotSupportedException("invalid marker found: " + marker);
            }
            long oid = PrimitiveSerialization.ReadReference(context.Stream);
            description = context.GetDescription(oid);

            // Unlike StandardDeserialization, this returns the deserialized value to its caller.
            object o = description.DeserializeObject(context);
            IDeserializationCallback cb;
            if ((cb = o as IDeserializationCallback) != null)
            {
                context.EnqueuePost(new DeserializeCallbackAction(cb));
            }
            return o;
        }

        internal static void StandardSerialization(FormatterContext context, object g)
        {
            Type t = g.GetType();
            // Values the context handles as primitives are written boxed, with their type in
            // front, so the reader knows how to decode them.
            if (context.HandleAsPrimitive(t))
            {
                context.WriteMarker(FormatterType.ObjectBoxed);
                context.WriteType(t);
                context.WritePrimitive(t, g);
                return;
            }
            bool first;
            // Uses the same describe-once scheme as StructSerialization, under the
            // ObjectDescription and ObjectValues markers.
            ObjectDescription description = context.GetOrCreateDescription(t, out first);
            if (first)
            {
                context.Stream.WriteByte((byte)FormatterType.ObjectDescription);
                description.Serialize(context);
            }
            context.Stream.WriteByte((byte)FormatterType.ObjectValues);
            PrimitiveSerialization.WriteLong(context.Stream, description.Id);
            description.SerializeObject(context, g);
        }
        internal static void StandardDeserialization(FormatterContext context, FormatterType marker)
        {
            ObjectDescription description;
            if (marker == FormatterType.ObjectBoxed)
            {
                // Consumes the type and value written by the ObjectBoxed branch of
                // StandardSerialization. The value read here is not returned.
                Type t = context.ReadType();
                context.ReadPrimitive(t);
                return;
            }
            if (marker == FormatterType.ObjectDescription)
            {
                description = ObjectDescription.Deserialize(context);
                context.AddDescription(description);
                marker = (FormatterType)context.Stream.ReadByte();
            }
            if (marker != FormatterType.ObjectValues)
            {
                throw new NotSupportedException("invalid marker found: " + marker);
            }
            long oid = PrimitiveSerialization.ReadReference(context.Stream);
            description = context.GetDescription(oid);
            var o = description.DeserializeObject(context);
            // Objects that implement IDeserializationCallback have their callback queued, to run
            // after all fill actions.
            IDeserializationCallback cb;
            if ((cb = o as IDeserializationCallback) != null)
            {
                context.EnqueuePost(new DeserializeCallbackAction(cb));
            }
        }
    }
}
