/*
 * The debugger window's side of the contract: it checks whether debugging is possible, takes
 * breakpoint hits, and resolves conflicts by Save or Revert.
 */
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalroNor.Debugger;

namespace ZalroNor.ServerAPI.Debugger
{
    public interface IDebugControllerWindow 
    {
        bool CanDebug();
        bool CatchBreakpoint(string installid, BreakPointInformationSet infoSet);
        bool ResolveDebugConflict(DebugConflictSolution solution);
        void ResetBreakPointCatches();
        void CatchForcedDebugStop();
        void DebugStepOver();
        void OpenRuleInEditor(String installId, String ruleId);
        List<Guid> GetAllBreakPoints();
        /// <summary>
        /// Returns Int32?, so callers must handle null for a given guid.
        /// </summary>
        Int32? GetPositionId(Guid guid);
        String GetRuleId();
    }

}
