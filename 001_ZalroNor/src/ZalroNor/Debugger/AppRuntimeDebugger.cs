/*
 * Lets a remote debugger halt rule execution in this process at chosen bricks, inspect the value
 * and context there, and step on. Claims in the static ThreadDebuggerDictionary map an executing
 * user, or "" for all users, to a debugger user. That debugger's IsInDebugModus flag, breakpoints,
 * watched bricks and watched table fields then decide in CheckIfHaltExecution whether the running
 * thread stops. A stopping thread takes the single _reachedBreakPoint slot, sends a
 * BreakPointInformationSet and blocks on an AutoResetEvent until a continue, step or stop command
 * from the resolved debugger releases it, possibly leaving step state for later checks. Claims and
 * registrations are managed on the server and mirrored to clients, status sets travel between
 * GenerateDebugStatusInformationSet and HandleDebugStatusInformationSet, and the DebugStack
 * methods keep per-token, per-thread call histories whose depth counts nested starts.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CyroTix.AppStack.Util;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Debug;
using CyroTix.Toolkit.DebugViewModels;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using ZalroNor.ServerAPI.Debugger;
using ZalroNor.Util;

namespace ZalroNor.Debugger
{
	/// <summary>
	/// One instance per install id; halt and step state live per instance, while claims and
	/// registrations are static and shared by every instance in the process.
	/// </summary>
	public sealed class AppRuntimeDebugger
	{
		/// <summary>
		/// Describes the one halted thread: where it stopped, the event it blocks on, and the user
		/// id it ran under, which GetThreadDebugger prefers when resolving who may resume it.
		/// </summary>
		private class BreakPointInfo
		{
			internal string ScriptId;
			internal int AdapterId;
			internal AutoResetEvent AutoResetEvent;
			internal Guid? DebuggerId;
			internal string DebuggedThreadOwnerId;
		}

		public class DebugViewModelContainer
		{
			/// <summary>
			/// If the value is not an instance of the given type, its runtime type is reported
			/// instead; e.g. a boxed 5 passed with typeof(string) yields DebugValueType Int32.
			/// </summary>
			public DebugViewModelContainer(object debugValue, Type debugType)
			{
				OriginalDebugValue = debugValue;
				DebugValueType = debugType;
				if (debugValue != null && !debugType.IsInstanceOfType(debugValue))
				{
					DebugValueType = debugValue.GetType();
				}
			}

			public object OriginalDebugValue { get; }
			public Type DebugValueType { get; }
			/// <summary>
			/// Starts as the raw value in CheckSerializableAttributAndDebugViewModel and is
			/// replaced by a string, list or view model when the raw value is not to be sent as is.
			/// </summary>
			public object SerializeableDebugValue { get; set; }
		}

		private class DebuggerInfo
		{
			internal Guid DebuggerId;
			internal string DebuggerUserName;
			internal string DebugTargetUserName;

			public DebuggerInfo(string debuggerUserName, string debugTargetUserName)
			{
				DebuggerUserName = debuggerUserName;
				DebugTargetUserName = debugTargetUserName;
			}
		}

		/// <summary>
		/// Static claim table shared by all instances: the key is the executed user's id, or "" for
		/// a claim over every user, and the value names the debugger user.
		/// </summary>
		private static readonly ConcurrentDictionary<string, DebuggerInfo> ThreadDebuggerDictionary = new ConcurrentDictionary<string, DebuggerInfo>();
		private static readonly ReaderWriterLock _registeredDebuggersLock = new ReaderWriterLock();
		/// <summary>
		/// Debugger user name to the install id it registered on; writes and snapshots go through
		/// _registeredDebuggersLock.
		/// </summary>
		private static readonly ConcurrentDictionary<string, string> RegisteredDebuggers = new ConcurrentDictionary<string, string>(); //Username=>InstallId
		/// <summary>
		/// Per debugger user, whether debugging is on; GetAnyDebugModus is true if any entry is.
		/// </summary>
		public ConcurrentDictionary<string, bool> IsInDebugModus { get; private set; } = new ConcurrentDictionary<string, bool>();

		/// <summary>
		/// Per debugger user, lowercased script id to brick (adapter) ids; the dictionary itself is
		/// also the lock object for every access to this map.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, List<int>>> _breakPointDictionary = new Dictionary<string, Dictionary<string, List<int>>>();
		private readonly string _installId;
		private readonly ReaderWriterLock _reachedBreakpointLock = new ReaderWriterLock();
		/// <summary>
		/// User id of the thread that last entered CheckIfHaltExecution, used as a fallback in
		/// GetThreadDebugger.
		/// </summary>
		private string _brickExecutionUserName;
		/// <summary>
		/// Single halt slot, null while no thread is halted.
		/// </summary>
		private BreakPointInfo _reachedBreakPoint;
		private ConcurrentDictionary<string, bool> _sendEnvInformation = new ConcurrentDictionary<string, bool>();
		private ConcurrentDictionary<string, bool> _sendWatchInformation = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Pending step state, all cleared when a thread halts: _step halts the next brick on the
		/// last halted thread, _ruleStep does so once another script is reached,
		/// _singleUseBreakpoint halts at one script and brick on any thread.
		/// </summary>
		private Tuple<string, int> _step;
		private Tuple<string, int> _ruleStep;
		/// <summary>
		/// Managed thread id of the thread that halted last, compared by the step checks.
		/// </summary>
		private int _lastDebuggedThread;
		private Tuple<string, int> _singleUseBreakpoint;
		public ConcurrentDictionary<string, List<TableWatch>> WatchedTableEntryCollection { get; private set; } = new ConcurrentDictionary<string, List<TableWatch>>(); //weil lockign nicht so einfach geht, is es einfacher alles zu überschreiben
		public ConcurrentDictionary<string, List<string>> WatchedBricksCollection { get; private set; } = new ConcurrentDictionary<string, List<string>>();
		private readonly ThreadSafeDictionary<string, CallHistory> _callHistories = new ThreadSafeDictionary<string, CallHistory>();
		private string _debugStatusSetterUserName;
		private string _debugStatusSetterUserWinLogin;
		private string _debugStatusSetterUserMachineName;

		public AppRuntimeDebugger(string installId, AppRuntime parentInstance)
		{
			_installId = installId;
			ParentRuntimeInstance = parentInstance;
		}

		public AppRuntime ParentRuntimeInstance { get; internal set; }
		public string InstallId => _installId;
		public bool IsSendingDebugMessages { get; set; }

		public bool GetAnyDebugModus()
		{
			return IsInDebugModus.Any(n => n.Value);
		}

		/// <summary>
		/// A solo claim ("") counts as debugging for every user without consulting IsInDebugModus;
		/// otherwise the user's own claim decides which debugger's flag is read.
		/// </summary>
		public bool GetDebugModusByWaveUser(string waveUser)
		{
			if (ThreadDebuggerDictionary.ContainsKey(""))
			{
				return true;
			}
			if (!ThreadDebuggerDictionary.Any())
			{
				return false;
			}
			if (!ThreadDebuggerDictionary.ContainsKey(waveUser))
			{
				return false;
			}

			var debugger = ThreadDebuggerDictionary[waveUser].DebuggerUserName;

			return GetDebugModusByDmUser(debugger);
		}

		public bool GetDebugModusByDmUser(string debugger)
		{
			if (!IsInDebugModus.ContainsKey(debugger))
			{
				return false;
			}
			return IsInDebugModus[debugger];
		}

		/// <summary>
		/// State changes only when the flag flips, but on the server the status message to the
		/// debuggee side is sent even when nothing changed.
		/// </summary>
		public void SetDebugModus(bool isDebugging, string dmUserName)
		{
			var oldDebuggingValue = false;

			if (IsInDebugModus.ContainsKey(dmUserName))
			{
				oldDebuggingValue = IsInDebugModus[dmUserName];
			}

			if (isDebugging != oldDebuggingValue)
			{
				IsInDebugModus[dmUserName] = isDebugging;
				ParentRuntimeInstance.ClearCache(false);

				// Enabling creates empty breakpoint and watched-brick entries, which
				// CheckIfHaltExecution indexes directly for this debugger.
				if (isDebugging)
				{
					lock (_breakPointDictionary)
					{
						if (!_breakPointDictionary.ContainsKey(dmUserName) || _breakPointDictionary[dmUserName] == null)
						{
							SetBreakpointCollection(dmUserName, new Dictionary<string, List<int>>());
						}
					}
					if (!WatchedBricksCollection.ContainsKey(dmUserName) || WatchedBricksCollection[dmUserName] == null)
					{
						SetWatchedBricksCollection(dmUserName, new List<string>());
					}
				}
			}

			if (!CallableFactory.IsClient)
			{
				var debugStatusInformationSet = new DebugStatusInformationSet
				{
					InstallId = _installId,
					IsDebugModusActive = isDebugging
				};

				AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>().SendDebugModusStatus(_installId, debugStatusInformationSet);
			}
		}

		/// <summary>
		/// Keys are lowercased to match the lowercased script ids compared in CheckIfHaltExecution;
		/// two keys differing only in case make ToDictionary throw. A null collection is stored as
		/// null.
		/// </summary>
		internal void SetBreakpointCollection(string dmUser, Dictionary<string, List<int>> collection)
		{
			if (collection != null)
			{
				collection = collection.ToDictionary(n => n.Key.ToLowerInvariant(), m => m.Value);
			}
			lock (_breakPointDictionary)
			{
				_breakPointDictionary[dmUser] = collection;
			}
		}

		/// <summary>
		/// Needs an existing breakpoint entry for debuggerId, as created by SetDebugModus,
		/// RegisterDebugger or SetBreakpointCollection; a brick already set is not added twice.
		/// </summary>
		internal void SetBreakPoint(string debuggerId, string ruleId, int brickId)
		{
			ruleId = ruleId.ToLowerInvariant();
			lock (_breakPointDictionary)
			{
				if (!_breakPointDictionary[debuggerId].ContainsKey(ruleId))
				{
					_breakPointDictionary[debuggerId].Add(ruleId, new List<int>());
				}
				if (!_breakPointDictionary[debuggerId][ruleId].Contains(brickId))
				{
					_breakPointDictionary[debuggerId][ruleId].Add(brickId);
				}
			}
		}

		/// <summary>
		/// A missing rule or brick leaves the map unchanged.
		/// </summary>
		internal void RemoveBreakPoint(string debuggerId, string ruleId, int brickId)
		{
			ruleId = ruleId.ToLowerInvariant();
			lock (_breakPointDictionary)
			{
				if (!_breakPointDictionary[debuggerId].ContainsKey(ruleId))
				{
					return;
				}

				if (!_breakPointDictionary[debuggerId][ruleId].Contains(brickId))
				{
					return;
				}

				_breakPointDictionary[debuggerId][ruleId].Remove(brickId);
			}
		}

		internal void ClearAllBreakpoints(string debuggerId, string ruleId)
		{
			lock (_breakPointDictionary)
			{
				if (string.IsNullOrEmpty(ruleId))
				{
					// An empty rule id clears all breakpoints of this debugger.
					Dictionary<string, List<int>> breakpoints;
					if (_breakPointDictionary.TryGetValue(debuggerId, out breakpoints) && breakpoints != null)
					{
						breakpoints.Clear();
					}
					return;
				}
				// A non-empty rule id removes only that rule's list, with the key lowercased as on
				// insert.
				_breakPointDictionary[debuggerId].Remove(ruleId.ToLowerInvariant());
			}
		}

		/// <summary>
		/// Called per brick: resolves the debugger for the thread's user, decides from breakpoints,
		/// step state, field-watch signal and watched bricks whether to halt, and if so publishes
		/// the halt and blocks the calling thread until a debugger command sets its event.
		/// </summary>
		public void CheckIfHaltExecution(string scriptId, int adapterId, string functionIdentifier, object debugValue, Type givenDebugValueType, IAppContext envParam)
		{
			var securityToken = SecurityToken.FromThread();
			// Kept so commands arriving on other threads can still resolve this user's debugger in
			// GetThreadDebugger.
			_brickExecutionUserName = securityToken.UserId;

			var debuggerId = TryGetDebuggerId();
			if (debuggerId == null)
			{
				return;
			}
			var dmUserName = debuggerId;
			if (!GetDebugModusByDmUser(dmUserName))
			{
				return;
			}
			if (string.IsNullOrEmpty(scriptId))
			{
				return;
			}
			var continueWithoutHalt = true;

			// Lowercased to match the keys written by the breakpoint setters and the step
			// commands.
			scriptId = scriptId.ToLowerInvariant();

			var fwbs = envParam.Find<FieldWatchBreakSignal>(RuleArgNames.FieldWatchBreakSignalName);

			// Fast path: with no step state, no breakpoint in this script, no field watch and no
			// watched brick list, the thread runs on without building any debug data.
			// The breakpoints are read under the lock that the debugger's calls take to change them.
			lock (_breakPointDictionary)
			{
				if (_step == null && _ruleStep == null && _singleUseBreakpoint == null && !_breakPointDictionary[dmUserName].ContainsKey(scriptId) && fwbs == null && WatchedBricksCollection[dmUserName] == null)
				{
					return;
				}

				// An explicit breakpoint needs both the script and the brick id to match.
				if (_breakPointDictionary[dmUserName].ContainsKey(scriptId) && _breakPointDictionary[dmUserName][scriptId].Contains(adapterId))
				{
					continueWithoutHalt = false;
				}
			}

			// A step halts only on the thread that halted last; e.g. after a halt on thread 12,
			// stepping halts the next brick run on thread 12 while other threads run on.
			if (continueWithoutHalt && _step != null)
			{
				if (Thread.CurrentThread.ManagedThreadId == _lastDebuggedThread)
				{
					continueWithoutHalt = false;
				}
			}
			// A rule step halts on that thread only once the current script differs from the rule
			// it was given.
			if (continueWithoutHalt && _ruleStep != null && _ruleStep.Item1 != scriptId)
			{
				if (Thread.CurrentThread.ManagedThreadId == _lastDebuggedThread)
				{
					continueWithoutHalt = false;
				}
			}
			// The step-over target halts on whichever thread reaches that script and brick first.
			if (continueWithoutHalt && _singleUseBreakpoint != null)
			{
				if (scriptId == _singleUseBreakpoint.Item1 && adapterId == _singleUseBreakpoint.Item2)
				{
					continueWithoutHalt = false;
				}
			}

			// The field-watch flag is consumed on every check that sees it set, even when another
			// condition already decided to halt.
			if (fwbs != null && fwbs.FieldWatchBreakpointReached)
			{
				fwbs.FieldWatchBreakpointReached = false;
				continueWithoutHalt = false;
			}

			// Watched bricks match on the function identifier, independent of script and brick id.
			if (continueWithoutHalt && WatchedBricksCollection != null && WatchedBricksCollection[dmUserName] != null && WatchedBricksCollection[dmUserName].Contains(functionIdentifier))
			{
				continueWithoutHalt = false;
			}

			if (continueWithoutHalt)
			{
				return;
			}

			// One thread halts at a time: a continue wakes only the thread in the breakpoint slot, so while
			// it holds one, another thread runs past instead of taking the slot over.
			_reachedBreakpointLock.AcquireWriterLock(10000);
			if (_reachedBreakPoint != null)
			{
				_reachedBreakpointLock.ReleaseLock();
				return;
			}

			// Step state is one-shot: halting here consumes any pending step, rule step or step
			// over.
			_singleUseBreakpoint = null;
			_ruleStep = null;
			_step = null;

			_lastDebuggedThread = Thread.CurrentThread.ManagedThreadId;
			// Created unsignalled, so the wait at the end blocks until a command calls Set.
			var autoResetEvent = new AutoResetEvent(false);
			_reachedBreakPoint = new BreakPointInfo
			{
				ScriptId = scriptId,
				AdapterId = adapterId,
				AutoResetEvent = autoResetEvent,
				DebuggedThreadOwnerId = securityToken.UserId
			};
			_reachedBreakpointLock.ReleaseLock();

			IsNullable(debugValue);

			var processName = Process.GetCurrentProcess().ProcessName;

			// Converts the value into something the debugger can receive; see
			// CheckSerializableAttributAndDebugViewModel.
			var wrapValue = CheckSerializableAttributAndDebugViewModel(securityToken, envParam, debugValue, givenDebugValueType);

			var callHistory = envParam.Find<CallHistory>(RuleArgNames.DebuggerCallStack);

			//you do not have to have a call history.
			if (callHistory != null && callHistory.Count > 100)
			{
				// Only the first 100 array entries are kept; e.g. with 150 entries, entries 0 to
				// 99 survive and WasCutOff is set. The name of entry 148 (Count - 2) seeds the
				// constructor before Clear empties it.
				var callHistoryArray = callHistory.ToArray();

				var callHistoryItems = callHistoryArray.Take(100).ToList();

				var cutOffCallHistory = new CallHistory(callHistoryArray.Skip(callHistory.Count - 2).First().RuleName);

				cutOffCallHistory.Clear();
				// Pushing from index 99 down to 0 makes entry 0 the last one pushed.
				for (var i = 99; i >= 0; i--)
				{
					cutOffCallHistory.Push(callHistoryItems[i]);
				}

				cutOffCallHistory.WasCutOff = true;

				callHistory = cutOffCallHistory;
			}

			IAppContext env = null;
			try
			{
				// Context data is sent only when this debugger turned it on; a context that cannot
				// be wrapped is sent as null.
				var isSendingEnvInformation = false;
				_sendEnvInformation.TryGetValue(dmUserName, out isSendingEnvInformation);
				if (isSendingEnvInformation)
				{
					env = new SerializableAppContext(envParam, !CallableFactory.IsClient);
				}
			}
			catch (Exception)
			{
				//5173: SerializableAppContext - kann teilweise nich Seriealisiert werden
				env = null;
			}

			var dc = AppCommunicationClientWrapper.GetCaller<IDebuggerCommunicationApi>();
			try
			{
				// TryGetValue sets the out value to false when no flag is stored, so the initial
				// true does not survive: without a stored true, the value is sent as its ToString
				// text.
				var isSendingWatchInformation = true;
				_sendWatchInformation.TryGetValue(dmUserName, out isSendingWatchInformation);
				if (!isSendingWatchInformation)
				{
					wrapValue.SerializeableDebugValue = wrapValue.SerializeableDebugValue?.ToString();
				}
			}
			catch
			{ }

			var breakpointSet = new BreakPointInformationSet(scriptId, adapterId, env, wrapValue.SerializeableDebugValue, wrapValue.DebugValueType, processName, dmUserName);

			breakpointSet.CallHistory = callHistory;

			// The debugger is notified before the wait; the thread then stays blocked, with no
			// timeout, until ContinueExecution, a step command or StopDebugging sets the event.
			dc.BreakpointReached(_installId, breakpointSet);

			WaitHandle.WaitAll(new WaitHandle[] { autoResetEvent });
		}

		/// <summary>
		/// Picks a representation in a fixed order where the first match wins: null, writers and
		/// readers, DataRow, byte arrays, IDebugValue, ILhDataTable, non-generic value types and
		/// strings, enumerables, serializable types, DebuggerDisplay, then a type label. Returning
		/// with SerializeableDebugValue still equal to the value means it is sent as is.
		/// </summary>
		public static DebugViewModelContainer CheckSerializableAttributAndDebugViewModel(SecurityToken securityToken, object env, object debugValue, Type givenDebugValueType)
		{
			var debugWrapper = new DebugViewModelContainer(debugValue, givenDebugValueType);

			debugWrapper.SerializeableDebugValue = debugValue;
			if (debugValue == null)
			{
				return debugWrapper;
			}
			// Writers, readers and byte arrays are sent only as their type name.
			if (debugValue is TextWriter)
			{
				debugWrapper.SerializeableDebugValue = debugValue.GetType().ToString();

				return debugWrapper;
			}

			if (debugValue is TextReader)
			{
				debugWrapper.SerializeableDebugValue = debugValue.GetType().ToString();
				return debugWrapper;
			}

			if (debugValue is DataRow)
			{
				debugWrapper.SerializeableDebugValue = new DebugDataRowViewModel((DataRow) debugValue);
				return debugWrapper;
			}

			if (debugValue is byte[])
			{
				debugWrapper.SerializeableDebugValue = debugValue.GetType().ToString();
				return debugWrapper;
			}

			var debugValue1 = debugValue as IDebugValue;
			if (debugValue1 != null)
			{
				debugWrapper.SerializeableDebugValue = debugValue1.GetDebugViewModel(env);
				return debugWrapper;
			}

			if (debugValue is ILhDataTable)
			{
				return debugWrapper;
			}

			// Strings are caught here before the enumerable branch, since string implements
			// IEnumerable.
			if (debugValue.GetType().IsValueType && !debugValue.GetType().IsGenericType || debugValue is string)
			{
				return debugWrapper;
			}

			var enumerable = debugValue as System.Collections.IEnumerable;
			if (enumerable != null)
			{
				// A generic, serializable collection whose type arguments are all serializable and
				// none involve IDebugValue is sent as is; e.g. List<int> passes. Anything else,
				// arrays included since they are not generic types, is rebuilt element by element
				// into a List<object>.
				if (!RekurseForDebugVieModelUse(debugValue.GetType()) && debugValue.GetType().IsGenericType && debugValue.GetType().IsSerializable && RekurseSerializability(debugValue.GetType()))
				{
					return debugWrapper;
				}

				var list = new List<object>();
				foreach (var enumerablePartObject in enumerable)
				{
					var debugVideModelObject = enumerablePartObject as IDebugValue;
					if (debugVideModelObject != null)
					{
						list.Add(debugVideModelObject.GetDebugViewModel(env));
					}
					else
					{
						if (enumerablePartObject == null)
						{
							list.Add(null);
						}
						else
						{
							// Elements are converted recursively with their own runtime type; null
							// elements stay null.
							var debugWrapper2 = CheckSerializableAttributAndDebugViewModel(securityToken, env, enumerablePartObject, enumerablePartObject.GetType());
							list.Add(debugWrapper2.SerializeableDebugValue);
						}
					}
				}

				debugWrapper.SerializeableDebugValue = list;
				return debugWrapper;
			}

			// Only non-enumerable values get here. They are kept when the given type is an array
			// of a [Serializable] element type, a generic serializable type with serializable
			// arguments, or otherwise when the runtime type has [Serializable]. A generic given
			// type failing the argument check skips the runtime attribute check.
			if (givenDebugValueType.IsArray && givenDebugValueType.GetElementType().GetCustomAttributes(typeof (SerializableAttribute), false).Any())
			{
				return debugWrapper;
			}

			if (givenDebugValueType.IsGenericType && givenDebugValueType.IsSerializable)
			{
				if (RekurseSerializability(givenDebugValueType))
				{
					return debugWrapper;
				}
			}
			else
			{
				if (debugValue.GetType().GetCustomAttributes(typeof (SerializableAttribute), false).Any())
				{
					return debugWrapper;
				}
			}

			// A [DebuggerDisplay] format on the runtime type is evaluated into a string.
			var displayAttr = debugValue.GetType().GetCustomAttributes(typeof (DebuggerDisplayAttribute), false).OfType<DebuggerDisplayAttribute>().FirstOrDefault();
			if (displayAttr != null)
			{
				debugWrapper.SerializeableDebugValue = DebugUtils.EvaluateDebuggerDisplay(debugValue, displayAttr.Value);
				return debugWrapper;
			}

			// Last resort: a translated label, a colon and the runtime type's short name.
			debugWrapper.SerializeableDebugValue = LHLang.Instance(securityToken).T("3428#type") + ": " + debugValue.GetType().Name;

			return debugWrapper;
		}

		/// <summary>
		/// True if the type or, recursively, any generic argument implements IDebugValue; e.g.
		/// List&lt;X&gt; is true when X does.
		/// </summary>
		private static bool RekurseForDebugVieModelUse(Type type)
		{
			if (type.IsGenericType)
			{
				if (type.GetGenericArguments().Any(n => (RekurseForDebugVieModelUse(n)))) return true;
			}
			return type.GetInterfaces().Contains(typeof(IDebugValue));
		}

		/// <summary>
		/// A generic serializable type counts only if every generic argument does, recursively;
		/// e.g. List&lt;T&gt; passes only when T is serializable.
		/// </summary>
		private static bool RekurseSerializability(Type type)
		{
			if (type.IsGenericType && type.IsSerializable)
			{
				return type.GetGenericArguments().All(n => (RekurseSerializability(n)));
			}

			return type.IsSerializable;
		}

		/// <summary>
		/// Sends the messages of the exception chain, outermost first with empty ones dropped,
		/// tagged C or S for client or server plus process and thread id, e.g. "S 4120 17". The
		/// debugger name is null when the thread's user has no claim.
		/// </summary>
		public void SendExceptionWarning(SecurityToken securityToken, string ruleId, string brickName, int brickId, Exception exc)
		{
			var debugger = TryGetDebuggerId();

			var textList = ExceptionUnwrapper(exc);
			var threadid = Thread.CurrentThread.ManagedThreadId;
			var processid = Process.GetCurrentProcess().Id;

			AppCommunicationClientWrapper.GetCaller<IDebuggerCommunicationApi>().SendExceptionWarning(securityToken.InstallId, LogCategories.Warning, (CallableFactory.IsClient ? "C" : "S") + " " + processid + " " + threadid, ruleId, brickName, brickId, debugger, textList);
		}

		private List<string> ExceptionUnwrapper(Exception exc)
		{
			var list = new List<string>();

			while (exc != null)
			{
				list.Add(exc.Message);
				exc = exc.InnerException;
			}

			list = list.Where(n => !string.IsNullOrEmpty(n)).ToList();

			return list;
		}

		/// <summary>
		/// Drops messages of other installs; message is a format string filled with args. On the
		/// server, a registered debugger bound to this token's install id turns sending on even
		/// while IsSendingDebugMessages is off.
		/// </summary>
		public void SendDebugMessage(SecurityToken securityToken, string ruleId, string brickName, string message, LogCategories category, params object[] args)
		{
			var installId = securityToken.InstallId;

			if (InstallId != installId)
			{
				return;
			}
			var threadid = Thread.CurrentThread.ManagedThreadId;
			var processid = Process.GetCurrentProcess().Id;

			var ac = AppCommunicationClientWrapper.GetCaller<IDebuggerCommunicationApi>();

			var isSendingDebugMessages = IsSendingDebugMessages;

			if (!CallableFactory.IsClient)
			{
				if (GetListOfRegisteredDebuggers().Any(n => n.Value == securityToken.InstallId))
				{
					isSendingDebugMessages = true;
				}
			}

			if (isSendingDebugMessages)
			{
				ac.SendDebugMessage(securityToken.InstallId, category, (CallableFactory.IsClient ? "C" : "S") + " " + processid + " " + threadid, ruleId, brickName, string.Format(message, args));
			}
		}

		/// <summary>
		/// True for null, any reference type and Nullable&lt;T&gt;; the test uses the static type
		/// T, not the runtime type.
		/// </summary>
		public static bool IsNullable<T>(T obj)
		{
			if (obj == null) { return true; }
			Type type = typeof(T);
			if (!type.IsValueType) { return true; }
			if (Nullable.GetUnderlyingType(type) != null) { return true; }
			return false;
		}

		private string GetThreadDebugger()
		{
			// The user of the halted thread, else of the last checked brick, takes precedence over
			// the caller's own token, because step commands arrive on a different thread than the halted one.
			var waveUser = _reachedBreakPoint?.DebuggedThreadOwnerId ?? _brickExecutionUserName ?? SecurityToken.FromThread().UserId;

			// A specific claim for the user wins over the solo claim here, whereas
			// TryGetDebuggerId checks the solo claim first.
			if (!ThreadDebuggerDictionary.ContainsKey(waveUser))
			{
				if (ThreadDebuggerDictionary.ContainsKey(""))
				{
					return ThreadDebuggerDictionary[""].DebuggerUserName;
				}
				else
				{
					return null;
				}
			}

			return ThreadDebuggerDictionary[waveUser].DebuggerUserName;
		}

		/// <summary>
		/// Same lookup as GetThreadDebugger for a given user: the user's own claim, else the solo
		/// claim, else null.
		/// </summary>
		private string GetDebuggerNameForUser(string user)
		{
			if (!ThreadDebuggerDictionary.ContainsKey(user))
			{
				if (ThreadDebuggerDictionary.ContainsKey(""))
				{
					return ThreadDebuggerDictionary[""].DebuggerUserName;
				}
				else
				{
					return null;
				}
			}
			return ThreadDebuggerDictionary[user].DebuggerUserName;
		}

		public bool IdIsDebuggerOfUser(string waveUser, string dmUser)
		{
			return (GetDebuggerNameForUser(waveUser) == dmUser);
		}

		/// <summary>
		/// Resolves the debugger for the calling thread's user: null without claims, the solo
		/// claim's debugger if one exists, otherwise the user's own claim or null.
		/// </summary>
		public string TryGetDebuggerId()
		{
			if (!ThreadDebuggerDictionary.Any())
			{
				return null;
			}

			if (ThreadDebuggerDictionary.ContainsKey(""))
			{
				return ThreadDebuggerDictionary[""].DebuggerUserName;
			}

			var securityToken = SecurityToken.FromThread();

			DebuggerInfo ClaimInfo;
			if (!ThreadDebuggerDictionary.TryGetValue(securityToken.UserId, out ClaimInfo))
			{
				return null;
			}

			return ClaimInfo.DebuggerUserName;
		}

		/// <summary>
		/// Resumes the halted thread if the resolved debugger is dmUser. Step and rule step are
		/// cleared, so the thread runs until a breakpoint or a pending step over. The event is set
		/// only after the slot is emptied and the lock released, which lets the next halt take the
		/// slot.
		/// </summary>
		internal void ContinueExecution(string dmUser)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}

			if (_reachedBreakPoint == null)
			{
				return;
			}

			_reachedBreakpointLock.AcquireWriterLock(10000);
			_step = null;
			_ruleStep = null;

			var tempResetEvent = _reachedBreakPoint.AutoResetEvent;

			_reachedBreakPoint = null;
			_reachedBreakpointLock.ReleaseLock();

			tempResetEvent.Set();
		}

		/// <summary>
		/// Arms a single step and resumes. CheckIfHaltExecution tests only that _step is set and
		/// compares the current thread with _lastDebuggedThread, not with the thread id stored in
		/// the tuple.
		/// </summary>
		internal void StepExecution(string dmUser)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}
			if (_reachedBreakPoint == null)
			{
				return;
			}

			_reachedBreakpointLock.AcquireWriterLock(10000);
			var lastDebuggedThreadID = Thread.CurrentThread.ManagedThreadId;

			_step = new Tuple<string, int> ("", lastDebuggedThreadID);

			var tempResetEvent = _reachedBreakPoint.AutoResetEvent;
			_reachedBreakPoint = null;
			_reachedBreakpointLock.ReleaseLock();

			tempResetEvent.Set();
		}

		/// <summary>
		/// Sets a one-time breakpoint at ruleId and brickId, lowercased to match, and resumes; it
		/// triggers on any thread and is cleared by the next halt.
		/// </summary>
		internal void StepOverExecution(string dmUser, string ruleId, int brickId)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}
			if (_reachedBreakPoint == null)
			{
				return;
			}

			_reachedBreakpointLock.AcquireWriterLock(10000);
			_step = null;
			_ruleStep = null;

			_singleUseBreakpoint = new Tuple<string, int>(ruleId?.ToLowerInvariant(), brickId);

			var tempResetEvent = _reachedBreakPoint.AutoResetEvent;
			_reachedBreakPoint = null;
			_reachedBreakpointLock.ReleaseLock();

			tempResetEvent.Set();
		}

		/// <summary>
		/// Resumes until the last halted thread runs a brick whose script is not ruleId; a pending
		/// step over is dropped.
		/// </summary>
		internal void StepToNextRule(string dmUser, string ruleId)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}
			if (_reachedBreakPoint == null)
			{
				return;
			}
			_reachedBreakpointLock.AcquireWriterLock(10000);
			_step = null;
			_singleUseBreakpoint = null;

			var lastDebuggedThreadID = Thread.CurrentThread.ManagedThreadId;

			_ruleStep = new Tuple<string, int>(ruleId?.ToLowerInvariant(), lastDebuggedThreadID);

			var tempResetEvent = _reachedBreakPoint.AutoResetEvent;
			_reachedBreakPoint = null;
			_reachedBreakpointLock.ReleaseLock();

			tempResetEvent.Set();
		}

		/// <summary>
		/// Clears step and step-over state, then wakes any halted thread and empties the slot
		/// without taking _reachedBreakpointLock. ContinueExecution then returns at its null check
		/// unless another thread halted in between. A pending rule step stays in place.
		/// </summary>
		internal void StopDebugging(string dmUser)
		{
			var user = GetThreadDebugger();

			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}

			_step = null;
			_singleUseBreakpoint = null;

			if (_reachedBreakPoint != null)
			{
				_reachedBreakPoint.AutoResetEvent.Set();
				_reachedBreakPoint = null;
			}
			ContinueExecution(dmUser);
		}

		public void SetWatchedTableEntryCollection(string dmUser, List<TableWatch> collection)
		{
			WatchedTableEntryCollection[dmUser] = collection;
		}

		/// <summary>
		/// True when the thread's debugger watches that field of that table.
		/// </summary>
		public bool QueryIfWatchedTableEntry(int tableNo, int fieldId)
		{
			if (WatchedTableEntryCollection == null)
			{
				return false;
			}

			var dmUser = TryGetDebuggerId();

			if (dmUser == null)
			{
				return false;
			}

			if (!WatchedTableEntryCollection.ContainsKey(dmUser))
			{
				return false;
			}

			if (WatchedTableEntryCollection[dmUser] == null)
			{
				return false;
			}

			return (WatchedTableEntryCollection[dmUser].Where(n => (n.TableNo == tableNo)).ToList().Any(n => n.FieldId == fieldId));
		}
		/// <summary>
		/// for changeevents which are not set from the user directly
		/// </summary>
		public void ReportChangeOfWatchedTableEntry(IAppContext env)
		{
			if (env == null)
			{
				return;
			}

			// Raises the flag that the next CheckIfHaltExecution on this context turns into a halt
			// and resets; the signal is added to the context if missing.
			var fwbs = env.Find<FieldWatchBreakSignal>(RuleArgNames.FieldWatchBreakSignalName);

			if (fwbs == null)
			{
				env.Add(new FieldWatchBreakSignal { FieldWatchBreakpointReached = true }, RuleArgNames.FieldWatchBreakSignalName, Side.Server);
			}
			else
			{
				fwbs.FieldWatchBreakpointReached = true;
			}
		}

		public void SetWatchedBricksCollection(string dmUser, List<string> collection)
		{
			WatchedBricksCollection[dmUser] = collection;
		}

		/// <summary>
		/// The "" key makes dmUserName the debugger of every user, overwriting any earlier solo
		/// claim; the name is also reported as status setter in status sets.
		/// </summary>
		public void ClaimSoloDebuggingPrivilege(string dmUserName)
		{
			ThreadDebuggerDictionary[""] = new DebuggerInfo(dmUserName, "");

			_debugStatusSetterUserName = dmUserName;
		}

		/// <summary>
		/// Server only. The first claim for a user wins and later ones return false; a successful
		/// claim is broadcast as Add, which clients apply in RecognizeClaimChange.
		/// </summary>
		public bool ClaimUserforDebugging(string waveUser, string dmUser)
		{
			if (CallableFactory.IsClient)
			{
				return false;
			}

			if (ThreadDebuggerDictionary.ContainsKey(waveUser))
			{
				return false;
			}

			var claimInfo = new DebuggerInfo(dmUser, waveUser);
			ThreadDebuggerDictionary.TryAdd(waveUser, claimInfo);
			AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>().BroadcastClaimChange(SecurityToken.FromThread().InstallId, waveUser, dmUser, NotifyCollectionChangedAction.Add);

			return true;
		}

		/// <summary>
		/// Server only; removes the claim and broadcasts Remove with the debugger that held it.
		/// </summary>
		public void ReleaseThreadDebugger(string waveUser)
		{
			if (CallableFactory.IsClient)
			{
				return;
			}

			if (ThreadDebuggerDictionary.ContainsKey(waveUser))
			{
				DebuggerInfo claimInfo = null;
				ThreadDebuggerDictionary.TryRemove(waveUser, out claimInfo);
				AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>().BroadcastClaimChange(SecurityToken.FromThread().InstallId, waveUser, claimInfo.DebuggerUserName, NotifyCollectionChangedAction.Remove);
			}
		}

		public Dictionary<string, string> GetCurrentDebuggerPairs(string installId)
		{
			if (CallableFactory.IsClient)
			{
				return null;
			}

			var pairs = new Dictionary<string, string>();

			// Iterates a copy so concurrent claim changes cannot disturb the loop; the solo claim
			// shows as "All Users". E.g. debugger D claiming a and b yields one entry D with "a,
			// b" in enumeration order.
			foreach (var kvp in new Dictionary<string, DebuggerInfo>(ThreadDebuggerDictionary))
			{
				var debugTargetUserName = kvp.Key;
				if (debugTargetUserName == "")
				{
					debugTargetUserName = "All Users";
				}
				var debuggerName = kvp.Value.DebuggerUserName;

				// Keyed by debugger name, so the targets of a debugger holding several claims are
				// joined into one entry.
				string existingTargets;
				pairs[debuggerName] = pairs.TryGetValue(debuggerName, out existingTargets) ? existingTargets + ", " + debugTargetUserName : debugTargetUserName;
			}

			return pairs;
		}

		/// <summary>
		/// Server only; a snapshot of executed user to debugger, the shape
		/// HandleThreadDebuggerDictionary reads back.
		/// </summary>
		public Dictionary<string, string> GetCurrentClaimedUsers(string installId)
		{
			if (CallableFactory.IsClient)
			{
				return null;
			}
			var callToReturn = new Dictionary<string, string>();

			foreach (var kvp in new Dictionary<string, DebuggerInfo>(ThreadDebuggerDictionary))
			{
				callToReturn.Add(kvp.Key, kvp.Value.DebuggerUserName);
			}

			return callToReturn;
		}

		/// <summary>
		/// Client-side mirror of server claim changes; Replace, Move and Reset are ignored and
		/// undefined action values throw.
		/// </summary>
		public void RecognizeClaimChange(string installId, string waveUser, string dmUser, NotifyCollectionChangedAction action)
		{
			if (!CallableFactory.IsClient)
			{
				return;
			}
			switch (action)
			{
				case NotifyCollectionChangedAction.Add:
					{
						var claimInfo = new DebuggerInfo(dmUser, waveUser);
						ThreadDebuggerDictionary.TryAdd(waveUser, claimInfo);
						break;
					}
				case NotifyCollectionChangedAction.Remove:
					{
						DebuggerInfo claimInfo;
						ThreadDebuggerDictionary.TryRemove(waveUser, out claimInfo);
						break;
					}
				case NotifyCollectionChangedAction.Replace:
					break;
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(action), action, null);
			}
		}

		/// <summary>
		/// Server only; status for the calling thread's user, where a solo claim always reads as
		/// debugging and sets IsGlobalDebugging.
		/// </summary>
		public DebugStatusInformationSet RequestDirectDebugModusStatusFromServer()
		{
			if (CallableFactory.IsClient)
			{
				return null;
			}

			var securityToken = SecurityToken.FromThread();
			var isDebugging = GetDebugModusByWaveUser(securityToken.UserId);
			var debugGlobal = ThreadDebuggerDictionary.ContainsKey("");

			var debugStatusInformationSet = new DebugStatusInformationSet
			{
				UserName = _debugStatusSetterUserName,
				InstallId = _installId,
				IsDebugModusActive = isDebugging,
				IsGlobalDebugging = debugGlobal
			};

			return debugStatusInformationSet;
		}

		/// <summary>
		/// Stored only when the thread's resolved debugger is dmUser; otherwise the call has no
		/// effect.
		/// </summary>
		public void SetIsSendingEnvInfo(string dmUser, bool isSendingEnvInfo)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}
			if (user != dmUser)
			{
				return;
			}
			_sendEnvInformation[dmUser] = isSendingEnvInfo;
		}

		/// <summary>
		/// Same guard as SetIsSendingEnvInfo.
		/// </summary>
		public void SetIsSendingWatchInfo(string dmUser, bool isSendingWatchInfo)
		{
			var user = GetThreadDebugger();
			if (user == null)
			{
				return;
			}

			if (user != dmUser)
			{
				return;
			}

			_sendWatchInformation[dmUser] = isSendingWatchInfo;
		}

		/// <summary>
		/// Server only, returns null while no debugger is registered. A user without a debugger
		/// gets a set with debugging off, whose third argument tells whether any registered
		/// debugger is bound to this install.
		/// </summary>
		public DebugStatusInformationSet GenerateDebugStatusInformationSetforUser(string userName)
		{
			if (CallableFactory.IsClient)
			{
				throw new Exception("no debug-management on client-processes");
			}

			if (!RegisteredDebuggers.Any())
			{
				return null;
			}

			var securityToken = SecurityToken.FromThread();
			var debuggerName = GetDebuggerNameForUser(userName);

			if (debuggerName == null)
			{
				bool amIDebugging = false;
				if (GetListOfRegisteredDebuggers().Any(n => n.Value == _installId))
				{
					amIDebugging = true;
				}

				return new DebugStatusInformationSet(_installId, false, amIDebugging, false, false, null, null, null, null);
			}

			return GenerateDebugStatusInformationSet(debuggerName);
		}

		/// <summary>
		/// Collects one debugger's state for transfer; on a client it throws. The status setter
		/// name comes from the last solo claim.
		/// </summary>
		public DebugStatusInformationSet GenerateDebugStatusInformationSet(string debuggerName)
		{
			if (CallableFactory.IsClient)
			{
				throw new Exception("Der Client kann niemals versuchen die Debugger zu verwalten");
			}

			if (!RegisteredDebuggers.Any())
			{
				return null;
			}

			var wbc = WatchedBricksCollection.ContainsKey(debuggerName) ? WatchedBricksCollection[debuggerName] : null;
			var wetc = WatchedTableEntryCollection.ContainsKey(debuggerName) ? WatchedTableEntryCollection[debuggerName] : null;

			var isSendingEnv = false;
			_sendEnvInformation.TryGetValue(debuggerName, out isSendingEnv);

			var isSendingWatch = false;
			_sendWatchInformation.TryGetValue(debuggerName, out isSendingWatch);

			var bpc = new Dictionary<string, List<int>>();

			// A copy is sent, so the debugger's calls can change the breakpoints while the set travels.
			lock (_breakPointDictionary)
			{
				if (_breakPointDictionary.ContainsKey(debuggerName))
				{
					// Each brick list is copied too; a null map or list stays null.
					bpc = _breakPointDictionary[debuggerName]?.ToDictionary(n => n.Key, n => n.Value?.ToList());
				}
			}

			var amIdebugging = false;

			// True when any registered debugger is bound to this runtime's install id.
			if (GetListOfRegisteredDebuggers().Any(n => n.Value == _installId))
			{
				amIdebugging = true;
			}

			return new DebugStatusInformationSet(_installId, GetDebugModusByDmUser(debuggerName), amIdebugging, isSendingEnv, isSendingWatch, bpc, wetc, wbc, _debugStatusSetterUserName);
		}

		public Dictionary<string, string> GenerateThreadDebuggerCollection()
		{
			return GetCurrentClaimedUsers(_installId);
		}

		/// <summary>
		/// Applies a status set: the message flag always, then for a named debugger its
		/// registration, breakpoints, watches, send flags and finally its debug mode, so the set's
		/// collections are in place before SetDebugModus acts. The two send flags are stored only
		/// when GetThreadDebugger resolves to that debugger.
		/// </summary>
		public void HandleDebugStatusInformationSet(DebugStatusInformationSet set)
		{
			if (set == null)
			{
				return;
			}

			if (set.IsSendingDebugMessages != IsSendingDebugMessages)
			{
				IsSendingDebugMessages = set.IsSendingDebugMessages;
			}

			if (set.UserName != null)
			{
				RegisterDebugger(set.UserName);

				SetBreakpointCollection(set.UserName, set.BreakPointcollection);
				SetWatchedBricksCollection(set.UserName, set.ListOfWatchedBricks);
				SetWatchedTableEntryCollection(set.UserName, set.ListOfWatchedEntries);
				SetIsSendingEnvInfo(set.UserName, set.IsSendingEnvInformation);
				SetIsSendingWatchInfo(set.UserName, set.IsSendingWatchInformation);

				SetDebugModus(set.IsDebugModusActive, set.UserName);
			}
		}

		/// <summary>
		/// Replaces all claims with the given user-to-debugger map, e.g. one from
		/// GetCurrentClaimedUsers.
		/// </summary>
		public void HandleThreadDebuggerDictionary(Dictionary<string, string> set)
		{
			ThreadDebuggerDictionary.Clear();

			foreach (var kvp in set)
			{
				var claimInfo = new DebuggerInfo(kvp.Value, kvp.Key);
				ThreadDebuggerDictionary[kvp.Key] = claimInfo;
			}
		}

		/// <summary>
		/// Server only. Registering a known name returns without notifying; a new one records this
		/// install id, makes sure a breakpoint entry exists and, after the lock is released, asks
		/// the install to send debug messages.
		/// </summary>
		public void RegisterDebugger(string dmUserName)
		{
			if (CallableFactory.IsClient)
				return;

			_registeredDebuggersLock.AcquireWriterLock(10000);
			if (RegisteredDebuggers.ContainsKey(dmUserName))
			{
				_registeredDebuggersLock.ReleaseLock();
				return;
			}

			RegisteredDebuggers[dmUserName] = InstallId;

			lock (_breakPointDictionary)
			{
				if (!_breakPointDictionary.ContainsKey(dmUserName))
				{
					_breakPointDictionary[dmUserName] = new Dictionary<string, List<int>>();
				}
			}

			_registeredDebuggersLock.ReleaseLock();

			var ac = AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>();
			var securityToken = SecurityToken.FromThread();
			ac.SetIsSendingDebugMessages(securityToken.InstallId, true, dmUserName);
		}

		/// <summary>
		/// Iterates a copy because KillDebugger removes entries.
		/// </summary>
		public void KillAllDebuggers()
		{
			foreach (var registeredDebugger in RegisteredDebuggers.ToList())
			{
				KillDebugger(registeredDebugger.Key);
			}
		}

		/// <summary>
		/// On the server, stops the debugger's halt, switches its mode off, removes the mode entry
		/// and tells both sides to stop. The claim and registration calls after that return at once
		/// on a client; the cache is cleared on both sides.
		/// </summary>
		public void KillDebugger(string dmUserName)
		{
			if (!CallableFactory.IsClient)
			{
				var debugStatusInformationSet = new DebugStatusInformationSet
				{
					InstallId = _installId,
					IsDebugModusActive = false,
					UserName = dmUserName
				};
				StopDebugging(dmUserName);
				SetDebugModus(false, dmUserName);
				bool nul = false;
				// SetDebugModus leaves the entry as false; removing it makes GetDebugModusByDmUser
				// return false by absence.
				IsInDebugModus.TryRemove(dmUserName, out nul);

				AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>().StopDebugging(_installId, dmUserName, "", "");
				AppCommunicationClientWrapper.GetCaller<IDebuggerCommunicationApi>().SendForceStopDebugModus(_installId, debugStatusInformationSet);
			}
			ReleaseAllClaimsOfDMUser(dmUserName);
			UnregisterDebugger(dmUserName);
			ParentRuntimeInstance.ClearCache(false);
		}

		private void ReleaseAllClaimsOfDMUser(string dmUserName)
		{
			// ToList takes the matching claims first, because ReleaseThreadDebugger removes from
			// the dictionary.
			foreach (var kvp in ThreadDebuggerDictionary.Where(n => n.Value.DebuggerUserName == dmUserName).ToList())
			{
				ReleaseThreadDebugger(kvp.Key);
			}
		}

		/// <summary>
		/// Server only; when no remaining debugger is bound to the install id the removed one had,
		/// the install is told to stop sending debug messages.
		/// </summary>
		public void UnregisterDebugger(string dmUserName)
		{
			if (CallableFactory.IsClient)
				return;

			_registeredDebuggersLock.AcquireWriterLock(10000);
			string installId;
			RegisteredDebuggers.TryRemove(dmUserName, out installId);
			_registeredDebuggersLock.ReleaseLock();

			if (!RegisteredDebuggers.Any(n => n.Value == installId))
			{
				var ac = AppCommunicationClientWrapper.GetCaller<IDebuggeeCommunicationApi>();
				var securityToken = SecurityToken.FromThread();
				ac.SetIsSendingDebugMessages(securityToken.InstallId, false, dmUserName);
			}
		}

		/// <summary>
		/// Snapshot under the reader lock; null on a client, so callers use it on the server only.
		/// </summary>
		public Dictionary<string, string> GetListOfRegisteredDebuggers()
		{
			if (CallableFactory.IsClient)
			{
				return null;
			}
			_registeredDebuggersLock.AcquireReaderLock(10000);
			var tempdebuggers = new Dictionary<string, string>(RegisteredDebuggers);
			_registeredDebuggersLock.ReleaseLock();

			return tempdebuggers;
		}

		internal string UniqueContextKey(IAppContext context)
		{
			return UniqueSecurityTokenKey(SecurityToken.FromThread());
		}

		/// <summary>
		/// Call histories are keyed per token and thread, e.g. "abc__12" for token abc on thread
		/// 12.
		/// </summary>
		internal string UniqueSecurityTokenKey(SecurityToken securityToken)
		{
			return securityToken.Token + "__" + Thread.CurrentThread.ManagedThreadId;
		}

		/// <summary>
		/// Closes a DebugStackAddStart: the progression stopper is popped in every case, the call
		/// history only in debug mode. Depth counts open starts; e.g. Start, Start, Stop, Stop goes
		/// 1, 2, 1, 0, and the history is removed at 0.
		/// </summary>
		internal void DebugStackAddStop(string id, IAppContext context)
		{
			//stop progressing regardless
			var packageProgressionStopper = context.Find(RuleArgNames.PackageProgressionStop) as PackageProgressionStopper;
			if (packageProgressionStopper != null)
			{
				packageProgressionStopper.Pop();
			}

			var securityToken = SecurityToken.FromThread();
			if (!GetDebugModusByWaveUser(securityToken.UserId))
				return;

			var key = UniqueContextKey(context);
			CallHistory stack;
			_callHistories.TryGetValue(key, out stack);

			if (stack != null)
			{
				lock (stack)
				{
					stack.Depth--;
					if (stack.Depth == 0)
					{
						_callHistories.RemoveSafe(key);
					}
				}
			}
		}

		/// <summary>
		/// Appends a rule id to the open history of this token and thread and attaches that history
		/// to the context once, where CheckIfHaltExecution reads it; without an open history
		/// nothing is recorded.
		/// </summary>
		internal void DebugStackAdd(string id, IAppContext context)
		{
			var securityToken = SecurityToken.FromThread();
			if (!GetDebugModusByWaveUser(securityToken.UserId))
			{
				return;
			}

			var key = UniqueContextKey(context);
			CallHistory stack;
			_callHistories.TryGetValue(key, out stack);
			if (stack == null)
			{
				return; //when you are using LaunchRule in ImportProcessing
			}
			stack.Add(id);
			if (context.Find<CallHistory>(RuleArgNames.DebuggerCallStack) == null)
			{
				context.Add(stack, RuleArgNames.DebuggerCallStack, Side.Server);
			}

		}

		/// <summary>
		/// Pushes the progression stopper in every case, creating it in the context if missing, and
		/// in debug mode opens or reuses the history for this token and thread. Each call needs a
		/// matching DebugStackAddStop.
		/// </summary>
		internal void DebugStackAddStart(string id, IAppContext context)
		{
			var packageProgressionStopper = context.Find(RuleArgNames.PackageProgressionStop) as PackageProgressionStopper;
			if (packageProgressionStopper == null)
			{
				packageProgressionStopper = new PackageProgressionStopper();
				context.Add(packageProgressionStopper, RuleArgNames.PackageProgressionStop, Side.Server);
			}
			packageProgressionStopper.Push();

			var securityToken = SecurityToken.FromThread();
			if (!GetDebugModusByWaveUser(securityToken.UserId))
				return;

			var key = UniqueContextKey(context);
			// The first start creates the history with this id; nested starts only raise its
			// depth.
			var stackDepth = _callHistories.TryGetValueOrCreate(key, () => new CallHistory(id));
			stackDepth.Depth++;
		}
	}
}
