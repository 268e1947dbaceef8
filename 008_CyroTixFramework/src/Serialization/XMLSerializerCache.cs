/*
 * Wraps XmlSerializer with process-wide caches and overloads for strings, streams, readers,
 * writers and files. Each overload gets its serializer from GetSerializer, which builds one per
 * type, or per type plus extra-type list, on first use and then reuses it from a concurrent
 * dictionary shared across threads. String-based reads strip leading byte order mark or zero-width
 * space characters before parsing. CloneWithXmlSerialization chains the string Serialize and
 * Deserialize overloads into a round trip.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CyroTix.Framework.Serialization
{
    public static class XmlSerializerCache
    {
        /// <summary>
        /// Serializers keyed by target type alone; an XmlSerializer is costly to construct, so each
        /// type's instance is built once and then reused.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Cache = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Serializers built with extra types, keyed by a string made from the target type and each
        /// extra type, because a Type array is compared by reference, not by content, as a
        /// dictionary key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, XmlSerializer> ComplexSerializers =
            new ConcurrentDictionary<string, XmlSerializer>();

        public static XmlSerializer GetSerializer<T>()
        {
            return GetSerializer(typeof(T));
        }

        public static XmlSerializer GetSerializer(Type targetType)
        {
            // Under a race on a new type GetOrAdd may run the factory twice, but only one
            // serializer is stored and both callers get that one.
            return Cache.GetOrAdd(targetType, t => new XmlSerializer(t));
        }

        static readonly char[] ByteOrderMarks = new char[] { '\uFEFF', '\u200B' };

        public static XmlSerializer GetSerializer(Type targetType, Type[] extraTypes)
        {
            // Names are appended in array order, so [A, B] and [B, A] give different keys and
            // build separate serializers; a null extraTypes array throws in the loop below.
            string key = targetType.AssemblyQualifiedName;

            foreach (var extraType in extraTypes)
            {
                key += "_" + extraType.AssemblyQualifiedName;
            }

            return ComplexSerializers.GetOrAdd(key, k => new XmlSerializer(targetType, extraTypes));
        }

        public static void Serialize<T>(XmlWriter writer, T obj)
        {
            GetSerializer(typeof(T)).Serialize(writer, obj);
        }

        public static bool CanDeserialize<T>(XmlReader reader)
        {
            return GetSerializer(typeof(T)).CanDeserialize(reader);
        }

        public static void Serialize(Type xmlType, XmlWriter xmlWriter, object obj)
        {
            GetSerializer(xmlType).Serialize(xmlWriter, obj);
        }

        public static T Deserialize<T>(XmlReader reader)
        {
            return (T)GetSerializer(typeof(T)).Deserialize(reader);
        }

        public static void Serialize<T>(Stream stream, T obj, XmlSerializerNamespaces namespaces = null)
        {
            if (namespaces != null)
            {
                GetSerializer(typeof(T)).Serialize(stream, obj, namespaces);
            }
            else
            {
                GetSerializer(typeof(T)).Serialize(stream, obj);
            }
        }

        public static void Serialize(Type xmlType, Stream stream, object obj)
        {
            GetSerializer(xmlType).Serialize(stream, obj);
        }

        /// <summary>
        /// Handles the desirialization of the an object from a string of XML and handles the necessary trimming
        /// of an byte order marks from the XML string.
        /// </summary>
        /// <typeparam name="T">The resulting type of the action</typeparam>
        /// <param name="stream">The stream that conatins the XML text</param>
        /// <returns>The result data type of the XML parsing, cast to the value provided in T.</returns>
        public static T Deserialize<T>(Stream stream)
        {
            // Reading the whole stream into a string sends it through the trimming string
            // overload; disposing the StreamReader also closes the caller's stream.
            using (var reader = new StreamReader(stream))
            {
                return Deserialize<T>(reader.ReadToEnd());
            }
        }

        public static object Deserialize(Type xmlType, Stream stream)
        {
            // This overload and the StreamReader overload pass input straight to the serializer,
            // with none of the trimming the string overloads do.
            return GetSerializer(xmlType).Deserialize(stream);
        }

        public static T Deserialize<T>(StreamReader reader)
        {
            return (T)GetSerializer(typeof(T)).Deserialize(reader);
        }

        public static T Deserialize<T>(string xml)
        {
            return (T)Deserialize(typeof(T), xml);
        }

        public static bool CanDeserialize<T>(string xml)
        {
            return CanDeserialize(GetSerializer<T>(), xml);
        }

        public static bool CanDeserialize(XmlSerializer xmlSerializer, string xml)
        {
            xml = xml.TrimStart(ByteOrderMarks);

            using (var stringReader = new StringReader(xml))
            {
                using (var xmlReader = new XmlTextReader(stringReader))
                {
                    // A null XmlResolver stops the reader from fetching external resources such as
                    // referenced DTDs.
                    xmlReader.XmlResolver = null;
                    // True only means the root element matches what the serializer expects; the
                    // rest of the document is not checked, so Deserialize can still fail.
                    return xmlSerializer.CanDeserialize(xmlReader);
                }
            }
        }

        public static string Serialize<T>(T obj, Encoding xmlEncoding = null)
        {
            return Serialize(GetSerializer<T>(), obj, xmlEncoding);
        }

        public static string Serialize(Type targetType, object obj)
        {
            return Serialize(GetSerializer(targetType), obj);
        }

        public static string Serialize(XmlSerializer serializer, object obj, Encoding xmlEncoding = null)
        {
            // With no encoding the XML goes to a StringWriter, whose encoding is UTF-16, so that
            // is the encoding the XML declaration names.
            if (xmlEncoding == null)
            {
                using (var stringWriter = new StringWriter())
                {
                    using (var xmlTextWriter = new XmlTextWriter(stringWriter))
                    {
                        xmlTextWriter.Formatting = Formatting.Indented;
                        serializer.Serialize(xmlTextWriter, obj);
                        return stringWriter.ToString();
                    }
                }
            }
            else
            {
                // With an encoding, bytes are written in it, so the declaration names it, and are
                // then decoded with the same encoding into the returned string.
                using (var memStream = new MemoryStream())
                {
                    using (var xmlTextWriter = new XmlTextWriter(memStream, xmlEncoding))
                    {
                        xmlTextWriter.Formatting = Formatting.Indented;
                        serializer.Serialize(xmlTextWriter, obj);
                        return xmlEncoding.GetString(memStream.ToArray());
                    }
                }
            }
        }

        public static object Deserialize(Type xmlType, string xml)
        {
            return Deserialize(GetSerializer(xmlType), xml);
        }

        public static object Deserialize(XmlSerializer xmlSerializer, string xml)
        {
            xml = xml.TrimStart(ByteOrderMarks);

            using (var stringReader = new StringReader(xml))
            {
                return xmlSerializer.Deserialize(stringReader);
            }
        }

        public static void SerializeToFile<T>(string fileName, T obj, Type[] extraTypes = null)
        {
            if (extraTypes == null)
            {
                SerializeToFile(GetSerializer<T>(), fileName, obj);
            }
            else
            {
                SerializeToFile(GetSerializer(typeof(T), extraTypes), fileName, obj);
            }
        }

        public static void SerializeToFile(XmlSerializer serializer, string fileName, object obj)
        {
            // FileMode.Create truncates an existing file or creates a new one; file output is
            // always UTF-8 and indented.
            using (var stream = new FileStream(fileName, FileMode.Create))
            {
                using (var xmlTextWriter = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    serializer.Serialize(xmlTextWriter, obj);
                    return;
                }
            }
        }

        public static bool CanDeserializeFromFile<T>(string fileName, Encoding sourceEncoding = null)
        {
            // FileMode.Open throws if the file is missing; a null sourceEncoding falls back to
            // UTF-8.
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var textReader = new StreamReader(fileStream, sourceEncoding ?? Encoding.UTF8))
                {
                    using (var reader = new XmlTextReader(textReader))
                    {
                        reader.XmlResolver = null;
                        return GetSerializer(typeof(T)).CanDeserialize(reader);
                    }
                }
            }
        }

        /// <summary>
        /// A null extraTypes uses the per-type cache; any array, even an empty one, goes to the
        /// composite-key cache instead.
        /// </summary>
        public static T DeserializeFromFile<T>(string fileName, Type[] extraTypes = null)
        {
            if (extraTypes == null)
            {
                return (T)DeserializeFromFile(GetSerializer<T>(), fileName);
            }
            else
            {
                return (T)DeserializeFromFile(GetSerializer(typeof(T), extraTypes), fileName);
            }
        }

        /// <summary>
        /// No string trimming here; the StreamReader itself detects and skips a byte order mark at
        /// the start of the file's bytes.
        /// </summary>
        public static object DeserializeFromFile(XmlSerializer serializer, string fileName, Encoding sourceEncoding = null)
        {
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (var textReader = new StreamReader(fileStream, sourceEncoding ?? Encoding.UTF8))
                {
                    return serializer.Deserialize(textReader);
                }
            }
        }

        /// <summary>
        /// Deep copy by XML round trip: only the state XmlSerializer writes, such as public
        /// read/write properties and fields, is carried into the copy.
        /// </summary>
        public static T CloneWithXmlSerialization<T>(T obj)
        {
            return Deserialize<T>(Serialize(obj));
        }
    }
}
