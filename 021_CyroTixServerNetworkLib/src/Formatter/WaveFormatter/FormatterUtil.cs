/*
 * Provides the reflection helpers the formatter relies on. It creates empty instances of a type,
 * finds array constructors and (SerializationInfo, StreamingContext) constructors, maps a fixed
 * set of types to one-character codes and back, formats an assembly's public key token, and lists
 * the serializable fields of a type. Constructor and field lookups are cached per type in static
 * concurrent dictionaries shared by all callers, so each type's reflection work is done once until
 * its cache is cleared. Field lists come back in a fixed order built from the inheritance chain
 * and field names.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Util;
using System.Runtime.Serialization;

namespace CyroTix.Server.Network.Lib.Formatter.WaveFormatter
{
    public static class FormatterUtil
    {
        /// <summary>
        /// Parameter list of the serialization constructor pattern, built once and passed to every
        /// GetSerializationConstructor lookup.
        /// </summary>
        private static readonly Type[] SerializateConstructorTypes = new[] { typeof(SerializationInfo), typeof(StreamingContext) };
        /// <summary>
        /// Resolved once from its assembly-qualified name, because the runtime's internal
        /// method-info type cannot be named with typeof. TypeUnshortener hands it back for the code
        /// "m".
        /// </summary>
        private static readonly Type RuntimeMethodInfoType = Type.GetType("System.Reflection.RuntimeMethodInfo, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

        /// <summary>
        /// Per-type cache of GetFieldList results, and the only cache that Clear empties.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> FieldInfoList = new ConcurrentDictionary<Type, FieldInfo[]>();
        /// <summary>
        /// Per-type cache for GetSerializationConstructor. A type without that constructor is
        /// stored with a null value, so the miss is not looked up again.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ConstructorInfo> SerializationConstructorList = new ConcurrentDictionary<Type, ConstructorInfo>();
        /// <summary>
        /// Per-type cache for GetArrayConstructor, keyed by the array type alone because an array
        /// type's rank cannot change.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ConstructorInfo> ArrayConstructorList = new ConcurrentDictionary<Type, ConstructorInfo>();


        internal static void CheckUnsupportedTypes(object o)
        {
        }
        internal static object SurrogateObject(object o)
        {
            // An object implementing ISurrogateSerializable is swapped for the value it supplies,
            // and anything else is returned unchanged.
            ISurrogateSerializable ssc = o as ISurrogateSerializable;
            if (ssc != null)
            {
                object _o = ssc.GetSerializationValue();
                if (_o == null)
                {
                    throw new System.NotSupportedException("ISurrogateSerializable cannot return null object as surrogate");
                }
                // Together with the null check, this makes sure the surrogate is a reference
                // object, so the caller always gets an object instance in place of o.
                if (_o.GetType().IsValueType)
                {
                    throw new System.NotSupportedException("ISurrogateSerializable cannot return a value type as surrogate");
                }

                return _o;
            }
            return o;
        }
        internal static void CheckUnsupportedTypes(Type t)
        {
        }
        public static bool HasDefaultConstructor(this Type t)
        {
            // Value types count as constructible because Activator.CreateInstance can create them
            // with all fields zeroed, even without a declared parameterless constructor.
            return t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static object GetObjectFor(Type t)
        {
            if (t.IsArray)
            {
                // Arrays are created empty through the constructor that takes one int per
                // dimension, with 0 passed for every dimension. For int[,], this invokes the (int,
                // int) constructor with boxed zeros from Enumerable.Repeat<object>, giving a 0 by
                // 0 array.
                return GetArrayConstructor(t, t.GetArrayRank()).Invoke(Enumerable.Repeat<object>(0, t.GetArrayRank()).ToArray());
            }
            else
            {
                object o;
                // A parameterless constructor runs when one exists. Otherwise
                // GetUninitializedObject allocates the object without running any constructor,
                // leaving every field at its default value.
                if (t.HasDefaultConstructor())
                {
                    o = System.Activator.CreateInstance(t);
                }
                else
                {
                    o = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
                }
                return o;
            }

        }
        internal static ConstructorInfo GetArrayConstructor(Type t, int rank)
        {
            // The rank argument only matters on the first call for a type, because later calls
            // return the cached constructor without running this lambda.
            return ArrayConstructorList.GetOrAdd(t, key =>
            {
                Type[] types = new Type[rank];
                for (int i = 0; i < rank; i++)
                {
                    types[i] = typeof(int);
                }
                return CyroTix.Framework.Util.TypeUtil.GetConstructor(t, types);
            });
        }
        internal static ConstructorInfo GetSerializationConstructor(Type t)
        {
            return SerializationConstructorList.GetOrAdd(t, key =>
            {
                // Searches public and non-public instance constructors for the exact
                // (SerializationInfo, StreamingContext) signature, and returns null when there is
                // none.
                return t.GetConstructor(
                   BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
                   null,
                   CallingConventions.Any,
                   SerializateConstructorTypes,
                   new ParameterModifier[0]);
            });
        }
        /// <summary>
        /// Maps a fixed set of types to a one-character code and returns null for any other type.
        /// The codes are case-sensitive: "S" is string and "s" is short, "U" is ulong and "u" is
        /// uint, "C" is CultureInfo and "c" is char.
        /// </summary>
        public static string TypeShortener(Type t)
        {
            if (t == typeof(bool)) return "b";
            if (t == typeof(string)) return "S";
            if (t == typeof(int)) return "i";
            if (t == typeof(long)) return "l";
            if (t == typeof(short)) return "s";
            if (t == typeof(char)) return "c";
            if (t == typeof(float)) return "f";
            // The name checks catch the runtime subclasses. GetType() on a Type or a MethodInfo
            // instance returns RuntimeType or RuntimeMethodInfo, which never equal typeof(Type) or
            // typeof(MethodInfo).
            if ((t.Name == "RuntimeType") || (t == typeof(System.Type))) return "t";
            if ((t.Name == "RuntimeMethodInfo") || (t == typeof(System.Reflection.MethodInfo))) return "m";
            if (t == typeof(object)) return "o";
            if (t == typeof(uint)) return "u";
            if (t == typeof(ulong)) return "U";
            if (t == typeof(DBNull)) return "n";
            if (t == typeof(CultureInfo)) return "C";
            if (t == typeof(double)) return "w";
            if (t == typeof(byte)) return "e";
            return null;
        }
        public static Type TypeUnshortener(string t)
        {
            // Inverse of TypeShortener. Strings of any other length, and unknown single
            // characters, give null. The code "t" maps back to System.Type, not to the runtime
            // subclass that produced it.
            if (t.Length != 1)
                return null;
            switch (t)
            {
                case "b":
                    return typeof(bool);
                case "S":
                    return typeof(string);
                case "i":
                    return typeof(int);
                case "l":
                    return typeof(long);
                case "s":
                    return typeof(short);
                case "c":
                    return typeof(char);
                case "f":
                    return typeof(float);
                case "t":
                    return typeof(System.Type);
                case "o":
                    return typeof(object);
                case "u":
                    return typeof(uint);
                case "U":
                    return typeof(ulong);
                case "n":
                    return typeof(DBNull);
                case "C":
                    return typeof(CultureInfo);
                case "m":
                    return RuntimeMethodInfoType;
                case "w":
                    return typeof(double);
                case "e":
                    return typeof(byte);
            }
            return null;
        }
        internal static string GetPublicKeyTokenFromAssembly(System.Reflection.AssemblyName assembly)
        {
            byte[] clientTok = assembly.GetPublicKeyToken();
            // An assembly without a token is reported as the text "null", the same form used in
            // the PublicKeyToken part of an assembly name.
            if ((clientTok == null) || (clientTok.Length == 0))
            {
                return "null";

            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each byte becomes two lowercase hex digits, so a token { 0x0f, 0xa0 } becomes
            // "0fa0".
            for (int x = 0; x < clientTok.GetLength(0); x++)
            {
                sb.Append(string.Format("{0:x2}", clientTok[x]));
            }
            return sb.ToString();
        }
        public static void Clear()
        {
            // Only the field cache is emptied; the constructor caches keep their entries.
            FieldInfoList.Clear();
        }


        // returns all fields of the class and its ancestors if any, not marked as non-serialized
        public static FieldInfo[] GetFieldList(Type t)
        {
            // A null type is rejected up front because the concurrent dictionary cannot take a
            // null key.
            if (t == null)
            {
                throw new System.ArgumentException("t cannot be null");
            }
            return FieldInfoList.GetOrAdd(t, key =>
            {
                List<FieldInfo> fil = new List<FieldInfo>();

                Type obj = t;
                // Walks from t up the base-type chain and stops before System.Object. When t
                // itself is object, the body still runs once because the test comes after it.
                do
                {
                    FieldInfo[] fi = TypeUtil.GetFields(obj, false, false, true);

                    // Drops fields that carry either LanronoNonSerializedAttribute or
                    // System.NonSerializedAttribute.
                    fi = fi.Where(x =>
                    {
                        object[] ignored = TypeUtil.GetCustomAttributes(x, typeof(LanronoNonSerializedAttribute), false);
                        if ((ignored != null) && (ignored.Length > 0))
                            return false; // Ok ignore this field has custom LanronoNonSerialized
                        ignored = TypeUtil.GetCustomAttributes(x, typeof(System.NonSerializedAttribute), false);
                        if ((ignored != null) && (ignored.Length > 0))
                            return false; // Ok ignore this field has NonSerialized
                        return true;
                    }).ToArray();
                    // Fields are sorted by name within each level, and levels are appended
                    // derived-first. For class B : A, the result is B's fields alphabetically
                    // followed by A's, whatever order reflection returned them in.
                    fil.AddRange(fi.OrderBy(x => x.Name).ToArray());
                    obj = obj.GetTypeInfo().BaseType;
                }
                while (obj != null && obj != typeof(object));
                return fil.ToArray();
            });
        }

    }
}
