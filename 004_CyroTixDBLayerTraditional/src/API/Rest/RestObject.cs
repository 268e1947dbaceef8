/*
 * Holds named values, each a scalar or a nested RestObject or RestArray, and renders the tree as
 * JSON or as RObj elements whose item children carry the key in an attribute. Conversion recurses
 * through RestArray for list values, and both types write elements in the same XML namespace.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API.Rest
{
    public sealed class RestObject : IRestValue
    {
        public const string XmlNamespace = "http://www.vendor-schemas.example/XML/RestObject.xsd";

        public Dictionary<string, object> Values
        {
            get { return _values; }
        }
        
        /// <summary>
        /// Uses the indexer, so adding an existing key replaces its value instead of throwing.
        /// </summary>
        public void Add(string key, object v)
        {
            Values[key] = v;
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void Remove(string key)
        {
            Values.Remove(key);
        }

        public JObject ToJObject()
        {
            var result = new JObject();
            foreach (var valueEntry in Values)
            {
                if (valueEntry.Value is RestObject)
                {
                    result[valueEntry.Key] = (valueEntry.Value as RestObject).ToJObject();
                }
                else if (valueEntry.Value is RestArray)
                {
                    result[valueEntry.Key] = (valueEntry.Value as RestArray).ToJArray();
                }
                else
                {
                    // Null becomes a JSON null; other scalars are wrapped as JValue.
                    result[valueEntry.Key] = new JValue(valueEntry.Value);
                }
            }
            return result;
        }

        public XmlNode ToXmlNode(XmlDocument doc)
        {
            var node = doc.CreateNode(XmlNodeType.Element, "RObj", XmlNamespace);
            foreach (var value in Values)
            {
                var valueNode = doc.CreateNode(XmlNodeType.Element, "item", XmlNamespace);
                // The key attribute is created without a namespace; only the element carries one.
                var keyAttribut = doc.CreateAttribute("key");
                keyAttribut.Value = value.Key;
                if(valueNode.Attributes != null) valueNode.Attributes.Append(keyAttribut);
                if (value.Value is RestObject) valueNode.AppendChild((value.Value as RestObject).ToXmlNode(doc));
                else if (value.Value is RestArray) valueNode.AppendChild((value.Value as RestArray).ToXmlNode(doc));
                else valueNode.InnerText = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                node.AppendChild(valueNode);
            }
            return node;
        }

        public string ToXml()
        {
            var doc = new XmlDocument();
            // The node is attached as the document element before writing, so the whole tree is
            // serialized through the XmlTextWriter.
            doc.AppendChild(ToXmlNode(doc));

            var stringWriter = new StringWriter();
            var xw = new XmlTextWriter(stringWriter);
            doc.WriteTo(xw);
            return stringWriter.ToString();
        }

        public string ToJson()
        {
            return ToJObject().ToString();
        }

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
    }
}
