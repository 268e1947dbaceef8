/*
 * Declares the script-facing XML operations of the XmlApi module: XSD validation, XSLT transforms,
 * loading documents, XPath selection and iteration, reading and writing node values, filling
 * records from XML and XML from records through an ini mapping, and conversions among node,
 * document and string. Every method takes an IAppContext first and carries ApiFunction metadata
 * with English and German texts; most also carry BrickDefinition metadata for category, execution
 * side and context use. XmlDocument and XPathForEach each take an expression argument bound to a
 * hidden placeholder method that stands for the current document or node inside that expression.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Base;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DBLayer.Traditional.API.Xml;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Consts;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// The module name "XmlApi" is the prefix of the strings "XmlApi_XmlDocumentPlaceHolder",
    /// "XmlApi_XPathForEachPlaceHolder" and "XmlApi_MakeKeyValuePair" used by arguments below.
    /// Those strings join the module name and a method name, and the compiler does not check them,
    /// so renaming the module or one of those methods means editing the matching strings by hand.
    /// </summary>
    [APIModule("XmlApi", "XmlApi")]
	public interface IXmlApiScripting
	{
        #region Xsd
        /// <summary>
        /// xsds the validate.
        /// </summary>
        /// <param name="env">The context.</param>
        /// <param name="xml">The XML.</param>
        /// <param name="xsd">The xsd.</param>
        /// <returns>empty or error list</returns>
        [ApiFunction(
                DisplayName = "XsdValidate",
                Description = "Validates xml against a xsd",
                DescriptionDe = "Validiert ein Xml gegen ein XSD Schema",
                ReturnDescription = "empty or a list of error descriptions",
                ReturnDescriptionDe = "Leer oder Fehlermeldungen.")]
        [BrickDefinition(
                Categories = new string[] {"Coding.Xml" },
                Scope = BrickScope.GLOBAL,
                Side = WebExecutionSide.SERVER,
                ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        string XsdValidate(IAppContext env,
            [ArgInfo("xml", "input xml", "XML Text, der transformiert werden soll.")] string xml,
            [ArgInfo("xsd", "input xsd", "XSD Schema")] string xsd);

        #endregion


        #region Xslt

        /// <summary>
        /// Takes the XML text and the XSLT definition both as plain strings and returns the
        /// transformed text as a string. Unlike XsdValidate, it carries no BrickDefinition, so no
        /// category, execution side or context use is declared for it here.
        /// </summary>
        [ApiFunction(
                DisplayName = "XsltTransform",
                Description = "Transforms xml with an xslt ",
                DescriptionDe = "Transformiert den angegebenen XML-Text mittels der angegebenen XSLT Definition,",
                ReturnDescription = "Transformed text.",
                ReturnDescriptionDe = "Transformierter Text.")]
        string Xslt(
            IAppContext env,
            [ArgInfo("xml", "input xml", "XML Text, der transformiert werden soll.")] string xml,
            [ArgInfo("xslt", "input xslt", "XSLT Definition, die die Transformation durch die XSLT definiert.")] string xslt);
        #endregion


        #region XmlDocument

        /// <summary>
        /// Hidden counterpart to XmlDocument: the expression argument of XmlDocument is bound to
        /// this method's identifier through LambdaArgumentDefinition at index 0. By its description
        /// it yields the currently open document inside that expression. It uses
        /// FunctionLambdaPlaceHolder as its InitFunction, is hidden from the category tree and is
        /// drawn as an action step. Its side is OWN_AND_WEB, while XmlDocument itself is
        /// OWN_AND_SERVER.
        /// </summary>
        [ApiFunction(
                    DisplayName = "XmlDocumentPlaceHolder",
                    Description = "the current open document",
                    InitFunction = typeof(FunctionLambdaPlaceHolder))]
        [BrickDefinition(
                    Control = BrickUiControl.ACTIONSTEP,
                    ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ,
                    Categories = new string[] {"Coding.Xml" },
                    IsVisibleInCategoryTree = false,
                    Side = WebExecutionSide.OWN_AND_WEB)]
        LhXmlDocument XmlDocumentPlaceHolder(IAppContext env);


        /// <summary>
        /// Builds a document from the XML text in content, and useBlock is the expression in which
        /// that document can be used through XmlDocumentPlaceHolder. useBlock is typed as object,
        /// so its shape is fixed by the LambdaArgumentDefinition and not by the compiler.
        /// namespaces is a params array, so a caller may pass none, one or several namespace
        /// strings after the expression.
        /// </summary>
        [ApiFunction(
                    DisplayName = "XmlDocument",
                    Description = "loads an xml document",
                    DescriptionDe = "Erstellt ein XML Dokument aus dem angegebebenen XML Text.",
                    ReturnDescription = "XML Document.",
                    ReturnDescriptionDe = "XML Dokument.")]
        [BrickDefinition(
                    ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ,
                    Categories = new string[] {"Coding.Xml" },
                    Scope = BrickScope.GLOBAL,
                    Side = WebExecutionSide.OWN_AND_SERVER)]
        LhXmlDocument XmlDocument(
                    IAppContext env,
                    [ArgInfo("content", "XML text", "XML Text")] string content,
                    [ArgInfo("expression", "Expression where the xml document can be used", "Ausdruck, in dem das XML Dokument über den Platzhalter verwendet werden kann.")]
                    [LambdaArgumentDefinition("XmlApi_XmlDocumentPlaceHolder", 0)] object useBlock,
                    [ArgInfo("namespaces", "namespaces", "Namensraum, der innerhalb des XML Dokuments verfügbar sein soll.")] params string[] namespaces);

        /// <summary>
        /// Selects a node from node by the xpath string. The document argument is marked optional,
        /// but the path is explicitly required. The result is typed IXmlNode, so a caller gets a
        /// node object and not a text value; XmlNodeValue or GetStringValue read text from it.
        /// </summary>
        [ApiFunction(
                    DisplayName = "XPath",
                    Description = "returns the value of the given xpath",
                    DescriptionDe = "Ergibt den Knoten innerhalb des angegebenen XML Dokuments mit dem angegebenen Pfad.",
                    ReturnDescription = "XML Node.",
                    ReturnDescriptionDe = "XML Knoten.")]
        IXmlNode XPath(
                    IAppContext env,
                    [ArgInfo("document", "the xml document", "XML Dokument", IsOptional = true)] IXmlNode node,
                    [ArgInfo("xpath", "the xpath used to select a node from the given document", "Pfad des Knoten, der referenziert werden soll.", IsOptional = false)] string xpath);
        #endregion


        #region SetNodeText

        /// <summary>
        /// Assigns value to the given node and returns a node, which by the description is the
        /// passed node after the change, so calls can be chained. The node argument is marked
        /// optional, and the value is passed as a string.
        /// </summary>
        [ApiFunction(

                    DisplayName = "SetNodeText",
                    Description = "returns the passed node with the changed value",
                    DescriptionDe = "Ändert den Wert des angegebenen Knotens im angegebenen XML Dokument.",
                    ReturnDescription = "",
                    ReturnDescriptionDe = "")]
        IXmlNode SetNodeText(
                    IAppContext env,
                    [ArgInfo("xmlNode", "xml node to set", "Knoten, dessen Wert verändert werden soll.", IsOptional = true)] IXmlNode node,
                    [ArgInfo("value", "value to set", "Wert, der dem Knoten zugewiesen werden soll.")] string value);



        #endregion


        #region SetFieldValueByXPath

        /// <summary>
        /// Reads the node that xpath selects in doc and writes its value into the field numbered
        /// fid of record; by the German return text the result is true when the field could be set.
        /// The record argument is tied to the RuleArgNames.CurrentRecord context key through
        /// DefaultContextSource. doc is typed LhXmlDocument and not IXmlNode, unlike XPath.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "SetFieldValueByXPath",
                                        Description = "returns the value of the given xpath",
                                        DescriptionDe = "Setzt den Wert des Feldes mit der angegebenen Fid mit dem Wert des Knotens mit dem angegebenen Pfad.",
                                        ReturnDescription = "",
                                        ReturnDescriptionDe = "True, wenn das Feld gesetzt werden konnte.")]
        bool SetFieldValueByXPath(
                    IAppContext env,
                    [ArgInfo("record", "Record to set value in", "Datensatz, in dem der Wert des Feldes gesetzt werden soll.", IsOptional = true)]
                    [DefaultContextSource(RuleArgNames.CurrentRecord, typeof(IRecord))] IRecord record,
                    [ArgInfo("document", "the xml to apply the xpath to", "XML Dokument, aus dem der Wert gelesen werden soll.", IsOptional = true)] LhXmlDocument doc,
                    [ArgInfo("xpath", "path of node", "Pfad des Knotens, von dem der Wert gelesen werden soll.")] string xpath,
                    [ArgInfo("fid", "fid of field to set value in.", "FId des Feldes, in das der Wert des Knotens gesetzt werden soll.")] int fid);
        #endregion


        #region XPathForEachApi

        /// <summary>
        /// Runs the valueIter expression once for each node that xpath matches in xmlDoc, and by
        /// its return text yields the value of the last run. Inside the expression,
        /// XPathForEachPlaceHolder stands for the node of the current pass. The optional document
        /// comes last, after the expression, and not first as in XPath.
        /// </summary>
        [ApiFunction(
                                DisplayName = "XPathForEach",
                                Description = "returns the value of the given xpath",
                                DescriptionDe = "Führt den angegebenen Ausdruck für jeden Knoten im angegebenen XML Dokuments aus, der dem angegebenen Pfad entspricht.",
                                ReturnDescription = "Return value of last expession.",
                                ReturnDescriptionDe = "Rückgabewert des letzten Ausdrucks.")]
        [BrickDefinition(
                                Categories = new string[] {"Coding.Xml" },
                                Scope = BrickScope.GLOBAL,
                                Side = WebExecutionSide.OWN_AND_SERVER,
                                ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        object XPathForEach(
                                IAppContext env,
                                [ArgInfo("xpath", "path of node", "Pfad für den alle Knoten iteriert werden sollen.")] string xpath,
                                [ArgInfo("expression", "Expression to execute on each element", "Ausdruck, der für jeden Knoten mit dem angegebenen Pfad ausgeführt wird.")]
                                [LambdaArgumentDefinition("XmlApi_XPathForEachPlaceHolder", 0)] object valueIter,
                                [ArgInfo("document", "the xml to apply the xpath to", "XML Dokument", IsOptional = true)] IXmlNode xmlDoc);


        /// <summary>
        /// Hidden counterpart to XPathForEach. Its identifier "XmlApi_XPathForEachPlaceHolder" is
        /// what the expression argument there refers to at index 0. It returns the node of the
        /// current pass as IXmlNode, uses FunctionLambdaPlaceHolder as its InitFunction, is drawn
        /// as an action step and does not appear in the category tree.
        /// </summary>
        [ApiFunction(
                    DisplayName = "XPathForEach PlaceHolder",
                    Description = "XPathForEach Current Placeholder",
                    InitFunction = typeof(FunctionLambdaPlaceHolder))]
        [BrickDefinition(
                    Control = BrickUiControl.ACTIONSTEP,
                    ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ,
                    Categories = new string[] {"Coding.Xml" },
                    IsVisibleInCategoryTree = false,
                    Side = WebExecutionSide.OWN_AND_WEB)]
        IXmlNode XPathForEachPlaceHolder(IAppContext env);

        #endregion


        #region FillRecordWithXmlAndIniMapping

        /// <summary>
        /// Sets fields of record from values read out of XML. The field-to-node mapping comes from
        /// the section transformSection of the ini resource iniFileName, and relative paths in that
        /// section are resolved against node. Both the section and the resource name are required,
        /// while node and variables are optional. variables adds extra key/value pairs for the ini
        /// to use and is usually built with MakeKeyValuePair, the picker named in its ArgInfo. The
        /// brick only reads the context, from the DataContext and CurrentRecord keys, and returns
        /// the record it was given.
        /// </summary>
        [ApiFunction(
                    DisplayName = "FillRecordWithXmlIniMapping",
                    Description = "Creates a object/catalog record by the given xml and xslt data. the xslt converts the xml string into a document with the given values",
                    DescriptionDe = "Setzt die Felder des angegebenen Datensatzes anhand der Werte im angegebenen XML Dokument.",
                    ReturnDescription = "The given record.",
                    ReturnDescriptionDe = "Der übergebene Datensatz.")]
        [BrickDefinition(
                Categories = new string[] {"Coding.Xml" },
                Side = WebExecutionSide.SERVER,
                ContextUse = ContextUseFlag.READ,
                ContextReadKeys = new[] {RuleArgNames.DataContext, RuleArgNames.CurrentRecord })]
        IRecord FillRecordWithXmlAndIniMapping(
                        IAppContext env,
                        [ArgInfo("record", "the record to fill with the given xml data", "Datensatz, dessen Felder gesetzt werden sollen.", IsOptional = false)]
                        [DefaultContextSource(RuleArgNames.CurrentRecord, typeof(IRecord))] IRecord record,
                        [ArgInfo("node", "the node that acts a root node to the relative xpathes used in the ini", "Basisknoten f�r relative Pfadangaben in der Definitionsdatei.", IsOptional = true)] IXmlNode node,
                        [ArgInfo("transformSection", "the name of the section in the ini that is used to fill the record", "Name des Anschnitts in der Transformationsdatei, der für die Zuweisung verwendet werden soll.", IsOptional = false)] string transformSection,
                        [ArgInfo("iniResourceName", "the name of the transform ini in the resources of a package", "Transformationsdatei, die die Feld-Knoten Zuordnung enthält", "VFMAPI_ResourcePicker", IsOptional = false)] string iniFileName,
                        [ArgInfo("variables", "list of values that can be used in the ini as variables", "Wertepaare, zur Zuweisung von Werten, zusätzlich zu den im Knoten vorhandenenen.", "XmlApi_MakeKeyValuePair", IsOptional = true)] params KeyValuePair<string, object>[] variables);

        #endregion


        #region MakeKeyValuePair

        /// <summary>
        /// Pairs a string key with an object value, as the element type for the params variables
        /// arrays of FillRecordWithXmlAndIniMapping, FillXmlWithErb and
        /// FillXmlWithRecordAndIniMapping. Those arguments name "XmlApi_MakeKeyValuePair" in their
        /// ArgInfo. Its side is WEB only and its category is Coding.KeyValuePair, unlike the other
        /// bricks here, which all use Coding.Xml.
        /// </summary>
        [ApiFunction(
                    DisplayName = "MakeKeyValuePair",
                    Description = "Creates a value pair with the given key and the given value.",
                    DescriptionDe = "Erstellt ein Wertepaar mit dem angegebenen Schlüssel und dem angegebenen Wert.",
                    ReturnDescription = "KeyValuePair",
                    ReturnDescriptionDe = "Wertepaar.")]
        [BrickDefinition(
                    ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ,
                    Categories = new string[] {"Coding.KeyValuePair" },
                    Side = WebExecutionSide.WEB)]
        KeyValuePair<string, object> MakeKeyValuePair(
                    IAppContext env,
                    [ArgInfo("key", "the key", "Schlüssel", IsOptional = false)] string key,
                    [ArgInfo("value", "the value", "Wert", IsOptional = false)] object value);



        #endregion


        #region FillXmlWithErb

        /// <summary>
        /// Evaluates xmlContent, which by the German description is an XML text containing Ruby
        /// code, with variables as the values that code can use, and returns the result as text.
        /// xmlContent is usually supplied through the picker
        /// "BaseApiDefinition_IOResourceFileRead". The brick declares read-only context use on the
        /// Context, CurrentRecord and DataContext keys.
        /// </summary>
        [ApiFunction(
                        DisplayName = "FillXmlWithErb",
                        Description = "Fills the xml with the given variables.",
                        DescriptionDe = "Wertet die angegebene XML Datei, die Ruby Programmcode enthält, aus.",
                        ReturnDescription = "",
                        ReturnDescriptionDe = "Die ausgewertete Datei als Text.")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        ContextUse = ContextUseFlag.READ,
                        ContextReadKeys = new[] {RuleArgNames.Context, RuleArgNames.CurrentRecord, RuleArgNames.DataContext })]
        string FillXmlWithErb(
                        IAppContext env,
                        [ArgInfo("xmlContent", "the xml content to transform", "XML Datei mit Ruby Programmcode", "BaseApiDefinition_IOResourceFileRead", IsOptional = false)] string xmlContent,
                        [ArgInfo("variables", "values", "Wertepaare, die in der XML Datei verarbeitet werden k�nnen.", "XmlApi_MakeKeyValuePair")] params KeyValuePair<string, object>[] variables);
        #endregion

        #region XmlNodeValue

        /// <summary>
        /// Returns a node's value as a string and is the text counterpart to XmlNodeXml, which
        /// returns the node's XML. The method name XmlNodeValue differs from its DisplayName
        /// "XmlNodeText", so scripts see the display name while C# callers use the method name.
        /// </summary>
        [ApiFunction(
                        DisplayName = "XmlNodeText",
                        Description = "Returns the value as text of the given xml node",
                        DescriptionDe = "Liest den Wert des Knotens mit dem angegebenen Pfad.",
                        ReturnDescription = "Value of node.",
                        ReturnDescriptionDe = "Wert des Knoten.")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        string XmlNodeValue(
                        IAppContext env,
                        [ArgInfo("node", "the node to get the text from", "Xml Knoten aus dem der Text ausgelesen werden soll.", IsOptional = true)] IXmlNode node);

        #endregion

        #region XmlNodeXml

        /// <summary>
        /// Returns the given node's XML as a string, as its parameter description says, and not
        /// just the text value that XmlNodeValue gives. It has no German description or return
        /// texts.
        /// </summary>
        [ApiFunction(
                        DisplayName = "XmlNodeXml",
                        Description = "Returns the value as text of the given xml node")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        string XmlNodeXml(
                        IAppContext env,
                        [ArgInfo("node", "the node to get the xml from", "Xml Knoten aus dem das Xml ausgelesen werden soll.", IsOptional = true)] IXmlNode node);

        #endregion


        #region FillXmlWithRecordAndIniMapping

        /// <summary>
        /// Writes node values in document from the field values of record; this is the reverse
        /// direction of FillRecordWithXmlAndIniMapping and uses the same ini model. That means the
        /// section transformSection in resource iniFileName, optional node as the base for relative
        /// paths, and optional variables that add values beyond those in the record. record and
        /// document are required. The filled document is returned.
        /// </summary>
        [ApiFunction(
                       DisplayName = "FillXmlWithRecordIniMapping",
                       Description = "Fills the given xml with the given record and the given ini",
                       DescriptionDe = "Schreibt die Werte der Knoten im angegebenen XML Dokument anhand der Feldwerte des angegebenen Datensatzes.",
                       ReturnDescription = "The filled Xml document.",
                       ReturnDescriptionDe = "Das gefüllte XML Dokument.")]
        [BrickDefinition(
                       Categories = new string[] {"Coding.Xml" },
                       Side = WebExecutionSide.SERVER,
                       ContextUse = ContextUseFlag.READ,
                       ContextReadKeys = new[] {RuleArgNames.Context, RuleArgNames.CurrentRecord, RuleArgNames.DataContext })]
        LhXmlDocument FillXmlWithRecordAndIniMapping(
                       IAppContext env,
                       [ArgInfo("record", "the record to fill with the given xml data", "Datensatz, aus dem die Feldwerte gelesen werden sollen.", IsOptional = false)]
                       [DefaultContextSource(RuleArgNames.CurrentRecord, typeof(IRecord))] IRecord record,
                       [ArgInfo("document", "the xml documen to fill with the given record", "XML Dokument, in das die Knotenwerte geschrieben werden", IsOptional = false)] LhXmlDocument document,
                       [ArgInfo("node", "the node that acts a root node to the relative xpathes used in the ini", "", IsOptional = true)] IXmlNode node,
                       [ArgInfo("transformSection", "the name of the section in the ini that is used to fill the record", "Abschnitt der TGransformationsdatei, der verwendet werden soll.", IsOptional = false)] string transformSection,
                       [ArgInfo("iniResourceName", "the name of the transform ini in the resources of a package", "Transformationsdatei, die die Feld-Knoten Zuordnung enthält", "VFMAPI_ResourcePicker", IsOptional = false)] string iniFileName,
                       [ArgInfo("variables", "list of values that can be used in the ini as variables", "Wertepaare, zur Zuweisung von Werten, zusätzlich zu den im Datensatz vorhandenenen.", "XmlApi_MakeKeyValuePair", IsOptional = true)] params KeyValuePair<string, object>[] variables);

        #endregion


        #region GetIntValue

        /// <summary>
        /// Reads a node's value as an int. When valueName is null, the node itself is read;
        /// otherwise its direct child of that name is read. valueName has a DefaultContextSource
        /// with type string and value null, so leaving it out reads the node itself. By the return
        /// text the result is 0 when there is no value, so a caller cannot tell a missing value
        /// from a stored 0.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetIntValue",
                                        Description = "Gets the value of a XmlNode as integer",
                                        DescriptionDe = "Ermittelt den Wert als Integer eines XML Knotens",
                                        ReturnDescription = "The value of the node as integer, if any, or 0",
                                        ReturnDescriptionDe = "Der Wert des Knotens als Integer, oder 0")]
        int GetIntValue(IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node or null for this node", "Der Name eines direkten Kindknotens oder null für diesen Knoten", IsOptional = true)]
             [DefaultContextSource(typeof(string), null)] string valueName);
        #endregion


        #region GetStringValue
        /// <summary>
        /// String counterpart to GetIntValue, with the same node and valueName rules: a null
        /// valueName reads the node itself, and a name reads its direct child. Where GetIntValue
        /// falls back to 0, this one returns null when there is no value, by its return text.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetStringValue",
                                        Description = "Gets the value of a XmlNode as string",
                                        DescriptionDe = "Ermittelt den Wert als String eines XML Knotens",
                                        ReturnDescription = "The value of the node as string, if any, or null",
                                        ReturnDescriptionDe = "Der Wert des Knotens als String, oder mull")]
        string GetStringValue(IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node or null for this node", "Der Name eines direkten Kindknotens oder null für diesen Knoten", IsOptional = true)]
             [DefaultContextSource(typeof(string), null)] string valueName);
        #endregion


        #region GetIntList
        /// <summary>
        /// Collects the values of child nodes as ints, where listName names the direct child whose
        /// children are listed. By the return text the list may be empty, so callers should expect
        /// an empty list and not null.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetIntList",
                                        Description = "Gets the XML child node values of a XmlNode as a list of integers",
                                        DescriptionDe = "Ermittelt die Werte als Integer aller Kindknoten eines XML Knotens",
                                        ReturnDescription = "A list of integers; may be empty",
                                        ReturnDescriptionDe = "Eine Liste von Integern; kann leer sein")]
        IList<int> GetIntList(
        IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node", "Der Name eines direkten Kindknotens", IsOptional = true)]
             [DefaultContextSource(typeof(string), null)] string listName);
        #endregion


        #region GetStringList
        /// <summary>
        /// Same as GetIntList but keeps each child value as a string, so it does no int conversion.
        /// The list may be empty, by the return text.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetStringList",
                                        Description = "Gets the XML child node values of a XmlNode as a list of strings",
                                        DescriptionDe = "Ermittelt die Werte als String aller Kindknoten eines XML Knotens",
                                        ReturnDescription = "A list of strings; may be empty",
                                        ReturnDescriptionDe = "Eine Liste von Strings; kann leer sein")]
        IList<string> GetStringList(
        IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node", "Der Name eines direkten Kindknotens", IsOptional = true)]
             [DefaultContextSource(typeof(string), null)] string listName);
        #endregion


        #region GetNodeList
        /// <summary>
        /// Returns child nodes as IXmlNode objects instead of their values, so each entry can go on
        /// to GetStringValue, GetChildNode and the other node methods. By the return text the list
        /// may be empty.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetNodeList",
                                        Description = "Gets the XML child nodes of a XmlNode as a list of IXmlNode",
                                        DescriptionDe = "Ermittelt die gleichnamigen Kindknoten aller Kindknoten eines XML Knotens",
                                        ReturnDescription = "A list of IXmlNode; may be empty",
                                        ReturnDescriptionDe = "Eine Liste von IXmlNode; kann leer sein")]
        IList<IXmlNode> GetNodeList(
        IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node", "Der Name eines direkten Kindknotens", IsOptional = true)]
             [DefaultContextSource(typeof(string), null)] string listName);

        #endregion


        #region GetChildNode
        /// <summary>
        /// Gets one direct child of node by name. Here nodeName is required, unlike the nodeName
        /// arguments of the value and list getters. By the return text the result is null when
        /// there is no such child, so chained calls must check for null.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "GetChildNode",
                                        Description = "Gets the a XML child node a XmlNode",
                                        DescriptionDe = "Ermittelt einen Kindknoten eines XML Knotens",
                                        ReturnDescription = "A XmlNode or null",
                                        ReturnDescriptionDe = "Ein XmlNode oder null")]
        IXmlNode GetChildNode(
        IAppContext env,
        [ArgInfo("node", "A Xml node", "Ein Xml Knoten", IsOptional = true)] IXmlNode node,
        [ArgInfo("nodeName", "The name of a direct child node", "Der Name eines direkten Kindknotens")] string nodeName);
        #endregion


        #region EncodeXmlText
        /// <summary>
        /// Replaces characters in value that are not allowed in XML with XML entities. The result
        /// is meant for use as an element or attribute value, for example when building XML text
        /// for FillXmlWithErb or XmlDocument.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "EncodeXmlText",
                                        Description = "Replaces non XML conform characters with XML entities",
                                        DescriptionDe = "Ersetzt Nicht-XML-konforme Zeichen eines Strings durch ihre XML-Entitäten",
                                        ReturnDescription = "A string that can be used as an XML node or attribute value",
                                        ReturnDescriptionDe = "Ein String, der als XML-Knoten- oder -Attribut-Wert verwendet werden kann")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Scope = BrickScope.GLOBAL,
                        Side = WebExecutionSide.SERVER,
                        ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        string EncodeXmlText(IAppContext env,
        [ArgInfo("value", "A string with possible characters to escape", "Ein String, der möglicherweise Nicht-XML-konforme Zeichen enthält")] string value);
        #endregion


        #region XmlAttributList

        /// <summary>
        /// Returns a new empty list of System.Xml XmlAttribute objects, which scripts can fill. Its
        /// DisplayName "EmptyXmlAttributeArray" differs from the method name XmlAttributList, and
        /// it returns an IList and not an array.
        /// </summary>
        [ApiFunction(
                                        DisplayName = "EmptyXmlAttributeArray",
                                        Description = "Returns an empty xmlattribute list",
                                        DescriptionDe = "Gibt eine leere XmlAttribut-Liste zur�ck")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        ContextUse = ContextUseFlag.WRITE | ContextUseFlag.READ)]
        IList<XmlAttribute> XmlAttributList(IAppContext env);
        #endregion


        #region CastLhXmlNodeToLhXmlDocument

        /// <summary>
        /// Conversion from IXmlNode to LhXmlDocument. This method and the four that follow each
        /// have an InternName equal to the method name, an empty DisplayName and Description, and a
        /// brick hidden from the category tree. None of them declares ArgInfo metadata for its
        /// arguments.
        /// </summary>
        [ApiFunction(
                        InternName = "CastLhXmlNodeToLhXmlDocument",
                        DisplayName = "",
                        Description = "")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        IsVisibleInCategoryTree = false)]
        LhXmlDocument CastLhXmlNodeToLhXmlDocument(IAppContext env, IXmlNode node);
        #endregion


        #region CastLhXmlDocumentToLhXmlNode

        /// <summary>
        /// Conversion from LhXmlDocument to IXmlNode, the reverse of CastLhXmlNodeToLhXmlDocument.
        /// It lets a loaded document go wherever the node-based methods such as XPath or
        /// GetChildNode expect an IXmlNode.
        /// </summary>
        [ApiFunction(
                        InternName = "CastLhXmlDocumentToLhXmlNode",
                        DisplayName = "",
                        Description = "")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        IsVisibleInCategoryTree = false)]
        IXmlNode CastLhXmlDocumentToLhXmlNode(IAppContext env, LhXmlDocument doc);
        #endregion


        #region CastLhXmlNodeToString

        /// <summary>
        /// Conversion from IXmlNode to string. This is a separate entry from XmlNodeValue and
        /// XmlNodeXml, and it is declared with a hidden, unnamed brick like the other casts.
        /// </summary>
        [ApiFunction(
                        InternName = "CastLhXmlNodeToString",
                        DisplayName = "",
                        Description = "")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        IsVisibleInCategoryTree = false)]
        string CastLhXmlNodeToString(IAppContext env, IXmlNode node);
        #endregion


        #region CastObjectToLhXmlNode

        /// <summary>
        /// Conversion from an untyped object to IXmlNode. The argument is declared only as object,
        /// so no node type is checked at compile time.
        /// </summary>
        [ApiFunction(
                        InternName = "CastObjectToLhXmlNode",
                        DisplayName = "",
                        Description = "")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        IsVisibleInCategoryTree = false)]
        IXmlNode CastObjectToLhXmlNode(IAppContext env, object o);
        #endregion


        #region CastLhXmlDocumentToString

        /// <summary>
        /// Conversion from LhXmlDocument to string. It is the document counterpart to
        /// CastLhXmlNodeToString and is declared the same way, with a hidden brick and empty
        /// display texts.
        /// </summary>
        [ApiFunction(
                        InternName = "CastLhXmlDocumentToString",
                        DisplayName = "",
                        Description = "")]
        [BrickDefinition(
                        Categories = new string[] {"Coding.Xml" },
                        Side = WebExecutionSide.SERVER,
                        IsVisibleInCategoryTree = false)]
        string CastLhXmlDocumentToString(IAppContext env, LhXmlDocument doc);
        #endregion
	}
}
