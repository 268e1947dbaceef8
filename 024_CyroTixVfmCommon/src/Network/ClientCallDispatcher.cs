/*
 * Receives transport messages from a communication channel and either wakes a thread waiting for
 * that message id or runs an incoming remote call. A caller registers a hook for an outgoing
 * message id, optionally tied to its channel, then blocks in Hook until one of three things
 * happens: Dispatch sees a message with that id, the timeout passes, or the channel closes and a
 * TransportChannelClosedMessage is put in its place. Incoming call messages are resolved to a
 * method through the remote call table and checked against session, attribute and global-right
 * rules. The method is then invoked on an object obtained from CallableFactory, and a return
 * message goes back on the same channel. Hook state lives in two static dictionaries shared by
 * every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Api;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.Network.Lib.Security.Impl;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Vfm.Common.Network
{
// ReSharper disable once InconsistentNaming
    public class ClientCallDispatcher : ICallDispatcher
    {
        /// <summary>
        /// Keyed by message id. Each entry holds the event a waiting thread blocks on and the
        /// message that ends the wait. Entries are added by RegisterHook and removed by
        /// UnregisterHook or Hook.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, EventMessageHook> MessageHooks = new ConcurrentDictionary<Guid, EventMessageHook>();
        /// <summary>
        /// Lists the message ids registered per channel so OnChannelClosed can wake every waiter of
        /// that channel. A channel's list is created with the first registration for that channel.
        /// </summary>
        private static readonly ConcurrentDictionary<ICommunicationChannel, ThreadSafeList<Guid>> HooksByChannel = new ConcurrentDictionary<ICommunicationChannel, ThreadSafeList<Guid>>(); 

        /// <summary>
        /// Cached call table, filled on first use by RemoteCallTable. It is volatile so a table
        /// stored by one thread is seen by the others.
        /// </summary>
        private static volatile IServerRemoteCallTable _remoteTable;

        #region EventMessageHook class
        /// <summary>
        /// Pairs the auto-reset event with the message that releases it. Msg stays null until
        /// Dispatch or OnChannelClosed sets it.
        /// </summary>
        private sealed class EventMessageHook
        {
            public AutoResetEvent Ev;
            public TransportMessage Msg;
        }
        #endregion



        #region Hook interaction
        /// <summary>
        /// Must run before the awaited message can arrive, because Dispatch only fills hooks that
        /// already exist. A null channel is allowed and only skips the per-channel list.
        /// Registering the same id again replaces its hook with a fresh, unsignalled one.
        /// </summary>
        public void RegisterHook(ICommunicationChannel channel, Guid messageId)
        {
            if (channel != null)
            {
                HooksByChannel.GetOrAdd(channel, delegate(ICommunicationChannel key)
                    {
                        // Runs only when the channel has no list yet, so the close handler is
                        // attached together with the creation of the channel's list.
                        channel.OnClose += OnChannelClosed;

                        return new ThreadSafeList<Guid>();
                    }).Add(messageId);
            }

            MessageHooks[messageId] = new EventMessageHook { Ev = new AutoResetEvent(false) };
        }

        /// <summary>
        /// Removes the id from both maps without signalling the hook. A thread already waiting in
        /// Hook on this id therefore waits until its timeout.
        /// </summary>
        public void UnregisterHook(ICommunicationChannel channel, Guid messageId)
        {
            // A channel that is not (or no longer) registered gets no list and no close handler.
            ThreadSafeList<Guid> idList;
            if (channel != null && HooksByChannel.TryGetValue(channel, out idList))
                idList.Remove(messageId);

            EventMessageHook hook;
            MessageHooks.TryRemove(messageId, out hook);
        }

        /// <summary>
        /// Close handler attached in RegisterHook. It detaches itself and drops the channel's id
        /// list. Every waiter whose hook still exists is then released with a
        /// TransportChannelClosedMessage, so callers of Hook return at once instead of waiting for
        /// their timeout.
        /// </summary>
        public static void OnChannelClosed(object source)
        {
            ICommunicationChannel channel = source as ICommunicationChannel;
            if (channel == null)
                return;

            // Detaching keeps this handler from running again for the channel. A later
            // RegisterHook on the same channel creates a new list and attaches the handler again.
            channel.OnClose -= OnChannelClosed;

            ThreadSafeList<Guid> idList;
            if (!HooksByChannel.TryRemove(channel, out idList))
                return;

            lock (idList)
            {
                for (int i = 0; i < idList.Count; i++)
                {
                    var id = idList[i];

                    EventMessageHook hook;
                    if (MessageHooks.TryGetValue(id, out hook))
                    {
                        hook.Msg = new TransportChannelClosedMessage();
                        hook.Ev.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until the hook for messageId is signalled or timeout milliseconds pass, and -1
        /// waits without limit. It then removes the hook and removes the id from every channel
        /// list. The id must have been registered first, otherwise the indexer throws
        /// KeyNotFoundException. A null result means no reply came: with timeout 5000 and no
        /// matching Dispatch within five seconds, Msg is still null.
        /// </summary>
        public TransportMessage Hook(Guid messageId, int timeout)
        {
            EventMessageHook hook = MessageHooks[messageId];
            hook.Ev.WaitOne(timeout);

            // Do not leak memory
            EventMessageHook dummy;
            MessageHooks.TryRemove(messageId, out dummy);
            // The channel is not known here, so every channel's list is searched for the id.
            foreach (var idList in HooksByChannel.Values)
                idList.Remove(messageId);
            return hook.Msg;
        }
        #endregion

        #region dispatch
        /// <summary>
        /// Entry point for each message read from a channel. A waiting hook is served first, and
        /// the message still goes through the type checks below. A message can therefore both
        /// release a waiter and be handled here.
        /// </summary>
        public void Dispatch(TransportMessage msg, ICommunicationChannel channel)
        {
            // The channel is bound to the current thread before any decoding or method call takes
            // place.
            ChannelManager.BindChannelToThread(channel);

            EventMessageHook hook;
            if (MessageHooks.TryGetValue(msg.Id, out hook))
            {
                // Msg is stored before the event is set so the woken thread reads the reply rather
                // than null.
                hook.Msg = msg;

                // Bind session id token for server side security checks
                using (SecurityTokenManager.ResolveToken(msg.SecurityUniqueId)?.Bind(false))
                {
                    // Decoding runs with the message's session token bound. If the token cannot be
                    // resolved, the null-conditional yields null and the using block binds
                    // nothing.
                    msg.DecodeMessage();
                    hook.Ev.Set();  // still setting it to avoid timeouts
                }
            }

            // An incoming remote call from the peer.
            if (msg is TransportCallMessage)
            {
                DispatchMethodCall(msg as TransportCallMessage, channel);
            }
            else if (msg is TransportReturnMessage && msg.SecurityUniqueId == Guid.Empty)
            {
                // A return message without a security id may carry a SecurityToken as its value.
                // Such a token is handed to the client authenticator.
                TransportReturnMessage retMessage = msg as TransportReturnMessage;

                retMessage.DecodeMessage();

                // ReSharper disable once PossibleNullReferenceException
                if (retMessage.ReturnValue is SecurityToken)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    ClientSecurityAuthenticator.Instance.AddToken(retMessage.ReturnValue as SecurityToken); // set security id
                }
            }
            else if (msg is TransportInfoMessage)
            {
                // An info message describing the sending process, whose fields are copied onto the
                // channel. ProcessId is cast to int, so it must fit in the int range.
                TransportInfoMessage infoMsg = msg as TransportInfoMessage;

                infoMsg.DecodeMessage();

                // ReSharper disable once PossibleNullReferenceException
                channel.ReceiverProcess = infoMsg.ProcessName;
                channel.ReceiverProcessId = (int)infoMsg.ProcessId;
                channel.ReceiverMachineName = infoMsg.MachineName;
            }
        }
        #endregion

        
        #region security check
        // ReSharper disable once InconsistentNaming
        internal static SecurityToken CheckBasicSecurity(MethodInfo methodDef, Guid sessionId)
        {
            // Resolves the session to a token and applies the method-level rules, all of which are
            // skipped under the old API. Names starting with Internal are refused.
            // DataManagamentAdministratorPermission needs an admin or customizer token, and
            // DataManagementCustomizerPermission also accepts a token marked by a unit test. The
            // token is returned and may be null when no rule demands one.
            if (methodDef?.DeclaringType == null)
                throw new NullReferenceException("methodDef may never be null or methodDef.DeclaringType");

            var token = ResolveToken(sessionId);

            if (NetworkFlags.OldApi == false && methodDef.Name.StartsWith("Internal"))
                throw new SecurityException("Internal server function (" + methodDef.DeclaringType.Name + "." + 
                    methodDef.Name + ") cannot be called from the client (session: " + token?.Secret + ")");

            // ReSharper disable once AssignNullToNotNullAttribute
            foreach (DataManagamentAdministratorPermissionAttribute attr in ReflectionCache.ResolveCustomAttributes(methodDef, typeof(DataManagamentAdministratorPermissionAttribute)))
            {
                // The attribute itself is not read, so a single administrator attribute is enough
                // to demand these rights.
                if ((token == null || !(token.IsDataManagementAdmin || token.IsCustomizer)) && NetworkFlags.OldApi == false)
                {
                    LogWrapper.Write("non dm token tried to acess: " + methodDef.Name + " - " + token);
                    throw new SecurityException("non dm securitytoken tried to access a dm only function (" + methodDef.DeclaringType.Name + "." + 
                        methodDef.Name + ") (session: " + token?.Secret + ")");
                }
            }

            foreach (DataManagementCustomizerPermissionAttribute attr in ReflectionCache.ResolveCustomAttributes(methodDef, typeof(DataManagementCustomizerPermissionAttribute)))
            {
                if (NetworkFlags.OldApi == false)
                {
                    // A passing customizer check returns at once and skips any further attributes
                    // of this kind.
                    if (token != null && (token.IsDataManagementAdmin || token.IsCustomizer || IsTriggeredFromUnitTest(token)))
                        return token;

                    LogWrapper.Write("non dm customizer token tried to acess: " + methodDef.Name + " - " + token);
                    throw new SecurityException("non dm customizer securitytoken tried to access a dm only function (" + 
                        methodDef.DeclaringType.Name + "." + methodDef.Name + ") (session: " + token?.Secret + ")");
                }
            }

            return token;
        }

        // ReSharper disable once InconsistentNaming
      internal static void CheckGlobalAndTableRights(MethodInfo methodDef)
      {
          // Reads the token bound to the current thread, so it must run inside the binding made by
          // DispatchMethodCall. Methods without GlobalRightPermission attributes pass even with no
          // token. Otherwise every right on every attribute must be granted by the user's rights
          // set, and the first missing right throws SecurityException.
          if (NetworkFlags.OldApi)
              return;

          var token = SecurityToken.FromThread();

          var globalRights = ReflectionCache.ResolveCustomAttributes(methodDef, typeof(GlobalRightPermissionAttribute));
          if (globalRights == null || globalRights.Length == 0)
              return;

          if (token == null)
              throw new SecurityException("no securitytoken available");

          var set = RightsSettings.GetRightSettings(token);
          if (set == null)
              throw new SecurityException("no rightsset available for: " + token.UserId + "/" + token.InstallId);

          foreach (GlobalRightPermissionAttribute attr in globalRights)
          {
              // An attribute whose Rights is null adds no requirement.
              if (attr?.Rights != null)
              {
                  foreach (var right in attr.Rights)
                  {
                      if (!set.CheckGlobalRight(right))
                          throw new SecurityException("user: " + token.UserId + " doesn't have the globalright: " + right + " in order to use: " + methodDef);
                  }
              }
          }
      }

      #endregion

      #region SessionManangement
      /// <summary>Sessions-Id in einen SecurityToken auflösen</summary>
      public static SecurityToken ResolveToken(Guid tokenId)
        {
            // Outside the sandbox the token is looked up locally. Inside it, the lookup goes
            // through the gateway API, with the token id bound to the thread for the length of the
            // call.
            if (!CallableFactory.IsSandBox)
                return SecurityTokenManager.ResolveToken(tokenId);

            using (new SecurityIdThreadBinding(tokenId))
            {
                return CallableFactory.Call<IGatewayApi>().ResolveToken(tokenId);
            }
        }

        private static bool IsTriggeredFromUnitTest(SecurityToken securityToken)
        {
            // A token counts as coming from a unit test when it carries a local payload named
            // UnitTestMark, whatever that payload's value is.
            return securityToken.GetPayload(PayloadTypes.Local, "UnitTestMark") != null;
        }

        // ReSharper disable once InconsistentNaming
        public static object[] SecureArguments(SecurityToken token, MethodInfo methodDef, object[] arguments)
        {
            // Overwrites in place the client's values for RestrictionSet and CallSource parameters
            // with server-side values and returns the same array. Arguments are matched by
            // parameter position, so the array needs at least as many entries as the method has
            // parameters.
            var paras = ReflectionCache.GetParameters(methodDef);
            for(int i = 0; i < paras.Length; i++)
            {
                var para = paras[i];
                if (para.ParameterType == typeof(RestrictionSet))
                    arguments[i] = RestrictionSet.GetRestrictionOptions(token);
                else if (para.ParameterType == typeof (CallSource))
                    arguments[i] = CallSource.Client;
            }
            
            #region installId

            if (token == null)
                return arguments;

            if (!token.IsCustomizer && !token.IsDataManagementAdmin)
                return arguments;
            
            // The install id rule applies only to admin or customizer tokens, and only when the
            // first parameter is a string named installId.
            if (arguments.Length == 0 || paras[0].Name != "installId" || paras[0].ParameterType != typeof(string))
                return arguments;

            var installId = arguments[0] as string;
            // Example: a customizer token with a blank InstallId, called with installId "A1",
            // passes "A1" to OverwriteInstallId. A token that already has an install id, or a call
            // with an empty argument, is left alone.
            if (!string.IsNullOrEmpty(installId) && string.IsNullOrWhiteSpace(token.InstallId))
                token.OverwriteInstallId(installId);

            #endregion

            return arguments;
        }
      #endregion

        /// <summary>
        /// The number of hooks currently held, whether still waiting or signalled but not yet
        /// collected by Hook.
        /// </summary>
        public static int HookCount
        {
            get { return MessageHooks.Count; }
        }


        #region method call dispatch
        /// <summary>
        /// Resolves the call code to a method, runs the security checks, decodes the arguments and
        /// invokes the method, with CallWatch timing the whole run. Exceptions thrown by the
        /// invoked method are not thrown here; they travel back to the client inside the return
        /// message. A SecurityException is answered with an empty security id and then rethrown to
        /// the caller of Dispatch.
        /// </summary>
        public void DispatchMethodCall(TransportCallMessage methodCall, ICommunicationChannel channel)
        {
            MethodInfo methodDef = RemoteCallTable.ResolveMethod(methodCall.Call);

            if (methodDef?.DeclaringType == null)
                throw new ArgumentException("unable to resolve call code: " + methodCall.Call + " into a function");

            using(new CallWatch(methodDef.DeclaringType.Name, methodDef.Name))
            { 
                try
                {
                    // Security runs before DecodeMessage, so the arguments of a refused call are
                    // never decoded.
                    var token = CheckBasicSecurity(methodDef, methodCall.SecurityUniqueId);

                    // Bind session id token for server side
                    using (token?.Bind(false))
                    {
                        CheckGlobalAndTableRights(methodDef);
                    
                        Type reflectedType = TypeUtil.GetReflectedType(methodDef);
                    
                        methodCall.DecodeMessage();

                        // Obtains the server object for the method's reflected type. A new
                        // DirectChannel is passed in place of the client's channel.
                        object srvObj = CallableFactory.Call(reflectedType,
                            new DirectChannel(), // Simulating access over the chanel from the client
// ReSharper disable once RedundantArgumentDefaultValue
                            false);

                        object retValue = null;
                        Exception exception = null;
                        // Saves the thread's current client rule so the finally block can restore
                        // it once the call ends.
                        string rule = AppStatistics.ClientRule;
                        try
                        {
                            try
                            {
                                AppStatistics.ClientRule = methodCall.ClientRule;
                                ContextPayload.CurrentPayload = methodCall.ContextPayload;

                                object[] args = SecureArguments(token, methodDef, (object[])methodCall.Arguments);

                                retValue = methodDef.Invoke(srvObj, args);
                            }
                            catch (TargetInvocationException tex)
                            {
                                LogWrapper.LogException(tex, "unable to invoke call: " + methodDef?.Module?.Name + "/" + methodDef?.Name + "/" + (methodCall?.Arguments?.Length ?? 0) + "(Code: " + methodCall.Call + ")");
                                // Reflection wraps the method's own exception, and the inner one
                                // is what the client receives.
                                exception = tex.InnerException ?? tex;
                            }
                            catch (Exception ex)
                            {
                                LogWrapper.LogException(ex, "unable to invoke call: " + methodDef?.Module?.Name + "/" + methodDef?.Name + "/" + (methodCall?.Arguments?.Length ?? 0) + "(Code: " + methodCall.Call + ")");
                                exception = ex;
                            }
                        }
                        finally
                        {
                            AppStatistics.ClientRule = rule;
                        }

                        try
                        {
                            // The reply carries the token's secret as its security id, or an empty
                            // Guid when there is no token.
                            var returnMsg = NetworkFlags.PrepareReturnMessage(new TransportReturnMessage(methodCall.Id,
                                // Inject security id after login
                                token?.Secret ?? Guid.Empty, exception, retValue));

                            channel.Send(returnMsg);
                        }
                        catch (OutOfMemoryException omex)
                        {
                            // If building or sending the reply runs out of memory or fails to
                            // serialize, a second reply carrying only that exception is sent. The
                            // client waiting on this message id still gets an answer.
                            LogWrapper.LogException(omex, "unable to send object because object is too big");
                            var retMsg = NetworkFlags.PrepareReturnMessage(new TransportReturnMessage(methodCall.Id, token?.Secret ?? Guid.Empty, omex, null));

                            channel.Send(retMsg);
                        }
                        catch (SerializationException serEx)
                        {
                            var retMsg = NetworkFlags.PrepareReturnMessage(new TransportReturnMessage(methodCall.Id, token?.Secret ?? Guid.Empty, serEx, null));
                            channel.Send(retMsg);
                        }
                    }
                }
                catch (SecurityException secExcep)
                {
                    var retMsg = NetworkFlags.PrepareReturnMessage(new TransportReturnMessage(methodCall.Id, Guid.Empty, secExcep, null));

                    channel.Send(retMsg);
                    // Rethrown after the reply is sent so the failure also reaches the code that
                    // called Dispatch.
                    throw;
                }
            }
        }
#endregion

// ReSharper disable once InconsistentNaming
        private static IServerRemoteCallTable RemoteCallTable
        {
            // Resolved from the Unity container on first use. Two threads may both resolve it, and
            // the later assignment is the one kept.
            get
            {
                if (_remoteTable == null)
                    _remoteTable = UnityBase.Resolve<IServerRemoteCallTable>();

                return _remoteTable;
            }
        }
    }
}
