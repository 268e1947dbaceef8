using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.Toolkit.Lists
{
    /// <summary>
    /// A sorted list which can be serialized as XML by the <see cref="XmlSerializer"/>, in the same
    /// Item/Key/Value form as the SerializableDictionary.
    /// </summary>
    [Serializable]
    public class SerializableSortedList<TKey, TValue> : SortedList<TKey, TValue>, IXmlSerializable
    {
        /// <inheritdoc />
        public XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Reads the entries; the reader stands on the enclosing element, which is consumed.
        /// A key that occurs twice keeps its last value.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = XmlSerializerCache.GetSerializer<TKey>();
            XmlSerializer valueSerializer = XmlSerializerCache.GetSerializer<TValue>();

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("Item");
                reader.ReadStartElement("Key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
                reader.MoveToContent();
            }

            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the entries in key order; the enclosing element is written by the caller.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = XmlSerializerCache.GetSerializer<TKey>();
            XmlSerializer valueSerializer = XmlSerializerCache.GetSerializer<TValue>();

            foreach (var pair in this)
            {
                writer.WriteStartElement("Item");
                writer.WriteStartElement("Key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("Value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
