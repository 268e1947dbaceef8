using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CyroTix.DBLayer.Traditional.API.Xml;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using ZalroNor.Parameter;
using ZalroNor.Parameter.Values;
using ZalroNor.TableField;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.DBLayer.Traditional.API
{
    public class XmlApi : IXmlApiScripting
    {
        /// <summary>
        /// One stack per thread, so nested script blocks on different threads never see each
        /// other's current node. ThreadStatic fields are not initialised per thread, so every
        /// pusher creates the stack lazily before use.
        /// </summary>
        [ThreadStatic]
        private static Stack<IXmlNode> _xmlDocumentStack;

        public static Stack<IXmlNode> XmlDocumentStack
        {
            get { return _xmlDocumentStack; }
            set { _xmlDocumentStack = value; }
        }

        public const string XmlLhImportNs = @"http://www.cyrotix.example/LhImportNs";

        public static readonly IXmlApiScripting Instance = new XmlApi();

        #region Interface Implementation

        public string XsdValidate(IAppContext env, string xml, string xsd)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                XmlDocument jsonSubmit = new XmlDocument { XmlResolver = null };

                using (StringReader reader = new StringReader(xsd))
                {
                    System.Xml.Schema.XmlSchema xmlSchema;

                    try
                    {
                        // Schema problems reported through the callback are collected into the
                        // same output as validation errors instead of throwing. Resolvers are
                        // disabled so includes and external entities are never fetched.
                        xmlSchema = System.Xml.Schema.XmlSchema.Read(new XmlTextReader(reader) { XmlResolver = null }, (sender, args) => { sb.AppendLine("(Schema error: " + args.Severity + "): " + args.Message); });
                    }
                    catch (Exception e)
                    {
                        DebugLog.Log(env, e, "XsdValidate", "unable to read xsd schema", new object[] { });
                        return "unable to read xsd schema: " + e.Message;
                    }

                    jsonSubmit.Schemas.Add(xmlSchema);
                    jsonSubmit.LoadXml(xml);

                    jsonSubmit.Validate((sender, args) => { sb.AppendLine("(" + args.Severity + "): " + args.Message); });
                }

                var errors = sb.ToString();
                // Null means the document is valid; any collected message, or a read or parse
                // failure, is returned as text so callers can distinguish success by null.
                return string.IsNullOrEmpty(errors) ? null : errors;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "XsdValidate", "unable to parse xml", new object[] { });
                return "unable to validate xml: " + e.Message;
            }
        }

        public string Xslt(IAppContext env, string xml, string xslt)
        {
            try
            {
                System.Xml.Xsl.XslCompiledTransform trans = new System.Xml.Xsl.XslCompiledTransform();
                XmlDocument xsl = new XmlDocument { XmlResolver = null };
                xsl.Load(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xslt))));
                trans.Load(xsl);

                MemoryStream str = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(str, new UTF8Encoding(false));
                trans.Transform(new XmlTextReader(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)))) { XmlResolver = null }, null, writer);

                // GetBuffer can be longer than the written data, so only Length bytes are decoded.
                // The writer was created without a BOM, so the result starts with the transformed
                // content itself.
                char[] encoded = System.Text.Encoding.UTF8.GetChars(str.GetBuffer(), 0, (int)str.Length);

                string s = new string(encoded);

                writer.Close();
                str.Close();

                return s;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "XsltTransform", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            // On any failure the exception is logged and an empty string is returned, so an empty
            // result can mean either an empty transform output or an error.
            return string.Empty;
        }

        /// <summary>
        /// Creates an xml document structure variable based on the data passed to the baustein.
        /// Make sure the namespaces are unencoded, that means no entity escapes.
        /// </summary>
        /// <param name="env">The Baustein access data</param>
        /// <param name="content">The unencoded xml data</param>
        /// <param name="useBlock"></param>
        /// <param name="namespaces">The jxm namespaces in couples of url and id</param>
        /// <returns>The created XmlDocument</returns>
        public LhXmlDocument XmlDocument(IAppContext env, string content, object useBlock, params string[] namespaces)
        {
            if (XmlDocumentStack == null)
            {
                XmlDocumentStack = new Stack<IXmlNode>();
            }

            LhXmlDocument doc;
            try
            {
                doc = CreateXmlDocument(content, namespaces);
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "XmlDocument", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                throw;
            }
            try
            {
                XmlDocumentStack.Push(doc);
                // The block is cast to Func<LhXmlDocument, object>; any other non-null delegate
                // type throws InvalidCastException here, after the push, and the finally still
                // pops. A null block only creates and returns the document.
                var callback = (Func<LhXmlDocument, object>)useBlock;
                callback?.Invoke(doc);
            }
            finally
            {
                // The document is popped even when the callback throws, so the stack stays
                // balanced and a later PassedOrCurrentNode call never resolves to a document whose
                // block has already ended.
                XmlDocumentStack.Pop();
            }
            return doc;
        }

        public IXmlNode XPath(IAppContext env, IXmlNode node, string xpath)
        {
            node = PassedOrCurrentNode(node);
            var n = node.XPath(xpath);
            // Not finding a match is only logged; the null is handed back to the caller. A null
            // node with an empty stack throws on the call above.
            if (n == null)
            {
                DebugLog.Log(env, LogCategories.Default, "XPath", "nothing found for the xpath: {0}", xpath);
            }
            return n;
        }

        public IXmlNode SetNodeText(IAppContext env, IXmlNode node, string value)
        {
            node = PassedOrCurrentNode(node);
            if (node == null)
            {
                // Returns null when neither a node was passed nor one is current on this thread's
                // stack.
                DebugLog.Log(env, LogCategories.Default, "SetNodeText", "node passed to the SetNotText was empty");
                return null;
            }

            node.Value = value;

            return node;
        }

        /// <para>Liest aus einem übergebenen XML Dokument den Wert an der angegebenen XPath Stelle aus. </para>
        /// <para>Registriert zudem die übergebenen Feldnummer zur Aktion (falls diese existiert).</para>
        /// <param name="env">Zugriffsdaten auf die aktuelle Bausteinausführung</param>
        /// <param name="record">Der Satz in den die Werte zum bearbeiten eingetragen werden</param>
        /// <param name="doc">Das XML Dokument</param>
        /// <param name="xpath">Der XPath des Knotens dessen Wert ausgelesen werden soll</param>
        /// <param name="fid">Die FeldNummer der zu verwendenden Zielfeldes</param>
        public bool SetFieldValueByXPath(IAppContext env, IRecord record, LhXmlDocument doc, string xpath, int fid)
        {
            // With no document given, the top of the thread's node stack is used, but only if it
            // is an LhXmlDocument; a pushed LhXmlNode from XPathForEach turns into null here. Peek
            // on an empty stack throws before the try block.
            doc = doc ?? XmlDocumentStack?.Peek() as LhXmlDocument;
            try
            {
                var node = XPath(env, doc, xpath);
                LhStateTableApi.Instance.SetValue(env, fid, node, record, null);
                // The return value reports failure: false after the value was set, true when any
                // exception was logged.
                return false;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "SetFieldValueByXPath", LangHelper.T("3601#Der Feldwert konnte nicht übernommen werden"));
                LogWrapper.LogException(e, "unable to setfieldvaluebyxpath");
            }
            return true;
        }

        public object XPathForEach(IAppContext env, string xpath, object valueIter, IXmlNode xmlDoc)
        {
            xmlDoc = PassedOrCurrentNode(xmlDoc);
            try
            {
                var callback = (Func<IXmlNode, object>)valueIter;
                object ret = null;
                var forEachContext = LoopControlContext.CreateLoopContext();
                // Each match is wrapped in an LhXmlNode and pushed, so helpers called inside the
                // callback with a null node act on the current match. Returning false from the
                // enumerator stops the walk once the loop context's break flag is set.
                xmlDoc.EnumNodes(xpath, node =>
                {
                    if (XmlDocumentStack == null)
                    {
                        XmlDocumentStack = new Stack<IXmlNode>();
                    }
                    var x = new LhXmlNode(xmlDoc.Document, node);
                    XmlDocumentStack.Push(x);
                    try
                    {
                        ret = callback(x);
                    }
                    finally
                    {
                        XmlDocumentStack.Pop();
                    }
                    return !forEachContext.BreakFlag;
                });
                // Only the callback result of the last visited node is returned; with no matches
                // the result is null. Exceptions, including a failed cast of valueIter, are logged
                // and also yield null.
                return ret;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "XPathForEach", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            return null;
        }

        /// <summary>
        /// Fills a record with values out of an xml and mapping it by an ini file.
        /// </summary>
        /// <param name="env">The current base stack containing AppContext and CallStack.</param>
        /// <param name="record">The record to fill with values.</param>
        /// <param name="node">The node which should be used as mapping source.</param>
        public IRecord FillRecordWithXmlAndIniMapping(IAppContext env, IRecord record, IXmlNode node, string transformSection, string iniFileName,
            params KeyValuePair<string, object>[] variables)
        {
            node = PassedOrCurrentNode(node);
            try
            {
                IApiSession session = env.Find(RuleArgNames.Session) as IApiSession;   
                // Same package/file split as in FillXmlWithRecordAndIniMapping: "Pkg.map.ini"
                // resolves to <data path>/Packages/Pkg/Resources/map.ini.
                var iniFileNameSplit = iniFileName.Split(new[] { '.' }, 2);
                //Get package local resource/res directory
                var iniFileLocation = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()),
                    "Packages", iniFileNameSplit[0], "Resources", iniFileNameSplit[1]);
                ProcessIniMapping(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange), record, session, node,
                    transformSection, iniFileLocation, (key, value) =>
                    {
                        LhStateTableApi.Instance.SetValue(env, key, value, record);
                    }, variables);
                return record;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "FillRecordWithXmlIniMapping", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            return null;
        }

        /// <summary>
        /// Creates a value pair with the given key and the given value.
        /// </summary>
        /// <param name="env">AppContext</param>
        /// <param name="key">the key</param>
        /// <param name="value">the value</param>
        /// <returns>KeyValuePair</returns>
        [ApiFunction(DisplayName = "MakeKeyValuePair", DescriptionDe= "Erstellt ein Wertepaar mit dem angegebenen Schlüssel und dem angegebenen Wert.", Description= "Creates a value pair with the given key and the given value.", ReturnDescriptionDe= "Wertepaar.",ReturnDescription= "KeyValuePair")]
        [BrickDefinition(ContextUse = ContextUseFlag.ReadWrite, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Client)]
        public KeyValuePair<string, object> MakeKeyValuePair(IAppContext env,
            [ArgInfo("key", "the key", "Schlüssel")]string key, 
            [ArgInfo("value", "the value", "Wert")]object value
        )
        {
            return new KeyValuePair<string, object>(key, value);
        }

        /// <summary>
        /// Fills the given XML with the ERB and returns the result.
        /// </summary>
        /// <param name="env">The current base stack.</param>
        /// <param name="xmlContent">The xml/xsd data.</param>
        /// <param name="variables">The erb variables in couples of key and value.</param>
        /// <returns>The XML document as XmlApi_value</returns>
        public string FillXmlWithErb(IAppContext env, string xmlContent, params KeyValuePair<string, object>[] variables)
        {
            try
            {
                IApiSession session = env.Find(RuleArgNames.Session) as IApiSession;
                return ProcessRuby(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange), null, session, xmlContent, variables);
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "FillXmlWithErb", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            return string.Empty;
        }

        public string XmlNodeValue(IAppContext env, IXmlNode node)
        {
            node = PassedOrCurrentNode(node);
            return node != null ? node.Value : "";
        }

        public string XmlNodeXml(IAppContext env, IXmlNode node)
        {
            node = PassedOrCurrentNode(node);
            return node != null ? node.Xml : "";
        }

        /// <summary>
        /// Fills the XML with values from a record using an ini file for mapping.
        /// </summary>
        /// <param name="env">The current base stack.</param>
        /// <param name="record">The record</param>
        /// <param name="document">The document or node to be filled. If no node is given the document will be used.</param>
        /// <param name="node">The xml content to fill.</param>
        /// <param name="iniFileName">The ini file name.</param>
        /// <param name="variables">The ERB variables as couples of key and value.</param>
        /// <returns>The xml document</returns>
        public LhXmlDocument FillXmlWithRecordAndIniMapping(IAppContext env, IRecord record, LhXmlDocument document, IXmlNode node, string transformSection, string iniFileName,
            params KeyValuePair<string, object>[] variables)
        {
            node = PassedOrCurrentNode(node);
            try
            {
                IApiSession session = env.Find(RuleArgNames.Session) as IApiSession;
                // The ini name is split once at the first dot into package and resource file, e.g.
                // "Pkg.map.ini" gives package "Pkg" and file "map.ini". A name without a dot
                // leaves one part, and reading the second part throws, which the catch logs before
                // returning null.
                var iniFileNameSplit = iniFileName.Split(new[] { '.' }, 2);

                // The explicit or current node is preferred as the XPath base for mapped keys; the
                // document is used only when neither exists.
                if (node == null)
                {
                    node = document;
                }

                //Get package local resource/res directory
                var iniFileLocation = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()),
                    "Packages", iniFileNameSplit[0], "Resources", iniFileNameSplit[1]);
                ProcessFillXmlWithIniMapping(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange), record, session,
                    document, transformSection, iniFileLocation, (key, value) =>
                    {
                        // Keys prefixed with "xml#" replace the inner markup of the target node,
                        // e.g. "xml#/a/b" writes raw XML into /a/b; all other keys are XPaths
                        // whose text value is set. A key whose XPath matches nothing throws on the
                        // null node and ends the whole mapping in the catch.
                        if (key.StartsWith("xml#"))
                        {
                            var localNode = node.XPath(key.Substring(4, key.Length - 4));
                            localNode.Xml = value;
                        }
                        else
                        {
                            var localNode = node.XPath(key);
                            localNode.Value = value;
                        }
                    }, variables);
                return document;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "FillXmlWithRecordIniMapping", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
            }
            return null;
        }

        public int GetIntValue(IAppContext env, IXmlNode node, string valueName)
        {
            node = PassedOrCurrentNode(node);
            string value = GetStringValue(env, node, valueName);
            int val;
            // Missing, empty or non-numeric values all map to 0, so 0 cannot be told apart from an
            // absent value.
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out val))
            {
                return val;
            }
            return 0;
        }

        public string GetStringValue(IAppContext env, IXmlNode node, string valueName)
        {
            node = PassedOrCurrentNode(node);
            if (node == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringValue", "node is null");
                return null;
            }

            // A non-empty valueName first moves to the first direct child with that name, compared
            // case-insensitively, and then reads that child with no further name.
            if (!string.IsNullOrEmpty(valueName))
            {
                return GetStringValue(env, GetChildNode(env, node, valueName), null);
            }
            var foundNode = node as LhXmlNode;
            if (foundNode == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringValue", "node is invalid");
                return null;
            }

            var xNode = foundNode.Node;
            // Only a node whose first child is a text node yields a value, e.g. <v>12</v> gives
            // "12". Elements with an element as first child, or with no children, give null.
            if (xNode.FirstChild == null || xNode.FirstChild.NodeType != XmlNodeType.Text)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringValue", "node has children");
                return null;
            }
            return xNode.FirstChild.InnerText;
        }

        public IList<int> GetIntList(IAppContext env, IXmlNode node, string listName)
        {
            node = PassedOrCurrentNode(node);
            var ret = new List<int>();
            if (node == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetIntList", "node is null");
                return ret;
            }
            if (!string.IsNullOrEmpty(listName))
            {
                return GetIntList(env, GetChildNode(env, node, listName), null);
            }
            var foundNode = node as LhXmlNode;
            if (foundNode == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetIntList", "node is invalid");
                return ret;
            }

            var xNode = foundNode.Node;
            if (!xNode.HasChildNodes)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetIntList", "node has no children");
                return ret;
            }

            string lastNodeName = null;
            foreach (XmlNode child in xNode.ChildNodes)
            {
                // Every child must have a text first child; one invalid child discards all values
                // gathered so far and an empty list is returned.
                if (child == null || child.FirstChild == null || child.FirstChild.NodeType != XmlNodeType.Text)
                {
                    DebugLog.Log(env, LogCategories.Debug, "GetStringList", "children are invalid");
                    return new List<int>();
                }
                // All children must share one element name, compared in lower case, e.g.
                // <i>1</i><I>2</I> passes, while <i>1</i><j>2</j> returns an empty list.
                if (!string.IsNullOrEmpty(lastNodeName) && lastNodeName != child.Name.ToLowerInvariant())
                {
                    DebugLog.Log(env, LogCategories.Debug, "GetStringList", "children have differing namse");
                    return new List<int>();
                }
                lastNodeName = child.Name.ToLowerInvariant();
                var val = child.FirstChild.InnerText;
                int number;
                // Children whose text is not an integer are skipped silently rather than ending
                // the list, so "1, x, 3" yields [1, 3].
                if (!string.IsNullOrEmpty(val) && int.TryParse(val, out number))
                {
                    ret.Add(number);
                }
            }
            return ret;
        }

        public IList<string> GetStringList(IAppContext env, IXmlNode node, string listName)
        {
            node = PassedOrCurrentNode(node);
            var ret = new List<string>();
            if (node == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringList", "node is null");
                return ret;
            }
            if (!string.IsNullOrEmpty(listName))
            {
                return GetStringList(env, GetChildNode(env, node, listName), null);
            }

            var foundNode = node as LhXmlNode;
            if (foundNode == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringList", "node is invalid");
                return ret;
            }

            var xNode = foundNode.Node;
            if (!xNode.HasChildNodes)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetStringList", "node has no children");
                return ret;
            }

            string lastNodeName = null;
            foreach (XmlNode child in xNode.ChildNodes)
            {
                if (child == null || child.FirstChild == null || child.FirstChild.NodeType != XmlNodeType.Text)
                {
                    DebugLog.Log(env, LogCategories.Debug, "GetStringList", "children are invalid");
                    return new List<string>();
                }
                if (!string.IsNullOrEmpty(lastNodeName) && lastNodeName != child.Name.ToLowerInvariant())
                {
                    DebugLog.Log(env, LogCategories.Debug, "GetStringList", "children have differing namse");
                    return new List<string>();
                }
                lastNodeName = child.Name.ToLowerInvariant();
                var val = child.FirstChild.InnerText;
                // Empty texts are skipped, so the list can be shorter than the number of children.
                if (!string.IsNullOrEmpty(val))
                {
                    ret.Add(val);
                }
            }
            return ret;
        }

        public IList<IXmlNode> GetNodeList(IAppContext env, IXmlNode node, string listName)
        {
            node = PassedOrCurrentNode(node);
            var ret = new List<IXmlNode>();
            if (node == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetNodeList", "node is null");
                return ret;
            }
            if (!string.IsNullOrEmpty(listName))
            {
                return GetNodeList(env, GetChildNode(env, node, listName), null);
            }

            var foundNode = node as LhXmlNode;
            if (foundNode == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetNodeList", "node is invalid");
                return ret;
            }

            var xNode = foundNode.Node;
            if (!xNode.HasChildNodes)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetNodeList", "node has no children");
                return ret;
            }

            string lastNodeName = null;
            // Unlike the string and int lists, children of any node type are returned, including
            // text and comment nodes, so the name-equality rule also applies to those.
            foreach (XmlNode child in xNode.ChildNodes)
            {
                if (!string.IsNullOrEmpty(lastNodeName) && lastNodeName != child.Name.ToLowerInvariant())
                {
                    DebugLog.Log(env, LogCategories.Debug, "GetNodeList", "children have differing namse");
                    return new List<IXmlNode>();
                }
                lastNodeName = child.Name.ToLowerInvariant();
                ret.Add(new LhXmlNode(foundNode.Document, child));
            }
            return ret;
        }

        public IXmlNode GetChildNode(IAppContext env, IXmlNode node, string nodeName)
        {
            node = PassedOrCurrentNode(node);
            if (node == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetChildNode", "node is null");
                return null;
            }
            if (string.IsNullOrEmpty(nodeName))
            {
                DebugLog.Log(env, LogCategories.Debug, "GetChildNode", "nodeName is not set");
                return null;
            }

            var foundNode = node as LhXmlNode;
            if (foundNode == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetChildNode", "node is invalid");
                return null;
            }

            var xNode = foundNode.Node;
            if (!xNode.HasChildNodes)
            {
                DebugLog.Log(env, LogCategories.Debug, "GetChildNode", "node has no children");
                return null;
            }

            foreach (XmlNode child in xNode.ChildNodes)
            {
                // Only direct children are searched and the first case-insensitive match wins;
                // duplicates after it are ignored.
                if (child.Name.ToLowerInvariant() == nodeName.ToLowerInvariant())
                {
                    return new LhXmlNode(foundNode.Document, child);
                }
            }
            return null;
        }

        public string EncodeXmlText(IAppContext env, string value)
        {
            // Null and empty strings come back unchanged; all others have the five XML special
            // characters replaced by entities.
            if (!string.IsNullOrEmpty(value))
            {
                return System.Security.SecurityElement.Escape(value);
            }
            return value;
        }

        public IList<XmlAttribute> XmlAttributList(IAppContext env)
        {
            return new List<XmlAttribute>();
        }

        public LhXmlDocument CastLhXmlNodeToLhXmlDocument(IAppContext env, IXmlNode node)
        {
            // A null node throws here; unlike CastLhXmlNodeToString there is no null check.
            return node.Document;
        }

        public IXmlNode CastLhXmlDocumentToLhXmlNode(IAppContext env, LhXmlDocument doc)
        {
            // The wrapper points at the document root through the path "/".
            return new LhXmlNode(doc, "/");
        }

        public string CastLhXmlNodeToString(IAppContext env, IXmlNode node)
        {
            if (node == null)
            {
                return "";
            }
            return node.Value;
        }

        public IXmlNode CastObjectToLhXmlNode(IAppContext env, object o)
        {
            return o as IXmlNode;
        }

        public string CastLhXmlDocumentToString(IAppContext env, LhXmlDocument doc)
        {
            return doc.ToString();
        }

        #endregion Interface Implementation

        #region external access

        /// <summary>
        /// Creates an xml document structure variable based on the data passed to the baustein.
        /// Make sure the namespaces are unencoded, that means no entity escapes.
        /// </summary>
        /// <param name="content">The unencoded xml data</param>
        /// <param name="namespaces">The jxm namespaces in couples of url and id</param>
        /// <returns>The created XmlDocument</returns>
        public static LhXmlDocument CreateXmlDocument(string content, params string[] namespaces)
        {
            List<Tuple<string, string>> namespaceTuples = new List<Tuple<string, string>>();
            // Namespaces come as flat pairs, e.g. {"a", "urn:x", "b", "urn:y"} gives two tuples.
            // An odd count throws IndexOutOfRangeException on the last element, and a null array
            // throws on Length.
            for (int i = 0; i < namespaces.Length; i += 2)
            {
                namespaceTuples.Add(new Tuple<string, string>(namespaces[i], namespaces[i + 1]));
            }

            // The three default prefixes are added only when the caller has not supplied that
            // prefix, so a caller's own mapping for SOAP-ENC, SOAP-ENV or m takes precedence.
            if (!namespaceTuples.Exists(t => t.Item1 == "SOAP-ENC"))
            {
                namespaceTuples.Add(new Tuple<string, string>("SOAP-ENC", @"http://schemas.xmlsoap.org/soap/encoding/"));
            }
            if (!namespaceTuples.Exists(t => t.Item1 == "SOAP-ENV"))
            {
                namespaceTuples.Add(new Tuple<string, string>("SOAP-ENV", @"http://schemas.xmlsoap.org/soap/envelope/"));
            }
            if (!namespaceTuples.Exists(t => t.Item1 == "m"))
            {
                namespaceTuples.Add(new Tuple<string, string>("m", @"urn:sap-com:document:sap:rfc:functions"));
            }
            return new LhXmlDocument(content, namespaceTuples);
        }

        public static string ProcessRuby(ChangeRangeAdapter cr, IRecord record, IApiSession session, string erbCode, KeyValuePair<string, object>[] variables)
        {
            return "";
        }


        private static string CreateFunctionWrapper(string functionName, string content)
        {
            // Wraps code in a method taking a single stream argument, e.g. name "f" and body "x"
            // give "def f(stream)\r\n x\r\nend\r\n".
            return "def " + functionName + "(stream)\r\n " + content + "\r\nend\r\n";
        }

        public static void ProcessFillXmlWithIniMapping(ChangeRangeAdapter cr, IRecord record, IApiSession session,
            IXmlNode node, string transformSection, string iniFileName, ProcessFillXml processMappingCallback, IEnumerable<KeyValuePair<string, object>> variables)
        {
        }

        public static void ProcessIniMapping(ChangeRangeAdapter cr, IRecord record, IApiSession session, IXmlNode node,
            string transformSection, string iniFileName, ProcessSetValue processMappingCallback, IEnumerable<KeyValuePair<string, object>> variables)
        {
        }

        /// <summary>
        /// Placeholder brick for the document of an XmlDocument block: the innermost document pushed on
        /// this thread (null outside a block, or inside an XPathForEach, whose current node is no document).
        /// </summary>
        public LhXmlDocument XmlDocumentPlaceHolder(IAppContext env)
        {
            return PassedOrCurrentNode(null) as LhXmlDocument;
        }

        /// <summary>
        /// Placeholder brick for the current node of an XPathForEach run: the innermost node pushed on
        /// this thread (null when none is).
        /// </summary>
        public IXmlNode XPathForEachPlaceHolder(IAppContext env)
        {
            return PassedOrCurrentNode(null);
        }

        /// <summary>
        /// Resolves the node a helper works on: a non-null argument always wins, otherwise the
        /// innermost node pushed by XmlDocument or XPathForEach on this thread is used, and null
        /// comes back when nothing is pushed. Callers must handle null.
        /// </summary>
        internal static IXmlNode PassedOrCurrentNode(IXmlNode node)
        {
            if (node == null)
            {
                if (XmlDocumentStack == null || XmlDocumentStack.Count <= 0)
                {
                    return null;
                }
                return XmlDocumentStack.Peek();
            }
            return node;
        }

        #endregion
    }
}
