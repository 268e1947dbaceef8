using System.Collections.Generic;
using CyroTix.DBLayer.Traditional.API.Xml;
using Xunit;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The XML documents the XML bricks work on: prefixed XPath on a SAP SOAP answer and node enumeration.
    /// </summary>
    public class XmlDocumentTests
    {
        private const string SapAnswer =
            "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
            "<SOAP-ENV:Body><m:Z_ORDERS.Response xmlns:m=\"urn:sap-com:document:sap:rfc:functions\">" +
            "<ITEM>A1</ITEM><ITEM>B2</ITEM><ITEM>C3</ITEM>" +
            "</m:Z_ORDERS.Response></SOAP-ENV:Body></SOAP-ENV:Envelope>";

        [Fact]
        public void SapSoapDocument_ResolvesTheSapPrefixesInXPath()
        {
            var doc = LhXmlDocument.CreateFromSapSoapString(SapAnswer);

            var node = doc.XPath("/SOAP-ENV:Envelope/SOAP-ENV:Body/m:Z_ORDERS.Response/ITEM[2]");

            Assert.NotNull(node);
            Assert.Equal("B2", node.Value);
            Assert.Null(doc.XPath("//m:UNKNOWN"));
        }

        [Fact]
        public void EnumNodes_StopsWhenTheCallbackReturnsFalse()
        {
            var doc = LhXmlDocument.CreateFromSapSoapString(SapAnswer);
            var seen = new List<string>();

            doc.EnumNodes("//ITEM", n => { seen.Add(n.InnerText); return n.InnerText != "B2"; });

            Assert.Equal(new[] { "A1", "B2" }, seen);
        }
    }
}
