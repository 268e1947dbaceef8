/*
 * Exposes REST helpers to scripts. It reads the current request's verb and post body from the
 * context, builds and edits RestArray and RestObject values, and forwards calls to a remote
 * endpoint to RestApiHelper. The CallWaveSimple overloads form a chain: the plain form uses GET,
 * Ex1 takes the verb and passes a timeout of -1, and Ex2 turns the argument values into strings
 * before the call. The JSON, design-function and simple calls share the same url, install,
 * credential, mandant, package and rule parameters.
 */
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.API.Rest;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyroTix.DBLayer.Traditional.API
{
    public class WaveRestCallApi : IWaveRestCallApiScripting
    {
        /// <summary>
        /// Both read values stored under RuleArgNames keys in the context.
        /// </summary>
        public string RestVerb(IAppContext env) => env.Find<string>(RuleArgNames.RestVerb);

        public string RestPostData(IAppContext env) => env.Find<string>(RuleArgNames.RestPostData);

        /// <summary>
        /// A null value serialises to the text null instead of throwing. The XML variant below does
        /// the same.
        /// </summary>
        public string RestToJson(IAppContext env, IRestValue value) => value == null ? "null" : value.ToJson();

        public string RestToXml(IAppContext env, IRestValue value) => value == null ? "null" : value.ToXml();

        /// <summary>
        /// The edit helpers return null for a null container. Otherwise they change the same
        /// instance and return it, so calls can be nested.
        /// </summary>
        public RestArray RestArrayAdd(IAppContext env, RestArray arr, object val)
        {
            if (arr == null) return null;
            arr.Add(val);
            return arr;
        }

        public RestArray RestArrayRemoveAt(IAppContext env, RestArray arr, int index)
        {
            if (arr == null) return null;
            arr.RemoveAt(index);
            return arr;
        }

        public RestObject RestObjectAdd(IAppContext env, RestObject obj, string key, object val)
        {
            if (obj == null) return null;
            obj.Add(key, val);
            return obj;
        }

        public RestObject RestObjectRemove(IAppContext env, RestObject obj, string key)
        {
            if (obj == null) return null;
            obj.Remove(key);
            return obj;
        }

        /// <summary>
        /// Values are added in the order given, each through Add.
        /// </summary>
        public RestArray RestArray(IAppContext env, params object[] values)
        {
            RestArray arr = new RestArray();
            foreach (object val in values)
                arr.Add(val);
            return arr;
        }

        public RestObject RestObject(IAppContext env, params KeyValuePair<string, object>[] values)
        {
            RestObject obj = new RestObject();
            foreach (KeyValuePair<string, object> pair in values)
                obj.Add(pair.Key, pair.Value);
            return obj;
        }

        public string CallWaveFmDesign(IAppContext env, string url, string installId, string userName, string passWord,
            int mandantId, int packageId, string ruleName, string functionBody, bool passWordAlreadyHashed, int timeout) =>
            RestApiHelper.CallWaveFmDesign(url, installId, userName, passWord, mandantId, packageId, ruleName,
                functionBody, passWordAlreadyHashed, timeout);

        public JObject CallWaveJson(IAppContext env, string url, string installId, string userName, string passWord, int mandantId, int packageId, string ruleName, JObject json, bool passWordAlreadyHashed, int timeout) =>
            RestApiHelper.CallWaveJson(url, installId, userName, passWord, mandantId, packageId, ruleName, json, passWordAlreadyHashed, timeout);

        /// <summary>
        /// Defaults the verb to GET. Ex1 then passes -1 as the timeout.
        /// </summary>
        public string CallWaveSimple(IAppContext env, string url, string installId, string userName, string passWord, int mandantId, int packageId, string ruleName, bool passWordAlreadyHashed, params KeyValuePair<string, object>[] args) =>
            CallWaveSimpleEx1(env, url, installId, userName, passWord, mandantId, packageId, ruleName, passWordAlreadyHashed, "GET", args);

        public string CallWaveSimpleEx1(IAppContext env, string url, string installId, string userName, string passWord, int mandantId, int packageId, string ruleName, bool passWordAlreadyHashed, string httpVerb, params KeyValuePair<string, object>[] args) =>
            CallWaveSimpleEx2(env, url, installId, userName, passWord, mandantId, packageId, ruleName, passWordAlreadyHashed, httpVerb, -1, args);

        /// <summary>
        /// Flattens each argument value to a string so RestApiHelper receives a plain string
        /// dictionary.
        /// </summary>
        public string CallWaveSimpleEx2(IAppContext env, string url, string installId, string userName, string passWord, int mandantId, int packageId, string ruleName, bool passWordAlreadyHashed, string httpVerb, int timeout, params KeyValuePair<string, object>[] args)
        {
            // The indexer is used, so a later pair with the same key overwrites an earlier one.
            Dictionary<string, string> d = new Dictionary<string, string>();

            foreach (KeyValuePair<string, object> pair in args)
            {
                if (pair.Value == null)
                {
                    d[pair.Key] = "";
                    continue;
                }

                if (pair.Value is string s)
                {
                    d[pair.Key] = s;
                    continue;
                }

                // Non-string reference types, such as arrays or objects, become an empty string.
                if (!pair.Value.GetType().IsValueType)
                {
                    d[pair.Key] = "";
                    continue;
                }

                // Numbers and bools use invariant culture, so 3.5 becomes "3.5" under any thread
                // culture, and DateTime uses the fixed pattern yyyy.MM.dd HH:mm:ss. Value types
                // not listed here, such as float or short, become an empty string.
                if (pair.Value is bool b) d[pair.Key] = b.ToString(CultureInfo.InvariantCulture);
                else if (pair.Value is int i) d[pair.Key] = i.ToString(CultureInfo.InvariantCulture);
                else if (pair.Value is long l) d[pair.Key] = l.ToString(CultureInfo.InvariantCulture);
                else if (pair.Value is double db) d[pair.Key] = db.ToString(CultureInfo.InvariantCulture);
                else if (pair.Value is decimal dc) d[pair.Key] = dc.ToString(CultureInfo.InvariantCulture);
                else if (pair.Value is DateTime dt) d[pair.Key] = dt.ToString("yyyy.MM.dd HH:mm:ss");
                else if (pair.Value is Intervall interval) d[pair.Key] = interval.ToString(CultureInfo.InvariantCulture);
                else d[pair.Key] = "";
            }

            return RestApiHelper.CallWaveSimple(url, installId, userName, passWord,
                mandantId, packageId, ruleName, d, passWordAlreadyHashed,
                httpVerb, timeout);
        }

        public static readonly IWaveRestCallApiScripting Instance = new WaveRestCallApi();
    }
}
