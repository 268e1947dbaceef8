/*
 * Wraps one XmlNode together with the LhXmlDocument it came from, so XPath queries relative to the
 * node use the document's namespace prefixes. The wrapped node may be null, in which case the
 * getters return empty strings.
 */
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    [DebuggerDisplay("LhXmlNode: {Value}")]
    public class LhXmlNode:IXmlNode
    {
        private XmlNode _node;
        private LhXmlDocument _doc;
        public LhXmlNode(LhXmlDocument doc, IXmlNode innerNode)
        {
            _doc = doc;
            // Another LhXmlNode shares its XmlNode; anything else is cast to LhXmlDocument and its
            // document node, selected by "/", is wrapped.
            if (innerNode is LhXmlNode)
            {
                _node = (innerNode as LhXmlNode).Node;
            }
            else
            {
                _node = (innerNode as LhXmlDocument).Select("/");
            }
       }

        public LhXmlNode(LhXmlDocument doc, XmlNode innerNode)
        {
            _doc = doc;
            _node = innerNode;
        }

        public LhXmlNode(LhXmlDocument doc, string xpath)
        {
            _doc = doc;
            // Takes the first match of the xpath in the whole document, or null if none.
            _node = doc.Select(xpath);
        }

        public LhXmlDocument Document
        {
            get { return _doc; }
        }

        public XmlDocument XmlDocument
        {
            get { return _doc.XmlDocument; }
        }

        public XmlNode Node
        {
            get { return _node; }
        }

        public string Value
        {
            get
            {
                return _node != null ? _node.InnerText : "";
            }
            set
            {
                // Unlike the getter, the setter requires a wrapped node.
                _node.InnerText = value;
            }
        }

        public string Xml
        {
            get
            {
                return _node != null ? _node.InnerXml : "";
            }
            set
            {
                _node.InnerXml = value;
            }
        }

        public IXmlNode XPath(string xpath)
        {
            // The xpath is evaluated relative to this node, so "item" finds a child while a path
            // starting with "/" still starts at the document root.
            var foundNode = _node.SelectSingleNode(xpath, _doc.NamespaceManager);
            if (foundNode != null)
            {
                return new LhXmlNode(_doc, foundNode);
            }
            return null;
        }

        public void EnumNodes(string xpath, XmlNodeDelegate nodecallback)
        {
            foreach (XmlNode node in _node.SelectNodes(xpath, _doc.NamespaceManager))
            {
                if (!nodecallback(node)) return;
            }
        }
    }
}
