/*
 * Supplies the base StaticRemoteTable with a fixed list of remote APIs. Each entry pairs an
 * assembly-qualified interface type name with the method names listed for it. The list is built
 * once in a static array and handed out through the Apis property, so every instance reports the
 * same entries. How the list is used is decided by the base class; this class only declares the
 * data.
 */
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.RemoteTable;

namespace CyroTix.Server.CoreApi.Lib.Network
{
	/// <summary>
	/// StaticRemoteTable that implements all serverside app apis with specified StaticRemoteMethods.
	/// </summary>
	public sealed class ClientRemoteCallTable : StaticRemoteTable, IClientRemoteCallTable
	{
		#region Public members

		/// <summary>
		/// Overrides the base table's API list. Nothing here depends on session or install, so
		/// every caller gets the same answer.
		/// </summary>
		public override RemoteApi[] Apis
		{
			get
			{
				// Returns the one shared array instance, not a copy, so a change a caller makes to
				// the array or its elements is seen by every instance.
				return ClientApis;
			}
		}

		#endregion

		#region Not Public members

        #region Static

        /// <summary>
        /// Readonly fixes only the reference; the array and its RemoteApi objects stay mutable.
        /// Call names repeat across entries (ClearCache is listed under four types), so an entry is
        /// identified by TypeName plus call name, not by the call name alone.
        /// </summary>
        private static readonly RemoteApi[] ClientApis = new RemoteApi[]
			{
				new RemoteApi
				{
					// Each TypeName is a string in "Namespace.Type, assembly" form, so the
					// compiler does not check it. Renaming an interface, its namespace, its
					// assembly or a listed method means updating these strings by hand.
					TypeName = "CyroTix.Server.CoreApi.Lib.IClientInfoApi, cyrotix.server.coreapi.lib",
					Calls = new[] {"DeactivateInstallId"},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Vfm.Common.Profiler.IProfilerClientApi, cyrotix.vfm.common",
					Calls = new[] {"ProfilerEnabled"},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Selection.Common.Server.ISelectionCacheApi, cyrotix.selection.common",
					Calls = new[] {"InitCache", "ClearCache", "AddComponent", "RemoveComponent", "UpdateComponent"},
				},

				new RemoteApi
				{
					TypeName = "CyroTix.Server.Configuration.Lib.AppCommunication.IConfigurationClientApi, cyrotix.server.configuration.lib",
					Calls = new[] {"ClearSvoAccessManagerCache"},
				},
				new RemoteApi
				{
					TypeName = "ZalroNor.ServerAPI.Debugger.IDebuggeeCommunicationApi, cyrotix.appstack.lib",
					Calls = new[]
						{
							"ClaimSoloDebuggingPrivilege",
							"SetBreakpoint",
							"ClearBreakpoint",
							"SetBreakpointCollection",
							"StartDebugging",
							"StopDebugging",
							"SetWatchedTableEntryCollection",
							"SetWatchedBricksCollection",
							"ContinueExecution",
							"StepExecution",
							"StepOverExecution",
							"StepToNextRuleExecution",
							"BroadcastClaimChange",
							"SetIsSendingEnvInformation",
							"SetIsSendingWatchInformation",
							"SendDebugModusStatus",
							"SetIsSendingDebugMessages"
						},
				},
				new RemoteApi
				{
					TypeName = "ZalroNor.ServerAPI.Debugger.IDebuggerCommunicationApi, cyrotix.appstack.lib",
					Calls = new[]
						{
							"BreakpointReached",
							"SendDebugMessage",
							"SendExceptionWarning",
							"SendForceStopDebugModus",
							"RequestFullDebugStatusSet",
							"RequestThreadDebuggerCollection",
							"OpenRuleInEditor",
							"KillDebugger",
							"KillAllDebuggers",
							"RequestDirectDebugModusStatusFromServer",
							"RegisterNewDebugger",
							"UnregisterDebugger",
							"RequestDebuggerIds",
							"GetCurrentClaimedUsers",
							"ReleaseClaim",
							"ClaimUserforDebugging"
						},
				},

				new RemoteApi
				{
					TypeName = "CyroTix.Dashboard.Lib.Viewer.API.IDashboardClientApi, cyrotix.dashboard.lib",
					Calls = new[] {"ClearCaches", "UpdateDashboardsFromServer"},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Server.CoreApi.Lib.IAppStackClientApi, cyrotix.server.coreapi.lib",
					Calls = new[] {"RefreshScriptCache", "EmptyCache", "ClearSvoCache"},
				},
				new RemoteApi
				{
					TypeName = "ZalroNor.ServerAPI.IRuleForwarder, cyrotix.appstack.lib",
					Calls = new[] {"ExecuteSpecificRule", "ExecuteRule"},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Server.VfmApi.Lib.ProgressDialog.IProgressDialogClientApi, cyrotix.server.vfmapi.lib",
					Calls = new[] {"ReportSetProgress", "ResetProgressBoundaries", "SetIsIndeterminate", "SetIcon"},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Toolkit.GUI.waveUserRequest.IWaveUserRequestForwarder, cyrotix.toolkitgui",
					Calls = new[] {"SendMessage", "ResponseMessage", "CloseWave", "KillWave"},
				},
				new RemoteApi
				{
					TypeName = "ZalroNor.ServerAPI.IAppStackCacheApi, cyrotix.appstack.lib",
					Calls = new[] {"ClearCache"},
				},
				new RemoteApi
				{
					TypeName = "ZalroNor.ServerAPI.IDatamanagementClientApi, cyrotix.appstack.lib",
					Calls = new[]
						{
							"LogOffDmUser",
							"UpdateStatusFromServer",
							"SetProgress",
							"ShowProblemsDialog",
							"ShowMessageBoxWait",
							"ShowInputBoxWait"
						},
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Server.Network.Lib.Callable.ICallableCache, cyrotix.server.network.lib",
					Calls = new[] { "ClearCache", "ClearSpecificCache" },
				},
				new RemoteApi
				{
					TypeName = "CyroTix.Process.Lib.Server.ISvoCacheApi, cyrotix.process.lib",
					Calls = new[] {"ClearCache"},
				}
			};

	    #endregion

	    #endregion
	}
}
