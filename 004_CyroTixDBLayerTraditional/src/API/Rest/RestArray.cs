/*
 * Holds an ordered list of values that may be scalars or nested RestArray and RestObject
 * instances, and turns the tree into JSON or into RObj/item XML elements. Both converters walk the
 * list in order and recurse into nested arrays and objects, so nesting in the output follows the
 * object graph.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API.Rest
{
    public sealed class RestArray : IRestValue
    {
        public List<object> Values
        {
            get { return _values; }
        }
        
        /// <summary>
        /// Appends without checks, so null and duplicate entries are kept in insertion order.
        /// </summary>
        public void Add(object v)
        {
            Values.Add(v);
        }

        /// <summary>
        /// Indexes outside 0..Count-1 are ignored instead of throwing; with three entries,
        /// RemoveAt(3) and RemoveAt(-1) change nothing.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (Values.Count > index && index >= 0)
            {
                Values.RemoveAt(index);
            }
        }

        public JArray ToJArray()
        {
            var result = new JArray();
            foreach (var valueEntry in Values)
            {
                if (valueEntry is RestObject)
                {
                    result.Add((valueEntry as RestObject).ToJObject());
                }
                else if(valueEntry is RestArray)
                {
                    result.Add((valueEntry as RestArray).ToJArray());
                }
                else
                {
                    // Any other entry, including null, is wrapped as a JValue; a null entry
                    // becomes a JSON null.
                    result.Add(new JValue(valueEntry));
                }
            }
            return result;
        }

        /// <summary>
        /// The RObj element that ToXmlNode builds, as text without an XML declaration.
        /// </summary>
        public string ToXml()
        {
            return ToXmlNode(new XmlDocument()).OuterXml;
        }

        public string ToJson()
        {
            // Indented formatting, so the JSON spans several lines.
            return ToJArray().ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Items carry no key attribute, and null entries become empty text. Scalars are written with
        /// invariant culture, as in RestObject.
        /// </summary>
        public XmlNode ToXmlNode(XmlDocument doc)
        {
            // Same namespace as RestObject.XmlNamespace, so arrays and objects nested inside each
            // other share one namespace.
            var node = doc.CreateNode(XmlNodeType.Element, "RObj", "http://www.vendor-schemas.example/XML/RestObject.xsd");
            foreach (var valueEntry in Values)
            {
                var valueNode = doc.CreateNode(XmlNodeType.Element, "item", "http://www.vendor-schemas.example/XML/RestObject.xsd");
                if (valueEntry is RestObject) valueNode.AppendChild((valueEntry as RestObject).ToXmlNode(doc));
                else if (valueEntry is RestArray) valueNode.AppendChild((valueEntry as RestArray).ToXmlNode(doc));
                else valueNode.InnerText = Convert.ToString(valueEntry, CultureInfo.InvariantCulture);
                node.AppendChild(valueNode);
            }
            return node;
        }

        private readonly List<object> _values = new List<object>();
    }
}
