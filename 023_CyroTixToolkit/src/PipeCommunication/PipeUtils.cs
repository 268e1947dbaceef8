/*
 * Builds session-specific names for mutexes and pipes, and encodes and decodes rule messages of
 * the form "rule:name key value ...". Each name and argument is URL-encoded into one
 * space-separated token. RuleName and RuleArgs read back what EncodeRule writes.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Toolkit.PipeCommunication
{
    public static class PipeUtils
    {
        public static string CreateMutexName(string serverName, string installId, string userid, int mandantId)
        {
            // When GetEntryAssembly returns null, the fixed name testasm is used instead.
            var assemblyName = Assembly.GetEntryAssembly() == null ? "testasm" : Assembly.GetEntryAssembly().GetName().Name;

            // The session id is included so that the same user in different Windows sessions gets
            // different names, for example "App_srv_I1_u7_3_2".
            var name = $"{assemblyName}_{serverName}_{installId}_{userid}_{mandantId}_{System.Diagnostics.Process.GetCurrentProcess().SessionId}";

            foreach (char illegalChar in Path.GetInvalidPathChars())
                name = name.Replace(illegalChar, '_');

            return name;
        }

        public static string CreatePipeName(string serverName, string installId, string userid, int mandantId)
        {
            string name = CreateMutexName(serverName, installId, userid, mandantId);
            // Colons are also replaced and "pipe\" is put in front, so "App_srv_I1_u7_3_2" becomes
            // "pipe\App_srv_I1_u7_3_2".
            name = @"pipe\" + name.Replace(':', '_');
            return name;
        }

        public static string RuleName(string message)
        {
            return CyroTix.Toolkit.CommonString.UrlDecode(message.Tail(':').Head(' '));
        }

        public static object[] RuleArgs(string message)
        {
            string raw = message.Tail(':').Tail(' ').Trim();
            // When there are no arguments the result is null, not an empty array.
            if (string.IsNullOrEmpty(raw))
            {
                return null;
            }

            string[] args = raw.Split(' ');

            var result = new System.Collections.Generic.List<object>();

            // Tokens are taken as key/value pairs; a trailing key without a value is dropped, so
            // "a 1 b" gives ["a", "1"].
            for (int i = 0; i < args.Length; i = i + 2)
            {
                if (i < args.Length - 1)
                {
                    string key = HttpUtility.UrlDecode(args[i]);
                    string value = HttpUtility.UrlDecode(args[i + 1]);

                    result.Add(key);

                    System.Guid g;
                    // Only a windowguid value that parses is returned as a Guid; every other value
                    // stays a string.
                    if (key == "windowguid" && System.Guid.TryParse(value, out g))
                    {
                        result.Add(g);
                    }
                    else
                    {
                        result.Add(value);
                    }
                }
            }

            return result.ToArray();
        }

        public static string EncodeRule(string ruleName, params string[] args)
        {
            StringBuilder buf = new StringBuilder("rule:");
            // UrlEncode turns spaces into '+', so no token contains a space and RuleArgs can split
            // on ' '.
            buf.Append(HttpUtility.UrlEncode(ruleName) + " ");

            for (int i = 0; i < args.Length; i = i + 2)
            {
                if (i < args.Length - 1)
                {
                    buf.Append(HttpUtility.UrlEncode(args[i]) + " ");
                    buf.Append(HttpUtility.UrlEncode(args[i + 1]) + " ");
                }
            }

            // Trim removes the trailing space, so EncodeRule("open", "id", "5") gives "rule:open
            // id 5"; an odd final argument is skipped by the check above.
            return buf.ToString().Trim();
        }

        public static string EncodeRule(string ruleName, params System.Collections.Generic.KeyValuePair<string, object>[] ruleArgs)
        {
            StringBuilder buf = new StringBuilder("rule:");
            buf.Append(HttpUtility.UrlEncode(ruleName) + " ");

            for (int i = 0; i < ruleArgs.Length; i++)
            {
                buf.Append(HttpUtility.UrlEncode(ruleArgs[i].Key) + " ");
                // A null value is written as an empty string.
                buf.Append(HttpUtility.UrlEncode(ruleArgs[i].Value == null ? "" : ruleArgs[i].Value.ToString()) + " ");
            }

            return buf.ToString().Trim();
        }
    }
}
