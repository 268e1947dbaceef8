using CyroTix.DBLayer.Traditional.API.Xml;
using System.Xml;

namespace CyroTix.DBLayer.Traditional.API.Xml
{
    /// <summary>
    /// Gives access to both the System.Xml document and the LhXmlDocument.
    /// </summary>
    public interface IXmlNode
    {
        IXmlNode XPath(string xpath);

        string Value { get; set; }
        string Xml { get; set; }
        XmlDocument XmlDocument { get; }
        LhXmlDocument Document { get; }

        void EnumNodes(string xpath, XmlNodeDelegate nodecallback);
    }
    
    /// <summary>
    /// Receives each node matched by EnumNodes as a raw System.Xml node and returns a bool.
    /// </summary>
    public delegate bool XmlNodeDelegate(XmlNode node);
}
