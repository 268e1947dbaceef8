/*
 * Sends authenticated calls to a remote REST server in three forms: a placeholder-templated body,
 * a JSON object, and a set of key-value arguments. Every call first fetches a salt from the same
 * base URL, hashes the password with SHA-256 unless it arrives pre-hashed, then hashes that Base64
 * result together with the salt, and sends this salted hash in place of the plain password. The
 * three calls report failure differently: the templated call throws, the JSON call returns an
 * error object built by JError, and the simple call returns an exception message or an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
    public class RestApiHelper
    {
        /// <summary>
        /// Values written as the integer "cause" field of JError objects; TimeOut is chosen only
        /// when a WebException reports a timeout status.
        /// </summary>
        public enum ErrorCauses
        {
            Other = 0,
            TimeOut = 1
        }

        #region  Calls

        public static string CallWaveFmDesign(
            string url,
            string installId,
            string userName,
            string passWord,
            int mandantId,
            int packageId,
            string ruleName,
            string functionBody,
            bool passWordAlreadyHashed = false,
            int timeout = -1)
        {
            // The base URL must end with a separator, because "Api/GetSalt" and "Rest/..." are
            // appended to it directly.
            var c = GetSalt(url);
            if (string.IsNullOrWhiteSpace(c)) throw new Exception("Could not retrieve Salt");

            if (!passWordAlreadyHashed) passWord = ComputeHash(passWord);

            // Example: plain "pw" becomes Base64(SHA256("pw")), 44 characters, and then
            // Base64(SHA256(thatHash + salt)); with passWordAlreadyHashed the caller supplies the
            // first-stage hash.
            passWord = ComputeHash(passWord + c);

            HttpWebRequest request;
            if ((request = WebRequest.Create(Repl(url + "Rest/FmDesignCall?client=@MANDANTID@&package=@PACKAGEID@", installId,
                mandantId,
                packageId, userName, passWord, ruleName)) as HttpWebRequest) == null)
                throw new Exception("Faulty request");

            request.Method = "POST";

            // A positive timeout is used as given, -1 and 0 keep the request's default, and any
            // value below -1 means effectively no limit.
            if (timeout > 0)
                request.Timeout = timeout;
            else if (timeout < -1) request.Timeout = int.MaxValue;


            var body = Encoding.UTF8.GetBytes(Repl(functionBody, installId, mandantId, packageId, userName, passWord, ruleName));

            // GetBuffer may return more bytes than were written, so only stream.Length bytes are
            // sent, matching ContentLength, which must be set before the request stream is opened.
            var stream = new MemoryStream();
            stream.Write(body, 0, body.Length);
            request.ContentLength = stream.Length;

            var requestStream = request.GetRequestStream();
            requestStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
            requestStream.Close();


            using (var objResponse = (HttpWebResponse)request.GetResponse())
            {
                requestStream = objResponse.GetResponseStream();
                if (requestStream != null)
                    using (var responseStreamReader = new StreamReader(requestStream, Encoding.UTF8))
                    {
                        var response = responseStreamReader.ReadToEnd();
                        responseStreamReader.Close();

                        stream.Close();

                        return response;
                    }
                else
                    throw new Exception("Faulty response");
            }
        }


        /// <summary>
        /// Returns the server's JSON object on success, or an error object from JError. GetSalt
        /// sits outside the try, so a failure while fetching the salt throws to the caller instead
        /// of becoming an error object.
        /// </summary>
        public static JObject CallWaveJson(
            string url,
            string installId,
            string userName,
            string passWord,
            int mandantId,
            int packageId,
            string ruleName,
            JObject json,
            bool passWordAlreadyHashed = false,
            int timeout = -1)
        {
            var c = GetSalt(url);
            try
            {
                if (string.IsNullOrWhiteSpace(c)) return JError(ErrorCauses.Other, "Kein Salz");

                if (!passWordAlreadyHashed) passWord = ComputeHash(passWord);

                passWord = ComputeHash(passWord + c);

                // Credentials and routing values travel in the query string, each string
                // URL-encoded; the JSON object alone forms the POST body.
                var sb = new StringBuilder();
                sb.Append("?installid=" + HttpUtility.UrlEncode(installId));
                sb.Append("&mandantid=" + mandantId);
                sb.Append("&package=" + packageId);
                sb.Append("&userid=" + HttpUtility.UrlEncode(userName));
                sb.Append("&password=" + HttpUtility.UrlEncode(passWord));
                sb.Append("&rule=" + HttpUtility.UrlEncode(ruleName));

                HttpWebRequest request;
                if ((request = WebRequest.Create(url + "Rest/JsonCall" + sb) as HttpWebRequest) != null)
                {
                    request.Method = "POST";

                    if (timeout > 0)
                        request.Timeout = timeout;
                    else if (timeout < -1) request.Timeout = int.MaxValue;

                    var body = Encoding.UTF8.GetBytes(json.ToString());


                    var stream = new MemoryStream();
                    stream.Write(body, 0, body.Length);
                    request.ContentLength = stream.Length;

                    var requestStream = request.GetRequestStream();
                    requestStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
                    requestStream.Close();


                    using (var objResponse = (HttpWebResponse)request.GetResponse())
                    {
                        requestStream = objResponse.GetResponseStream();

                        if (requestStream != null)
                        {
                            var responseStreamReader = new StreamReader(requestStream, Encoding.UTF8);
                            var response = responseStreamReader.ReadToEnd();
                            responseStreamReader.Close();

                            stream.Close();

                            // A parse failure here is caught by the general handler below. Adding
                            // "error": false when the server omits it lets callers test the same
                            // field on success and on failure.
                            var j = JObject.Parse(response);
                            JToken errFlag;
                            if (!j.TryGetValue("error", out errFlag))
                                j["error"] = new JValue(false);

                            return j;
                        }
                    }
                }
            }
            catch (WebException wex)
            {
                if (wex.Status == WebExceptionStatus.Timeout)
                    return JError(ErrorCauses.TimeOut, "Server dead?", wex);

                return JError(ErrorCauses.Other, "Some Web failiure", wex);
            }
            catch (Exception ex)
            {
                return JError(ErrorCauses.Other, "oh oh", ex);
            }

            // Reached when the request is not an HttpWebRequest or the response has no stream.
            return JError(ErrorCauses.Other, "Irgendwas ging schief");
        }


        /// <summary>
        /// Ruft eine SimpleCall auf
        /// </summary>
        /// <param name="url">Server + Port</param>
        /// <param name="installId">InstallId</param>
        /// <param name="userName">User</param>
        /// <param name="passWord">Password</param>
        /// <param name="mandantId">Client</param>
        /// <param name="packageId">Package</param>
        /// <param name="ruleName">Rule</param>
        /// <param name="args">die Anzahl und Reihenfolge x muss zu @SIMPLECALLPARAM_x definiert sein.</param>
        /// <param name="httpVerb">Default GET</param>
        /// <param name="timeout">behaviour see WebRequest.Timeout</param>
        public static string CallWaveSimple(
                    string url,
                    string installId,
                    string userName,
                    string passWord,
                    int mandantId,
                    int packageId,
                    string ruleName,
                    Dictionary<string, string> args,
                    bool passWordAlreadyHashed = false,
                    string httpVerb = "GET",
                    int timeout = -1)
        {
            // Any exception, including one from GetSalt, is turned into its message and returned
            // as if it were the response text.
            try
            {
                var salt = GetSalt(url);
                // An empty salt ends the call with an empty string and no request is made.
                if (string.IsNullOrWhiteSpace(salt)) return string.Empty;

                if (!passWordAlreadyHashed) passWord = ComputeHash(passWord);

                passWord = ComputeHash(passWord + salt);

            var sbParams = new StringBuilder();
            var sbHeader = new StringBuilder();

            // Example: args {a:"1", b:"x y"} give "a=1&b=x+y&"; the trailing "&" is trimmed and
            // the whole string is URL-encoded again as the single "parameters" value,
            // "a%3d1%26b%3dx%2by".
            foreach (var z in args) sbParams.Append(HttpUtility.UrlEncode(z.Key) + "=" + HttpUtility.UrlEncode(z.Value) + "&");

            sbHeader.Append("?installid=" + HttpUtility.UrlEncode(installId));
            sbHeader.Append("&mandantid=" + mandantId);
            sbHeader.Append("&package=" + packageId);
            sbHeader.Append("&userid=" + HttpUtility.UrlEncode(userName));
            sbHeader.Append("&password=" + HttpUtility.UrlEncode(passWord));
            sbHeader.Append("&rule=" + HttpUtility.UrlEncode(ruleName));

            url = url + "Rest/SimpleCall" + sbHeader;

            HttpWebRequest request;
            // The verb is compared without regard to case; any value other than POST produces a
            // GET request with the parameters appended to the URL.
            if (string.Equals(httpVerb, "POST", StringComparison.CurrentCultureIgnoreCase))
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                using (var postStream = new StreamWriter(request.GetRequestStream()))
                {
                    // For POST the parameters go into the body as "&parameters=...", while the
                    // credentials stay in the query string.
                    postStream.Write("&parameters=" + HttpUtility.UrlEncode(sbParams.ToString().Trim('&'), Encoding.UTF8));
                    postStream.Flush();
                }
            }
            else
            {
                url = url + "&parameters=" + HttpUtility.UrlEncode(sbParams.ToString().Trim('&'), Encoding.UTF8);
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
            }

            // Same timeout mapping as the other calls; for POST it is applied after the body has
            // already been written.
            if (timeout > 0)
                request.Timeout = timeout;
            else if (timeout < -1) request.Timeout = int.MaxValue;


            var stream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            if (stream != null)
            {
                var responseStreamReader = new StreamReader(stream, Encoding.UTF8);
                var response = responseStreamReader.ReadToEnd();
                responseStreamReader.Close();

                return response;
            }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return string.Empty;
        }

        #endregion

        #region Helper

        /// <summary>
        /// Returns the whole response body as the salt, or an empty string when the URL does not
        /// yield an HttpWebRequest or the response has no stream. Network errors are not caught
        /// here, and the fixed 5000 ms timeout ignores the caller's timeout.
        /// </summary>
        private static string GetSalt(string url)
        {
            var result = string.Empty;

            HttpWebRequest request;
            if ((request = WebRequest.Create(url + "Api/GetSalt") as HttpWebRequest) == null) return result;

            request.Timeout = 5000;
            request.Method = "GET";
            var stream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            if (stream != null)
            {
                var responseStreamReader = new StreamReader(stream, Encoding.UTF8);
                var response = responseStreamReader.ReadToEnd();
                responseStreamReader.Close();

                result = response;
            }

            return result;
        }


        /// <summary>
        /// Null is hashed as the empty string; the result is always the Base64 form of a 32-byte
        /// SHA-256 digest.
        /// </summary>
        private static string ComputeHash(string value)
        {
            var res = Encoding.UTF8.GetBytes(value ?? "");
            return Convert.ToBase64String(new SHA256Managed().ComputeHash(res));
        }


        /// <summary>
        /// Null strings become empty, and each placeholder is replaced at every occurrence.
        /// </summary>
        private static string Repl(string txt, string installId, int mandantId, int packageId, string userName, string passWord, string ruleName)
        {
            return txt
                .Replace("@INSTALLID@", installId ?? "")
                .Replace("@MANDANTID@", mandantId.ToString())
                .Replace("@PACKAGEID@", packageId.ToString())
                .Replace("@USERNAME@", userName ?? "")
                .Replace("@PASSWORD@", passWord ?? "")
                .Replace("@RULENAME@", ruleName ?? "");
        }


        /// <summary>
        /// Every error object has the same six fields, so callers can read "error" and "cause"
        /// without checking for their presence; "systemerror" holds the exception message or an
        /// empty string.
        /// </summary>
        private static JObject JError(ErrorCauses cause, string message, Exception ex = null)
        {
            return new JObject
            {
                {"error", new JValue(true)},
                {"cause", new JValue((int) cause)},
                {"errornumber", new JValue(666)},
                {"errortext", new JValue(message)},
                {"errorfunc", new JValue("")},
                {"systemerror", new JValue(ex == null ? "" : ex.Message)}
            };
        }

        #endregion
    }
}
