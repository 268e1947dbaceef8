/*
 * Hands out interface proxies whose calls travel over a communication channel, choosing that
 * channel from static settings. GatewayServer selects a pooled gateway channel, a null Server
 * selects the in-process server channel, and otherwise one shared client channel is opened on
 * first use. That client channel is created by Call, replaced when Server changes and torn down by
 * Close. Its close event drives the reconnect path, which asks OnConnectionProblemOccured whether
 * to proceed. BeforeCall and AfterCall fire only through their public Trigger methods. The
 * ClearCache overloads clear CallableCache locally or, through AppCommunication, on other clients.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib.Callable
{
    /// <summary>
    /// Serves ICallableCache by clearing this process's CallableCache; ClearSpecificCache maps onto
    /// the type-and-method overload.
    /// </summary>
    public class ServerCommunicationCallableCache : ICallableCache
    {
        public void ClearCache(Type interfaceType)
        {
            CallableCache.ClearCache(interfaceType);
        }

        public void ClearSpecificCache(Type interfaceType, string methodName)
        {
            CallableCache.ClearCache(interfaceType, methodName);
        }
    }

    public delegate void CacheResetDelegate(Type interfaceType, string method);

    public static class CallableFactory
    {
        /// <summary>
        /// Resolved from the container on the first ProxyFactory read and reused after that;
        /// volatile, so other threads see the assigned instance.
        /// </summary>
        static volatile IProxyFactory _proxyFactory;

        /// <summary>
        /// The handler's bool result decides what happens next: after an establish failure, true
        /// retries once and false rethrows; after a channel close, only false starts a reconnect.
        /// </summary>
        public static event ConnectionProblemOccuredHandler OnConnectionProblemOccured;

        /// <summary>
        /// Raised from the reconnect callback with the channel that reconnected.
        /// </summary>
        public static event Action<ICommunicationChannel> ReconnectSuccessful;

        public static event Action<ICommunicationChannel, MethodCall> BeforeCall;

        public static event Action<ICommunicationChannel, ContextPayload, MethodCall, MethodReturnValue> AfterCall;

        public static void TriggerOnProblemOccured(ConnectionProblem problem, string message)
        {
            OnConnectionProblemOccured?.Invoke(problem, message);
        }

        public static void TriggerBeforeCall(ICommunicationChannel channel, MethodCall call)
        {
            BeforeCall?.Invoke(channel, call);
        }

        public static void TriggerAfterCall(ICommunicationChannel channel, ContextPayload payload, MethodCall call, MethodReturnValue ret)
        {
			AfterCall?.Invoke(channel, payload, call, ret);
		}

        public static IProxyFactory ProxyFactory
        {
            get
            {
                if (_proxyFactory == null)
                {
                    _proxyFactory = UnityBase.Resolve<IProxyFactory>();
                }
                return _proxyFactory;
            }
        }

        /// <summary>
        /// True only when Server is non-null and non-empty; InternalCall refuses to run in that
        /// state.
        /// </summary>
        public static bool IsClient
        {
            get { return !string.IsNullOrEmpty(Server); }
        }

        /// <summary>
        /// Set to true once EstablishServerConnection has sent its identification, and to false by
        /// Close; channel closes and Server changes leave it as it is.
        /// </summary>
        public static bool Connected { get; private set; }

        static ICommunicationChannel _clientCommunicationChannel;
        static string _server;

        public static string Server
        {
            get { return _server; }
            set
            {               
                // Assigning the current value does nothing, so the live channel survives repeated
                // sets.
                if (_server == value) return;
                if (_clientCommunicationChannel != null)
                {
                    // Unsubscribed before Close so that closing the old channel does not run the
                    // close handler and its reconnect logic; the next Call opens a channel to the
                    // new server.
                    _clientCommunicationChannel.OnClosePost -= ClientCommunicationChannelOnClose;
                    _clientCommunicationChannel.Close();
                    _clientCommunicationChannel = null;
                }
                _server = value;
            }
        }
        
        public static bool IsSandBox { get; set; }

        public static string GatewayServer { get; set; }

        public static bool LogAllCalls;
        #region public default service calls

        public static void Close()
        {
            LogWrapper.Write("closing CallableFactory channel", LogCategories.None);
            // Clears the address through the setter, which closes and drops any channel it still
            // holds.
            Server = null;
            // Only closes something when the setter returned early because Server was already
            // null.
            if (_clientCommunicationChannel != null)
                _clientCommunicationChannel.Close();

            _clientCommunicationChannel = null;
            Connected = false;
        }

        public static void ClearCache(Type interfaceType, string methodName, bool clearAllClients)
        {
            // With clearAllClients, the request goes out only through the AppCommunication caller
            // and this method returns without clearing the local cache. Nothing is sent when the
            // thread has no SecurityToken.
            if (clearAllClients)
            {
                var callable = AppCommunicationClientWrapper.GetCaller(typeof (ICallableCache)) as ICallableCache;
                callable.ClearSpecificCache(interfaceType, methodName);
                return;
            }
            CallableCache.ClearCache(interfaceType, methodName);
        }

        /// <summary>
        /// Unlike the method-specific overload, this one clears the local cache even after
        /// broadcasting, and it logs and swallows a failure from either step instead of throwing.
        /// </summary>
        public static void ClearCache(Type interfaceType, bool clearAllClients)
        {
            try
            {
                if (clearAllClients)
                {
                    var callable = AppCommunicationClientWrapper.GetCaller(typeof(ICallableCache)) as ICallableCache;
                    callable.ClearCache(interfaceType);
                }
                CallableCache.ClearCache(interfaceType);
            }
            catch (Exception ex)
            {
                LogWrapper.Write("ClearCache failed " + ex.Message, LogCategories.Error);
            }
        }

        public static void ClearCache()
        {
            CallableCache.ClearCache();
        }

        /// <summary>
        /// Opens the shared client channel: it resolves a new channel, hooks the close handler
        /// before Start so closings from then on reach it, and then identifies this process over
        /// the channel.
        /// </summary>
        static void EstablishServerConnection()
        {
            _clientCommunicationChannel = UnityBase.Resolve<ICommunicationChannel>();
            _clientCommunicationChannel.OnClosePost += ClientCommunicationChannelOnClose;
            _clientCommunicationChannel.Start();

            //identify at the gateway
            try
            {
                var proc = System.Diagnostics.Process.GetCurrentProcess();
                // Identifies the process by name, id and machine name; where the platform throws
                // PlatformNotSupportedException for process details, fixed identification values
                // are sent instead.
                _clientCommunicationChannel.Send(new TransportInfoMessage(proc.ProcessName, proc.Id,
                    proc.MachineName));
            }
            catch (PlatformNotSupportedException)
            {
                _clientCommunicationChannel.Send(new TransportInfoMessage("lanronoMobile", 0, "lanronoMobile"));
            }
            // Set only after identification was sent; an exception from Start or Send leaves it
            // unchanged and reaches Call's handler.
            Connected = true;
        }

        public static void ClientCommunicationChannelOnClose(ICommunicationChannel source)
        {
            // No handler, or a handler returning true, ends processing here; only an explicit
            // false queues a reconnect attempt.
            var ret = OnConnectionProblemOccured?.Invoke(ConnectionProblem.ConnectionLost, "channel closed");
            if (ret != false)
                return;

            ThreadPool.QueueUserWorkItem(o =>
            {
                // Reads the field when the work item runs, so a channel dropped by Close or a
                // Server change in the meantime is not reconnected.
                var current = _clientCommunicationChannel;
                if (current == null)
                    return;
                try
                {
                    current.Reconnect(channel =>
                    {
                        ReconnectSuccessful?.Invoke(channel);
                    });
                }
                catch (Exception)
                {
                    // A failed reconnect runs the whole close handling again on another work item,
                    // raising ConnectionLost again and retrying for as long as handlers return
                    // false.
                    ThreadPool.QueueUserWorkItem(oo => ClientCommunicationChannelOnClose(source));
                }
            });
        }

        #endregion

        #region RPC magic

        /// <summary>
        /// Picks the channel in priority order. For example, with GatewayServer null and Server set
        /// to an address, the first call finds no client channel and establishes one, and later
        /// calls reuse it until it closes.
        /// </summary>
        public static object Call(Type targetType)
        {
            if (GatewayServer != null)
            {
                // The gateway channel is freed as soon as the proxy exists, before any call is
                // made through it.
                var ch = GatewayCommunicationChannel.GetChannel(GatewayServer);
                var result = Call(targetType, ch);
                GatewayCommunicationChannel.FreeChannel(ch);
                return result;
            }

            // Only a null Server selects the in-process server channel; an empty string falls
            // through to the client path.
            if (Server == null)
            {
                return Call(targetType, ServerCommunicationChannel.ServerChannel);
            }

            // A closed channel is not reused; control falls through, and a new channel replaces
            // the field.
            if (_clientCommunicationChannel != null && !_clientCommunicationChannel.IsClosed)
            {
                return Call(targetType, _clientCommunicationChannel);
            }

            try
            {
                EstablishServerConnection();
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to establish connection");
                // A handler returning true gets exactly one more attempt, and that attempt's
                // exception propagates unlogged; false, or no handler, rethrows the original
                // exception.
                if (OnConnectionProblemOccured != null)
                {
                    if (OnConnectionProblemOccured(ConnectionProblem.EstablishFailed, "unable to establish connection"))
                    {
                        EstablishServerConnection();
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            return Call(targetType, _clientCommunicationChannel);
        }

        public static object Call(Type targetType, ICommunicationChannel targetChannel, bool nonBlocking = false)
        {
            // Checks run before any proxy is built: null inputs throw NullReferenceException and a
            // non-interface type throws ArgumentException.
            if (targetType == null)
                throw new NullReferenceException("targetType cannot be null");

            if (!targetType.IsInterface)
                throw new ArgumentException("targetType must be a interface");

            if (targetChannel == null)
                throw new NullReferenceException("targetChannel cannot be null");

            // Return a transparent proxy which will forward calls to the real object.
            return ProxyFactory.CreateProxy(targetType, targetChannel, nonBlocking);
        }

        public static T Call<T>() where T : class
        {
            return Call(typeof (T)) as T;
        }

        public static T Call<T>(ICommunicationChannel channel, bool nonBlocking = false) where T : class
        {
            return Call(typeof (T), channel, nonBlocking) as T;
        }

        /// <summary>
        /// Same as Call, but does not try to connect to Server.
        /// Do not use this on the client as a client/caller.. it will not
        /// work.
        /// </summary>
        public static T InternalCall<T>() where T : class
        {
            // Refuses to run when Server is non-empty; otherwise this is the plain Call path,
            // which still opens a client channel if Server is an empty string.
            if (IsClient)
                throw new ArgumentException("internal calls cannot be used outside of the server");

            return Call<T>();
        }
        #endregion
    }
}
