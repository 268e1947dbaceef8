/*
 * Calls aimed at the debugger side and the server, per install id. They register, unregister and
 * kill debuggers, claim and release users for debugging, and relay breakpoint hits, debug and
 * exception messages and forced stops. They also read back debug status, debugger ids and
 * thread-to-debugger mappings.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using ZalroNor.Debugger;
using ZalroNor.Context;

namespace ZalroNor.ServerAPI.Debugger
{
    public interface IDebuggerCommunicationApi
    {
        /// <summary>
        /// Returns a string-to-string map of claimed users; pass one of them to ReleaseClaim to
        /// free it.
        /// </summary>
        Dictionary<String, String> GetCurrentClaimedUsers(String installId);
        void ReleaseClaim(String installId, String claimedUser);

        DebugStatusInformationSet RequestDirectDebugModusStatusFromServer(string installId);
        void RegisterNewDebugger(string installid, string dmUserName);
        void UnregisterDebugger(string installid, string dmUserName);
        Dictionary<string, string> RequestDebuggerIds(string installid);
        void BreakpointReached(string installid, BreakPointInformationSet infoSet);
        void SendDebugMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, string message);
        void KillDebugger(string installid, string debuggerDmUserName);
        void KillAllDebuggers(string installid);
        /// <summary>
        /// Returns a bool and links a wave user name to a dm login and machine name.
        /// </summary>
        bool ClaimUserforDebugging(String installId, String waveUserName, String dmUserLogin, String dmMachineName);
        void SendExceptionWarning(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, int brickId, string debuggerId, List<string> messages);
        void SendForceStopDebugModus(string installId, DebugStatusInformationSet infoSet);
        /// <summary>
        /// Also takes a user name, unlike RequestDirectDebugModusStatusFromServer, which needs only
        /// the install id.
        /// </summary>
        DebugStatusInformationSet RequestFullDebugStatusSet(string installId, string userName);
        Dictionary<string, String> RequestThreadDebuggerCollection(String installId);
        void OpenRuleInEditor(String installId, String ruleId);
    }
}
