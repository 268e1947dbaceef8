using System;
using System.Collections.Generic;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.DBLayer.Traditional.API.Xml;
using Xunit;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The XML documents the XML bricks work on: prefixed XPath on a SAP SOAP answer and node enumeration.
    /// </summary>
    public class XmlDocumentTests
    {
        /// <summary>
        /// The XPath queries below use the SOAP-ENV and m prefixes exactly as declared here.
        /// </summary>
        private const string SapAnswer =
            "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
            "<SOAP-ENV:Body><m:Z_ORDERS.Response xmlns:m=\"urn:sap-com:document:sap:rfc:functions\">" +
            "<ITEM>A1</ITEM><ITEM>B2</ITEM><ITEM>C3</ITEM>" +
            "</m:Z_ORDERS.Response></SOAP-ENV:Body></SOAP-ENV:Envelope>";

        [Fact]
        public void SapSoapDocument_ResolvesTheSapPrefixesInXPath()
        {
            var doc = LhXmlDocument.CreateFromSapSoapString(SapAnswer);

            // XPath positions start at 1, so ITEM[2] is B2.
            var node = doc.XPath("/SOAP-ENV:Envelope/SOAP-ENV:Body/m:Z_ORDERS.Response/ITEM[2]");

            Assert.NotNull(node);
            Assert.Equal("B2", node.Value);
            // A path that matches nothing gives null instead of throwing.
            Assert.Null(doc.XPath("//m:UNKNOWN"));
        }

        [Fact]
        public void EnumNodes_StopsWhenTheCallbackReturnsFalse()
        {
            var doc = LhXmlDocument.CreateFromSapSoapString(SapAnswer);
            var seen = new List<string>();

            // Returning false stops the walk after the current node. B2 is still recorded and C3
            // is never reached.
            doc.EnumNodes("//ITEM", n => { seen.Add(n.InnerText); return n.InnerText != "B2"; });

            Assert.Equal(new[] { "A1", "B2" }, seen);
        }

        [Fact]
        public void XPathForEach_SetsEachNodeThroughItsPlaceholder()
        {
            var api = XmlApi.Instance;
            var env = new DictionaryAppContext();
            var doc = api.XmlDocument(env, "<a><b>1</b><b>2</b></a>", null);

            // The callback reaches the current node only through the placeholder. It appends 0, so
            // 1 becomes 10 and 2 becomes 20.
            api.XPathForEach(env, "//b", (Func<IXmlNode, object>)(n => api.SetNodeText(env, null, api.XPathForEachPlaceHolder(env).Value + "0")), doc);

            Assert.Equal("<a><b>10</b><b>20</b></a>", doc.Xml);
            // The placeholder is cleared once the loop ends.
            Assert.Null(api.XPathForEachPlaceHolder(env));
        }
    }
}
