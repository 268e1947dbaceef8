/*
 * Carries the commands a debugger sends to the debuggee process. Each command resolves the runtime
 * for the given install id through AppRuntimeFactory and forwards the call to that runtime's
 * Debugger. Most commands return early when the install id is null or empty. SendDebugModusStatus
 * is the exception: it goes to the single controller held by DebuggerInstanceManager.
 * DebuggeeCommunicationApiMockUp implements the same interface without any of that logic. It
 * passes each call's method name and arguments to an injected IProxy.
 */
using ZalroNor.Context;
namespace ZalroNor.ServerAPI.Debugger
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Security.Principal;

	using CyroTix.Framework.Logging;
	using CyroTix.Framework.Session;
	using CyroTix.Server.CoreApi.Lib;
	using ZalroNor.Debugger;
	using ZalroNor.Profiler;
	using CyroTix.Server.Network.Lib;
	using ZalroNor.ServerAPI.Profiler;
	using CyroTix.Server.Network.Lib.AppCommunication;
	using CyroTix.Server.Network.Lib.Callable;
	using CyroTix.Server.Network.Lib.RemoteTable;

    /// <summary>
    /// runs on the debuggee (e.g. server) process
    /// 
    /// api interface permanently in use by the debugger on the client side
    /// for communication with the server side debuggee process
    /// </summary>
    public sealed class DebuggeeCommunicationApi : IDebuggeeCommunicationApi
    {
        /// <summary>
		/// called by the debugger in order to propagate a 
		/// changed debug modus status (i.e. debugging was started, lines
		/// where removed or debugging was stopped).
		/// this is needed in case of a debugging session with two debuggers attached,
		/// so that there is always an identical status on the server to which they connect to.
		/// </summary>
        public void SendDebugModusStatus(string installId, DebugStatusInformationSet infoSet)
        {
            // The status goes to the process-wide controller and not to an install's runtime. That
            // controller is null until DebuggerInstanceManager.AddDebugger has run, and again
            // after ClearDebugger; in those cases the status is dropped without an error.
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
            debugger.CatchDebugModusStatus(installId, infoSet);
        }

		/// <inheritdoc/>
		public void SetBreakpoint(string installid, string ruleId, int brickId, string debuggerId)
		{
			// A null or empty install id makes the call a silent no-op, and the caller gets no
			// signal that nothing happened.
			if (string.IsNullOrEmpty(installid))
				return;
			AppRuntimeFactory.Instance(installid).Debugger.SetBreakPoint(debuggerId, ruleId, brickId);
		}

		/// <inheritdoc/>
        public void ClearBreakpoint(string installid, string ruleId, int brickId, string debuggerId)
		{
			if (string.IsNullOrEmpty(installid))
				return;
			var runtime = AppRuntimeFactory.Instance(installid);
			// A brick id of -1 stands for the whole rule: every breakpoint this debugger holds in
			// ruleId is cleared, and the return skips RemoveBreakPoint. Any other value, for
			// example 7, removes only the breakpoint on brick 7 of that rule.
			if (brickId == -1)
			{
				runtime.Debugger.ClearAllBreakpoints(debuggerId, ruleId);
				return;
			}
			runtime.Debugger.RemoveBreakPoint(debuggerId, ruleId, brickId);
		}

            /// <inheritdoc/>
		public void SetBreakpointCollection(string installid, Dictionary<string, List<int>> collection, string debuggerId)
		{
			if (string.IsNullOrEmpty(installid))
				return;
			IAppRuntime runtime = AppRuntimeFactory.Instance(installid);
			// This method checks the resolved runtime for null and returns without touching it.
			// SetBreakpoint and ClearBreakpoint above do not make that check.
			if (runtime == null)
				return;
			// The collection maps each rule id to the brick ids that carry breakpoints in it, for
			// example {"R1": [3, 5]}. It is handed to the runtime in one call together with the
			// debugger id.
			runtime.Debugger.SetBreakpointCollection(debuggerId, collection);
		}


            /// <inheritdoc/>
		public void StartDebugging(string installId, DebugStatusInformationSet set)
		{
			if (string.IsNullOrEmpty(installId))
				return;
			IAppRuntime runtime = AppRuntimeFactory.Instance(installId);
			if (runtime == null) 
				return;
			// The flag is set on the incoming set before the runtime handles it, so the runtime
			// always sees debug mode as active, whatever value the caller sent.
			set.IsDebugModusActive = true;
			runtime.Debugger.HandleDebugStatusInformationSet(set);
		}

	   /// <inheritdoc/>
		public void StopDebugging(string installId, string dmUserName, string userLogin, string machineName)
		{
			if (string.IsNullOrEmpty(installId))
				return;
			IAppRuntime runtime = AppRuntimeFactory.Instance(installId);
			if (runtime == null)
				return;
			// The stop runs first, and only then is debug mode switched off. Both calls are keyed
			// by dmUserName.
			runtime.Debugger.StopDebugging(dmUserName);
			runtime.Debugger.SetDebugModus(false, dmUserName);
		}

		/// <inheritdoc/>
        public void SetWatchedTableEntryCollection(string installId, List<TableWatch> listOfWatchedEntries, string debuggerId)
        {
            if (string.IsNullOrEmpty(installId))
                return;
            // The watched table entries are passed to the runtime together with the id of the
            // debugger that sent them.
            AppRuntimeFactory.Instance(installId).Debugger.SetWatchedTableEntryCollection(debuggerId, listOfWatchedEntries);
        }

	       /// <inheritdoc/>
	    public void SetWatchedBricksCollection(string installId, List<string> listOfWatchedBricks, string debuggerId)
	    {
		    if (string.IsNullOrEmpty(installId))
			    return;
		    // The list of watched brick names goes to the runtime tagged with the debugger id, in
		    // the same way as the table watches.
		    AppRuntimeFactory.Instance(installId).Debugger.SetWatchedBricksCollection(debuggerId, listOfWatchedBricks);
	    }

	         /// <inheritdoc/>
	    public void ContinueExecution(string installid, string debuggerId)
        {
			if (string.IsNullOrEmpty(installid))
				return;
			// Execution resumes for the given debugger id only; no rule or brick position is
			// involved.
			AppRuntimeFactory.Instance(installid).Debugger.ContinueExecution(debuggerId);
        }

        /// <inheritdoc/>
        public void StepExecution(string installid, string ruleId, int brickId, string debuggerId)
        {
			if (string.IsNullOrEmpty(installid))
				return;
			AppRuntimeFactory.Instance(installid).Debugger.StepExecution(debuggerId);
        }

         /// <inheritdoc/>
        public void StepOverExecution(string installid, string ruleId, int brickId, string debuggerId)
        {
			if (string.IsNullOrEmpty(installid))
				return;
			// Unlike a plain step, a step over passes the current rule and brick id to the runtime
			// along with the debugger id.
			AppRuntimeFactory.Instance(installid).Debugger.StepOverExecution(debuggerId, ruleId, brickId);
        }

		/// <inheritdoc/>
        public void StepToNextRuleExecution(string installid, string ruleId, string debuggerId)
        {
			if (string.IsNullOrEmpty(installid))
				return;
			// The id of the rule being left is passed on together with the debugger id.
			AppRuntimeFactory.Instance(installid).Debugger.StepToNextRule(debuggerId, ruleId);
		}

	      /// <inheritdoc/>
		public void ClaimSoloDebuggingPrivilege(string installId, string dmUserLogin)
		{
			if (string.IsNullOrEmpty(installId))
				return;
			// The solo privilege is claimed in the name of the debugger user login, not a debugger
			// id.
			AppRuntimeFactory.Instance(installId).Debugger.ClaimSoloDebuggingPrivilege(dmUserLogin);
		}

                /// <inheritdoc/>
		public void BroadcastClaimChange(string installId, string waveUser, string dmUser, NotifyCollectionChangedAction action)
		{
            if (string.IsNullOrEmpty(installId))
                return;
			// The install id is passed to the runtime's Debugger again, alongside both user names.
			// The action says how the claim set changed, for example Add or Remove.
			AppRuntimeFactory.Instance(installId).Debugger.RecognizeClaimChange(installId, waveUser, dmUser, action);
		}
		/// <inheritdoc/>
		public void SetIsSendingEnvInformation(string installid, bool isSendingEnvInformation, string debuggerId)
		{
			// Switches, per debugger id, whether environment information is sent to that debugger.
			AppRuntimeFactory.Instance(installid).Debugger.SetIsSendingEnvInfo(debuggerId, isSendingEnvInformation);
		}
		/// <inheritdoc/>
		public void SetIsSendingWatchInformation(string installid, bool isSendingWatchInformation, string debuggerId)
		{
			// Switches, per debugger id, whether watch information is sent to that debugger.
			AppRuntimeFactory.Instance(installid).Debugger.SetIsSendingWatchInfo(debuggerId, isSendingWatchInformation);
		}
		/// <inheritdoc/>
		public void SetIsSendingDebugMessages(string installid, bool isSendingDebugMessages, string debuggerId)
		{
			// The flag is set as one property on the runtime's Debugger, not per debugger id as in
			// the two setters above.
			AppRuntimeFactory.Instance(installid).Debugger.IsSendingDebugMessages = isSendingDebugMessages;
		}
	}

	/// <summary>
	/// Each method forwards its own name, taken with nameof, and its arguments in declared order to
	/// IProxy.FakeInvoke. No runtime lookup and no install id check happen here.
	/// </summary>
	public class DebuggeeCommunicationApiMockUp : IDebuggeeCommunicationApi
	{
        /// <summary>
        /// Set once by the constructor and used by every method.
        /// </summary>
        private IProxy _proxy;
        public DebuggeeCommunicationApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        /// <summary>
        /// nameof keeps the string passed to FakeInvoke in step with the method name if the method
        /// is renamed.
        /// </summary>
        public void SendDebugModusStatus(string installId, DebugStatusInformationSet infoSet)
        {
            _proxy.FakeInvoke(nameof(SendDebugModusStatus), installId, infoSet);
        }

        public void SetBreakpoint(string installid, string ruleId, int brickId, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetBreakpoint), installid, ruleId, brickId, debuggerId);
        }

        public void ClearBreakpoint(string installid, string ruleId, int brickId, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(ClearBreakpoint), installid, ruleId, brickId, debuggerId);
        }

        public void ContinueExecution(string installid, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(ContinueExecution), installid, debuggerId);
        }

        public void StepExecution(string installid, string ruleId, int brickId, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(StepExecution), installid, ruleId, brickId, debuggerId);
        }

        public void StepOverExecution(string installid, string ruleId, int brickId, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(StepOverExecution), installid, ruleId, brickId, debuggerId);
        }

        public void StepToNextRuleExecution(string installid, string ruleId, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(StepToNextRuleExecution), installid, ruleId, debuggerId);
        }

        public void SetBreakpointCollection(string installid, Dictionary<string, List<int>> collection, string debuggerId)
        {
            // The whole breakpoint dictionary is handed over as a single argument object.
            _proxy.FakeInvoke(nameof(SetBreakpointCollection), installid, collection, debuggerId);
		}

        public void StartDebugging(string installId, DebugStatusInformationSet set)
        {
            _proxy.FakeInvoke(nameof(StartDebugging), installId, set);
        }

        public void StopDebugging(string installId, string userName, string userLogin, string machineName)
        {
            // All four stop arguments are forwarded, including login and machine name.
            _proxy.FakeInvoke(nameof(StopDebugging), installId, userName, userLogin, machineName);
        }

        public void SetWatchedTableEntryCollection(string installId, List<TableWatch> listOfWatchedEntries, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetWatchedTableEntryCollection), installId, listOfWatchedEntries, debuggerId);
        }

        public void SetWatchedBricksCollection(string installId, List<string> listOfWatchedBricks, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetWatchedBricksCollection), installId, listOfWatchedBricks, debuggerId);
        }

        public void ClaimSoloDebuggingPrivilege(string installId, string dmUserLogin)
        {
            _proxy.FakeInvoke(nameof(ClaimSoloDebuggingPrivilege), installId, dmUserLogin);
        }

        public void BroadcastClaimChange(string installId, string user, string dmUser, NotifyCollectionChangedAction action)
        {
            _proxy.FakeInvoke(nameof(BroadcastClaimChange), installId, user, dmUser, action);
        }

        public void SetIsSendingEnvInformation(string installid, bool isSendingEnvInformation, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetIsSendingEnvInformation), installid, isSendingEnvInformation, debuggerId);
        }

        public void SetIsSendingWatchInformation(string installid, bool isSendingWatchInformation, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetIsSendingWatchInformation), installid, isSendingWatchInformation, debuggerId);
        }

        public void SetIsSendingDebugMessages(string installid, bool isSendingDebugMessages, string debuggerId)
        {
            _proxy.FakeInvoke(nameof(SetIsSendingDebugMessages), installid, isSendingDebugMessages, debuggerId);
        }
    }
}
