/*
 * Declares the script-callable functions of a REST module, split into two groups. The first group
 * reads the current request's verb and post data, builds RestArray and RestObject values, and
 * renders values as JSON or XML. The second group asks a remote lanrono server to run a named
 * rule, passing the rule input as an XML body, a JSON object or key-value pairs. Every function
 * takes IAppContext env first and carries ApiFunction metadata with English and German texts. Each
 * also has a BrickDefinition that files it under the category "Interfaces.LanronoReST", on the
 * client side, in form-rule scope.
 */
using System;
using System.Collections.Generic;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DBLayer.Traditional.API.Rest;
using ZalroNor;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Registers the interface as a scripting module under the two identifiers given here. The
    /// methods themselves take their script names from each DisplayName, which does not always
    /// match the C# method name.
    /// </summary>
    [APIModule("WaveRestCallApi", "WaveRestCall")]
    public interface IWaveRestCallApiScripting
    {
        /// <summary>
        /// The only input is env, so the call whose verb is reported must be reachable through that
        /// context. The result is a plain String, so scripts compare it as text.
        /// </summary>
        [ApiFunction(DisplayName = "RestVerb",
            Description = "the http verb used for the given call",
            DescriptionDe = "Gibt das benutzte HTTP Verb zurück",
            ReturnDescription = "the http verb",
            ReturnDescriptionDe = "Das HTTP Verb")]
        [BrickDefinition(
            Categories = new[] {"Interfaces.LanronoReST"},
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String RestVerb(IAppContext env);

        /// <summary>
        /// Also takes only env and returns the whole body as one raw String. Any parsing into JSON
        /// or XML is left to the calling script, for example by handing the text to other
        /// functions.
        /// </summary>
        [ApiFunction(DisplayName = "RestPostData",
            Description = "returns the complete post data of the rest request",
            DescriptionDe = "Gibt die gesamten Post Daten des Rest Aufrufes zurück",
            ReturnDescription = "the post data",
            ReturnDescriptionDe = "Die Post Daten")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String RestPostData(IAppContext env);

        /// <summary>
        /// Accepts any IRestValue rather than a concrete RestArray or RestObject, so one function
        /// serves every value type sharing that interface. The output is a JSON string, not a
        /// JObject, so it cannot be passed straight to CallWaveJson.
        /// </summary>
        [ApiFunction(DisplayName = "RestToJson",
            Description = "converts the given value to a json string",
            DescriptionDe = "Konvertiert den Rest Value in einen Json string",
            ReturnDescription = "the json string",
            ReturnDescriptionDe = "Der Json string")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String RestToJson(IAppContext env, IRestValue value);

        /// <summary>
        /// Has the same parameter shape as RestToJson, so a script can render one value in either
        /// format by swapping the function name. The result is returned as a String.
        /// </summary>
        [ApiFunction(DisplayName = "RestToXml",
            Description = "converts the given rest value to xml",
            DescriptionDe = "Konvertiert das Rest Objekt nach XML",
            ReturnDescription = "the xml string",
            ReturnDescriptionDe = "Der XML String")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String RestToXml(IAppContext env, IRestValue value);

        /// <summary>
        /// val is typed object, so the declaration puts no limit on what may be added. The return
        /// type is RestArray, so calls can be nested, as in RestArrayAdd(env, RestArrayAdd(env, a,
        /// 1), 2), which adds 1 and then 2 in that order.
        /// </summary>
        [ApiFunction(DisplayName = "RestArrayAdd",
           Description = "adds a value to the rest object",
           DescriptionDe = "Fügt einen Wert zum Rest Objekt hinzu",
           ReturnDescription = "the rest object",
           ReturnDescriptionDe = "Das Rest Objekt")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        RestArray RestArrayAdd(IAppContext env, RestArray arr, object val);

        /// <summary>
        /// The position is a plain int, and the declaration states no allowed range. Like
        /// RestArrayAdd, it returns a RestArray, so a removal can feed directly into another array
        /// call or a serializer.
        /// </summary>
        [ApiFunction(DisplayName = "RestArrayRemoveAt",
           Description = "removes a value to the rest object",
           DescriptionDe = "Entfernt einen Wert aus dem Rest Objekt",
           ReturnDescription = "the rest object",
           ReturnDescriptionDe = "Das Rest Objekt")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        RestArray RestArrayRemoveAt(IAppContext env, RestArray arr, int index);

        /// <summary>
        /// Works like RestArrayAdd, but with a String key instead of a position, and val again
        /// typed object. The blank line after the attributes is harmless, because C# still binds
        /// them to the next declaration.
        /// </summary>
        [ApiFunction(DisplayName = "RestObjectAdd",
           Description = "adds a value to the rest object",
           DescriptionDe = "Fügt einen Wert zum Rest Objekt hinzu",
           ReturnDescription = "the rest object",
           ReturnDescriptionDe = "Das Rest Objekt")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]

        RestObject RestObjectAdd(IAppContext env, RestObject obj, String key, object val);

        /// <summary>
        /// Mirrors RestObjectAdd without the val parameter, so entries are addressed only by key.
        /// It returns the RestObject for further chaining.
        /// </summary>
        [ApiFunction(DisplayName = "RestObjectRemove",
           Description = "removes a value to the rest object",
           DescriptionDe = "Entfernt einen Wert aus dem Rest Objekt",
           ReturnDescription = "the rest object",
           ReturnDescriptionDe = "Das Rest Objekt")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        RestObject RestObjectRemove(IAppContext env, RestObject obj, String key);

        /// <summary>
        /// The method shares its name with the type it returns, which C# allows. values is a params
        /// array marked optional. RestArray(env, 1, "a") passes values = {1, "a"}, and a call with
        /// no values passes an empty array.
        /// </summary>
        [ApiFunction(DisplayName = "RestArray",
            Description = "Creates a rest array",
            DescriptionDe = "Erstellt ein Rest Array",
            ReturnDescription = "the rest array",
            ReturnDescriptionDe = "Das Rest Array")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        RestArray RestArray(IAppContext env, [ArgInfo("values", "list of values that should be assigned",
                "Die Werte mit denen das Objekt initialisiert werden soll", IsOptional = true)] params object[] values);

        /// <summary>
        /// Each initial entry is a KeyValuePair&lt;string, object&gt;, and the fourth ArgInfo
        /// argument names XmlApi_MakeKeyValuePair for this parameter. Nothing in the parameter type
        /// stops two pairs from sharing a key.
        /// </summary>
        [ApiFunction(DisplayName = "RestObject",
            Description = "Creates a rest object",
            DescriptionDe = "Erstellt ein Rest Object",
            ReturnDescription = "the rest object",
            ReturnDescriptionDe = "Das Rest Objekt")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        RestObject RestObject(IAppContext env, [ArgInfo("values", "list of values that should be assigned",
                "Wertepaare mit denen das Objekt initialisiert werden soll.", "XmlApi_MakeKeyValuePair", IsOptional = true)] 
            params KeyValuePair<string, object>[] values);
        
        /// <summary>
        /// Opens the remote-call group. All five remote functions take url, installId, userName,
        /// passWord, mandantId, packageId and ruleName first, in this order. Here the rule input is
        /// one XML string, functionBody. passWordAlreadyHashed defaults to false and timeout to -1
        /// when a script omits them. Per ReturnDescription, the String may be either rule XML or an
        /// error message, so callers must tell the two apart.
        /// </summary>
        [ApiFunction(DisplayName = "CallWaveFmDesign",
            Description = "Calls a remote lanrono server to execute a rule with FmDesign specific format input (XML)",
            DescriptionDe = "Ruft einen entfernten lanrono server auf, um eine Regel auszuführen. Die Parameter sind spezifisch für die FMdesign Schnittstelle",
            ReturnDescription = "XML created by the rule. Possibly an error message.",
            ReturnDescriptionDe = "XML von der gerufenen Regel. Oder eine Fehlermeldung.")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String CallWaveFmDesign(IAppContext env,
            [ArgInfo("lanronoserverurl", "url to remote lanrono server: http://somehost:10000/", "URL eines entfernten lanrono Server: http://somehost:10000/")] String url,
            [ArgInfo("installid", "install Id of remote system", "Install Id des entfernten Systems")] String installId,
            [ArgInfo("username", "username for remote authentication", "Benutzername für die entfernte Anmeldung")] String userName,
            [ArgInfo("password", "password for remote authentication", "Passwort für die entfernte Anmeldung")] String passWord,
            [ArgInfo("mandantid", "mandator ID for remote authentication", "Mandanten ID für die entfernte Anmeldung")] Int32 mandantId,
            [ArgInfo("packageId", "package with called rule", "Paket mit der zu rufenden Regel")] int packageId,
            [ArgInfo("rulename", "Rule's name to call. If no . is in rulename, it is assumed in a top level rule folder ReST", "Name der zu rufenden Regel. Wenn dieser kein . enthält, wird sie in dem Ordner ReST erwartet")] String ruleName,
            [ArgInfo("functionbody", "An XML string with all the function's parameters", "Ein XML string mit allen Funktionsparametern")] String functionBody,
            [ArgInfo("passwordalreadyhashed", "The password was already hashed and may not be rehashed", "Das Passwort ist schon der Hashwert", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] Boolean passWordAlreadyHashed,
            [ArgInfo("timeout", "The timeout in milliseconds the webrequest will wait for data", "Der Timeout in Millisekunden die der Webrequest wartet bis Daten kommen", IsOptional = true)] [DefaultContextSource(typeof(int) , -1)] int timeout);

        /// <summary>
        /// Sends and receives Newtonsoft JObject values. The json argument reaches the remote rule
        /// as a parameter named "json". Per ReturnDescription, errors also come back as JSON
        /// objects, so a script must inspect the returned object's content to detect failure. The
        /// optional flags and defaults are the same as in CallWaveFmDesign.
        /// </summary>
        [ApiFunction(DisplayName = "CallWaveJson",
            Description = "Calls a remote lanrono server to execute a rule with a parameter \"json\" as a JSON Object",
            DescriptionDe = "Ruft einen entfernten lanrono server auf, um eine Regel mit einem JSON Object Paramter \"json\" auszuführen",
            ReturnDescription = "The remote rule's return value as JSON object. Even errors are transported as JSON objects.",
            ReturnDescriptionDe = "Der entfernten Regel Rückgabewert als JSON Objekt. Sogar Fehler werden als JSON Objekt transportiert.")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        JObject CallWaveJson(IAppContext env,
            [ArgInfo("lanronoserverurl", "url to remote lanrono server: http://somehost:10000/", "URL eines entfernten lanrono Server: http://somehost:10000/")] String url,
            [ArgInfo("installid", "install Id of remote system", "Install Id des entfernten Systems")] String installId,
            [ArgInfo("username", "username for remote authentication", "Benutzername für die entfernte Anmeldung")] String userName,
            [ArgInfo("password", "password for remote authentication", "Passwort für die entfernte Anmeldung")] String passWord,
            [ArgInfo("mandantid", "mandator ID for remote authentication", "Mandanten ID für die entfernte Anmeldung")] Int32 mandantId,
            [ArgInfo("packageId", "package with called rule", "Paket mit der zu rufenden Regel")] int packageId,
            [ArgInfo("rulename", "Rule's name to call. If no . is in rulename, it is assumed in a top level rule folder ReST", "Name der zu rufenden Regel. Wenn dieser kein . enthält, wird sie in dem Ordner ReST erwartet")] String ruleName,
            [ArgInfo("jsonobject", "A JSON object to pass as parameter \"json\" to remote rule", "Ein JSON Objekt, das als Parameter \"json\" and die Regel übergeben wird")] JObject json,
            [ArgInfo("passwordalreadyhashed", "The password was already hashed and may not be rehashed", "Das Passwort ist schon der Hashwert", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] Boolean passWordAlreadyHashed,
             [ArgInfo("timeout", "The timeout in milliseconds the webrequest will wait for data", "Der Timeout in Millisekunden die der Webrequest wartet bis Daten kommen", IsOptional = true)] [DefaultContextSource(typeof(int) , -1)] int timeout);

        /// <summary>
        /// Script name is CallWaveSimpleOld, and IsVisibleInCategoryTree = false keeps it out of
        /// the category tree. It has no httpVerb or timeout parameter. The rule arguments come as a
        /// params array of key-value pairs, which C# requires to be last, so passWordAlreadyHashed
        /// sits before it.
        /// </summary>
        [ApiFunction(DisplayName = "CallWaveSimpleOld",
            Description = "Calls a remote lanrono server to execute a rule with the parameters ruleargs",
            DescriptionDe = "Ruft einen entfernten lanrono server auf, um eine Regel mit den Paramtern ruleargs auszuführen",
            ReturnDescription = "The remote rule's return value. Or a server generated error.",
            ReturnDescriptionDe = "Der entfernten Regel Rückgabewert. Oder eine vom Server erzeugte, unvorhersehbar formatierte Fehlermeldung.")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule,
            IsVisibleInCategoryTree = false)]
        String CallWaveSimple(IAppContext env,
            [ArgInfo("lanronoserverurl", "url to remote lanrono server: http://somehost:10000/", "URL eines entfernten lanrono Server: http://somehost:10000/")] String url,
            [ArgInfo("installid", "install Id of remote system", "Install Id des entfernten Systems")] String installId,
            [ArgInfo("username", "username for remote authentication", "Benutzername für die entfernte Anmeldung")] String userName,
            [ArgInfo("password", "password for remote authentication", "Passwort für die entfernte Anmeldung")] String passWord,
            [ArgInfo("mandantid", "mandator ID for remote authentication", "Mandanten ID für die entfernte Anmeldung")] Int32 mandantId,
            [ArgInfo("packageId", "package with called rule", "Paket mit der zu rufenden Regel")] int packageId,
            [ArgInfo("rulename", "Rule's name to call. If no . is in rulename, it is assumed in a top level rule folder ReST", "Name der zu rufenden Regel. Wenn dieser kein . enthält, wird sie in dem Ordner ReST erwartet")] String ruleName,
            [ArgInfo("passwordalreadyhashed", "The password was already hashed and may not be rehashed", "Das Passwort ist schon der Hashwert", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] Boolean passWordAlreadyHashed,
            [ArgInfo("ruleargs", "Parameters to pass to remote rule. Only value values are allowed", "Parameter für die entfernte Regel. Nur Werte Parameter sind erlaubt")] params KeyValuePair<String, object>[] args);

        /// <summary>
        /// Script name is CallWaveSimpleOld2, and it is also hidden from the category tree.
        /// Compared with CallWaveSimple, it inserts httpVerb, which defaults to "GET", between
        /// passWordAlreadyHashed and the params args. Per its ArgInfo, this chooses whether
        /// ruleargs travel by GET or POST. It still has no timeout.
        /// </summary>
        [ApiFunction(DisplayName = "CallWaveSimpleOld2",
            Description = "Calls a remote lanrono server to execute a rule with the parameters ruleargs",
            DescriptionDe = "Ruft einen entfernten lanrono server auf, um eine Regel mit den Paramtern ruleargs auszuführen",
            ReturnDescription = "The remote rule's return value. Or a server generated error.",
            ReturnDescriptionDe = "Der entfernten Regel Rückgabewert. Oder eine vom Server erzeugte, unvorhersehbar formatierte Fehlermeldung.")]
        [BrickDefinition(
           Categories = new[] { "Interfaces.LanronoReST" },
           Side = WebExecutionSide.Client,
           Scope = BrickScope.FormRule,
           IsVisibleInCategoryTree = false)]
        String CallWaveSimpleEx1(IAppContext env,
            [ArgInfo("lanronoserverurl", "url to remote lanrono server: http://somehost:10000/", "URL eines entfernten lanrono Server: http://somehost:10000/")] String url,
             [ArgInfo("installid", "install Id of remote system", "Install Id des entfernten Systems")] String installId,
            [ArgInfo("username", "username for remote authentication", "Benutzername für die entfernte Anmeldung")] String userName,
            [ArgInfo("password", "password for remote authentication", "Passwort für die entfernte Anmeldung")] String passWord,
            [ArgInfo("mandantid", "mandator ID for remote authentication", "Mandanten ID für die entfernte Anmeldung")] Int32 mandantId,
            [ArgInfo("packageId", "Package of called rule", "Paket mit der zu rufenden Regel")] int packageId,
            [ArgInfo("rulename", "Rule's name to call. If no . is in rulename, it is assumed in a top level rule folder ReST", "Name der zu rufenden Regel. Wenn dieser kein . enthält, wird sie in dem Ordner ReST erwartet")] String ruleName,
            [ArgInfo("passwordalreadyhashed", "The password was already hashed and may not be rehashed", "Das Passwort ist schon der Hashwert", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] Boolean passWordAlreadyHashed,
            [ArgInfo("httpVerb", "Determines if ruleargs will be transmitted via GET or POST", "Gibt an ob die Parameter für die entfernte Regel mittels GET oder POST übertragen werden", IsOptional = true)] [DefaultContextSource(typeof(String), "GET")] String httpVerb,
            [ArgInfo("ruleargs", "Parameters to pass to remote rule. Only value values are allowed", "Parameter für die entfernte Regel. Nur Werte Parameter sind erlaubt")] params KeyValuePair<String, object>[] args);

        /// <summary>
        /// Exposed to scripts as CallWaveSimple and, unlike the two hidden variants, visible in the
        /// category tree. That display name equals the C# name of the first variant, so match
        /// script names by DisplayName, not by method name. It adds timeout, which defaults to -1,
        /// after httpVerb, which defaults to "GET", and keeps the params args last.
        /// </summary>
        [ApiFunction(DisplayName = "CallWaveSimple",
            Description = "Calls a remote lanrono server to execute a rule with the parameters ruleargs",
            DescriptionDe = "Ruft einen entfernten lanrono server auf, um eine Regel mit den Paramtern ruleargs auszuführen",
            ReturnDescription = "The remote rule's return value. Or a server generated error.",
            ReturnDescriptionDe = "Der entfernten Regel Rückgabewert. Oder eine vom Server erzeugte, unvorhersehbar formatierte Fehlermeldung.")]
        [BrickDefinition(
            Categories = new[] { "Interfaces.LanronoReST" },
            Side = WebExecutionSide.Client,
            Scope = BrickScope.FormRule)]
        String CallWaveSimpleEx2(IAppContext env,
            [ArgInfo("lanronoserverurl", "url to remote lanrono server: http://somehost:10000/", "URL eines entfernten lanrono Server: http://somehost:10000/")] String url,
            [ArgInfo("installid", "install Id of remote system", "Install Id des entfernten Systems")] String installId,
            [ArgInfo("username", "username for remote authentication", "Benutzername für die entfernte Anmeldung")] String userName,
            [ArgInfo("password", "password for remote authentication", "Passwort für die entfernte Anmeldung")] String passWord,
            [ArgInfo("mandantid", "mandator ID for remote authentication", "Mandanten ID für die entfernte Anmeldung")] Int32 mandantId,
            [ArgInfo("packageId", "Package of called rule", "Paket mit der zu rufenden Regel")] int packageId,
            [ArgInfo("rulename", "Rule's name to call. If no . is in rulename, it is assumed in a top level rule folder ReST", "Name der zu rufenden Regel. Wenn dieser kein . enthält, wird sie in dem Ordner ReST erwartet")] String ruleName,
            [ArgInfo("passwordalreadyhashed", "The password was already hashed and may not be rehashed", "Das Passwort ist schon der Hashwert", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] Boolean passWordAlreadyHashed,
            [ArgInfo("httpVerb", "Determines if ruleargs will be transmitted via GET or POST", "Gibt an ob die Parameter für die entfernte Regel mittels GET oder POST übertragen werden", IsOptional = true)] [DefaultContextSource(typeof(String), "GET")] String httpVerb,
            [ArgInfo("timeout", "The timeout in milliseconds the webrequest will wait for data", "Der Timeout in Millisekunden die der Webrequest wartet bis Daten kommen", IsOptional = true)] [DefaultContextSource(typeof(int) , -1)] int timeout,
            [ArgInfo("ruleargs", "Parameters to pass to remote rule. Only value values are allowed", "Parameter für die entfernte Regel. Nur Werte Parameter sind erlaubt")] params KeyValuePair<String, object>[] args);

    }
}
