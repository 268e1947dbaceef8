using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroNor.Context;
using CyroTix.Framework.TypeMapping;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
    public class JsonApi : IJsonApiScripting
    {
        /// <summary>
        /// The class keeps no state, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly IJsonApiScripting Instance = new JsonApi();

        #region Constants

        /// <summary>
        /// This is reported for a missing token reference and for a JSON null value.
        /// </summary>
        public const string JsonTypeNull = "null";

        /// <summary>
        /// This is returned only by the keyed and indexed type getters, when the key or index does
        /// not exist.
        /// </summary>
        public const string JsonTypeNone = "none";
        public const string JsonTypeObj = "object";
        public const string JsonTypeArr = "array";
        public const string JsonTypeBool = "bool";
        public const string JsonTypeNumber = "number";
        public const string JsonTypeString = "string";
        public const string JsonTypeDate = "date";

        #endregion

        #region Custom

        /// <summary>
        /// Get string of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>String value or "" if token does not hold a string</returns>
        public string GetStringValue(IAppContext env, JToken token)
        {
            return JTokenToString(token);
        }

        /// <summary>
        /// Object of type token as string.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>String representation of token or null</returns>
        public string JsonToString(IAppContext env, JToken token)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            return token?.ToString();
        }

        /// <summary>
        /// Get boolean of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Boolean value or false if token does not hold a boolean</returns>
        public bool GetBoolValue(IAppContext env, JToken token)
        {
            return JTokenToBool(token);
        }

        /// <summary>
        /// Get number of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Numerical value or zero if token does not hold a number</returns>
        public decimal GetNumberValue(IAppContext env, JToken token)
        {
            return JTokenToDecimal(token);
        }

        /// <summary>
        /// Get date of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Date value or minimum Date if token does not hold a date</returns>
        public DateTime GetDateValue(IAppContext env, JToken token)
        {
            return JTokenToDate(token);
        }

        /// <summary>
        /// Get time of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Time of day value or an Intervall of zero minutes</returns>
        public Intervall GetTimeValue(IAppContext env, JToken token)
        {
            return JTokenToTime(token);
        }

        /// <summary>
        /// Get object of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Json object value or null if token does not hold an object</returns>
        public JObject GetObj(IAppContext env, JToken token)
        {
            return JTokenToObj(token);
        }

        /// <summary>
        /// Get array of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>Json array value or null if token does not hold an array</returns>
        public JArray GetArr(IAppContext env, JToken token)
        {
            return JTokenToArr(token);
        }

        /// <summary>
        /// Get type of token.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="token">The Json token</param>
        /// <returns>One of the JsonType* constants or JsonTypeNone if type is unsupported</returns>
        public string GetJsonType(IAppContext env, JToken token)
        {
            return JTokenToType(token);
        }

        /// <summary>
        /// Cast arbitrary object to JsonToken if possible.
        /// </summary>
        /// <param name="o">The object</param>
        /// <returns>Object as Json token or null</returns>
        public JToken CastObjectToJsonToken(IAppContext env, object o)
        {
            return o as JToken;
        }

        /// <summary>
        /// Cast JsonToken to JsonObject if possible.
        /// </summary>
        /// <param name="o">The Json token</param>
        /// <returns>Token as Json object or null</returns>
        public JObject CastJsonTokenToJObject(IAppContext env, JToken o)
        {
            return o as JObject;
        }

        /// <summary>
        /// Create JSON object with members.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="members">The members</param>
        /// <returns>JSON object containing all supplied members</returns>
        public JObject MakeJsonObj(IAppContext env, params KeyValuePair<string, object>[] members)
        {
            return AddToJsonObj(env, null, members);
        }

        /// <summary>
        /// Add members to existing JsonObject.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The target object</param>
        /// <param name="members">The members</param>
        /// <returns>Json object containing all supplied members</returns>
        public JObject AddToJsonObj(IAppContext env, JObject obj, params KeyValuePair<string, object>[] members)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            JObject jsonObj = obj ?? new JObject();

            // With no members, the target is returned unchanged, or a new empty object is returned
            // when the target is null.
            if (members == null || members.Length == 0)
            {
                return jsonObj;
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (KeyValuePair<string, object> member in members)
            {
                JToken token = CheckJsonCompatible(member.Value);

                // The indexer overwrites an existing key, so for duplicate keys the last member
                // wins.
                jsonObj[member.Key] = token;
            }

            return jsonObj;
        }
        
        /// <summary>
        /// Check if key is present in Json object
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The target object</param>
        /// <param name="key">The key String</param>
        /// <returns>True if object is not null and key is present, false otherwise</returns>
        public bool HasJsonObjKey(IAppContext env, JObject obj, string key)
        {
            // A null object gives false instead of throwing.
            return obj?.TryGetValue(key, out JToken _) ?? false;
        }

        /// <summary>
        /// Get string from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>String or "" if not valid</returns>
        public string GetStringValueAtKey(IAppContext env, JObject obj, string key)
        {
            // Null, empty objects and missing keys all give the default. HasValues lets an empty
            // object skip the lookup.
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                return "";
            }

            return JTokenToString(token);
        }

        /// <summary>
        /// Get bool from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Bool or false if not valid</returns>
        public bool GetBoolValueAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                return false;
            }

            return JTokenToBool(token);
        }

        /// <summary>
        /// Get number from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Numerical value or 0 if not valid</returns>
        public decimal GetNumberValueAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                return 0;
            }

            return JTokenToDecimal(token);
        }

        /// <summary>
        /// Get date from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Date value or a date of DateTime.MinValue if not valid</returns>
        public DateTime GetDateValueAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                // The default is the date part of the smallest DateTime, the same value
                // JTokenToDate returns for anything it cannot read.
                return DateTime.MinValue.Date;
            }

            return JTokenToDate(token);
        }

        /// <summary>
        /// Get time of day from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Time value or a minute value of 0 if not valid</returns>
        public Intervall GetTimeValueAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                // The default Intervall stands for zero minutes, matching JTokenToTime for
                // non-number tokens.
                return default;
            }

            return JTokenToTime(token);
        }

        /// <summary>
        /// Get object from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Json object or null if not valid</returns>
        public JObject GetObjAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                return null;
            }

            return JTokenToObj(token);
        }

        /// <summary>
        /// Get array from Json object by key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>Json array or null if not valid</returns>
        public JArray GetArrAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                return null;
            }

            return JTokenToArr(token);
        }

        /// <summary>
        /// Get type of token within JsonObject at key.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <param name="key">The key string</param>
        /// <returns>One of the JsonType* constants or JsonTypeNone if type is unsupported</returns>
        public string GetJsonTypeAtKey(IAppContext env, JObject obj, string key)
        {
            if (obj == null || !obj.HasValues || !obj.TryGetValue(key, out JToken token))
            {
                // "none" means that nothing was found. A key that holds JSON null gives "null"
                // instead, which tells the two cases apart.
                return JsonTypeNone;
            }

            return JTokenToType(token);
        }

        /// <summary>
        /// Get Json object content as .NET list.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="obj">The Json object</param>
        /// <returns>Iterable list</returns>
        // ReSharper disable once IdentifierTypo
        public IList<KeyValuePair<string, JToken>> GetListFromJsonObject(IAppContext env, JObject obj)
        {
            // ReSharper disable once UseDeconstruction
            return ((IEnumerable<KeyValuePair<string, JToken>>)obj).Select(l => new KeyValuePair<string, JToken>(l.Key, l.Value)).ToList();
        }

        /// <summary>
        /// Get key of KeyValuePair.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="value">The key value pair</param>
        /// <returns>The key</returns>
        public string GetKeyValuePairKey(IAppContext env, KeyValuePair<string, JToken> value)
        {
            return value.Key;
        }

        /// <summary>
        /// Get value of KeyValuePair.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="value">The key value pair</param>
        /// <returns>The value</returns>
        public JToken GetKeyValuePairValue(IAppContext env, KeyValuePair<string, JToken> value)
        {
            return value.Value;
        }

        /// <summary>
        /// Create Json object from string.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="jsonString">Json string</param>
        /// <returns>Json object</returns>
        public JObject CreateJsonObjFromString(IAppContext env, string jsonString)
        {
            // Text that is not valid JSON, or whose root is not an object, makes JObject.Parse
            // throw.
            return JObject.Parse(jsonString);
        }

        /// <summary>
        /// Create string from Json object.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="jsonObj">The Json object</param>
        /// <returns>String representation of the Json object</returns>
        public string CreateStringFromJsonObj(IAppContext env, JObject jsonObj)
        {
            // The output is written without indentation, and a null object gives the empty object
            // text "{}".
            return jsonObj != null ? jsonObj.ToString(Formatting.None) : "{}";
        }

        /// <summary>
        /// Cast arbitrary object to JsonObject if possible.
        /// </summary>
        /// <param name="o">The object</param>
        /// <returns>Object as Json object or null</returns>
        public JObject CastObjectToJsonObject(IAppContext env, object o)
        {
            return o as JObject;
        }

        /// <summary>
        /// Create JSON array with members.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="members">The members</param>
        /// <returns>JSON array containing all supplied members</returns>
        public JArray MakeJsonArr(IAppContext env, params object[] members)
        {
            return AddToJsonArr(env, null, members);
        }

        /// <summary>
        /// Add members to existing JSON array.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The target array</param>
        /// <param name="members">The members</param>
        /// <returns>JSON array containing all supplied members</returns>
        public JArray AddToJsonArr(IAppContext env, JArray arr, params object[] members)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            // ReSharper disable once RedundantSuppressNullableWarningExpression
            JArray jsonArr = arr ?? new JArray();

            if (members == null || members.Length == 0)
            {
                return jsonArr;
            }

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (object member in members)
            {
                JToken token = CheckJsonCompatible(member);
                // Each member is converted before it is added, so the order of the array matches
                // the order of the arguments.
                jsonArr.Add(token);
            }

            return jsonArr;
        }

        /// <summary>
        /// Get length of Json array.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <returns>Number of members or 0</returns>
        public int GetJsonArrLength(IAppContext env, JArray arr)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            return arr?.Count ?? 0;
        }

        /// <summary>
        /// Get string from Json array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>String or "" if not valid</returns>
        public string GetStringValueAtIndex(IAppContext env, JArray arr, int index)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (arr == null || arr.Count <= index || index < 0)
            {
                return "";
            }

            return JTokenToString(arr[index]);
        }

        /// <summary>
        /// Get bool from Json array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Bool or false if not valid</returns>
        public bool GetBoolValueAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return false;
            }

            return JTokenToBool(arr[index]);
        }

        /// <summary>
        /// Get number from Json array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Numerical value or 0 if not valid</returns>
        public decimal GetNumberValueAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return 0;
            }

            return JTokenToDecimal(arr[index]);
        }

        /// <summary>
        /// Get date from Json array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Date value or DateTime.MinValue if not valid</returns>
        public DateTime GetDateValueAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return DateTime.MinValue.Date;
            }

            return JTokenToDate(arr[index]);
        }

        /// <summary>
        /// Get time of day from Json array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Time value or a minute value of 0 if not valid</returns>
        public Intervall GetTimeValueAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return default;
            }

            return JTokenToTime(arr[index]);
        }

        /// <summary>
        /// Get Json object from array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Json object or null if not valid</returns>
        public JObject GetObjAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return null;
            }

            return JTokenToObj(arr[index]);
        }

        /// <summary>
        /// Get Json array from array by index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <param name="index">The index</param>
        /// <returns>Json array or null if not valid</returns>
        public JArray GetArrAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return null;
            }

            return JTokenToArr(arr[index]);
        }

        /// <summary>
        /// Get type of token within JsonArray at index.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json object</param>
        /// <param name="index">The index</param>
        /// <returns>One of the JsonType* constants or JsonTypeNone if type is unsupported</returns>
        public string GetJsonTypeAtIndex(IAppContext env, JArray arr, int index)
        {
            if (arr == null || arr.Count <= index || index < 0)
            {
                return JsonTypeNone;
            }

            return JTokenToType(arr[index]);
        }

        /// <summary>
        /// Get Json array as .NET list.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="arr">The Json array</param>
        /// <returns>Iterable list</returns>
        // ReSharper disable once IdentifierTypo
        public IList<JToken> GetListFromJsonArray(IAppContext env, JArray arr)
        {
            // A null array throws ArgumentNullException from ToList. The list is a copy of the
            // member references taken at this point.
            return arr.ToList();
        }

        /// <summary>
        /// Cast object to JsonArray.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="o">The object</param>
        /// <returns>The object as JsonArray or null</returns>
        public JArray CastObjectToJsonArray(IAppContext env, object o)
        {
            return o as JArray;
        }

        #endregion

        #region Serializer

        /// <summary>
        /// Serialize an object to Json.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="toSerialize">The object to serialize</param>
        /// <returns>The Json object or null</returns>
        public JObject SerializeToJson(IAppContext env, object toSerialize)
        {
            JObject target = new JObject
            {
                ["version"] = JToken.FromObject("1.0")
            };

            if (toSerialize != null)
            {
                if (!SupportedJsonType(toSerialize.GetType()))
                {
                    // An unsupported type returns null instead of throwing, so callers must check
                    // the result.
                    return null;
                }

                string typeString = toSerialize.GetType().ToString();

                // The type name is stored after passing through TypeMapperAdapter.Filter.
                // DeserializeFromJson resolves it through ReflectionCache.GetType, so the two must
                // agree on the name, or deserializing returns null.
                target["type"] = TypeMapperAdapter.Filter(typeString);
            }
            else
            {
                // For a null input the object holds only the version. DeserializeFromJson then
                // finds no "type" and returns null, so null round-trips to null.
                return target;
            }

            // The value is written only after the type check, so "value" always comes from one of
            // the types accepted by SupportedJsonType.
            SerializeType(target, toSerialize);

            return target;
        }

        /// <summary>
        /// Deserialize an object from Json.
        /// </summary>
        /// <param name="env">The API environment</param>
        /// <param name="fromJson">The Json object</param>
        /// <returns>The new object or null</returns>
        public object DeserializeFromJson(IAppContext env, JObject fromJson)
        {
            // A missing version is treated as "0.0" and rejected. Only objects written with
            // version "1.0" are read back.
            string version = fromJson["version"]?.ToString() ?? "0.0";

            if (version != "1.0")
            {
                return null;
            }

            string type = fromJson["type"]?.ToString();

            if (type == null)
            {
                return null;
            }

            // The type name is resolved by name, so an unknown or unmapped name gives null instead
            // of an exception.
            Type targetType = ReflectionCache.GetType(type);

            if (targetType == null)
            {
                return null;
            }

            return DeserializeFrom(fromJson["value"], targetType);
        }

        #endregion

        #region Helpers

        #region Get/From JToken/objects

        private static string JTokenToString(JToken token)
        {
            // The type is checked before Value is called, so a token of another kind gives ""
            // instead of a conversion attempt. A number is not turned into text.
            return JTokenToType(token) != JsonTypeString ? "" : token.Value<string>();
        }

        private static bool JTokenToBool(JToken token)
        {
            // A boolean value is returned only when the token is a real JSON boolean. The strings
            // "true" or "1" give false.
            return JTokenToType(token) == JsonTypeBool && token.Value<bool>();
        }

        private static decimal JTokenToDecimal(JToken token)
        {
            // Only Integer and Float tokens are read as numbers. A numeric string such as "12"
            // gives 0.
            return JTokenToType(token) != JsonTypeNumber ? 0 : token.Value<decimal>();
        }

        private static DateTime JTokenToDate(JToken token)
        {
            string type = JTokenToType(token);

            switch (type)
            {
                case JsonTypeString:
                    // The formats are tried from the shortest to the longest, and the first match
                    // wins. A null format provider means the current culture is used.
                    // AllowInnerWhite allows extra spaces between the date and time parts. Strings
                    // in any other layout give DateTime.MinValue.Date.
                    if (DateTime.TryParseExact(token.Value<string>(), "yyyy.MM.dd", null, DateTimeStyles.AllowInnerWhite, out DateTime result) ||
                        DateTime.TryParseExact(token.Value<string>(), "yyyy.MM.dd HH:mm", null, DateTimeStyles.AllowInnerWhite, out result) ||
                        DateTime.TryParseExact(token.Value<string>(), "yyyy.MM.dd HH:mm:ss", null, DateTimeStyles.AllowInnerWhite, out result))
                    {
                        return result;
                    }
                    return DateTime.MinValue.Date;
                case JsonTypeDate:
                    // A token has the Date type when the JSON reader has already recognised a date
                    // string while parsing. Such a token is returned as is, including its time of
                    // day.
                    return token.Value<DateTime>();

                default:
                    return DateTime.MinValue.Date;
            }
        }

        private static Intervall JTokenToTime(JToken token)
        {
            // The minutes are capped at 1439 so the result stays within one day. For example, 1500
            // becomes 1439, while 90 stays 90. Only the upper end is limited. Values that are not
            // numbers give a default Intervall rather than an error.
            return JTokenToType(token) != JsonTypeNumber ? default(Intervall) : new Intervall(Math.Min(token.Value<double>(), 1439));
        }

        private static JObject JTokenToObj(JToken token)
        {
            return token as JObject;
        }

        private static JArray JTokenToArr(JToken token)
        {
            return token as JArray;
        }

        private static string JTokenToType(JToken token)
        {
            if (token == null)
            {
                return JsonTypeNull;
            }

            switch (token.Type)
            {
                case JTokenType.Null:
                    return JsonTypeNull;
                case JTokenType.Object:
                    return JsonTypeObj;
                case JTokenType.Array:
                    return JsonTypeArr;
                case JTokenType.Boolean:
                    return JsonTypeBool;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return JsonTypeNumber;
                case JTokenType.String:
                    return JsonTypeString;
                case JTokenType.Date:
                    return JsonTypeDate;
                default:
                    // Token types outside the listed cases throw here, for example Undefined, Raw
                    // or Guid tokens. None of the getters catch this, so it reaches the caller
                    // instead of falling back to a default.
                    throw new ArgumentException("Unsupported Json Type " + token.Type);
            }
        }

        #endregion

        private static JToken CheckJsonCompatible(object jsonObj)
        {
            if (jsonObj == null)
            {
                // Null maps to a null token, so a null member does not reach the type switch
                // below.
                return null;
            }

            // ReSharper disable once ConvertIfStatementToReturnStatement
            switch (jsonObj)
            {
                // JToken instances pass through unchanged, so the caller's object or array is
                // inserted without being converted.
                case JValue value:
                    return value;
                case JObject obj:
                    return obj;
                case JArray arr:
                    return arr;
                case string s:
                    return new JValue(s);
                case int i:
                    // An int is widened to long, so it is stored the same way as a long value. Its
                    // token type is Integer either way, which JTokenToType reports as "number".
                    return new JValue((long)i);
                case long l:
                    return new JValue(l);
                case decimal d:
                    return new JValue(d);
                case double d:
                    return new JValue(d);
                case bool b:
                    return new JValue(b);
                case DateTime dateTime:
                    // A DateTime is stored as a "yyyy.MM.dd" string, so its time of day is
                    // dropped. JTokenToDate accepts this format first, so a value written here
                    // reads back as the same calendar date at midnight.
                    return new JValue(dateTime.ToString("yyyy.MM.dd"));
                case Intervall intervall:
                    // An Intervall is stored as whole minutes, and the cast truncates any
                    // fraction. For example, 90.7 minutes is stored as 90. JTokenToTime reads the
                    // number back as minutes.
                    return new JValue((long)intervall.TotalMinutes);
                // A key-value pair becomes an object with one member, and its value goes through
                // the same check recursively. A nested pair therefore becomes a nested object.
                case KeyValuePair<string, object> pair:
                    string k = pair.Key;
                    JToken v = CheckJsonCompatible(pair.Value);

                    return new JObject
                    {
                        {k, v}
                    };
                default:
                    // Any other type throws, so one incompatible member stops AddToJsonObj or
                    // AddToJsonArr partway through. Members added before it stay in the target.
                    throw new ArgumentException("Type not compatible with our bricks: " + jsonObj.GetType());
            }
        }

        private static void SerializeType(JObject target, object val)
        {
            if (val is Guid)
            {
                // A Guid is written as its string form. DeserializeFrom reads it back with
                // Guid.Parse, so the two steps must keep the same text form.
                target["value"] = JToken.FromObject(val.ToString());
            }
            else
            {
                target["value"] = JToken.FromObject(val);
            }
        }

        private static object DeserializeFrom(JToken source, Type target)
        {
            if (target == typeof(Guid))
            {
                return Guid.Parse(source.ToString());
            }
            if (target == typeof(bool))
            {
                return source.Value<bool>();
            }
            if (target == typeof(short))
            {
                return source.Value<short>();
            }
            if (target == typeof(double))
            {
                return source.Value<double>();
            }
            // Value performs the conversion, so a token that cannot be converted to the target
            // type throws instead of giving null.
            if (target == typeof(long))
            {
                return source.Value<long>();
            }
            if (target == typeof(decimal))
            {
                return source.Value<decimal>();
            }
            if (target == typeof(string))
            {
                return source.Value<string>();
            }
            if (target == typeof(int))
            {
                return source.Value<int>();
            }
            if (target == typeof(ushort))
            {
                return source.Value<ushort>();
            }
            if (target == typeof(float))
            {
                return source.Value<float>();
            }
            if (target == typeof(byte))
            {
                return source.Value<byte>();
            }
            if (target == typeof(DateTime))
            {
                return source.Value<DateTime>();
            }
            // Values converts each element, so any element that cannot be converted makes the
            // whole call throw.
            if (target == typeof(List<int>))
            {
                return new List<int>(source.Values<int>());
            }
            if (target == typeof(List<string>))
            {
                return new List<string>(source.Values<string>());
            }
            if (target == typeof(List<bool>))
            {
                return new List<bool>(source.Values<bool>());
            }
            if (target == typeof(List<float>))
            {
                return new List<float>(source.Values<float>());
            }
            if (target == typeof(List<long>))
            {
                return new List<long>(source.Values<long>());
            }
            if (target == typeof(List<double>))
            {
                return new List<double>(source.Values<double>());
            }
            if (target == typeof(List<decimal>))
            {
                return new List<decimal>(source.Values<decimal>());
            }
            if (target == typeof(List<DateTime>))
            {
                return new List<DateTime>(source.Values<DateTime>());
            }
            if (target == typeof(List<Guid>))
            {
                return new List<Guid>(source.Values<Guid>());
            }
            if (target == typeof(List<short>))
            {
                return new List<short>(source.Values<short>());
            }
            if (target == typeof(List<ushort>))
            {
                return new List<ushort>(source.Values<ushort>());
            }
            if (target == typeof(List<byte>))
            {
                return new List<byte>(source.Values<byte>());
            }
            if (target.IsArray && target.GetArrayRank() == 1)
            {
                return source.ToObject(target);
            }

            // Types that have no branch above give null.
            return null;
        }

        private static bool SupportedJsonType(Type targetType)
        {
            if (targetType == typeof(bool))
            {
                return true;
            }
            if (targetType == typeof(short))
            {
                return true;
            }
            if (targetType == typeof(double))
            {
                return true;
            }
            if (targetType == typeof(long))
            {
                return true;
            }
            if (targetType == typeof(decimal))
            {
                return true;
            }
            if (targetType == typeof(string))
            {
                return true;
            }
            if (targetType == typeof(Guid))
            {
                return true;
            }
            if (targetType == typeof(int))
            {
                return true;
            }
            if (targetType == typeof(float))
            {
                return true;
            }
            if (targetType == typeof(ushort))
            {
                return true;
            }
            if (targetType == typeof(byte))
            {
                return true;
            }
            if (targetType == typeof(DateTime))
            {
                return true;
            }
            // One-dimensional arrays are accepted when their element type is accepted. The check
            // recurses, so a nested array such as int[][] is accepted too.
            if (targetType.IsArray && targetType.GetArrayRank() == 1)
            {
                return SupportedJsonType(targetType.GetElementType());
            }
            if (targetType == typeof(List<bool>) ||
                targetType == typeof(List<short>) ||
                targetType == typeof(List<double>) ||
                targetType == typeof(List<long>) ||
                targetType == typeof(List<double>) ||
                targetType == typeof(List<decimal>) ||
                targetType == typeof(List<string>) ||
                targetType == typeof(List<Guid>) ||
                targetType == typeof(List<int>) ||
                targetType == typeof(List<float>) ||
                targetType == typeof(List<ushort>) ||
                targetType == typeof(List<byte>) ||
                targetType == typeof(List<DateTime>))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
