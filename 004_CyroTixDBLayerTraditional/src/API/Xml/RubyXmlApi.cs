/*
 * Exposes XPath lookups that return node text, relative to one wrapped node or to its whole
 * document.
 */
using System;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public class RubyXmlApi
    {
        private readonly IXmlNode _relativeNode;
        
        public RubyXmlApi(IXmlNode relativeNode)
        {
            if (relativeNode == null)
            {
                throw new NullReferenceException("relativeNode may never be null");
            }
            _relativeNode = relativeNode;
        }

        public string XPath(string xpath)
        {
            var node = _relativeNode.XPath(xpath);
            // Null when nothing matches, while a matched node with no text gives an empty string.
            return node != null ? node.Value : null;
        }

        public string RootXPath(string xpath)
        {
            return _relativeNode.Document.Select(xpath).Value;
        }

    }
}
