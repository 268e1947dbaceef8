/*
 * Calls the JsonApi singleton and WaveRestCallApi the way rule scripts do, passing null or a
 * DictionaryAppContext as the first, context argument. The JSON tests cover key order, missing
 * keys versus JSON null, rejecting arrays and serialization round trips. The REST tests cover
 * reading the verb and posted data from the context, changing a RestArray in place, and writing
 * JSON and XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.DBLayer.Traditional.API.Rest;
using CyroTix.Toolkit.Consts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// Script modules of this part as rules call them: JsonApi and the REST call module.
    /// </summary>
    public class ScriptingApiTests
    {
        [Fact]
        public void JsonObject_IsListedAsKeyValuePairsInOrder()
        {
            var api = JsonApi.Instance;
            var obj = api.CreateJsonObjFromString(null, "{\"name\":\"Pumpe\",\"count\":3}");

            var list = api.GetListFromJsonObject(null, obj);

            // Keys come back in the order they stand in the text, name before count, and the
            // list's items are key-value pairs read through the API.
            Assert.Equal(new[] { "name", "count" }, list.Select(p => api.GetKeyValuePairKey(null, p)));
            Assert.Equal("Pumpe", api.GetStringValue(null, api.GetKeyValuePairValue(null, list[0])));
        }

        [Fact]
        public void JsonTypeAtKey_TellsAMissingKeyFromAJsonNull()
        {
            var api = JsonApi.Instance;
            var obj = api.CreateJsonObjFromString(null, "{\"a\":null}");

            // A key present with JSON null gives JsonTypeNull and an absent key JsonTypeNone.
            // Reading an absent key as a string yields "" rather than throwing.
            Assert.Equal(JsonApi.JsonTypeNull, api.GetJsonTypeAtKey(null, obj, "a"));
            Assert.Equal(JsonApi.JsonTypeNone, api.GetJsonTypeAtKey(null, obj, "b"));
            Assert.Equal("", api.GetStringValueAtKey(null, obj, "b"));
        }

        [Fact]
        public void CreateJsonObjFromString_RejectsAnArray()
        {
            // ThrowsAny also accepts exceptions derived from JsonException. The text is a valid
            // JSON array, just not an object.
            Assert.ThrowsAny<JsonException>(() => JsonApi.Instance.CreateJsonObjFromString(null, "[1,2]"));
        }

        [Fact]
        public void SerializedShortListAndIntArray_AreReadBack()
        {
            var api = JsonApi.Instance;

            // Both a List<short> and an int array come back equal element for element after
            // serializing and deserializing.
            Assert.Equal(new List<short> { 1, 2 }, api.DeserializeFromJson(null, api.SerializeToJson(null, new List<short> { 1, 2 })));
            Assert.Equal(new[] { 3, 4 }, api.DeserializeFromJson(null, api.SerializeToJson(null, new[] { 3, 4 })));
        }

        [Fact]
        public void RestCall_ReadsVerbAndPostedDataFromTheRuleContext()
        {
            var env = new DictionaryAppContext();
            // The value comes first and the rule argument name second, and RestVerb and
            // RestPostData read back exactly these entries.
            env.Add("POST", RuleArgNames.RestVerb);
            env.Add("{\"id\":1}", RuleArgNames.RestPostData);
            var api = new WaveRestCallApi();

            Assert.Equal("POST", api.RestVerb(env));
            Assert.Equal("{\"id\":1}", api.RestPostData(env));
        }

        [Fact]
        public void RestArray_AddThenRemove_ChangesTheSameArray()
        {
            var api = new WaveRestCallApi();
            var arr = new RestArray();

            // RestArrayAdd returns the array it was given, so calls can be chained. After adding 1
            // and "x" and removing index 0, only "x" remains.
            Assert.Same(arr, api.RestArrayAdd(null, arr, 1));
            api.RestArrayAdd(null, arr, "x");
            api.RestArrayRemoveAt(null, arr, 0);

            Assert.Equal("x", (string)JArray.Parse(api.RestToJson(null, arr)).Single());
            // A null array serializes to the JSON text null, and adding to a null array returns
            // null.
            Assert.Equal("null", api.RestToJson(null, null));
            Assert.Null(api.RestArrayAdd(null, null, 1));
        }

        [Fact]
        public void RestToXml_WritesAnArrayAsXml_ItsNumbersInvariantAsObjectsDo()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German culture writes 1.5 as "1,5", so the expected "1.5" shows the number is
            // formatted invariantly. The finally restores the thread's culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var api = new WaveRestCallApi();
                var root = System.Xml.Linq.XElement.Parse(api.RestToXml(null, api.RestArray(null, 1.5, "x")));

                // The array's root element is named RObj, with one child element per item.
                Assert.Equal("RObj", root.Name.LocalName);
                Assert.Equal(new[] { "1.5", "x" }, root.Elements().Select(e => e.Value));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
