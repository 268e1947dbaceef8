using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// A dictionary which can be serialized as XML by the <see cref="XmlSerializer"/>
    /// using its own ReadXml/WriteXml implementation.
    /// </summary>
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        #region ctor
        /// <summary>
        /// Ctor
        /// </summary>
        public SerializableDictionary() { }
        
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="dictionary"></param>
        public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }
        
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="pairs"></param>
        public SerializableDictionary(
            IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            // Uses Add, so a duplicate key in pairs throws ArgumentException, unlike ReadXml,
            // where a later entry replaces an earlier one.
            foreach (KeyValuePair<TKey, TValue> kvp in pairs)
            {
                Add(kvp.Key, kvp.Value);
            }
        }    //SerializableDictionary

        /// <summary>
        /// A constructor used when deserializing objects,
        /// e.g. when a remoting formatter is used.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
        #endregion
        #region Clone()
        
        /// <summary>
        /// Returns a complete copy of this <see cref="SerializableDictionary{TKey,TValue}"/>. This is done by serializing
        /// and deserializing a copy of this <see cref="SerializableDictionary{TKey,TValue}"/>.
        /// </summary>
        /// <returns>A new copy of this <see cref="SerializableDictionary{TKey,TValue}"/>.</returns>
        public SerializableDictionary<TKey, TValue> Clone()
        {
            //Clones are only possible if this object is serializable.
            if (GetType().IsSerializable == false)
            {
                // IsSerializable checks the runtime type, so a subclass without [Serializable]
                // always gets null here.
                return null;
            }

            if (this == null)
            {
                return null;
            }
            using (var ms = new System.IO.MemoryStream())
            {
                WaveFormatter.Serialize(ms, this);
                // The stream is rewound so that Deserialize reads from the first byte written, not
                // from the end.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                return (SerializableDictionary<TKey, TValue>)WaveFormatter.Deserialize(ms);
            }
        }    //Clone
        #endregion
        #region IXmlSerializable methods

        /// <summary>
        /// Obsolete - for internal use only
        /// </summary>
        /// <returns>null</returns>
        public XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Generates a Dictionary from its XML representation.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> stream from which the Dictionary is deserialized.</param>
        public virtual void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = XmlSerializerCache.GetSerializer<TKey>();
            XmlSerializer valueSerializer = XmlSerializerCache.GetSerializer<TValue>();
            // Fallback serializer for values that the TValue serializer cannot read, used in the
            // catch block below.
            XmlSerializer tvSerializer = XmlSerializerCache.GetSerializer<object>();
            bool hasContent = false;

            // Consumes the enclosing element (e.g. "dictionary"). When the reader starts on an
            // Item element or on a node with no local name, hasContent stays false and nothing is
            // read.
            if (reader.LocalName != "Item" && reader.LocalName != "")
            {
                if (reader.IsEmptyElement == false)
                {
                    hasContent = true;
                }
                // On an empty element such as <dictionary/>, this consumes the whole element, so
                // the early return leaves the reader past it.
                reader.ReadStartElement(reader.LocalName);
            }

            if (hasContent == false)
            {
                return;
            }

            // MoveToContent at the end of each pass skips whitespace, so this check sees either
            // the next Item or the enclosing end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("Item");

                reader.ReadStartElement("Key");
                // The key serializer reads its own root element inside Key, e.g.
                // <Key><string>a</string></Key>.
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("Value");
                try
                {
                    TValue value = (TValue)valueSerializer.Deserialize(reader);
                    // A key that occurs twice keeps the value of its last occurrence.
                    if (!ContainsKey(key))
                    {
                        Add(key, value);
                    }
                    else
                    {
                        this[key] = value;
                    }
                }
                catch (Exception)
                {
                    // The value is read as object and its ToString form is converted to TValue. A
                    // null result leaves the key out. A failed conversion throws out of ReadXml.
                    object oo = tvSerializer.Deserialize(reader);
                    if (oo != null)
                    {
                        TValue value = (TValue)Convert.ChangeType(oo.ToString(), typeof(TValue));
                        if (!ContainsKey(key))
                        {
                            Add(key, value);
                        }
                        else
                        {
                            this[key] = value;
                        }
                    }
                }

                reader.ReadEndElement();

                reader.ReadEndElement();
                reader.MoveToContent();
            }    //read dictionary elements
            // Consumes the enclosing end tag, so the caller's reader ends after the dictionary.
            reader.ReadEndElement();
        }    //ReadXml

        /// <summary>
        /// Writes the Dictionary into an XML stream.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/> stream to which the Dictionary is serialized.</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = XmlSerializerCache.GetSerializer<TKey>();
            XmlSerializer valueSerializer = XmlSerializerCache.GetSerializer<TValue>();

            // No enclosing element is written here. The caller writes it, and ReadXml expects to
            // consume it.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("Item");

                writer.WriteStartElement("Key");
                // Each key and value is wrapped by its serializer's own root element, matching
                // what ReadXml expects inside Key and Value.
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("Value");
                TValue value = this[key];
                try
                {
                    valueSerializer.Serialize(writer, value);
                }
                catch (Exception)
                {
                    throw;
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }    //WriteXml
        #endregion IXmlSerializable methods
    }    //class SerializableDictionary
}    //namespace
