/*
 * Declares the script functions of the browser window module. AddUrlParameter takes a base URL
 * plus a params array of parameter strings and returns the extended URL. CustomPageUrl builds a
 * URL to a named custom page inside a numbered package. WebPagePicker is a custom-literal function
 * with a picker control that yields the URL of a chosen web page. The url argument of
 * AddUrlParameter names that picker as its input helper. The attributes only register metadata:
 * display names, English and German texts, brick categories, and the side each function runs on.
 * AddUrlParameter is marked for the server side, while the other two are marked for the client
 * side.
 */
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Language.Impl;

namespace CyroTix.Process.Lib.Api
{
    /// <summary>
    /// The module name given here is the prefix used in argument helper references, joined to a
    /// function name with an underscore. "BrowserWindowApi_WebPagePicker" points at WebPagePicker
    /// below, just as "SelectionApi_SelectionPicker" points at SelectionPicker in the module named
    /// "SelectionApi". Renaming this module or that function breaks such references.
    /// </summary>
    [APIModule("BrowserWindowApi", "BrowserWindow API")]
    public interface IBrowserWindowApiScripting
    {
        /// <summary>
        /// Builds url with additional parameter values
        /// </summary>
        /// <param name="url">The base url</param>
        /// <param name="parameter">List of parameter values as name and value</param>
        /// <returns>The String url with parameters</returns>
        [BrickDefinition(Categories = new[] { "Modules.BrowserWindow" }, Scope = BrickScope.Server, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "AddUrlParameter", Description = "Adds a paremeter to the given url and returns the url with the given parameter", DescriptionDe = "Fügt die angegebenen Parameterzu einer URL hinzu.", ReturnDescription = "URL with added parameter.", ReturnDescriptionDe = "URL mit angefügten Paramntern")]
        string AddUrlParameter(IAppContext env,
            [ArgInfo("urlString", "url string", "URL, zu der Parameter hinzugefügt werden sollen.", "BrowserWindowApi_WebPagePicker")]
            string url,
            [ArgInfo("parameter", "parameter", "Parameter, die an die URL angefügt werden sollen.")]
            params string[] parameter);

        /// <summary>
        /// gets a custom URL
        /// </summary>
        [ApiFunction(DisplayName = "CustomPageUrl", Description = "Creates an url to a custom page", DescriptionDe = "Erstellt eine vollständige URL zu einer CustomPage mit dem angegebenen Namen im angegebenen Paket.", ReturnDescription = "URL of custom page", ReturnDescriptionDe = "URL der CustomPage.")]
        [BrickDefinition(Categories = new[] { "Modules.BrowserWindow" }, Scope = BrickScope.Server, Side = WebExecutionSide.Client)]
        string CustomPageUrl(IAppContext env,
            [ArgInfo("PackageId", "the package id", "Paketnummer, in dem die CustomPage definiert ist.")]
            int packageId,
            [ArgInfo("pageName", "the pagename within the package", "Name der CustomPage inerhalb des Pakets.")]
            string pageName);

        /// <summary>
        /// Selects a webpage from the list of webpages
        /// </summary>
        /// <param name="webPageUrl">current selected webpage</param>
        /// <returns>webpage</returns>
        [BrickDefinition(Control = BrickUiControl.BreadCrumbControl_WebPagePicker, Categories = new[] { "Coding.Web" }, Scope = BrickScope.Server, Side = WebExecutionSide.Client)]
        [ApiFunction(InitFunction = typeof(FunctionCustomLiteral), DisplayName = "WebPagePicker", Description = "Returns the url of a chosen webpage", DescriptionDe = "Auswahldialog zur Auswahl einer Webseite.", ReturnDescription = "URL of selected webpage", ReturnDescriptionDe = "URL der ausgewählten Webseite.", IsCustomLiteral = true)]
        string WebPagePicker(IAppContext env,
                             [ArgInfo("webpageurl", "Url der Webseite", "")]
        string webPageUrl);
    }
}
