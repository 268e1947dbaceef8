/*
 * Commands sent to the side being debugged, each keyed by install id and most also by a debugger
 * id. They set and clear breakpoints singly or as a collection, continue or step execution, start
 * and stop debugging, set table and brick watches, and handle solo debugging claims. Three
 * SetIsSending switches turn parts of the outgoing data on or off.
 */
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalroNor.Debugger;
using System.Collections.Specialized;

namespace ZalroNor.ServerAPI.Debugger
{
    public interface IDebuggeeCommunicationApi
    {
        void SendDebugModusStatus(string installId, DebugStatusInformationSet infoSet);
        void SetBreakpoint(string installid, string ruleId, int brickId, string debuggerId);
        void ClearBreakpoint(string installid, string ruleId, int brickId, string debuggerId );
        void ContinueExecution(string installid, string debuggerId);
        /// <summary>
        /// StepExecution and StepOverExecution both name a rule and a brick as the step position.
        /// </summary>
        void StepExecution(string installid, string ruleId, int brickId, string debuggerId);
        void StepOverExecution(string installid, string ruleId, int brickId, string debuggerId);
        /// <summary>
        /// Takes only a rule id and no brick id, unlike the two stepping calls above.
        /// </summary>
        void StepToNextRuleExecution(string installid, string ruleId, string debuggerId);
        /// <summary>
        /// Each key is a rule id mapped to its list of brick ids, the same rule and brick pairing
        /// that SetBreakpoint takes one at a time.
        /// </summary>
        void SetBreakpointCollection(string installid, Dictionary<string, List<int>> collection, string debuggerId);
        void StartDebugging(string installId, DebugStatusInformationSet set);
        /// <summary>
        /// Identifies the stopping debugger by its id, user login and machine name rather than by a
        /// status set.
        /// </summary>
        void StopDebugging(string installId, string debuggerId, string userLogin, string machineName);
        void SetWatchedTableEntryCollection(string installId, List<TableWatch> listOfWatchedEntries, String debuggerId);
        void SetWatchedBricksCollection(string installId, List<string> listOfWatchedBricks, String debuggerId);
        void ClaimSoloDebuggingPrivilege(String installId, String dmUserLogin);
        /// <summary>
        /// Reports a claim change between a wave user and a dm user, using the standard
        /// collection-change action such as Add or Remove.
        /// </summary>
        void BroadcastClaimChange(String installId, String waveUser, String dmUser, NotifyCollectionChangedAction action);

        /// <summary>
        /// enables and disables sending of current app context.
        /// by default, this is enabled
        /// </summary>
        void SetIsSendingEnvInformation(String installid, bool isSendingEnvInformation, String debuggerId);

        /// <summary>
        /// enables and disables sending of values of watched table entries
        /// by default, this is enabled
        /// </summary>
        void SetIsSendingWatchInformation(String installid, bool isSendingWatchInformation, String debuggerId);
        /// <summary>
        /// The third sending switch, next to the env and watch information switches, and shaped the
        /// same way.
        /// </summary>
        void SetIsSendingDebugMessages(string installid, bool isSendingDebugMessages, String debuggerId);
    }
}
