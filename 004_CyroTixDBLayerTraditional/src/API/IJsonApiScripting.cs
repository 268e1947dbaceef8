using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using CyroTix.BrickSDK1.Attr;
using System;
using ZalroNor.Context;
using CyroTix.Toolkit.DB;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
	/// <summary>
	/// Classical JavaScript API for JSON handling
	/// </summary>
	[APIModuleAttribute("JsonApi", "JsonApi")]
	public interface IJsonApiScripting
	{
		#region Json values
		/// <summary>
		/// Retrieves a JSON element token's value.
		/// </summary>
		/// <returns>The desired token string value or an empty string</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetStringValue",
			Description = "Retrieves the value of an element of type string",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ string",
			ReturnDescription = "The string value or an empty string, if element of wrong type",
			ReturnDescriptionDe = "Der String Wert oder ein Leerstring, falls Element vom falschen Typ")]
		string GetStringValue(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's string representation.
		/// </summary>
		/// <returns>The stringified JSON token or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "JsonToString",
			Description = "Retrieves the string representation of the given Json object",
			DescriptionDe = "Ermittelt die String Darstellung des Json Objektes",
			ReturnDescription = "The string value or null",
			ReturnDescriptionDe = "Der String Wert oder null")]
		string JsonToString(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's bool value.
		/// </summary>
		/// <returns>The desired token bool value or <code>False</code></returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetBoolValue",
			Description = "Retrieves the value of an element of type bool",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Bool",
			ReturnDescription = "The bool value or false, if element of wrong type",
			ReturnDescriptionDe = "Der Bool Wert oder false, falls Element vom falschen Typ")]
		bool GetBoolValue(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's number value.
		/// </summary>
		/// <returns>The desired token's number value or 0</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetNumberValue",
			Description = "Retrieves the value of an element of type decimal",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Dezimal",
			ReturnDescription = "The decimal value or 0, if element of wrong type",
			ReturnDescriptionDe = "Der Dezimal Wert oder 0, falls Element vom falschen Typ")]
		decimal GetNumberValue(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's date value.
		/// </summary>
		/// <returns>The desired token's date value or DateTime.MinValue.Date</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetDateValue",
			Description = "Retrieves the value of an element of type Date",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Date",
			ReturnDescription = "The Date value or DateTime.MinValue.Date, if element not of type string or string a date in format yyyy.MM.dd",
			ReturnDescriptionDe = "Der Datums Wert oder DateTime.MinValue.Date, falls Element nicht vom Typ String oder String kein Datum im Format yyyy.MM.dd")]
		DateTime GetDateValue(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's time value
		/// </summary>
		/// <returns>The desired token's time value or 0:00</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetTimeValue",
			Description = "Retrieves the value of an element of type Intervall",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Intervall",
			ReturnDescription = "The Intervall value or 0:00, if element not of type number or not positive and < 1440",
			ReturnDescriptionDe = "Der Intervall Wert oder 0:00, falls Element nicht vom Typ Zahl oder keine positive Zahl < 1440")]
		Intervall GetTimeValue(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);
		#endregion

		#region Arrays and Objects
		/// <summary>
		/// Retrieves a JSON token's object value.
		/// </summary>
		/// <returns>The desired object or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonObject",
			Description = "Retrieves a JSON object",
			DescriptionDe = "Ermittelt ein JSON Objekt",
			ReturnDescription = "The JSON object or null if element not a JSON object",
			ReturnDescriptionDe = "Das JSON Objekt oder null, falls das Element kein JSON Objekt")]
		JObject GetObj(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON token's array value.
		/// </summary>
		/// <returns>The desired array or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonArray",
			Description = "Retrieves a JSON array",
			DescriptionDe = "Ermittelt ein JSON Array",
			ReturnDescription = "The JSON array or null if element not JSON array",
			ReturnDescriptionDe = "Das JSON Array oder null, falls das Element kein JSON Array")]
		JArray GetArr(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Retrieves a JSON element's type
		/// </summary>
		/// <returns>One of null,none,bool,number,string,array,object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonType",
			Description = "Retrieves a JSON element's type",
			DescriptionDe = "Ermittelt den Typ eines JSON Elements",
			ReturnDescription = "null,none,bool,number,string,array,object",
			ReturnDescriptionDe = "null,none,bool,number,string,array,object")]
		string GetJsonType(IAppContext env,
			[ArgInfoAttribute("jsontoken", "The JSON token to get value from", "Das JSON Token, von dem der Wert ermittelt werden soll")]
			JToken token);

		/// <summary>
		/// Converts a .Net object to a JSON token
		/// </summary>
		/// <returns>The JSON token (object, array, string, number)</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			IsVisibleInCategoryTree = false,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			InternName = "CastObjectToJsonToken",
			DisplayName = "",
			Description = "")]
		JToken CastObjectToJsonToken(IAppContext env, object o);

		/// <summary>
		/// Converts a JSON token to a JSON object
		/// </summary>
		/// <returns>The JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json" },
			IsVisibleInCategoryTree = false,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			InternName = "CastJsonTokenToJObject",
			DisplayName = "",
			Description = "")]
		JObject CastJsonTokenToJObject(IAppContext env, JToken o);
		#endregion

		#region Json Objects
		/// <summary>
		/// Creates a JSON object from a number of members (JSON keys with values)
		/// </summary>
		/// <returns>The desired JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "CreateJsonObject",
			Description = "Creates a JSON object from named parameters",
			DescriptionDe = "Erzeugt ein JSON Objekt aus benannten Parametern",
			ReturnDescription = "A new JSON object, possibly with no members",
			ReturnDescriptionDe = "Ein neues JSON Objekt, ggf. leer")]
		JObject MakeJsonObj(IAppContext env,
			[ArgInfoAttribute("jsonmembers", "a number of members to add by key and value", "eine Menge von Werten, die per Name hinzugefügt werden sollen", "XmlApi_MakeKeyValuePair")]
			params KeyValuePair<string, object>[] members);

		/// <summary>
		/// Add or changes a number of members (JSON keys with values) to an existing JSON object
		/// </summary>
		/// <returns>A JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "AddToJsonObject",
			Description = "Adds named named parameters to a JSON object or replaces existing",
			DescriptionDe = "Fügt einem JSON Objekt benannte Parameter hinzu oder ersetzt Bestehende",
			ReturnDescription = "The original JSON object with the additional or replaced parameters",
			ReturnDescriptionDe = "Das original JSON Objekt mit den zusätzlichen oder ersetzten Parametern")]
		JObject AddToJsonObj(IAppContext env,
			[ArgInfoAttribute("jsonobject", "a JSON object to add members to", "Ein JSON object, dem Werte hinzugefügt werden sollen")]
			JObject obj,
			[ArgInfoAttribute("jsonmembers", "a number of members to add by key and value", "eine Menge von Werten, die per Name hinzugefügt werden sollen", "XmlApi_MakeKeyValuePair")]
			params KeyValuePair<string, object>[] members);

		/// <summary>
		/// Does a JSON object have a member named key
		/// </summary>
		/// <returns>Wether the element has a member named key</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "JsonObjectContainsKey",
			Description = "Does a JSON object have a member with a certain name",
			DescriptionDe = "Hat ein JSON Objekt einen Wert mit einem bestimmten Schlüssel",
			ReturnDescription = "true if the JSON object has an element with the name key",
			ReturnDescriptionDe = "true, wenn das JSON Objekt ein Element mit diesem Namen key hat")]
		bool HasJsonObjKey(IAppContext env,
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's string value
		/// </summary>
		/// <returns>The desired value or empty string</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetStringValueAtKey",
			Description = "Retrieves the value of an element of type string and name key",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ string und Namen key",
			ReturnDescription = "The string value or an empty string, if name key invalid or element of wrong type",
			ReturnDescriptionDe = "Der String Wert oder ein Leerstring, falls Name key ungültig oder Element vom falschen Typ")]
		string GetStringValueAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get value from", "Das JSON Objekt, vom dem der Wert ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's bool value
		/// </summary>
		/// <returns>The desired value or <code>False</code></returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetBoolValueAtKey",
			Description = "Retrieves the value of an element of type bool and name key",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Bool und Namen key",
			ReturnDescription = "The bool value or false, if name key invalid or element of wrong type",
			ReturnDescriptionDe = "Der Bool Wert oder false, falls Name key ungültig oder Element vom falschen Typ")]
		bool GetBoolValueAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get value from", "Das JSON Objekt, vom dem der Wert ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's number value
		/// </summary>
		/// <returns>The desired value or 0</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetNumberValueAtKey",
			Description = "Retrieves the value of an element of type decimal and name key",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Dezimal und Namen key",
			ReturnDescription = "The decimal value or 0, if name key invalid or element of wrong type",
			ReturnDescriptionDe = "Der Dezimal Wert oder 0, falls Name key ungültig oder Element vom falschen Typ")]
		decimal GetNumberValueAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get value from", "Das JSON Objekt, vom dem der Wert ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's date value
		/// </summary>
		/// <returns>The desired value or DateTime.MinValue.Date</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetDateValueAtKey",
			Description = "Retrieves the value of an element of type Date and name key",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Date und Namen key",
			ReturnDescription = "The Date value or DateTime.MinValue.Date, if name key invalid, element not of type string or string a date in format yyyy.MM.dd",
			ReturnDescriptionDe = "Der Datums Wert oder DateTime.MinValue.Date, falls Name key ungültig, Element nicht vom Typ String oder String kein Datum im Format yyyy.MM.dd")]
		DateTime GetDateValueAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get value from", "Das JSON Objekt, vom dem der Wert ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's time value
		/// </summary>
		/// <returns>The desired value or 0:00</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetTimeValueAtKey",
			Description = "Retrieves the value of an element of type Intervall and name key",
			DescriptionDe = "Ermittelt den Wert eines Elements vom Typ Intervall und Namen key",
			ReturnDescription = "The Intervall value or 0:00, if name key invalid, element not of type number or not positive and < 1440",
			ReturnDescriptionDe = "Der Intervall Wert oder 0:00, falls Name key ungültig, Element nicht vom Typ Zahl oder keine positive Zahl < 1440")]
		Intervall GetTimeValueAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get value from", "Das JSON Objekt, vom dem der Wert ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's JSON object value
		/// </summary>
		/// <returns>The desired JSON object or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonObjectAtKey",
			Description = "Retrieves a JSON object with name key",
			DescriptionDe = "Ermittelt ein JSON Objekt mit Namen key",
			ReturnDescription = "The JSON object or null if name key invalid or element not JSON object",
			ReturnDescriptionDe = "Das JSON Objekt oder null, falls Name key ungültig oder das Element kein JSON Objekt")]
		JObject GetObjAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get object from", "Das JSON Objekt, vom dem das Objekt ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's JSON array value
		/// </summary>
		/// <returns>The desired JSON array or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonArrayAtKey",
			Description = "Retrieves a JSON array with name key",
			DescriptionDe = "Ermittelt ein JSON Array mit Namen key",
			ReturnDescription = "The JSON array or null if name key invalid or element not JSON array",
			ReturnDescriptionDe = "Das JSON Array oder null, falls Name key ungültig oder das Element kein JSON Array")]
		JArray GetArrAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get array from", "Das JSON Objekt, vom dem das Array ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves a JSON object member's type
		/// </summary>
		/// <returns>One of null,none,bool,number,string,array,object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonTypeAtKey",
			Description = "Retrieves a JSON element's type with name key",
			DescriptionDe = "Ermittelt den Typ eines JSON Elements mit Namen key",
			ReturnDescription = "null,none,bool,number,string,array,object",
			ReturnDescriptionDe = "null,none,bool,number,string,array,object")]
		string GetJsonTypeAtKey(IAppContext env,
			[ArgInfoAttribute("jsonobject", "The JSON object to get element's type from", "Das JSON Objekt, vom dem der Typ des Elemements ermittelt werden soll")]
			JObject obj,
			[ArgInfoAttribute("key", "Name of the desired element", "Name des gesuchten Elements")]
			string key);

		/// <summary>
		/// Retrieves the list of JSON key value pairs for given JSON object
		/// </summary>
		/// <returns>List of key value pairs of names and values</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetKeyValuePairListFromJsonObject",
			Description = "Retrieves a list of JSON key value pairs values from a JSON object",
			DescriptionDe = "Ermittelt die Liste der JSON Schlüsselwertpaare aus einem JSON Objekt",
			ReturnDescription = "A list of JSON key value pairs",
			ReturnDescriptionDe = "Eine Liste von JSON Schlüsselwertpaaren")]
		IList<KeyValuePair<string, JToken>> GetListFromJsonObject(IAppContext env,
			[ArgInfoAttribute("jsonobject", "the JSON object", "Das JSON Objekt")]
			JObject obj);

		/// <summary>
		/// Retrieves the key value of a JSON key value pair
		/// </summary>
		/// <returns>Property name associated with given key value pair</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetKeyValuePairKey",
			Description = "Retrieves the key from a JSON key value pair",
			DescriptionDe = "Ermittelt den Schlüssel eines JSON Schlüsselwertpaares",
			ReturnDescription = "The name of the Key",
			ReturnDescriptionDe = "Der Name des Schlüssels")]
		string GetKeyValuePairKey(IAppContext env,
			[ArgInfoAttribute("jsonkvp", "the JSON key value pair", "Das JSON Schlüsselwertpaar")]
			KeyValuePair<string, JToken> value);

		/// <summary>
		/// Retrieves the value of a JSON key value pair
		/// </summary>
		/// <returns>Valur of the Json key value pair</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetKeyValuePairValue",
			Description = "Retrieves the value from a JSON key value pair",
			DescriptionDe = "Ermittelt den Wert eines JSON Schlüsselwertpaares",
			ReturnDescription = "The JSON token",
			ReturnDescriptionDe = "Das JSON Token")]
		JToken GetKeyValuePairValue(IAppContext env,
			[ArgInfoAttribute("jsonkvp", "the JSON key value pair", "Das JSON Schlüsselwertpaar")]
			KeyValuePair<string, JToken> value);

		/// <summary>
		/// Create a new JSON object from a JSON string
		/// </summary>
		/// <returns>The new JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "CreateJsonObjectFromString",
			Description = "Creates a new JSON object from a JSON string representation",
			DescriptionDe = "Erzeugt ein neues JSON Objekt aus einer JSON String Representation",
			ReturnDescription = "The new JSON object",
			ReturnDescriptionDe = "Das neue JSON Objekt")]
		JObject CreateJsonObjFromString(IAppContext env,
			[ArgInfoAttribute("jsonstring", "A JSON string representation of a JSON object", "Die JSON String Darstellung eines JSON Objekts")]
			string jsonString);

		/// <summary>
		/// Creates a JSON string representation of a JSON object
		/// </summary>
		/// <returns>The string representing the JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "CreateStringFromJsonObject",
			Description = "Creates a JSON string representation from a JSON object",
			DescriptionDe = "Erzeugt JSON String Representation aus einem JSON Objekt",
			ReturnDescription = "A JSON string representation",
			ReturnDescriptionDe = "Die JSON String Representation")]
		string CreateStringFromJsonObj(IAppContext env,
			[ArgInfoAttribute("jsonstring", "A JSON string representation of a JSON object", "Die JSON String Darstellung eines JSON Objekts")]
			JObject jsonObj);

		/// <summary>
		/// Converts an object to a JSON object
		/// </summary>
		/// <returns>The JSON object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			IsVisibleInCategoryTree = false,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			InternName = "CastObjectToJsonObject",
			DisplayName = "",
			Description = "")]
		JObject CastObjectToJsonObject(IAppContext env, object o);
		#endregion

		#region Json Arrays
		/// <summary>
		/// Creates a JSON array from a number of values
		/// </summary>
		/// <returns>The desired JSON array</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "CreateJsonArray",
			Description = "Creates a JSON array from a number of objects",
			DescriptionDe = "Erzeugt ein neues JSON Array aus einer Menge von Objekten",
			ReturnDescription = "The new JSON array",
			ReturnDescriptionDe = "Das neue JSON Array")]
		JArray MakeJsonArr(IAppContext env,
			[ArgInfoAttribute("members", "a number of members to add by value", "eine Menge von Werten, deren Wert hinzugefügt werden sollen")]
			params object[] members);

		/// <summary>
		/// Adds a number of values to a JSON array
		/// </summary>
		/// <returns>A JSON array</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "AddToJsonArray",
			Description = "Adds a number of objects to a JSON array",
			DescriptionDe = "Fügt einem JSON array eine Menge von Werten hinzu",
			ReturnDescription = "The original JSON array with the new values",
			ReturnDescriptionDe = "Das original JSON Array mit den neuen Werten")]
		JArray AddToJsonArr(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the array to add the values to", "Das Array, dem die Werte hinzugefügt werden sollen")]
			JArray arr,
			[ArgInfoAttribute("members", "a number of members to add by value", "eine Menge von Werten, deren Wert hinzugefügt werden sollen")]
			params object[] members);

		/// <summary>
		/// Retrieves the length (no. of entries) of a JSON array
		/// </summary>
		/// <returns>The length of the JSON array, i.e. number of entries</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonArrayLength",
			Description = "The number of Values in a JSON array",
			DescriptionDe = "Die Anzahl der Werte in einem JSON Array",
			ReturnDescription = "The number of Values in the JSON array",
			ReturnDescriptionDe = "Die Anzahl der Werte in dem JSON Array")]
		int GetJsonArrLength(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr);

		/// <summary>
		/// Retrieves a string value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or empty string</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetStringValueAtIndex",
			Description = "Retrieve a value of type string from a JSON array at index index",
			DescriptionDe = "Ermittelt den Wert mit Typ string eines JSON Array an Indexposition index",
			ReturnDescription = "The value at index index or empty string, if array zu small or element of wrong type",
			ReturnDescriptionDe = "Den Wert an Indexposition index oder Leerstring, wenn Array zu klein oder Element vom falschen Typ")]
		string GetStringValueAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a bool value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or <code>False</code></returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetBoolValueAtIndex",
			Description = "Retrieve a value of type bool from a JSON array at index index",
			DescriptionDe = "Ermittelt den Wert mit Typ bool eines JSON Array an Indexposition index",
			ReturnDescription = "The value at index index or false, if array zu small or element of wrong type",
			ReturnDescriptionDe = "Den Wert an Indexposition index oder false, wenn Array zu klein oder Element vom falschen Typ")]
		bool GetBoolValueAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a number value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or 0</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetNumberValueAtIndex",
			Description = "Retrieve a value of type decimal from a JSON array at index index",
			DescriptionDe = "Ermittelt den Wert mit Typ Dezimal eines JSON Array an Indexposition index",
			ReturnDescription = "The value at index index or 0, if array zu small or element of wrong type",
			ReturnDescriptionDe = "Den Wert an Indexposition index oder 0, wenn Array zu klein oder Element vom falschen Typ")]
		decimal GetNumberValueAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a date value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or DateTime.MinValue.Date</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetDateValueAtIndex",
			Description = "Retrieve a value of type Date from a JSON array at index index",
			DescriptionDe = "Ermittelt den Wert mit Typ Datum eines JSON Array an Indexposition index",
			ReturnDescription = "The value at index index or DateTime.MinValue.Date, if array zu small, element not of type or string not a valid date yyyy.MM.dd",
			ReturnDescriptionDe = "Den Wert an Indexposition index oder DateTime.MinValue.Date, wenn Array zu klein, Element kein String oder String kein gültiges Datum der Form yyyy.MM.dd")]
		DateTime GetDateValueAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a time value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or 0:00</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetTimeValueAtIndex",
			Description = "Retrieve a value of type Intervall from a JSON array at index index",
			DescriptionDe = "Ermittelt den Wert mit Typ Intervall eines JSON Array an Indexposition index",
			ReturnDescription = "The value at index index or 0:00, if array zu small or element not a positive number to be interpreted as minutes past midnight",
			ReturnDescriptionDe = "Den Wert an Indexposition index oder 0, wenn Array zu klein oder Element keine positive Zahl, die als Minuten seit Mitternacht interpretiert werden können")]
		Intervall GetTimeValueAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a object value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonObjectAtIndex",
			Description = "Retrieve a JSON object from a JSON array at index index",
			DescriptionDe = "Ermittelt ein JSON Objekt aus einem JSON Array an Indexposition index",
			ReturnDescription = "The JSON object at index index or null, if array zu small or element not a JSON object",
			ReturnDescriptionDe = "Das JSON Objekt an Indexposition index oder null, wenn Array zu klein oder Element kein JSON Objekt")]
		JObject GetObjAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get object from", "Indexposition des gewünschten Objekts")]
			int index);

		/// <summary>
		/// Retrieves an array value from a JSON array at a given index
		/// </summary>
		/// <returns>The desired value or null</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonArrayAtIndex",
			Description = "Retrieve a JSON array from a JSON array at index index",
			DescriptionDe = "Ermittelt ein JSON Array aus einem JSON Array an Indexposition index",
			ReturnDescription = "The JSON array at index index or null, if array zu small or element not a JSON array",
			ReturnDescriptionDe = "Das JSON Objekt an Indexposition index oder null, wenn Array zu klein oder Element kein JSON Array")]
		JArray GetArrAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves a value's type at a given index
		/// </summary>
		/// <returns>One of null,none,bool,number,string,array,object</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetJsonTypeAtIndex",
			Description = "Retrieve a JSON emelent's type from a JSON array at index index",
			DescriptionDe = "Ermittelt den Typ eines JSON Elements aus einem JSON Array an Indexposition index",
			ReturnDescription = "null,none,bool,number,string,array,object",
			ReturnDescriptionDe = "null,none,bool,number,string,array,object")]
		string GetJsonTypeAtIndex(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr,
			[ArgInfoAttribute("index", "index position to get value from", "Indexposition des gewünschten Werts")]
			int index);

		/// <summary>
		/// Retrieves the list of Json values for a given Json array
		/// </summary>
		/// <returns>The list of Json values for a given Json array</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Array" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "GetListFromJsonArray",
			Description = "Retrieves a list of JSON values from a JSON array",
			DescriptionDe = "Ermittelt die Liste der JSON Werte aus einem JSON Array",
			ReturnDescription = "A list of JSON values",
			ReturnDescriptionDe = "Eine Liste von JSON Werten")]
		IList<JToken> GetListFromJsonArray(IAppContext env,
			[ArgInfoAttribute("jsonarray", "the JSON array", "Das JSON Array")]
			JArray arr);

		/// <summary>
		/// Converts an object to a JSON array
		/// </summary>
		/// <returns>The JSON array</returns>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Object" },
			IsVisibleInCategoryTree = false,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			InternName = "CastObjectToJsonArray",
			DisplayName = "",
			Description = "")]
		JArray CastObjectToJsonArray(IAppContext env, object o);
		#endregion

		#region Serialization Wrapper
		/// <summary>
		/// Serializes the given object to a Json object.
		/// </summary>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Serialization" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "SerializeToJson",
			Description = "Creates a Json string for the given object",
			DescriptionDe = "Erzeugt eine Json Repräsentation des Objektes",
			ReturnDescription = "The Json result",
			ReturnDescriptionDe = "Die Json Darstellung")]
		JObject SerializeToJson(IAppContext env,
			object toSerialize);

		/// <summary>
		/// Deserializes the given Json object to an object.
		/// </summary>
		[BrickDefinitionAttribute(
			Categories = new[] { "Coding.Web.Json.Serialization" },
			Scope = BrickScope.Global | BrickScope.Action | BrickScope.Report | BrickScope.Web,
			Side = WebExecutionSide.Server,
			ContextUse = ContextUseFlag.ActiveContext | ContextUseFlag.AnyContext | ContextUseFlag.ContextProvided)]
		[ApiFunctionAttribute(
			DisplayName = "DeserializeFromJson",
			Description = "Creates an object from the given Json",
			DescriptionDe = "Erzeugt ein Objekt aus der gegebenen Json Repräsentation",
			ReturnDescription = "The Json result",
			ReturnDescriptionDe = "Die Json Darstellung")]
		object DeserializeFromJson(IAppContext env,
			JObject fromJson);
		#endregion
	}
}
