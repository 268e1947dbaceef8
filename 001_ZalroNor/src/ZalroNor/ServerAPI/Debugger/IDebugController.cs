/*
 * Receives debugger events for an install id. These are reached breakpoints, debug and exception
 * messages tagged with a log category, process and thread id, rule and brick, debug mode status
 * and forced stops, and requests to open a rule in the editor.
 */
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using ZalroNor.Debugger;

namespace ZalroNor.ServerAPI.Debugger
{
    public interface IDebugController 
    {
        /// <summary>
        /// The only member that returns a value, a bool; all the others return nothing.
        /// </summary>
        bool CatchBreakpoint(string installid, BreakPointInformationSet infoSet);
        void CatchDebugMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, string message);
        void CatchExceptionMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, int brickId, string debuggerId, List<string> messages);
        void CatchDebugModusStatus(string installId, DebugStatusInformationSet infoSet);
        void CatchForceStopDebugModus(string installId, DebugStatusInformationSet infoSet);
        void OpenRuleInEditor(string installId, string ruleId);
    }

}
