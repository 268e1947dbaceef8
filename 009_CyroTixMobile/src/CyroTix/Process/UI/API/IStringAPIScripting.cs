using System;
using System.Collections;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.DBLayer.Traditional.Utils;

namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// Each member takes IAppContext env first, followed by the script arguments. The designer
    /// shows the DisplayName from ApiFunction, not the method name. For example, "IndexOf" is bound
    /// to RealIndexOf, and "ContainsString" is bound to IndexOf. Other attributes refer to
    /// functions by "StringAPI_" plus the method name: "StringAPI_JoinPlaceHolder" and
    /// "StringAPI_CreateRuleException2". Renaming one of those methods means updating those strings
    /// too.
    /// </summary>
    [APIModule("StringAPI", "Card API")]
    public interface IStringAPIScripting
    {
        #region Zeichenketten

        #region Abfrage

        /// <summary>
        ///     Returns the position of the first occurence of the search string to find
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">The string to search in.</param>
        /// <param name="search">The string to search for.</param>
        [ApiFunction(DisplayName = "IndexOf",
            Description = "Returns the position of the found string to find",
            DescriptionDe = "Gibt die Position der Suchzeichenkette in der Zeichenkette zurück",
            ReturnDescription = "True, if searchstring is found",
            ReturnDescriptionDe = "True, wenn die Suchzeichenkette in der Zeichenkette enthalten ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        int RealIndexOf(IAppContext env,
            [ArgInfo("text", "String to search in", "Zeichenkette")] string str,
            [ArgInfo("search", "String to find", "Suchzeichenkette")] string search);

        /// <summary>
        /// Returns the given string as byte array using the specified charactor encoding.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="content">The string to convert to byte array.</param>
        /// <param name="encoding">ascii or utf-8 or utf-32 or base64</param>
        /// <returns>Byte array representation of the specified text using the specified encoding.</returns>
        [ApiFunction(DisplayName = "StringToByteArray", Description = "",
            DescriptionDe = "Wandelt den angegebenen String in ein Byte-Array um.", 
            ReturnDescription = "Byte Array", ReturnDescriptionDe = "Byte Array des Strings")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client, ContextUse = ContextUseFlag.Call)]
        byte[] StringToByteArray(IAppContext env, [ArgInfo("string", "String", "Zeichenkette, die umgewandelt serden soll.")] string content,
            [ArgInfo("encoding", "Encoding", "Zeichkodierung (ascii, utf-8, utf-32, base64)", IsOptional = true)] [DefaultContextSource(typeof(string), "utf-8")]
            string encoding);

        /// <summary>
        /// Returns the given byte[] as string using the specified charactor encoding.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="content">The bytes to convert to string.</param>
        /// <param name="encoding">ascii or utf-8 or utf-32.</param>
        /// <returns>String representation of the specified bytes using the specified encoding.</returns>
        [ApiFunction(DisplayName = "ByteArrayToString", Description = "",
            DescriptionDe = "Wandelt das angegebene Byte Array in einen String um.",
            ReturnDescription = "String", ReturnDescriptionDe = "Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client, ContextUse = ContextUseFlag.Call)]
       string ByteArrayToString(IAppContext env, [ArgInfo("byte array", "Byte Array", "Byte Array, das umgewandelt werden soll.", IsOptional = true)] byte[] content, [DefaultContextSource(typeof(string), "utf-8")] [ArgInfo("encoding", "Encoding", "Zeichkodierung (ascii, utf-8, utf-32)", IsOptional = true)] string encoding);

        /// <summary>
        /// Converts the given html markup to text (this means remove all tags)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="source">String to convert</param>
        /// <returns>plain body text</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "HtmlToText", Description = "Returns plain body text of Html", DescriptionDe = "Wandelt Html in Text um",
            ReturnDescription = "Plain body text", ReturnDescriptionDe = "Nur Text")]
        string HtmlToText(IAppContext env,
            [ArgInfo("source", "Html text", "Html Text")] string source);

        /// <summary>
        ///     Returns true if the given data match the regular expression
        /// </summary>
        /// <param name="env"></param>
        /// <param name="data"></param>
        /// <param name="regexPattern"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "RegexMatch", Description = "Returns true if the given regex was matched",
            DescriptionDe = "Prüft eine Zeichenkette anhand eines regulären Ausdrucks",
            ReturnDescription = "True if the string matches the regEx", ReturnDescriptionDe = "True, wenn der reguläre Ausdruck mindestens einmal in der Zeichenkette",
            IsMetaFunction = false)]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        bool MatchRegex(IAppContext env,
            [ArgInfo("data", "Search string", "Zeichenkette, die überprüft werden soll")] string data,
            [ArgInfo("regexPattern", "RegEx", "Regulärer Ausdruck")] string regexPattern);

        /// <summary>
        /// Checks if the given input object matches the given regex.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="data">string to search in</param>
        /// <param name="regexPattern">regex pattern to match</param>
        /// <param name="groupIndex">group number, 0 = whole regex, default = 0, greater group numbers are ignored</param>
        /// <returns>Found result or null if there is noone</returns>
        [ApiFunction(DisplayName = "RegexMatchResult", Description = "Returns the matched string",
            DescriptionDe = "Prüft eine Zeichenkette anhand eines regulären Ausdrucks",
            ReturnDescription = "matched pattern", ReturnDescriptionDe = "Die gefundene Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client)]
        string RegexMatchResult(IAppContext env,
            [ArgInfo("data", "Search string", "Zeichenkette, die überprüft werden soll")] string data,
            [ArgInfo("regexPattern", "RegEx", "Regulärer Ausdruck")] string regexPattern,
            [ArgInfo("groupIndex", "the group to return (0 for the whole regex)", "RegEx Gruppe (0 für alles)", IsOptional = true)] [DefaultContextSource(typeof(int), 0)]
                int groupIndex);

        /// <summary>
        ///     Returns the string with the given expression replaced by a given replacement
        /// </summary>
        /// <param name="env"></param>
        /// <param name="data">string to search in</param>
        /// <param name="regexPattern">regex pattern to match</param>
        /// <param name="replacement">value to replace</param>
        /// <param name="casesensitive">let regex be case sensitive</param>
        /// <returns>Found result or null if there is noone</returns>
        [ApiFunction(DisplayName = "RegexReplace", Description = "Returns the matched string",
            DescriptionDe = "Ersetzt in einer Zeichenkette Zeichen anhand eines regulären Ausdruck",
            ReturnDescription = "String with replaced expression", ReturnDescriptionDe = "Zeichenkette mit ersetztem Ausdruck")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client)]
        string RegexReplace(IAppContext env,
            [ArgInfo("data", "Search string", "Zeichenkette, in der ersetzt werden soll")] string data,
            [ArgInfo("regexPattern", "RegEx", "Regulärer Ausdruck")] string regexPattern,
            [ArgInfo("replacement", "String to replace", "Zeichenkette mit der der Ausdruck ersetzt werden soll")] string replacement,
            [ArgInfo("caseSensitive", "Case sensitive?", "Groß-/Kleinschreibung beachten? Default=False", IsOptional = true)] [DefaultContextSource(typeof(bool), false)]
                bool casesensitive);

        #endregion

        #region Manipulation

        /// <summary>
        ///     Returns the containation of given strings
        /// </summary>
        /// <param name="env"></param>
        /// <param name="args">Strings to concatenate</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Concat", Description = "Returns the concatenation of given strings",
            DescriptionDe = "Hängt mehrere Zeichenketten aneinander",
            ReturnDescription = "Concatenated string", ReturnDescriptionDe = "Aneinandergehängte Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_concat", Side = WebExecutionSide.Server)]
        string Concat(IAppContext env,
            [ArgInfo("args", "Strings to concatenate", "Strings, die aneinandergehängt werden sollen")] params string[] args);

        /// <summary>
        ///     Returns the containation of given strings
        /// </summary>
        /// <param name="env"></param>
        /// <param name="sqlStrings">Strings to concatenate</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ConcatSqlString", Description = "Returns the concatenation of given sqlstrings",
            DescriptionDe = "Hängt mehrere SQL Strings aneinander",
            ReturnDescription = "Concatenated sqlstring", ReturnDescriptionDe = "Aneinandergehängte SQL Strings")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_concat", Side = WebExecutionSide.Server)]
        SqlString ConcatSqlString(IAppContext env,
            [ArgInfo("args", "SqlStrings to concatenate", "Sql Strings, die aneinandergehängt werden sollen")] params SqlString[] sqlStrings);

        /// <summary>
        ///     Replaces substrings at given positions
        ///     Expects a list of pairs with elements per pair: search string and replace string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="content">String to search in</param>
        /// <param name="args">List of argument pairs with one search string and one replace string per pair</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Replace", Description = "Replaces parts of string",
            DescriptionDe = "Ersetzt eine Suchzeichenkette durch eine Ersetzungszeichenkette",
            ReturnDescription = "String with replaced parts", ReturnDescriptionDe = "Zeichenkette mit Ersetzungen")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string Replace(IAppContext env,
            [ArgInfo("content", "String in which is replaced", "Zeichenkette, in der ersetzt werden soll")] string content,
            [ArgInfo("args", "Pairs of search and replace strings", "Paarweise Such- und Ersetzungszeichenketten")] params string[] args);

        /// <summary>
        ///     Returns a given number of chars from the start of a string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input string</param>
        /// <param name="count">Number of chars to return</param>
        [ApiFunction(DisplayName = "Left", Description = "Returns a count of lefthand characters from a given string",
            DescriptionDe = "Erstellt eine Teilzeichnkette mit der Anzahl der ersten Zeichen der Zeichenkette.",
            ReturnDescription = "Substring from left.", ReturnDescriptionDe = "Teilzeichenkette von Links.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_left", Side = WebExecutionSide.Server)]
        string Left(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("count", "Number of characters to return", "Anzahl der Zeichen in der Teilzeichenkette")] int count);

        /// <summary>
        /// Optimized version of vbMid. For a one index based position to start, returns a string of the given length or until the end of the string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">String to use</param>
        /// <param name="index">Index to start, first character of a string has index 1</param>
        /// <param name="count">Number of characters (0 = end of string) to return</param>
        /// <returns>Substring starting with the specified position</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_mid", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "Mid", Description = "Returns a substring with a specified length starting at a specified position",
            DescriptionDe = "Erstellt eine Teilzeichenkette, die mit dem Zeichen am Startwert beginnt und die die angegebene Anzahl an Zeichen enthält.",
            ReturnDescription = "Substring from mid.", ReturnDescriptionDe = "Teilzeichenkette aus der Mitte.")]
        string Mid(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette, aus der eine Teilzeichenkette erstellt werden soll.")] string str,
            [ArgInfo("index", "1 based Index of first character to return", "Startwert, beginnend bei 1.")] int index,
            [ArgInfo("count", "Number of characters to return, 0 to return all from Index", "Anzahl der Zeichen in der Teilzeichenkette, 0 für den Rest.", IsOptional = true)] [DefaultContextSource(typeof(int), 0)]
                int count);

        /// <summary>
        ///     Returns a given number of chars from the end of a string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input string</param>
        /// <param name="count">Number of chars to return</param>
        [ApiFunction(DisplayName = "Right", Description = "Returns a count of righthand characters from a given string",
            DescriptionDe = "Erstellt eine Teilzeichnkette mit der Anzahl der letzten Zeichen der Zeichenkette",
            ReturnDescription = "Substring from right", ReturnDescriptionDe = "Teilzeichenkette von Rechts")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_right", Side = WebExecutionSide.Server)]
        string Right(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("count", "Number of characters to return", "Anzahl der Zeichen in der Teilzeichenkette")] int count);

        /// <summary>
        ///     Returns the substring from the left until there comes a delimiter character.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input string</param>
        /// <param name="delim">Char to use as delimiter</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_head", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "Head", Description = "Returns all characters of a given string up to the delimiter",
            DescriptionDe = "Erstellt eine Teilzeichenkette aller Zeichen  der Zeichenkette von Links bis zum Trennzeichen",
            ReturnDescription = "Substring to delimeter", ReturnDescriptionDe = "Teilzeichenkette bis zum Trennzeichen")]
        string Head(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("delimiter", "Character to use as delimiter", "Trennzeichen")] string delim);

        /// <summary>
        ///     Returns the substring from the left after the first delimiter character.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input string</param>
        /// <param name="delim">Char to use as delimiter</param>
        [ApiFunction(DisplayName = "Tail", Description = "Returns all characters of a given string after the delimiter",
            DescriptionDe = "Erstellt eine Teilzeichenkette aller Zeichen der Zeichenkette von Links ab dem Trennzeichen",
            ReturnDescription = "Substring to delimeter", ReturnDescriptionDe = "Teilzeichenkette ab dem Trennzeichen")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_tail", Side = WebExecutionSide.Server)]
        string Tail(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("delimiter", "Character to use as delimiter", "Trennzeichen")] string delim);

        /// <summary>
        ///     Returns true if match is found
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input string</param>
        /// <param name="search">string to find</param>
        [ApiFunction(DisplayName = "ContainsString", Description = "Returns true if the string to find exists in the given string",
            DescriptionDe = "Prüft, ob eine Suchzeichenkette in einer Zeichenkette enthalten ist",
            ReturnDescription = "True, if searchstring is found", ReturnDescriptionDe = "True, wenn die Suchzeichenkette in der Zeichenkette enthalten ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        bool IndexOf(IAppContext env,
            [ArgInfo("text", "String to search in", "Zeichenkette")] string str,
            [ArgInfo("search", "String to find", "Suchzeichenkette")] string search);

        /// <summary>
        ///     Encodes the given string correctly for usage in URLs
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">string to encode</param>
        /// <returns>url encoded string</returns>
        [ApiFunction(DisplayName = "UrlEncode", Description = "Encodes a string for Usage in URLs",
            DescriptionDe = "Wandelt eine Zeichenkette in eine URL-fähige Zeichenkette um",
            ReturnDescription = "Url safe string", ReturnDescriptionDe = "URL-fähige Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string UrlEncode(IAppContext env, [ArgInfo("text", "String to encode", "Zeichenkette zum Umwandeln in eine URL")] string str);

        /// <summary>
        ///     Decodes an url encoded string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">url encoded string</param>
        /// <returns>decoded string</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "UrlDecode", Description = "Decodes an URL encoded string",
            DescriptionDe = "Wandelt eine URL-Zeichenkette in eine normale Zeichenkette um",
            ReturnDescription = "string", ReturnDescriptionDe = "Zeichenkette")]
        string UrlDecode(IAppContext env, [ArgInfo("text", "String to decode", "URL Zeichenkette")] string str);

        /// <summary>
        ///     Encodes the given data as a Base64 string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="data">data to encode</param>
        /// <returns>base64 string</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.Call)]
        [ApiFunction(DisplayName = "Base64Encode", Description = "Encodes a byte array to Base64 string",
            DescriptionDe = "Wandelt ein byte array in einen Base64 string um",
            ReturnDescription = "base64 string", ReturnDescriptionDe = "base64 daten")]
        string Base64Encode(IAppContext env,
            [ArgInfo("data", "data to encode", "Zeichenkette zum umwandeln nach Base64")] byte[] data);

        /// <summary>
        ///     Decodes a Base64 string to byte array
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">base64 string</param>
        /// <returns>byte array</returns>
        [ApiFunction(DisplayName = "Base64Decode", Description = "Decodes a base64 string to a byte array",
            DescriptionDe = "Wandelt ein Base64 string in ein byte array um",
            ReturnDescription = "byte array", ReturnDescriptionDe = "byte array")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, ContextUse = ContextUseFlag.Call)]
        byte[] Base64Decode(IAppContext env,
            [ArgInfo("base64", "string to decode", "Zeichenkette zum umwandeln nach Base64")] string str);

        /// <summary>
        ///     Reads the value at a given key of KeyValuePair list
        /// </summary>
        /// <param name="env"></param>
        /// <param name="dictionary">KeyValuePair list</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ValueAtKey", Description = "Value at named index name",
            DescriptionDe = "Liest den Wert eines KeyValuePairs zu dem übergebenen Key",
            ReturnDescription = "Value at given key", ReturnDescriptionDe = "Wert, der zu dem Key gehört")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        //Scope = Method >> BB wird auch für den InterpreterService benötigt.
        object ValueAtKey(IAppContext env,
            [ArgInfo("dictionary", "List of Key Value pairs", "KeyValuePair Liste")] IList<KeyValuePair<string, object>> dictionary,
            [ArgInfo("key", "key of value to search for", "Key zu dem der Wert ausgelesen werden soll")] string key);

        /// <summary>
        ///     Returns the value of KeyValuePair
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePair">KeyValuePair</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        //Scope = Method >> BB wird auch für den InterpreterService benötigt.
        [ApiFunction(DisplayName = "ValueOld", Description = "Value from KeyValuePair", DescriptionDe = "Liest den Wert eines KeyValuePairs aus",
            ReturnDescription = "Value from KeyValuePair", ReturnDescriptionDe = "Wert des KeyValuePairs",
            IsMetaFunction = false)]
        object KeyValuePairValue(IAppContext env,
            [ArgInfo("KeyValuePair", "KeyValuePair", "KeyValuePair")] KeyValuePair<string, object> keyValuePair);

        /// <summary>
        ///     Returns the key of KeyValuePair
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePair">KeyValuePair</param>
        [ApiFunction(DisplayName = "KeyOld", Description = "Key from KeyValuePair", DescriptionDe = "Liest den Schlüssel eines KeyValuePairs aus",
            ReturnDescription = "Key from KeyValuePair", ReturnDescriptionDe = "Schlüssel des KeyValuePairs",
            IsMetaFunction = false)]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        //Scope = Method >> BB wird auch für den InterpreterService benötigt.
        string KeyValuePairKey(IAppContext env,
            [ArgInfo("KeyValuePair", "KeyValuePair", "KeyValuePair")] KeyValuePair<string, object> keyValuePair);

        /// <summary>
        ///     Returns the key of KeyValuePair
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePair">KeyValuePair</param>
        [ApiFunction(DisplayName = "Key", Description = "Key from KeyValuePair", DescriptionDe = "Liest den Schlüssel eines KeyValuePairs aus",
            ReturnDescription = "Key from KeyValuePair", ReturnDescriptionDe = "Schlüssel des KeyValuePairs",
            IsMetaFunction = false, InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        K GenericKeyValuePairKey<K, V>(IAppContext env,
            [ArgInfo("KeyValuePair", "KeyValuePair", "KeyValuePair")] KeyValuePair<K, V> keyValuePair);

        /// <summary>
        ///     Returns the value of KeyValuePair
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePair">KeyValuePair</param>
        [ApiFunction(DisplayName = "Value", Description = "Value from KeyValuePair", DescriptionDe = "Liest den Wert eines KeyValuePairs aus",
            ReturnDescription = "Value from KeyValuePair", ReturnDescriptionDe = "Wert des KeyValuePairs",
            IsMetaFunction = false, InitFunction = typeof(FunctionGenericCall))]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        V GenericKeyValuePairValue<K, V>(IAppContext env,
            [ArgInfo("KeyValuePair", "KeyValuePair", "KeyValuePair")] KeyValuePair<K, V> keyValuePair);

        /// <summary>
        ///     Checks if a list of KeyValuePairs contains a given key
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePairs">list of KeyValyePairs, e.g. form supervisoroptions</param>
        /// <param name="key"></param>
        [ApiFunction(DisplayName = "ContainsKey", Description = "Returns true if the list contains the given key",
            DescriptionDe = "Prüft, ob in einer KeyValuePair-Liste der übergebene Key vorhanden ist.",
            ReturnDescription = "True, if value is in List", ReturnDescriptionDe = "True, wenn der Key in der Liste vorhanden ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        //Scope = Method >> BB wird auch für den InterpreterService benötigt.
        bool ContainsKey(IAppContext env,
            [ArgInfo("KeyValuePair[]", "the KeyValuePairList, e.g. from supervisoroptions", "KeyValuePairListe, z.B. aus den Supervisoroptionen")] IList<KeyValuePair<string, object>> keyValuePairs,
            [ArgInfo("key", "the key to check", "Key, der überprüft werden soll")] string key);

        /// <summary>
        ///     Checks if a list of KeyValuePairs contains a given value
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePairs">list of KeyValyePairs, e.g. form supervisoroptions</param>
        /// <param name="value"></param>
        [ApiFunction(DisplayName = "ContainsValue", Description = "Returns true if the list contains the given value",
            DescriptionDe = "Prüft, ob in einer KeyValuePair-Liste der übergebene Wert vorhanden ist.",
            ReturnDescription = "True, if value is in List", ReturnDescriptionDe = "True, wenn der Wert in der Liste vorhanden ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        bool ContainsValue(IAppContext env,
            [ArgInfo("KeyValuePair[]", "the KeyValuePairList, e.g. from supervisoroptions", "KeyValuePairListe aus den Supervisoroptionen")] IList<KeyValuePair<string, object>> keyValuePairs,
            [ArgInfo("value", "the value to check", "Wert, der überprüft werden soll")] object value);

        /// <summary>
        ///     Returns the key of a given value
        /// </summary>
        /// <param name="env"></param>
        /// <param name="keyValuePairs">list of KeyValyePairs</param>
        /// <param name="value">value</param>
        /// <returns>key of KeyValuePair with given value</returns>
        [ApiFunction(DisplayName = "KeyAtValue", Description = "Returns the key for a given value",
            DescriptionDe = "Liest aus einer KeyValuePair-Liste den Wert eines KeyValuePairs anhand des Key-Wertes aus.",
            ReturnDescription = "Key of KeyValuePair", ReturnDescriptionDe = "Key des KeyValuePairs")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.KeyValuePair"}, Side = WebExecutionSide.Server)]
        string KeyAtValue(IAppContext env,
            [ArgInfo("KeyValuePair[]", "the KeyValuePairList, e.g. from supervisoroptiones", "KeyValuePairListe, z.B. aus den Supervisoroptionen")] IList<KeyValuePair<string, object>> keyValuePairs,
            [ArgInfo("value", "the value to get the key from", "Wert, zu dem der Key ausgegeben werden soll")] object value);

        /// <summary>
        ///     Returns if the one string equals the other one.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str1">string one</param>
        /// <param name="str2">string two</param>
        [ApiFunction(DisplayName = "Equal", Description = "Returns true if the two given strings are equal",
            DescriptionDe = "Prüft, ob zwei Zeichenketten gleich sind",
            ReturnDescription = "True, if the two strings are equal", ReturnDescriptionDe = "True, wenn die beiden Zeichenketten gleich sind")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_equal", Side = WebExecutionSide.Server)]
        bool SpecialEquals(IAppContext env,
            [ArgInfo("str1", "First string", "Erste Zeichenkette")] string str1,
            [ArgInfo("str2", "Second string", "Zweite Zeichenkette")] string str2);

        /// <summary>
        ///     Returns if the one string not equals the other one.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str1">string one</param>
        /// <param name="str2">string two</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_unequal", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "NotEqual", Description = "Returns true if the two given strings are not equal",
            DescriptionDe = "Prüft, ob zwei Zeichenketten verschieden sind",
            ReturnDescription = "True, if the two strings are not equal", ReturnDescriptionDe = "True, wenn die beiden Zeichenketten verschieden sind")]
        bool SpecialNotEqual(IAppContext env,
            [ArgInfo("str1", "First string", "Erste Zeichenkette")] string str1,
            [ArgInfo("str2", "Second string", "Zweite Zeichenkette")] string str2);

        /// <summary>
        ///     Compares the one string with the other one.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str1">string one</param>
        /// <param name="str2">string two</param>
        [ApiFunction(DisplayName = "Compare", Description = "Returns an int value depending on the compare result of two given strings",
            DescriptionDe = "Vergleicht zwei Zeichenketten.",
            ReturnDescription = "Value", ReturnDescriptionDe = "Zahl, die die Größenverhältnisse der verglichenen Zeichenketten repräsentiert.",
            IsMetaFunction = false)]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_cmp", Side = WebExecutionSide.Server)]
        int Compare(IAppContext env,
            [ArgInfo("str1", "First string", "Erste Zeichenkette")] string str1,
            [ArgInfo("str2", "Second string", "Zweite Zeichenkette")] string str2);

        /// <summary>
        ///     Creates a formatted string with the given string
        ///     {0} : represents the first argument...
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">string to format</param>
        /// <param name="args">values to be placed instead of {0...n}</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Format", Description = "Returns a given string with the containing placeholder(s) substituted by the given (formatted)parameter(s)",
            DescriptionDe = "Ersetzt in einer Zeichenkette Platzhalter durch Argumente",
            ReturnDescription = "String with replaced placeholders", ReturnDescriptionDe = "Zeichenkette mit ersetzten Platzhaltern")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, IsVisibleInCategoryTree = false, Icon = "string_format", Side = WebExecutionSide.Server)]
        string Format(IAppContext env,
            [ArgInfo("str", "String with placeholder(s)", "Zeichenkette mit Platzhaltern in geschweiften Klammern")] string str,
            [ArgInfo("args", "Parameter(s) for substitution", "Argumente")] params object[] args);

        /// <summary>
        /// Format2 has the same DisplayName and signature as Format. Format is hidden from the
        /// category tree (IsVisibleInCategoryTree = false), so Format2 is the one users pick. Both
        /// have to stay declared so scripts that call either one still resolve.
        /// </summary>
        [ApiFunction(DisplayName = "Format", Description = "Returns a given string with the containing placeholder(s) substituted by the given (formatted)parameter(s)",
            DescriptionDe = "Ersetzt in einer Zeichenkette Platzhalter durch Argumente",
            ReturnDescription = "String with replaced placeholders", ReturnDescriptionDe = "Zeichenkette mit ersetzten Platzhaltern")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_format", Side = WebExecutionSide.Server)]
        string Format2(IAppContext env,
            [ArgInfo("str", "String with placeholder(s)", "Zeichenkette mit Platzhaltern in geschweiften Klammern")] string str,
            [ArgInfo("args", "Parameter(s) for substitution", "Argumente")] params object[] args);

        /// <summary>
        ///     Creates a formatted sql string with the given string
        ///     {0} : represents the first argument...
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">string to format</param>
        /// <param name="args">values to be placed instead of {0...n}</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "FormatSqlOld", DescriptionDe = "Ermöglicht, einen SQL-Befehl frei einzugeben. Ersetzt die im SQL-Befehl enthaltenen Platzhalter durch die übergebenen Argumente.",
            ReturnDescription = "String with replaced placeholders", ReturnDescriptionDe = "SQL-Zeichenkette mit ersetzten Platzhaltern")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_format", Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        SqlString FormatSql(IAppContext env,
            [ArgInfo("str", "String with placeholder(s)", "Zeichenkette mit Argumentnummer in geschweiften Klammern als Platzhalter")] string str,
            [ArgInfo("args", "Parameter(s) for substitution", "Argumente")] params object[] args);

        /// <summary>
        ///     Creates a SqlCommand object out of a String and any parameters.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        /// <param name="args"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Icon = "string_format", Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "FormatSqlWithParams", DescriptionDe = "Erzeugt ein SqlCommand aus einem String und beliebigen Parametern.\n" +
                                                                           "Die Platzhalter für die Parameter müssen Zahlen in geschweiften Klammern sein.\n" +
                                                                           "Die Zahl verweist auf den Index im Parameter-Array.\n" +
                                                                           "Die Platzhalter dürfen NICHT von Hochkommata umschlossen werden!",
            ReturnDescription = "SqlString with parameters", ReturnDescriptionDe = "SqlString mit Parametern")]
        SqlString FormatSqlWithParams(IAppContext env,
            [ArgInfo("str", "String with placeholder(s)", "Zeichenkette mit Argumentnummern in geschweiften Klammern als Platzhalter")] string str,
            [ArgInfo("args", "Parameter(s)", "Parameter", "BaseApiDefinition_LiteralString")] params object[] args);

        /// <summary>
        ///     Converts a SqlString back to a plain string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        [ApiFunction(DisplayName = "CastSqlStringToString", DescriptionDe = "Konvertiert ein SqlString Objekt in einen String.", 
            ReturnDescription = "the string", ReturnDescriptionDe = "Der String")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string CastSqlStringToString(IAppContext env, [ArgInfo("str", "the sqlstring", "Der SqlString")] SqlString str);

        /// <summary>
        ///     Casts a String into a SqlString.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        [ApiFunction(DisplayName = "CastStringToSqlString", DescriptionDe = "Konvertiert einen String in ein SQLString Objekt.", 
            ReturnDescription = "the sqlstring", ReturnDescriptionDe = "Der SQLString")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        SqlString CastStringToSqlString(IAppContext env, [ArgInfo("str", "the string", "Der String")] string str);

        /// <summary>
        ///     Returns only the command portion of a given sql string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetSqlCommandString", DescriptionDe = "Konvertiert ein SqlString Objekt in einen String.", 
            ReturnDescription = "the string", ReturnDescriptionDe = "Der String")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string GetSqlCommandString(IAppContext env,
            [ArgInfo("str", "the sqlstring", "Der SqlString")] SqlString str);

        /// <summary>
        /// Unlike GetSqlCommandString, which runs on the server, this function runs on the client.
        /// It pairs with GetSqlStringOleArgument, which is also client-side and reads arguments by
        /// their position in the string this function returns.
        /// </summary>
        [ApiFunction(DisplayName = "CastSqlStringToOleString", DescriptionDe = "Konvertiert ein SqlString Objekt in einen String.", 
            ReturnDescription = "the string", ReturnDescriptionDe = "Der String")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client)]
        string CastSqlStringToOleString(IAppContext env,
            [ArgInfo("str", "the sqlstring", "Der SqlString")] SqlString str);

        /// <summary>
        ///     Returns an argument of a given sql string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetSqlStringArgument", DescriptionDe = "Gibt ein SQL Arugment zurück.", 
            ReturnDescription = "the value", ReturnDescriptionDe = "Der Wert")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        object GetSqlStringArgument(IAppContext env, [ArgInfo("str", "the sqlstring", "Der SqlString")] SqlString str, [ArgInfo("key", "the key paraemter", "Der string")] string key);

        /// <summary>
        ///     Returns an argument of a given sql string by its position in the ole string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetSqlStringOleArgument", DescriptionDe = "Gibt ein SQL Arugment zurück.", 
            ReturnDescription = "the value", ReturnDescriptionDe = "Der Wert")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Client)]
        object GetSqlStringOleArgument(IAppContext env, [ArgInfo("str", "the sqlstring", "Der SqlString")] SqlString str, 
            [ArgInfo("pos", "the position of the placeholder in the ole string", "Position innerhalb des Ole strings")] int pos);

        /// <summary>
        ///     Creates a formatted sql string with the given string
        ///     {0} : represents the first argument...
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">string to format</param>
        /// <param name="args">values to be placed instead of {0...n}</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "FormatSQL", DescriptionDe = "Erstellt einen SQL String welcher an Queries weitergegeben werden darf. Das Format hat die Form \"T_OBJ15 WHERE {0} = @1\".",
            ReturnDescription = "Create a sql string which can be used to execute queries.",
            ReturnDescriptionDe = "Der Wert")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        SqlString FormatSqlNew(IAppContext env,
            [ArgInfo("str", "String with placeholder(s)", "Zeichenkette mit Argumentnummern in geschweiften Klammern als Platzhalter")] string str,
            [ArgInfo("args", "Parameter(s)", "Parameter", "BaseApiDefinition_LiteralString")] params object[] args);

        /// <summary>
        ///     Returns true if the given data is null or empty string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        [ApiFunction(DisplayName = "IsNullOrEmpty", Description = "Returns true if the given string is null or empty",
            DescriptionDe = "Prüft, ob die übergebene Zeichenkette Leer oder Null ist.",
            ReturnDescription = "True, if string is null or empty", ReturnDescriptionDe = "True, wenn die übergebene Zeichenkette Leer oder Null ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        bool IsNullOrEmpty(IAppContext env, [ArgInfo("str", "String", "Zu prüfende Zeichenkette")] string str);

        /// <summary>
        ///     Returns true if the given data is NOT null or empty string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "NotIsNullOrEmpty", Description = "Returns true if the given string not is null or empty",
            DescriptionDe = "Prüft, ob die übergebene Zeichenkette Zeichen enthält",
            ReturnDescription = "True, if string contains at least one character", ReturnDescriptionDe = "True, wenn die übergebene Zeichenkette mindestens ein Zeichen enthält",
            IsMetaFunction = false)]
        bool NotIsNullOrEmpty(IAppContext env, [ArgInfo("str", "String", "Zu prüfende Zeichenkette")] string str);

        /// <summary>
        ///     Returns the length of the given string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "StringLength", Description = "Returns number of characters in the given string",
            DescriptionDe = "Zählt die Anzahl der Zeichen in der Zeichenkette.",
            ReturnDescription = "Number of characters", ReturnDescriptionDe = "Anzahl der Zeichen in der Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        int StringLength(IAppContext env, [ArgInfo("str", "String", "Zeichenkette")] string str);

        /// <summary>
        ///     Cuts left and right chars from the given string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="str">Input String</param>
        /// <param name="left">Number of left chars to cut away</param>
        /// <param name="right">Number of right chars to cut away</param>
        [ApiFunction(DisplayName = "StringTrim", Description = "Removes the given count of left and right characters from the string",
            DescriptionDe = "Kürzt eine Zeichenkette links und rechts jeweils um eine angegebene Anzahl an Zeichen",
            ReturnDescription = "Trimmed string", ReturnDescriptionDe = "Gekürzte Zeichenkette")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string StringTrim(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette zum Kürzen")] string str,
            [ArgInfo("left", "number of characters to trim on the left side", "Anzahl der Zeichen, die links abgeschnitten werden")] int left,
            [ArgInfo("right", "number of characters to trim on the right side", "Anzahl der Zeichen, die rechts abgeschnitten werden")] int right);

        /// <summary>
        ///     Creates a string list from the function arguments
        ///     Useful where lists of strings are needed e.g ContainsStrings or empty lists eg. for GetXmlContent
        /// </summary>
        /// <param name="env"></param>
        /// <param name="strings"></param>
        [ApiFunction(DisplayName = "StringList", Description = "Returns a list of entered strings", DescriptionDe = "Erstellt eine Liste mit den als Argument übergebenen Zeichenketten als Elemente.",
            ReturnDescription = "List of strings", ReturnDescriptionDe = "Liste mit Zeichenketten")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        IList<string> StringList(IAppContext env,
            [ArgInfo("strings", "String", "Zeichenketten")] params string[] strings);

        /// <summary>
        ///     Checks is the value is in a list of string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">The String to find</param>
        /// <param name="strings">List of Strings</param>
        [ApiFunction(DisplayName = "IsStringInListOld", Description = "Returns true if the string to find exists in the list of strings",
            DescriptionDe = "Prüft, ob die Zeichenkette als Element in der Liste vorhanden ist.",
            ReturnDescription = "True, if string is element of list", ReturnDescriptionDe = "True, wenn die Zeichenkette als Element in der Liste vorhanden ist.",
            IsMetaFunction = false)]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        bool ContainsStrings(IAppContext env,
            [ArgInfo("value", "The string to find", "Zeichenkette")] string value,
            [ArgInfo("strings", "List of strings", "Liste mit Zeichenketten")] IList<string> strings);

        /// <summary>
        ///     Checks is the value is in a list of string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">The String to find</param>
        /// <param name="strings">List of Strings</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "IsStringInList", Description = "Returns true if the string to find exists in the list of strings",
            DescriptionDe = "Prüft, ob die Zeichenkette als Element in der Liste vorhanden ist.",
            ReturnDescription = "True, if string is element of list", ReturnDescriptionDe = "True, wenn die Zeichenkette als Element in der Liste vorhanden ist.",
            IsMetaFunction = false)]
        bool ContainsStringEx(IAppContext env,
            [ArgInfo("value", "The string to find", "Zeichenkette")] string value,
            [ArgInfo("strings", "List of strings", "Liste mit Zeichenketten")] IList<string> strings);

        /// <summary>
        ///     Returns a string with all characters lowered
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">String value to lower</param>
        [ApiFunction(DisplayName = "ToLower", Description = "Returns value with the lower value of all characters",
            DescriptionDe = "Wandelt alle Buchstaben in der Zeichenkette in Kleinbuchstaben um.",
            ReturnDescription = "String with lowered characters", ReturnDescriptionDe = "Zeichenkette mit Kleinbuchstaben",
            IsMetaFunction = false)]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string ToLower(IAppContext env,
            [ArgInfo("value", "The string to lower", "Zeichenkette")] string value);

        /// <summary>
        ///     Returns a string with all characters uppered
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">String value to upper</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "ToUpper", Description = "Returns value with the upper value of all characters",
            DescriptionDe = "Wandelt alle Buchstaben in der Zeichenkette in Großbuchstaben um.",
            ReturnDescription = "String with lowered characters", ReturnDescriptionDe = "Zeichenkette mit Großbuchstaben",
            IsMetaFunction = false)]
        string ToUpper(IAppContext env,
            [ArgInfo("value", "The string to upper", "Zeichenkette")] string value);

        /// <summary>
        /// Escapes special characters in a string value. Needed, if no other way to set SQL parameter is possible.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">The input string</param>
        /// <returns>The SQL-safe string</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "SafeSQLValue", Description = "Returns the correctly escaped string value for values in SQL statements",
            DescriptionDe = "Wandelt eine Zeichenkette so um, dass sie in einem SQL-Statement als Wert zugewiesen werden kann.",
            ReturnDescription = "SQL-safe string", ReturnDescriptionDe = "Für SQL-Wertzuweisung sichere Zeichenkette",
            IsMetaFunction = false)]
        string SafeSqlValue(IAppContext env,
            [ArgInfo("value", "The string to escape", "Zeichenkette, die SQL-sicher umgewandelt werden soll")] string value);

        /// <summary>
        /// Returns the line feed value
        /// </summary>
        /// <param name="env"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "LineFeed", Description = "Returns a line feed (CRLF) string",
            DescriptionDe = "Ergibt einen Zeilenumbruch als Zeichenkettenkonstante",
            ReturnDescription = "Line feed character.", ReturnDescriptionDe = "Zeilenumbruch als Zeichenkette.",
            IsMetaFunction = false)]
        string CrLf(IAppContext env);

        /// <summary>
        ///     Same as Java Join (like in StringBuilder.Join)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="enm">List of elements to enumerate, implements IEnumerable (e.g. IList)</param>
        /// <param name="delimiter">String between elements enumerated joined</param>
        /// <param name="joinTree">Expression returning elements to join for each element of your current list</param>
        /// <returns></returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "Join", Description = "Join function",
            DescriptionDe = "Führt den Ausdruck für jedes Elemente einer Liste aus und fügt die vom Ausdruck zurückgegebenen Zeichenketten durch das Trennzeichen getrennt aneinander",
            ReturnDescription = "Joined string", ReturnDescriptionDe = "Zusammengesetzte Zeichenkette")]
        string Join(IAppContext env,
            [ArgInfo("enumerable", "List of elements to enumerate", "Liste mit Elementen über die iteriert wird")] IEnumerable enm,
            [ArgInfo("delimiter", "Delimiter between the sub strings", "Trennzeichen")] string delimiter,
            [ArgInfo("joinExpression", "Expression returning the single elements for the join for each element of the list", "Ausdruck, der für jedes Element ausgeführt wird und eine Zeichenkette ergibt")]
            [LambdaArgumentDefinition("StringAPI_JoinPlaceHolder")] object joinTree);

        /// <summary>
        ///     Same as Java Join (like in StringBuilder.Join)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="enm">List of elements to enumerate, implements IEnumerable (e.g. IList)</param>
        /// <param name="delimiter">String between elements enumerated joined</param>
        /// <param name="joinTree">Expression returning elements to join for each element of your current list</param>
        /// <returns></returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "JoinSql", Description = "'Join' function",
            DescriptionDe = "Iteriert über die Elemente einer Liste und fügt die vom Ausdruck zurückgegebenen Zeichenketten SQL-sicher durch das Trennzeichen getrennt aneinander",
            ReturnDescription = "Joined string", ReturnDescriptionDe = "Zusammengesetzte Zeichenkette")]
        SqlString JoinSql(IAppContext env,
            [ArgInfo("enumerable", "List of elements to enumerate", "Liste mit Elementen über die iteriert wird")] IEnumerable enm,
            [ArgInfo("delimiter", "Delimiter between the sub strings", "Trennzeichen")] string delimiter, 
            [LambdaArgumentDefinition("StringAPI_JoinPlaceHolder"), ArgInfo("joinExpression", "Expression returning the single elements for the join for each element of the list", "Ausdruck, der für jedes Element ausgeführt wird und eine Zeichenkette ergibt")] object joinTree);

        /// <summary>
        /// This is not a standalone callable brick: it has no Scope, uses an Output control and is
        /// hidden from the tree. Join and JoinSql refer to it as "StringAPI_JoinPlaceHolder" in
        /// their LambdaArgumentDefinition, so renaming the method changes that reference.
        /// FunctionLambdaPlaceHolder supplies its init behaviour as the current element inside a
        /// join expression.
        /// </summary>
        [BrickDefinition(Control = BrickUiControl.Output, Categories = new[] {"Coding.Strings"}, IsVisibleInCategoryTree = false, Side = WebExecutionSide.Client)]
        [ApiFunction(DisplayName = "JoinPlaceHolder", Description = "'Join current placeholder", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object JoinPlaceHolder(IAppContext env);

        /// <summary>
        ///     Same as Java Split
        /// </summary>
        /// <param name="env"></param>
        /// <param name="originalString">String to split</param>
        /// <param name="delimiter">One or more delimiter characters</param>
        /// <param name="treatAsString">When true, the delimiter is treated as a complete string, not as a list of delimiters</param>
        /// <returns></returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Both)]
        [ApiFunction(DisplayName = "Split", Description = "Split function",
            DescriptionDe = "Trennt eine Zeichenkette an einem oder mehreren Trennzeichen",
            ReturnDescription = "List of split strings", ReturnDescriptionDe = "Liste mit den getrennten Teil-Zeichenketten")]
        IList<string> Split(IAppContext env,
            [ArgInfo("String", "String to split", "Zeichenkette, die aufgeteilt werden soll")] string originalString,
            [ArgInfo("delimiter", "Delimiters", "Ein oder mehrere Trennzeichen")] string delimiter,
            [ArgInfo("treatDelimiterAsString", "The delimiter is a string not a single character", "Der Trenner wird als Zeichenkette behandelt statt als Liste von Trennzeichen", IsOptional = true)] bool treatAsString);

        /// <summary>
        /// Converts an int value into a string that can be sorted alphabetically to sort positive and negative numbers according to their value.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="number"></param>
        [ApiFunction(DisplayName = "IntToSortString", Description = "Returns a sort string",
            DescriptionDe = "Ergibt eine kodierte Zeichenkette zur angegebenen Zahl, die in der dem Zahlenwert entsprechenden Reihenfolge sortiert wird.",
            ReturnDescription = "sort string", ReturnDescriptionDe = "Sortierzeichenkette.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string IntToSortString(IAppContext env,
            [ArgInfo("int", "Zahl", "Zahl")] int number);

        /// <summary>
        ///     Removes all leading and trailing occurrences of a set of characters specified in an array
        ///     from the current System.String object.
        /// </summary>
        /// <param name="str">The input string</param>
        /// <param name="trimChars">A string containing unicode characters to remove or a null reference.</param>
        /// <returns>A string that remains after all occurrences of the characters in the trimChars parameter are removed.</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "Trim", Description = "Returns a new string in which all leading and trailing occurrences of a set of specified characters from the current String object are removed.",
            DescriptionDe = "Gibt eine neue Zeichenfolge zurück, in der alle führenden und nachgestellten Vorkommen eines Satzes von angegebenen Zeichen aus dem aktuellen String-Objekt entfernt wurden.",
            ReturnDescription = "The string that remains after all occurrences of the characters in the trimChars parameter are removed",
            ReturnDescriptionDe = "Die resultierende Zeichenfolge nach dem Entfernen aller ungewünschten Zeichen")]
        string Trim(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("string", "An array of Unicode characters to remove or a null reference. Only the first character of the string value is considered.", "Ein Array an Zeichen die zu entfernen sind oder null. Nur der erste Buchstabe des Strings wird berücksichtigt.",
                IsOptional = true)] params string[] trimChars);

        /// <summary>
        ///     Removes all leading occurrences of a set of characters specified in an array from the current System.String object.
        /// </summary>
        /// <param name="str">The input string</param>
        /// <param name="trimChars">A string containing unicode characters to remove or a null reference.</param>
        /// <returns>A string that remains after all occurrences of the characters in the trimChars parameter are removed.</returns>
        [ApiFunction(DisplayName = "TrimStart", Description = "Removes all leading occurrences of a set of characters specified in an array from the current String object.",
            DescriptionDe = "Entfernt alle führenden Vorkommen der Zeichen im angegebenen Array aus dem aktuellen String-Objekt.",
            ReturnDescription = "The string that remains after all occurrences of the characters in the trimChars parameter are removed",
            ReturnDescriptionDe = "Die resultierende Zeichenfolge nach dem Entfernen aller ungewünschten Zeichen")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string TrimStart(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("string", "An array of Unicode characters to remove or a null reference. Only the first character of the string value is considered.", "Ein Array an Zeichen die zu entfernen sind oder null. Nur der erste Buchstabe des Strings wird berücksichtigt.",
                IsOptional = true)] params string[] trimChars);

        /// <summary>
        ///     Removes all trailing occurrences of a set of characters specified in an array from the current System.String object.
        /// </summary>
        /// <param name="str">The input string</param>
        /// <param name="trimChars">A string containing unicode characters to remove or a null reference.</param>
        /// <returns>A string that remains after all occurrences of the characters in the trimChars parameter are removed.</returns>
        [ApiFunction(DisplayName = "TrimEnd", Description = "Removes all trailing occurrences of a set of characters specified in an array from the current String object.",
            DescriptionDe = "Entfernt alle nachgestellten Vorkommen der Zeichen im angegebenen Array aus dem aktuellen String-Objekt.",
            ReturnDescription = "The string that remains after all occurrences of the characters in the trimChars parameter are removed",
            ReturnDescriptionDe = "Die resultierende Zeichenfolge nach dem Entfernen aller ungewünschten Zeichen")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server)]
        string TrimEnd(IAppContext env,
            [ArgInfo("str", "String", "Zeichenkette")] string str,
            [ArgInfo("string", "An array of Unicode characters to remove or a null reference. Only the first character of the string value is considered.", "Ein Array an Zeichen die zu entfernen sind oder null. Nur der erste Buchstabe des Strings wird berücksichtigt.",
                IsOptional = true)] params string[] trimChars);

        /// <summary>
        /// The parameter has no ArgInfo, so the designer shows no argument help for it, and the
        /// function is hidden from the category tree.
        /// </summary>
        [ApiFunction(DisplayName = "IsStringList", Description = "checks if the given object is of type IList<string>", ReturnDescriptionDe = "Prüft ob o IList<string> ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        bool IsStringList(IAppContext env, object o);

        /// <summary>
        /// Neither string parameter has an ArgInfo, so callers see no argument names or help. The
        /// German text is set only as ReturnDescriptionDe.
        /// </summary>
        [ApiFunction(DisplayName = "StartsWith", Description = "checks if the given string starts with 'startsWith'", ReturnDescriptionDe = "Prüft ob der Inputstring mit 'startsWith' beginnt.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        bool StartsWith(IAppContext env, string input, string startsWith);

        /// <summary>
        /// Like StartsWith, this function has no ArgInfo on its parameters and is hidden from the
        /// category tree.
        /// </summary>
        [ApiFunction(DisplayName = "EndsWith", Description = "checks if the given string starts with 'endsWith'", ReturnDescriptionDe = "Prüft ob der Inputstring mit 'endsWith' beginnt.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.Strings"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        bool EndsWith(IAppContext env, string input, string endsWith);

        #endregion

        #endregion

        #region DateTime

        /// <summary>
        ///     Returns a date value from the given parts
        /// </summary>
        /// <param name="env"></param>
        /// <param name="day"></param>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <param name="hours"></param>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        [ApiFunction(DisplayName = "DateTime", Description = "Returns a DateTime value by the given values",
            DescriptionDe = "", ReturnDescription = "DateTime", ReturnDescriptionDe = "")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        DateTime CreateDateTime(IAppContext env, int day, int month, int year, int hours, int minutes, int seconds);


        /// <summary>
        ///     Returns a date value from an object using the optional dateformat based on cultureinfo
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">Zeichenkette im angegebenen Datumsformat</param>
        /// <param name="dateformat">Datumsformat (yyyy.MM.dd)</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, IsVisibleInCategoryTree = false, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "StringToDateOld", Description = "Returns a date from a given string and an optional dateformat",
            DescriptionDe = "Wandelt eine Zeichenkette im angegebenen Datumsformat in ein Datum um",
            ReturnDescription = "Date", ReturnDescriptionDe = "Datum")]
        DateTime StringToDateTime(IAppContext env,
            [ArgInfo("value", "Value", "Zeichenkette im angegebenen Datumsformat")] object value,
            [ArgInfo("dateformat", "Dateformat (yyyy.MM.dd)", "Datumsformat", IsOptional = true)] string dateformat);

        /// <summary>
        ///     Returns a datetime from string.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">DateTime</param>
        /// <param name="dateformat">Dateformat (YMDHNS)</param>
        // Begrenzung: Wenn Zeitzone anders als vom LH-Server eingestellt, werden alle Angaben in der Zeitzone des LH-Servers gewandelt.
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "StringToDateTime", Description = "Returns a datetime from a given string and an optional dateformat",
            DescriptionDe = "Wandelt eine Zeichenkette im angegebenen Datumsformat in ein Datum um",
            ReturnDescription = "Date", ReturnDescriptionDe = "Datum")]
        DateTime StringToDateTimeNew(IAppContext env,
            [ArgInfo("value", "Value", "Zeichenkette im angegebenen Datumsformat")] string value,
            [ArgInfo("dateformat", "Dateformat (yyyy.MM.dd)", "Datumsformat", IsOptional = true)] string dateformat);

        /// <summary>
        ///     Returns a string of a date value with an optional dateformat based on invariant or specific cultureinfo
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">datetime</param>
        /// <param name="dateformat">Dateformat (YMDHNS)</param>
        /// <param name="culturename">
        ///     culture name in the format languagecode2-country/regioncode2 or invariant (de-De, en-US, invariant,...).
        ///     If empty, the culture name from the security token is used.
        /// </param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DateTimeToString", Description = "Returns a string from a given date and an optional dateformat",
            DescriptionDe = "Wandelt ein Datum in eine Zeichenkette mit optinalem Datumsformat um",
            ReturnDescription = "Date as string", ReturnDescriptionDe = "Datum als string")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        string DateTimeToString(IAppContext env,
            [ArgInfo("value", "Value", "Datum")] DateTime value,
            [ArgInfo("dateformat", "Dateformat (yyyy.MM.dd)", "Datumsformat", IsOptional = true)] string dateformat,
            [ArgInfo("culturename", "culture name in the format languagecode2-country/regioncode2 or invariant (de-De, en-US, invariant,...). If empty, culture name from securitytoken is used.", "Kulturnamen im Format languagecode2-country/regioncode2 oder invariant (de-De, en-US, invariant,...). Falls leer, wird Kulturname vom Securitytoken verwendet.",
                IsOptional = true)] string culturename);

        /// <summary>
        ///     Returns a time value from a given string
        /// </summary>
        /// <param name="env"></param>
        /// <param name="value">string</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "StringToTime", Description = "Returns a time from a given string",
            DescriptionDe = "Wandelt eine Zeichenkette im Format'h:m' in eine Uhrzeit um.",
            ReturnDescription = "Time", ReturnDescriptionDe = "Zeit")]
        Intervall StringToTime(IAppContext env,
            [ArgInfo("value", "Value", "Zeichenkette in Zeitformat 'h:m'")] string value);

        #region Date Functions

        /// <summary>
        ///     Checks if two nullable date values are equal
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First date</param>
        /// <param name="date2">Second date</param>
        [ApiFunction(DisplayName = "DateEqual", Description = "Returns true if the two given date values are equal",
            DescriptionDe = "Prüft, ob zwei Datumsangaben gleich sind",
            ReturnDescription = "True if dates are equal", ReturnDescriptionDe = "True, wenn die beiden Datumsangaben gleich sind")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_equals", Side = WebExecutionSide.Server)]
        bool DateEqual(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Checks if the first nullable date value is greater than the second
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First date</param>
        /// <param name="date2">Second date</param>
        [ApiFunction(DisplayName = "DateGreater", Description = "Returns true if the first given date value is greater than the second one",
            DescriptionDe = "Prüft, ob das erste Datum größer als das zweite Datum ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum größer ist.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greater", Side = WebExecutionSide.Server)]
        bool DateGreater(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Checks if the first nullable date value is greater than or equal to the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First date</param>
        /// <param name="date2">Second date</param>
        [ApiFunction(DisplayName = "DateGreaterEqual", Description = "Returns true if the first given date value is greater than or equal to the second one",
            DescriptionDe = "Prüft, ob das erste Datum größer als das zweite Datum oder gleich ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum größer oder gleich ist.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greaterequal", Side = WebExecutionSide.Server)]
        bool DateGreaterEqual(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Checks if the first nullable date value is less than the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First date</param>
        /// <param name="date2">Second date</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesser", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateLess", Description = "Returns true if the first given date value is less than the second one",
            DescriptionDe = "Prüft, ob das erste Datum kleiner als das zweite Datum ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum kleiner ist.")]
        bool DateLesser(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Checks if the first nullable date value is less than or equal to the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First date</param>
        /// <param name="date2">Second date</param>
        [ApiFunction(DisplayName = "DateLessEqual", Description = "Returns true if the first given date value is less than or equal to the second one",
            DescriptionDe = "Prüft, ob das erste Datum kleiner als das zweite Datum oder gleich ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum kleiner oder gleich ist.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesserequal", Side = WebExecutionSide.Server)]
        bool DateLesserEqual(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Returns the difference in days between two nullable dates
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">First datetime parameter</param>
        /// <param name="date2">Second datetime parameter</param>
        [ApiFunction(DisplayName = "DateDiff", Description = "Returns the difference in days of two given date values",
            DescriptionDe = "Berechnet die Differenz in Tagen zwischen zwei Datumsangaben",
            ReturnDescription = "Number of days between dates", ReturnDescriptionDe = "Anzahl der Tage zwischen den Daten")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_minus", Side = WebExecutionSide.Server)]
        int DateDiff(IAppContext env,
            [ArgInfo("date1", "First date", "Erstes Datum")] DateTime? date1,
            [ArgInfo("date2", "Second date", "Zweites Datum")] DateTime? date2);

        /// <summary>
        ///     Combines date from one datetime and intervall of the other into new datetime object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date1">Date part</param>
        /// <param name="time1">Time part</param>
        [ApiFunction(DisplayName = "DateTimeCombine", Description = "Returns a combined DateTime object, datepart from 1st argument timepart from 2nd argument",
            DescriptionDe = "Erstellt eine kombinierte Datums/Zeit-Angabe aus einer Datumsangabe und einer Zeitangabe.",
            ReturnDescription = "Combined DateTime object", ReturnDescriptionDe = "Kombiniertes DateTime-Objekt")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_plus", Side = WebExecutionSide.Server)]
        DateTime DateTimeCombine(IAppContext env,
            [ArgInfo("date", "Datepart", "Datumsangabe", IsOptional = true)] DateTime? date1,
            [ArgInfo("time", "Timepart", "Zeitangabe", IsOptional = true)] Intervall? time1);

        /// <summary>
        ///     Returns the difference in minutes between two DateTimes
        /// </summary>
        /// <param name="env"></param>
        /// <param name="dateTime1">First datetime parameter</param>
        /// <param name="dateTime2">Second datetime parameter</param>
        [ApiFunction(DisplayName = "DateTimeDiff", Description = "Returns the difference in minutes of two given DateTime values",
            DescriptionDe = "Berechnet die Differenz in Minuten zwischen zwei Datumsangaben",
            ReturnDescription = "Number of minutes between dates", ReturnDescriptionDe = "Anzahl der Minuten zwischen den Daten")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_minus", Side = WebExecutionSide.Server)]
        double DateTimeDiff(IAppContext env,
            [ArgInfo("datetime1", "First DateTime value", "Erstes Datum")] DateTime? dateTime1,
            [ArgInfo("datetime2", "Second DateTime value", "Zweites Datum")] DateTime? dateTime2);

        /// <summary>
        ///     Adds a given number of parts to a nullable date
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">Datetime parameter</param>
        /// <param name="part">Part to add: d(ay), w(eek), m(onth), y(ear)</param>
        /// <param name="count">Numbeg to add</param>
        [ApiFunction(DisplayName = "DateAdd", Description = "Returns a date value by adding or subtracting days, weeks, months or years to or from a given date value",
            DescriptionDe = "Addiert zu einem Datum eine angegeben Anzahl an Einheiten(Tagen, Wochen, Monate oder Jahre) hinzu.",
            ReturnDescription = "Calculated date", ReturnDescriptionDe = "Neu berechnetes Datum")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_plus", Side = WebExecutionSide.Server)]
        DateTime DateAdd(IAppContext env,
            [ArgInfo("date", "Date to add to", "Datum zu dem addiert werden soll", IsOptional = true)] DateTime? date,
            [ArgInfo("part", "'d' for days, 'w' for weeks, 'm' for months, 'y' for years", "Einheit: 'd' für Tage; 'w' für Wochen; 'm' für Monate oder 'y' für Jahre")] string part,
            [ArgInfo("count", "number of part", "Anzahl der zu addierenden Einheiten")] int count);

        /// <summary>
        ///     Adds a given number of parts to a nullable datetime using UTC, the argument dateTime has to be UTC-based
        ///     to preserve correct time in regard to DST.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">DateTime parameter, if null use current time</param>
        /// <param name="part">part to add: n(minute) h(our), d(ay), w(eek), m(onth), y(year)</param>
        /// <param name="count">Number of parts to add, may be negative</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_plus", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateTimeAdd", Description = "Returns datetime value by adding or subtracting minutes, hours, days, weeks, months or years to or from a given date value",
            DescriptionDe = "Addiert zu einem Datum eine angegeben Anzahl an Einheiten (Minuten, Stunden, Tage, Wochen, Monate oder Jahre) hinzu.",
            ReturnDescription = "DateTime.", ReturnDescriptionDe = @"Neu berechnete Zeitangabe.")]
        DateTime DateTimeAdd(IAppContext env,
            [ArgInfo("datetime", "DateTime to add to; default is now", "Datum, zu dem die angegebene Anzahl an Einheiten addiert werden soll. Wenn leer, wird aktuelles Datum und Uhrzeit verwendet", IsOptional = true)] DateTime? date,
            [ArgInfo("part", "'n' for minutes, 'h' for hours, 'd' for days, 'w' for weeks, 'm' for months, 'y' for years, 's' for seconds", "Einheit: 'n' für Minuten, 'h' für Stunden, 'd' für Tage; 'w' für Wochen; 'm' für Monate oder 'y' für Jahre, 's' für Sekunden")] string part,
            [ArgInfo("count", "number of parts, may be negative", "Anzahl der zu addierenden Einheiten, auch negativ.")] int count);

        /// <summary>
        ///     Returns the day part of a given nullable date
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">Datetime parameter to get the day number from</param>
        [ApiFunction(DisplayName = "Day", Description = "Returns the day value by a given date value",
            DescriptionDe = "Separiert den Tag des Datums", ReturnDescription = "Day of date", ReturnDescriptionDe = "Tag des Datums")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        int Day(IAppContext env,
            [ArgInfo("date", "Date to get day from", "Datum")] DateTime? date);

        /// <summary>
        ///     Returns the month part of a given nullable date
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">Datetime parameter to get the month number from</param>
        [ApiFunction(DisplayName = "Month", Description = "Returns the month value by a given date value",
            DescriptionDe = "Separiert den Monat des Datums", ReturnDescription = "Month of date", ReturnDescriptionDe = "Monat des Datums")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        int Month(IAppContext env,
            [ArgInfo("date", "Date to get month from", "Datum")] DateTime? date);

        /// <summary>
        ///     Returns the year part of a given nullable date
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">Datetime parameter to get the year number from</param>
        [ApiFunction(DisplayName = "Year", Description = "Returns the year value by a given date value",
            DescriptionDe = "Separiert das Jahr des Datums", ReturnDescription = "Year of date", ReturnDescriptionDe = "Jahr des Datums")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        int Year(IAppContext env,
            [ArgInfo("date", "Date to get year from", "Datum")] DateTime? date);

        /// <summary>
        ///     Returns only the date part of the given nullable datetime.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="datetime">Datetime parameter to get the date from</param>
        [ApiFunction(DisplayName = "Date", Description = "Returns the date value with time 00:00:00 by a given DateTime structure",
            DescriptionDe = "Gibt den Datumsteil mit Zeit 00:00:00 einer kombinierten Datums/Zeitangabe zurück.",
            ReturnDescription = "Date with time 00:00:00 of DateTime", ReturnDescriptionDe = "Datumsteil mit Zeit 00:00:00 der Datums/Zeitangabe")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        DateTime Date(IAppContext env,
            [ArgInfo("date", "Datetime to get date part from", "Kombinierte Datums/Zeitangabe")] DateTime? datetime);

        /// <summary>
        ///     Returns if the date is empty
        /// </summary>
        /// <param name="env"></param>
        /// <param name="date">Date</param>
        [ApiFunction(DisplayName = "IsEmpty", Description = "Returns true if the given date is empty",
            DescriptionDe = "Prüft, ob das Datum Leer ist.",
            ReturnDescription = "True, if date is empty", ReturnDescriptionDe = "True, wenn das Datum leer ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        bool IsDateEmpty(IAppContext env,
            [ArgInfo("date", "Date", "")] DateTime? date);

        /// <summary>
        ///     Checks if two nullable datetime values are equal
        /// </summary>
        /// <param name="env"></param>
        /// <param name="firstDate">First datetime</param>
        /// <param name="secondDate">Second datetime parameter</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_equals", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateTimeEquals", Description = "Returns true if the two given date values are equal",
            DescriptionDe = "Prüft, ob zwei Datumsangaben gleich sind",
            ReturnDescription = "True if dates are equal", ReturnDescriptionDe = "True, wenn die beiden Datumsangaben gleich sind")]
        bool DateTimeEquals(IAppContext env,
            [ArgInfo("firstDate", "First date", "Erstes Datum mit Uhrzeit", IsOptional = true)] DateTime? firstDate,
            [ArgInfo("secondDate", "Second date", "Zweites Datum mit Uhrzeit", IsOptional = true)] DateTime? secondDate);

        /// <summary>
        /// This overload takes two optional nullable date-times that include the time of day. The
        /// German argument text says "mit Uhrzeit", which sets it apart from DateGreater.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greater", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateTimeGreaterThan", Description = "Returns true if the first given date value is greater than the second one",
            DescriptionDe = "Prüft, ob das erste Datum größer als das zweite Datum ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum größer ist.")]
        bool DateTimeGreaterThan(IAppContext env,
            [ArgInfo("firstDate", "First date", "Erstes Datum mit Uhrzeit", IsOptional = true)] DateTime? firstDate,
            [ArgInfo("secondDate", "Second date", "Zweites Datum mit Uhrzeit", IsOptional = true)] DateTime? secondDate);

        /// <summary>
        /// This overload takes two optional nullable date-times that include the time of day. It is
        /// the greater-or-equal counterpart of DateTimeGreaterThan.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greaterequal", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateTimeGreaterThanOrEqual", Description = "Returns true if the first given date value is greater than or equal to the second one",
            DescriptionDe = "Prüft, ob das erste Datum größer als das zweite Datum oder gleich ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum größer oder gleich ist.")]
        bool DateTimeGreaterThanOrEqual(IAppContext env,
            [ArgInfo("firstDate", "First date", "Erstes Datum mit Uhrzeit", IsOptional = true)] DateTime? firstDate,
            [ArgInfo("secondDate", "Second date", "Zweites Datum mit Uhrzeit", IsOptional = true)] DateTime? secondDate);

        /// <summary>
        /// This overload takes two optional nullable date-times that include the time of day. It is
        /// the strict less-than counterpart of DateTimeGreaterThan.
        /// </summary>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesser", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "DateTimeLessThan", Description = "Returns true if the first given date value is less than the second one",
            DescriptionDe = "Prüft, ob das erste Datum kleiner als das zweite Datum ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum kleiner ist.")]
        bool DateTimeLessThan(IAppContext env,
            [ArgInfo("firstDate", "First date", "Erstes Datum mit Uhrzeit", IsOptional = true)] DateTime? firstDate,
            [ArgInfo("secondDate", "Second date", "Zweites Datum mit Uhrzeit", IsOptional = true)] DateTime? secondDate);

        /// <summary>
        /// This overload takes two optional nullable date-times that include the time of day. It is
        /// the less-or-equal counterpart of DateTimeLessThan.
        /// </summary>
        [ApiFunction(DisplayName = "DateTimeLessThanOrEqual", Description = "Returns true if the first given date value is less than or equal to the second one",
            DescriptionDe = "Prüft, ob das erste Datum kleiner als das zweite Datum oder gleich ist.",
            ReturnDescription = "True, if first date is later than second date", ReturnDescriptionDe = "True, wenn das erste Datum kleiner oder gleich ist.")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesserequal", Side = WebExecutionSide.Server)]
        bool DateTimeLessThanOrEqual(IAppContext env,
            [ArgInfo("firstDate", "First date", "Erstes Datum mit Uhrzeit", IsOptional = true)] DateTime? firstDate,
            [ArgInfo("secondDate", "Second date", "Zweites Datum mit Uhrzeit", IsOptional = true)] DateTime? secondDate);
        #endregion

        /// <summary>
        ///     Checks if two nullable time values are equal
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time</param>
        /// <param name="time2">Second time</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_equals", Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "TimeEqual", Description = "Returns true if the two given time values are equal",
            DescriptionDe = "Prüft, ob zwei Zeiten gleich sind.",
            ReturnDescription = "True, if two times are equal", ReturnDescriptionDe = "True, wenn die zwei Zeiten gleich sind.")]
        bool TimeEqual(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Checks if the first nullable time value is greater than the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time</param>
        /// <param name="time2">Second time</param>
        [ApiFunction(DisplayName = "TimeGreater", Description = "Returns true if the first given time value is greater than the second one",
            DescriptionDe = "Prüft, ob die erste zeit größer als die zweite Zeit ist.",
            ReturnDescription = "True, if first time is greater", ReturnDescriptionDe = "True, wenn die erste Zeit größer ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greater", Side = WebExecutionSide.Server)]
        bool TimeGreater(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Checks if the first nullable time value is greater than or equal to the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time</param>
        /// <param name="time2">Second time</param>
        [ApiFunction(DisplayName = "TimeGreaterEqual", Description = "Returns true if the first given time value is greater than or equal to the second one",
            DescriptionDe = "Prüft, ob die erste Zeit größer als die zweite Zeit oder gleich ist.",
            ReturnDescription = "True, if first time is greater or equal", ReturnDescriptionDe = "True, wenn die erste Zeit größer oder gleich ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_greaterequal", Side = WebExecutionSide.Server)]
        bool TimeGreaterEqual(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Checks if the first nullable time value is less than the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time</param>
        /// <param name="time2">Second time</param>
        [ApiFunction(DisplayName = "TimeLess", Description = "Returns true if the first given time value is less than the second one",
            DescriptionDe = "Prüft, ob die erste Zeit kleiner als die zweite Zeit ist.",
            ReturnDescription = "True, if first time is less", ReturnDescriptionDe = "True, wenn die erste Zeit kleiner ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesser", Side = WebExecutionSide.Server)]
        bool TimeLesser(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Checks if the first nullable time value is less than or equal to the second one
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time</param>
        /// <param name="time2">Second time</param>
        [ApiFunction(DisplayName = "TimeLessEqual", Description = "Returns true if the first given time value is less than or equal to the second one",
            DescriptionDe = "Prüft, ob die erste Zeit kleiner als die zweite Zeit oder gleich ist.",
            ReturnDescription = "True, if first time is less or equal", ReturnDescriptionDe = "True, wenn die erste Zeit kleiner oder gleich ist")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_lesserequal", Side = WebExecutionSide.Server)]
        bool TimeLesserEqual(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Returns the difference in minutes between two nullable times
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time1">First time parameter</param>
        /// <param name="time2">Second time parameter</param>
        [ApiFunction(DisplayName = "TimeDiff", Description = "Returns the difference in minutes of two given time values",
            DescriptionDe = "Berechnet die Differenz in Minuten zwischen zwei Zeiten.",
            ReturnDescription = "Number of minutes", ReturnDescriptionDe = "Anzahl der Minuten zwischen den beiden Zeiten")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_minus", Side = WebExecutionSide.Server)]
        double TimeDiff(IAppContext env,
            [ArgInfo("time1", "First time", "Erste Zeit")] Intervall? time1,
            [ArgInfo("time2", "Second time", "Zweite Zeit")] Intervall? time2);

        /// <summary>
        ///     Adds a given number of parts to a nullable time
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time">Time parameter</param>
        /// <param name="part">Part to add: m(inutes) or h(ours)</param>
        /// <param name="count">Numbeg to add</param>
        [ApiFunction(DisplayName = "TimeAdd", Description = "Returns a time value by adding minutes or hours to a given time value",
            DescriptionDe = "Addiert zu einer Uhrzeit eine angegeben Anzahl an Einheiten(Minuten oder Stunden) hinzu.",
            ReturnDescription = "Time value", ReturnDescriptionDe = "Neu berechnete Uhrzeit")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Icon = "math_plus", Side = WebExecutionSide.Server)]
        Intervall TimeAdd(IAppContext env,
            [ArgInfo("time", "Time to add to", "Uhrzeit zu der addiert werden soll")] Intervall? time,
            [ArgInfo("part", "'m' for minutes, 'h' for hours", "Einheit: 'h' für Stunden oder 'm' für Minuten")] string part,
            [ArgInfo("count", "number of part", "Anzahl der Einheiten, die addiert werden sollen")] int count);

        /// <summary>
        ///     Returns the minute part of a given nullable intervall
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time">Time parameter to get the minute number from</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "Minute", Description = "Returns the minute value by a given time value",
            DescriptionDe = "Separiert die Minuten einer Zeitangabe.",
            ReturnDescription = "Minutes of time", ReturnDescriptionDe = "Minuten der Zeitangabe")]
        int Minute(IAppContext env,
            [ArgInfo("time", "Time to get minute from", "Zeitangabe")] Intervall? time);

        /// <summary>
        ///     Returns the hour part of a given nullable intervall
        /// </summary>
        /// <param name="env"></param>
        /// <param name="time">Time parameter to get the hour number from</param>
        [ApiFunction(DisplayName = "Hour", Description = "Returns the hour value by a given time value",
            DescriptionDe = "Separiert die Stunden einer Zeitangabe.",
            ReturnDescription = "Hours of time", ReturnDescriptionDe = "Stunden der Zeitangabe")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        int Hour(IAppContext env,
            [ArgInfo("time", "Time to get hour from", "Zeitangabe")] Intervall? time);

        /// <summary>
        ///     Returns only the time part of the given datetime.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="datetime">Datetime parameter to get the time from</param>
        [ApiFunction(DisplayName = "TimeOfDate", Description = "Returns the time value by a given DateTime structure",
            DescriptionDe = "Separiert die Uhrzeit aus einer kombinierten Datums/Zeitangabe",
            ReturnDescription = "Time of day", ReturnDescriptionDe = "Uhrzeit der Datums/Zeitangabe")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server)]
        Intervall TimeOfDay(IAppContext env,
            [ArgInfo("datetime", "Datetime to get time of day from", "Kombinierte Datums/Zeitangabe")] DateTime datetime);

        /// <summary>
        ///     Returns only the hours part of the given intervall
        ///     WARNING time type required, does not work with 'none' intervall variables
        /// </summary>
        /// <param name="env"></param>
        /// <param name="datetime">Intervall to get the hours from</param>
        /// <returns>hours part</returns>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "GetTimeHoursOld", Description = "Deprecated. See 'Hour'. Returns the hours by a given Intervall structure",
            DescriptionDe = "Veraltet. Siehe 'Hour'. Separiert die Stunden einer Zeitangabe.",
            ReturnDescription = "Hours of time", ReturnDescriptionDe = "Stunden der Zeitangabe")]
        int GetTimeHours(IAppContext env,
            [ArgInfo("intervall", "Intervall to get the hours from", "Zeitangabe")] Intervall datetime);

        /// <summary>
        ///     Returns only the minutes part of the given intervall
        ///     WARNING time type required, does not work with 'none' intervall variables
        /// </summary>
        /// <param name="env"></param>
        /// <param name="datetime">Intervall to get the minutes from</param>
        /// <returns>minutes part</returns>
        [ApiFunction(DisplayName = "GetTimeMinutesOld", Description = "Deprecated. See 'Minute'. Returns the minutes by a given Intervall structure",
            DescriptionDe = "Veraltet. Siehe 'Minute'. Separiert die Minuten einer Zeitangabe.",
            ReturnDescription = "Minutes of time.", ReturnDescriptionDe = "Minuten der Zeitangabe")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.DateTime"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        int GetTimeMinutes(IAppContext env,
            [ArgInfo("intervall", "Intervall to get the minutes from", "Zeitangabe")] Intervall datetime);

        #endregion

        #region RuleException

        /// <summary>
        ///     Checks if the given rule exception is empty
        /// </summary>
        /// <param name="env"></param>
        /// <param name="ruleException">rule exception object</param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.RuleException"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "IsEmpty", Description = "Returns true if the given ruleException is empty",
            DescriptionDe = "Prüft, ob die RuleException leer ist.",
            ReturnDescription = "True, if the exception is empty", ReturnDescriptionDe = "True, wenn die RuleException leer ist")]
        bool IsRuleExceptionEmpty(IAppContext env,
            [ArgInfo("ruleException", "ruleException", "RuleException zum Prüfen")] RuleException ruleException);

        /// <summary>
        ///     Returns the error number of the given system error
        /// </summary>
        /// <param name="env"></param>
        /// <param name="sysError"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.RuleException"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "GetSysErrorNumber", Description = "",
            DescriptionDe = "Gibt die Fehlernummer zurueck. Systemfehler beginnen bei 10.000.",
            ReturnDescription = "", ReturnDescriptionDe = "")]
        int GetSysErrorNumber(IAppContext env,
            SysError sysError);

        /// <summary>
        ///     Creates a rule exception
        /// </summary>
        /// <param name="env"></param>
        /// <param name="messageId"></param>
        /// <param name="message"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.RuleException"}, Side = WebExecutionSide.Server, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "CreateRuleException", Description = "CreateRuleException")]
        RuleException CreateRuleException(IAppContext env,
            [ArgInfo("messageId", "messageId", "")] int messageId,
            [ArgInfo("message", "message", "")] string message);

        /// <summary>
        ///     Creates a rule exception
        /// </summary>
        /// <param name="env"></param>
        /// <param name="messageId"></param>
        /// <param name="message"></param>
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.RuleException"}, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "CreateRuleException", Description = "CreateRuleException",
            DescriptionDe = "Erstellt eine RuleException.",
            ReturnDescription = "RuleException", ReturnDescriptionDe = "Die erstellte RuleException")]
        SysError CreateRuleException2(IAppContext env,
            [ArgInfo("messageId", "messageId", "FehlerID aus Liste")] int messageId,
            [ArgInfo("message", "message", "Fehlerbeschreibung")] string message);

        /// <summary>
        ///     Creates a rule exception list
        /// </summary>
        /// <param name="env"></param>
        /// <param name="errors"></param>
        [ApiFunction(DisplayName = "CreateRuleExceptionList", Description = "CreateRuleException",
            DescriptionDe = "Erstellt eine RuleException Liste.",
            ReturnDescription = "RuleExceptionList", ReturnDescriptionDe = "Die erstellte RuleExceptionList")]
        [BrickDefinition(Scope = BrickScope.Method, Categories = new[] {"Coding.RuleException"}, Side = WebExecutionSide.Server)]
        IList<SysError> CreateRuleExceptionList(IAppContext env,
            [ArgInfo("syserror", "syserror", "RuleException zum Anhängen an die Liste", "StringAPI_CreateRuleException2")] params SysError[] errors);

        #endregion
    }
}
