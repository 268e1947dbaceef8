/*
 * Holds the debugger side of the remote API. DebuggerApiFilter decides, per incoming call, whether
 * the calling debugger user may use that method. DebuggerCommunicationApi carries the calls, and a
 * mock-up forwards them through an IProxy. Event reports go to the controller in
 * DebuggerInstanceManager and are dropped when none is set; these are breakpoints, messages,
 * exception warnings, forced stops and opening a rule. The remaining calls resolve the runtime for
 * the install id and work through its Debugger, whose list of registered debuggers is also what
 * the filter checks against.
 */
using ZalroNor.Context;
namespace ZalroNor.ServerAPI.Debugger
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Principal;

	using CyroTix.Framework.Logging;
	using CyroTix.Framework.Session;
	using ZalroNor.Debugger;
	using ZalroNor.Profiler;
	using CyroTix.Server.Network.Lib;
	using CyroTix.Server.Network.Lib.AppCommunication;
	using CyroTix.Server.Network.Lib.Callable;
	using CyroTix.Server.Network.Lib.RemoteTable;
    using CyroTix.Framework.Unity;

    /// <summary>
	/// determines what part of the debugger api can be used by a given debugger.
	/// the rest is filtered out for this instance.
	/// </summary>
	[Serializable]
    public class DebuggerApiFilter : IAppCommunicationFilter
	{
		/// <summary>
		/// Resolved once from the Unity container; it maps each call's target to the method
		/// information whose parameters are inspected.
		/// </summary>
		readonly IClientRemoteCallTable _remoteTable;
		readonly string _dmUser;
		
		public DebuggerApiFilter(SecurityToken securityToken)
		{
			_remoteTable = UnityBase.Resolve<IClientRemoteCallTable>();
			// The debugger user is fixed when the filter is built, so one filter instance checks
			// calls for one user only.
			_dmUser = securityToken.UserId;
		}
		
		/// <summary>
		/// Returns true to let the call through and false to filter it out.
		/// </summary>
		public bool Filter(AppCommunicationCallMessage msg, IAppCommunicationEndPoint endpoint)
		{
			// methods with a parameter named "installId" in any letter case are checked, except
			// registering a new debugger, which has no registration to check yet.
			var method = _remoteTable.ResolveMethod(msg.TargetMethod);
			// An index of -1 means no check. That covers RegisterNewDebugger and any method
			// without an installId parameter. For a method whose first parameter is "installid",
			// the case-insensitive match finds index 0.
			var paramIdx = method.Name == nameof(IDebuggerCommunicationApi.RegisterNewDebugger) ? -1 : Array.FindIndex(method.GetParameters(), n => string.Equals(n.Name, "installId", StringComparison.OrdinalIgnoreCase));
			if (paramIdx != -1)
			{
				// The argument at the matched position is taken as the install id, and the cast
				// expects a string there.
				var installId = (string)msg.Args[paramIdx];
				// The default runtime is used here, and its registered debuggers come back as
				// pairs: debugger user as key, install id as value.
				var tmp = AppRuntimeFactory.Instance().Debugger.GetListOfRegisteredDebuggers();
				// With {"u1": "i1"} registered, user u1 passes for install i1 but is refused for
				// i2. User u2 is refused for both.
				if (tmp.Where(n => n.Value == installId).Any(m => m.Key == _dmUser))
				{
					return true;
				}
				return false;
			}
			// Methods that carry no install id are never filtered.
			return true;
		}
	}

    /// <summary>
	/// runs on the debugger client process
	/// 
	/// api interface used by the debuggees to communicate with this particular
	/// debugger
	/// </summary>
    public class DebuggerCommunicationApi : IDebuggerCommunicationApi
	{
		public Dictionary<string, string> GetCurrentClaimedUsers(string installId)
		{
			// An empty install id yields null, not an empty dictionary.
			if (string.IsNullOrEmpty(installId))
                return null;

			return AppRuntimeFactory.Instance(installId).Debugger.GetCurrentClaimedUsers(installId);  
		}

		public void ReleaseClaim(string installId, string claimedUser)
		{
			if (string.IsNullOrEmpty(installId))
                return;

			// Releasing a claim releases the thread debugger held for the claimed user.
			AppRuntimeFactory.Instance(installId).Debugger.ReleaseThreadDebugger(claimedUser);
		}

		public void BreakpointReached(string installid, BreakPointInformationSet infoSet)
		{
            // Without a registered controller, the breakpoint report is discarded.
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
			debugger.CatchBreakpoint(installid, infoSet);
		}

		public void SendDebugMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, string message)
		{
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
			debugger.CatchDebugMessage(installId, category, procAndthreadId, ruleId, brickName, message);
		}

		public void SendExceptionWarning(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, int brickId, string debuggerId, List<string> messages)
        {
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
            debugger.CatchExceptionMessage(installId, category, procAndthreadId, ruleId, brickName, brickId, debuggerId, messages);
        }

		public void SendForceStopDebugModus(string installId, DebugStatusInformationSet infoSet)
		{
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
			debugger.CatchForceStopDebugModus(installId, infoSet);
		}

		public DebugStatusInformationSet RequestFullDebugStatusSet(string installId, string userName)
        {
			// The status set is generated for the named user by the install's runtime.
			return AppRuntimeFactory.Instance(installId).Debugger.GenerateDebugStatusInformationSetforUser(userName);
        }

		/// <summary>
		/// requests a dictionary containing thread debuggers
		/// </summary>
        public Dictionary<string, string> RequestThreadDebuggerCollection(string installId)
        {
			return AppRuntimeFactory.Instance(installId).Debugger.GenerateThreadDebuggerCollection();
        }

		public void OpenRuleInEditor(string installId, string ruleId)
        {
            IDebugController debugger = DebuggerInstanceManager.Instance();
            if (debugger == null)
                return;
            debugger.OpenRuleInEditor(installId, ruleId);
        }

		public DebugStatusInformationSet RequestDirectDebugModusStatusFromServer(string installId)
		{
			// Returns null for an empty install id, without asking the runtime.
			if (string.IsNullOrEmpty(installId))
				return null;
			return AppRuntimeFactory.Instance(installId).Debugger.RequestDirectDebugModusStatusFromServer();
		}

		public void KillDebugger(string installid, string debuggerDmUserName)
		{
			// Ends one debugger, identified by its debugger user name; KillAllDebuggers below ends
			// every one.
			AppRuntimeFactory.Instance(installid).Debugger.KillDebugger(debuggerDmUserName);
		}

		public void KillAllDebuggers(string installid)
		{
			AppRuntimeFactory.Instance(installid).Debugger.KillAllDebuggers();
		}

		public bool ClaimUserforDebugging(string installId, string waveUserName, string dmUserLogin, string dmMachineName)
        {
            // An empty install id returns false without attempting a claim.
            if (string.IsNullOrEmpty(installId))
                return false;
			return AppRuntimeFactory.Instance(installId).Debugger.ClaimUserforDebugging(waveUserName, dmUserLogin);
        }

		public void RegisterNewDebugger(string installid, string dmUserName)
		{
			// This registration is what DebuggerApiFilter checks for later calls that carry an
			// install id; RegisterNewDebugger itself is exempt from that check.
			AppRuntimeFactory.Instance(installid).Debugger.RegisterDebugger(dmUserName);
		}

		public void UnregisterDebugger(string installid, string dmUser)
		{
			AppRuntimeFactory.Instance(installid).Debugger.UnregisterDebugger(dmUser);
		}

		public Dictionary<string, string> RequestDebuggerIds(string installid)
		{
			// Returns the same user-to-install-id dictionary that the filter reads.
			return AppRuntimeFactory.Instance(installid).Debugger.GetListOfRegisteredDebuggers();
		}
	}

	/// <summary>
	/// Each call is forwarded as its method name and arguments to FakeInvoke, and the result is
	/// cast to the return type. For the bool ClaimUserforDebugging, a null result cannot be unboxed
	/// and throws.
	/// </summary>
	public class DebuggerCommunicationApiMockUp : IDebuggerCommunicationApi
	{
        private IProxy _proxy;
        public DebuggerCommunicationApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public Dictionary<string, string> GetCurrentClaimedUsers(string installId)
        {
            return (Dictionary<string, string>)_proxy.FakeInvoke(nameof(GetCurrentClaimedUsers), installId);
        }

        public void ReleaseClaim(string installId, string claimedUser)
        {
            _proxy.FakeInvoke(nameof(ReleaseClaim), installId, claimedUser);
        }

        public bool ClaimUserforDebugging(string installId, string waveUserName, string dmUserLogin, string dmMachineName)
        {
            return (bool)_proxy.FakeInvoke(nameof(ClaimUserforDebugging), installId, waveUserName, dmUserLogin, dmMachineName);
        }

        public void KillDebugger(string installid, string debuggerDmUserName)
        {
            _proxy.FakeInvoke(nameof(KillDebugger), installid, debuggerDmUserName);
        }

        public void KillAllDebuggers(string installid)
        {
            _proxy.FakeInvoke(nameof(KillAllDebuggers), installid);
        }

        public void RegisterNewDebugger(string installid, string dmUserName)
        {
            _proxy.FakeInvoke(nameof(RegisterNewDebugger), installid, dmUserName);
        }

        public void UnregisterDebugger(string installid, string dmUserName)
        {
            _proxy.FakeInvoke(nameof(UnregisterDebugger), installid, dmUserName);
        }

        public Dictionary<string, string> RequestDebuggerIds(string installid)
        {
            return (Dictionary<string, string>)_proxy.FakeInvoke(nameof(RequestDebuggerIds), installid);
        }

        public void BreakpointReached(string installid, BreakPointInformationSet infoSet)
        {
            _proxy.FakeInvoke(nameof(BreakpointReached), installid, infoSet);
        }

        public void SendDebugMessage(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, string message)
        {
            _proxy.FakeInvoke(nameof(SendDebugMessage), installId, category, procAndthreadId, ruleId, brickName, message);
        }

        public void SendExceptionWarning(string installId, LogCategories category, string procAndthreadId, string ruleId, string brickName, int brickId, string debuggerId, List<string> messages)
        {
            _proxy.FakeInvoke(nameof(SendExceptionWarning), installId, category, procAndthreadId, ruleId, brickName, brickId, debuggerId, messages);
        }

        public void SendForceStopDebugModus(string installId, DebugStatusInformationSet infoSet)
        {
            _proxy.FakeInvoke(nameof(SendForceStopDebugModus), installId, infoSet);
        }

        public DebugStatusInformationSet RequestFullDebugStatusSet(string installId, string userName)
        {
            return (DebugStatusInformationSet)_proxy.FakeInvoke(nameof(RequestFullDebugStatusSet), installId, userName);
        }

        public Dictionary<string, string> RequestThreadDebuggerCollection(string installId)
        {
            return (Dictionary<string, string>)_proxy.FakeInvoke(nameof(RequestThreadDebuggerCollection), installId);
        }

        public void OpenRuleInEditor(string installId, string ruleId)
        {
            _proxy.FakeInvoke(nameof(OpenRuleInEditor), installId, ruleId);
        }

        public DebugStatusInformationSet RequestDirectDebugModusStatusFromServer(string installId)
        {
            return (DebugStatusInformationSet)_proxy.FakeInvoke(nameof(RequestDirectDebugModusStatusFromServer),installId);
        }
    }
}
