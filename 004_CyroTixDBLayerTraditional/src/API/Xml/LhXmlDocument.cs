/*
 * Wraps an XmlDocument together with an XmlNamespaceManager so XPath queries can use registered
 * prefixes. Nodes found through XPath are wrapped as LhXmlNode and keep a reference back to this
 * object, which lets later queries on them reuse the same namespace manager. Content can be loaded
 * from a string with optional prefix/URI pairs, and the document can be written back as XML text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    [DebuggerDisplay("LhXmlDocument: {Value}")]
    public class LhXmlDocument : IXmlNode
    {
        private XmlDocument _xmlDoc;
        private XmlNamespaceManager _xmlNs;

        private IEnumerable<Tuple<string, string>> _namespaces;

        /// <summary>
        /// Wraps the given document as is and registers no prefixes; callers can add them through
        /// NamespaceManager.
        /// </summary>
        public LhXmlDocument(XmlDocument doc)
        {
            _namespaces = new Tuple<string, string>[0];
            _xmlDoc = doc;
            _xmlNs = new XmlNamespaceManager(_xmlDoc.NameTable);
        }


        public LhXmlDocument(string xmlContent)
            : this(xmlContent, new Tuple<string, string>[0])
        {
        }

        public LhXmlDocument(string xmlContent, IEnumerable<Tuple<string, string>> namespaceList)
        {
            _namespaces = namespaceList;
            // The string is encoded as UTF-8 bytes and loaded from a stream.
            var memStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlContent));
            _xmlDoc = new XmlDocument();
            _xmlDoc.Load(memStream);
            memStream.Close();
            _xmlNs = new XmlNamespaceManager(_xmlDoc.NameTable);

            // Item1 is the prefix and Item2 the namespace URI.
            foreach (var tuple in namespaceList)
            {
                _xmlNs.AddNamespace(tuple.Item1, tuple.Item2);
            }
        }

        /// <summary>
        /// Returns the first match in document order, or null when nothing matches.
        /// </summary>
        public XmlNode Select(string xpath)
        {
            var nodes = _xmlDoc.SelectNodes(xpath, _xmlNs);
            if (nodes.Count > 0)
            {
                return nodes[0];
            }
            return null;
        }

        public void EnumNodes(string xpath, XmlNodeDelegate nodecallback)
        {
            foreach (XmlNode node in _xmlDoc.SelectNodes(xpath, _xmlNs))
            {
                // Returning false from the callback stops the walk early; true continues to the
                // next match.
                if (!nodecallback(node)) return;
            }
        }

        public override string ToString()
        {
            var stringWriter = new StringWriter();
            var xw = new XmlTextWriter(stringWriter);
            _xmlDoc.WriteTo(xw);
            return stringWriter.ToString();
        }

        public XmlNamespaceManager NamespaceManager
        {
            get { return _xmlNs; }
        }

        /// <summary>
        /// Registers the prefixes SOAP-ENC, SOAP-ENV and m, so XPath on a response can use, for
        /// example, SOAP-ENV:Envelope.
        /// </summary>
        public static LhXmlDocument CreateFromSapSoapString(string xmlContent)
        {
            var namespaceList = new List<Tuple<string, string>>
            {
                new Tuple<string, string>("SOAP-ENC", @"http://schemas.xmlsoap.org/soap/encoding/"),
                new Tuple<string, string>("SOAP-ENV", @"http://schemas.xmlsoap.org/soap/envelope/"),
                new Tuple<string, string>("m", "urn:sap-com:document:sap:rfc:functions")
            };
            return new LhXmlDocument(xmlContent, namespaceList);
        }

        public string Value
        {
            get { return _xmlDoc.InnerText; }
            set { _xmlDoc.InnerText = value; }

        }

        public string Xml
        {
            get { return _xmlDoc.InnerXml; }
            set { _xmlDoc.InnerXml = value; }
        }



        public LhXmlDocument Document
        {
            get { return this; }
        }

        public XmlDocument XmlDocument
        {
            get { return _xmlDoc; }
        }

        /// <summary>
        /// Unlike Select, the match is wrapped in an LhXmlNode bound to this document; null when
        /// nothing matches.
        /// </summary>
        public IXmlNode XPath(string xpath)
        {
            var foundNode = _xmlDoc.SelectSingleNode(xpath, _xmlNs);
            if (foundNode != null)
            {
                return new LhXmlNode(this, foundNode);
            }
            return null;
        }
    }


    
}
