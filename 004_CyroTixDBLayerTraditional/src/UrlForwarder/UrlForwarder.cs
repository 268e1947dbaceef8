/*
 * Passes start arguments and rule calls between application instances on one machine. Start
 * arguments sit in a static table keyed by Guid: Guid.Empty holds the first instance's login, and
 * other keys hold second instances started on its behalf. RunRuleOnOtherClient either sends an
 * encoded rule over a named pipe to an instance whose mutex exists, or starts a new process and
 * registers its arguments under a fresh Guid. GetStartArgsForSecondInstance queries a first
 * instance's pipe and parses its reply. UrlForwarderFilter selects messages by install and user
 * id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using ZalroNor.Context;
using CyroTix.Framework.Authentication;
using CyroTix.Framework.Session;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.PipeCommunication;
using CyroTix.Toolkit.Util;

namespace CyroTix.DBLayer.Traditional.UrlForwarder
{
    public class UrlForwarder : IUrlForwarder
    {
        public static Func<IAppContext> RuleContext;
        /// <summary>
        /// Created lazily by the Set methods. Guid.Empty holds the first instance's arguments; each
        /// other key holds one pending second-instance start with its encoded rule.
        /// </summary>
        private static Dictionary<Guid, Tuple<string, string, string, string, int, string>> _startArgsForSecondInstance;

        /// <summary>
        /// Write-only from outside, since the getter is private.
        /// </summary>
        public static SecurityToken SecurityToken { private get; set; }

        public void ProcessUrl(string installId, string userId, string pcName, string url)
        {
            var ruleContext= RuleContext;
        }

        public static void PipeServerPipeMessage(string message, PipeReply reply)
        {
            var isStartArgsQuery = string.IsNullOrEmpty(message);
        }

        public static Guid SetStartArgsForSecondInstance(string server, string installId, string userId, string password, int mandantid, string startRule)
            {
            if (_startArgsForSecondInstance == null)
            {
                _startArgsForSecondInstance = new Dictionary<Guid, Tuple<string, string, string, string, int, string>>();
            }
            // Each call adds an entry under a fresh Guid and returns it; RunRuleOnOtherClient
            // passes it to the started process as -guid.
            var ret = Guid.NewGuid();
            _startArgsForSecondInstance[ret] = new Tuple<string, string, string, string, int, string>(server, installId,userId, password, mandantid,startRule);
            return ret;
        }

        public static Guid SetStartArgsForFirstInstance(string server, string installId, string userId, string password, int mandantid)
        {
            if (_startArgsForSecondInstance == null)
            {
                _startArgsForSecondInstance = new Dictionary<Guid, Tuple<string, string, string, string, int, string>>();
            }
            // Always stored under Guid.Empty, so a later call replaces earlier arguments; the
            // start rule is left empty.
            var ret = Guid.Empty;
            _startArgsForSecondInstance[ret] = new Tuple<string, string, string, string, int, string>(server, installId,userId, password,mandantid, "");
            return ret;
        }

        public static bool GetStartArgsForFirstInstance(ref string server, ref string installId, ref string userId, ref string password, ref int mandantid)
        {
            Tuple<string, string, string, string, int, string> t;
            // Returns false and leaves the ref arguments untouched when no first-instance
            // arguments were set.
            if (_startArgsForSecondInstance == null || !_startArgsForSecondInstance.TryGetValue(Guid.Empty, out t))
            {
                return false;
            }
            server = t.Item1;
            installId = t.Item2;
            userId = t.Item3;
            password = t.Item4;
            mandantid = t.Item5;
            return true;
        }

        public static bool GetStartArgsForSecondInstance(string firstInstancePipeName, Guid magic, ref string server, ref string installId, ref string userId, ref string password, ref int mandantid, ref string startRule)
        {
            var pipe = new PipeClient();
            // Asks the named pipe for the arguments registered under magic, with a Send timeout of
            // 1000; an empty reply means no answer.
            var retstr = pipe.Send(firstInstancePipeName, "query:startargs guid:" + magic, 1000);
            if (string.IsNullOrEmpty(retstr))
            {
                return false;
            }
            // The reply is space-separated name:value tokens with URL-encoded values; each
            // expected name sets one bit of cntr, and unknown names are skipped.
            var sp = retstr.Split(' ');
            var cntr = 0;
            foreach (var nvp in sp)
            {
                switch (nvp.Head(':'))
                {
                    case "g":
                        // A reply for a different Guid ends parsing at once with false.
                        if (nvp.Tail(':') != magic.ToString()) { return false;}
                        cntr |= 0x01;
                        break;
                    case "s":
                        server = HttpUtility.UrlDecode(nvp.Tail(':'));
                        cntr |= 0x02;
                        break;
                    case "i":
                        installId = HttpUtility.UrlDecode(nvp.Tail(':'));
                        cntr |= 0x04;
                        break;
                    case "u":
                        userId = HttpUtility.UrlDecode(nvp.Tail(':'));
                        cntr |= 0x08;
                        break;
                    case "p":
                        password = HttpUtility.UrlDecode(nvp.Tail(':'));
                        cntr |= 0x10;
                        break;
                    case "m":
                        // An unparsable mandant leaves its bit clear, and TryParse sets mandantid
                        // to 0.
                        if (int.TryParse(nvp.Tail(':'), out mandantid))
                        {
                            cntr |= 0x20;
                        }
                        break;
                    case "r":
                        startRule = HttpUtility.UrlDecode(nvp.Tail(':'));
                        cntr |= 0x40;
                        break;
                    case "response":
                        if (nvp.Tail(':') == "startargs"){cntr |= 0x80;}
                        break;
                }
            }
            // All eight tokens are required. A reply lacking r: leaves cntr at 0xbf and returns
            // false, while ref arguments already parsed keep their new values.
            return cntr == 0xff;
        }

        public static string RunRuleOnOtherClient(int mandant, string ruleName, params KeyValuePair<string, object>[] ruleArgs)
        {
           
            var server = "";
            var installId = "";
            var userId = "";
            var password = "";
            var startMandant = 0;
            // The return value is ignored; with no first-instance arguments stored, the strings
            // stay empty and startMandant stays 0.
            GetStartArgsForFirstInstance(ref server, ref installId, ref userId, ref password, ref startMandant);
            var mutexName = PipeUtils.CreateMutexName(server, installId, userId, mandant);
            var ruleencoded = PipeUtils.EncodeRule(ruleName, ruleArgs);
            // Nothing is sent or started when the rule cannot be encoded.
            if (string.IsNullOrEmpty(ruleencoded))
            {
                return "";
            }
            try
            {
                // OpenExisting succeeds only if an instance for this server, install, user and
                // target mandant has created the named mutex; the handle is released at once
                // because only its existence matters.
                var mutex = System.Threading.Mutex.OpenExisting(mutexName);
                mutex.Dispose();
                return new PipeClient().Send(PipeUtils.CreatePipeName(server, installId, userId, mandant), ruleencoded, 1000);
            }
            catch (System.Threading.WaitHandleCannotBeOpenedException)
            {
                // No such instance: register the arguments with the target mandant and encoded
                // rule under a new Guid, then start another process of the entry assembly. It
                // receives the pipe named for the first instance's mandant and that Guid; the
                // caller gets "OK" without waiting.
                var processPath = Assembly.GetEntryAssembly().Location;
                var guid = UrlForwarder.SetStartArgsForSecondInstance(server, installId, userId, password, mandant, ruleencoded);
                System.Diagnostics.Process.Start(processPath, "-secondinstance " + PipeUtils.CreatePipeName(server, installId, userId, startMandant) + " -guid " + guid);
                return "OK";
            }
        }
    }

    [Serializable]
    public class UrlForwarderFilter : IAppCommunicationFilter
    {
        private readonly string _installId;
        private readonly string _userId;

        public UrlForwarderFilter(string installId, string userId)
        {
            _installId = installId;
            _userId = userId;
        }

        public bool Filter(AppCommunicationCallMessage msg, IAppCommunicationEndPoint endPoint)
        {
            // Expects Args to hold the install id at index 1 and the user id at index 2; a message
            // passes only when both string forms match exactly.
            return _installId == msg.Args[1].ToString() && _userId == msg.Args[2].ToString();
        }
    }
}
