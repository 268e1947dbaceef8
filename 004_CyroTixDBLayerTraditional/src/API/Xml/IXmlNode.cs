/*
 * Common contract for a wrapped XML document or node, queried with XPath through the owning
 * document's namespace prefixes.
 */
using System.Xml;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    public delegate bool XmlNodeDelegate(XmlNode node);

    public interface IXmlNode
    {
        LhXmlDocument Document { get; }

        XmlDocument XmlDocument { get; }

        string Value { get; set; }

        string Xml { get; set; }

        IXmlNode XPath(string xpath);
        
        void EnumNodes(string xpath, XmlNodeDelegate nodecallback);

    }
}
