/*
 * Client-side proxy that turns a method call on a remote API interface into a transport message,
 * sends it over one channel and, in blocking mode, waits for the matching reply. FakeInvoke is the
 * entry point: it builds the MethodCall, serves results from CallableCache for methods marked with
 * a CacheAttribute, and otherwise, or on a cache miss, calls InvokeCall. InvokeCall attaches a
 * security token unless the method is marked NonAuthorize, times the call, records statistics and
 * raises the CallableFactory after-call event. Server exceptions are rethrown to the caller,
 * unwrapped from TargetInvocationException where an inner exception exists.
 */
using System;
using System.Reflection;

using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.TCP_IP;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.RemoteTable.RemoteTable;
using CyroTix.Server.Network.Lib.Util;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Util.Performance;

using Unity.Resolution;

namespace CyroTix.Mobile.Network {
    public class MobileProxy : ProxyAdapter{

        private readonly ICommunicationChannel _channel;
        /// <summary>
        /// When true, InvokeCall sends and returns at once with an empty result instead of waiting
        /// for the server's reply.
        /// </summary>
        private readonly bool _nonBlocking;

        public MobileProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking) : base(interfaceType) {
            _channel = channel;
            _nonBlocking = nonBlocking;
        }

        public MethodReturnValue InvokeCall(MethodCall call) {
            if (CallableFactory.LogAllCalls) {
                LogWrapper.Write("Server Call: " + call?.Api?.Name + "/" + call?.Method, LogCategories.Info);
            }

            using (AppWatch timer = new AppWatch(AppCounter.MobProxyTotalTicks, AppCounter.MobProxyTotalCalls)) {
                var method    = ReflectionCache.ResolveMethod(ReflectionCache.GetType(call.Api.AssemblyQualifiedName), call.Method);
                var token     = Guid.Empty;
                var attribute = ReflectionCache.ResolveCustomAttributes(method, typeof(NonAuthorizeAttribute));
                // Token choice: methods carrying NonAuthorizeAttribute keep Guid.Empty. Otherwise
                // a token on the current thread wins, and the current security id is used only
                // when the thread has none. With neither, the call is refused with an
                // ArgumentException before anything is sent.
                if (attribute == null || attribute.Length == 0) {
                    var id = SecurityToken.GetCurrentSecurityId();
                    if (SecurityToken.FromThread() == null && id.HasValue) {
                        token = id.Value;
                    } else if (SecurityToken.FromThread() != null) {
                        token = SecurityToken.FromThread().Secret;
                    } else {
                        LogWrapper.Write("call of: " + call.Method + " without valid securityToken", LogCategories.Error);
                        throw new ArgumentException("securityToken may never be null");
                    }
                }

                TransportCallMessage message = new TransportCallMessage(token, AppStatistics.CurrentRule, call);
                message      = NetworkFlags.PrepareCallMessage(message);

                // The reply hook for this message id is registered before Send, so it is in place
                // by the time a reply can come back, and it is removed once ReadUntil returns.
                if (!_nonBlocking) {
                    DispatchHelper.RegisterHook(_channel, message.Id);
                }
                long  sendTime = _channel.Send(message);

                if (!_nonBlocking) {
                    TransportReturnMessage response = _channel.ReadUntil(message.Id) as TransportReturnMessage;
                    DispatchHelper.UnregisterHook(_channel, message.Id);
                    // A null from ReadUntil, or a reply that is not a TransportReturnMessage,
                    // becomes a local reply carrying a TimeoutException, so the caller sees a
                    // timeout instead of a null result.
                    if (response == null) {
                        response = new TransportReturnMessage(message.Id, message.SecurityUniqueId, new TimeoutException("exceeded timeout waiting for the server"));
                    } else {
                        response.DecodeMessage();
                    }

                    AppStatistics.AddRemoteCall(call.Method, timer.ElapsedTicks, sendTime, response.Size);
                    // An expired session is reported to CallableFactory listeners and is still
                    // returned as the call's exception.
                    SessionNotFoundException sessionExecption = response?.Exception as SessionNotFoundException;
                    if (sessionExecption != null) {
                        CallableFactory.TriggerOnProblemOccured(ConnectionProblem.Expired, sessionExecption.Message);
                    }

                    MethodReturnValue result =
                        response.Exception != null ? new MethodReturnValue(response.Exception, null) : new MethodReturnValue(null, response.ReturnValue);

                    CallableFactory.TriggerAfterCall(this._channel, response.ContextPayload, call, result);
                    return result;
                } else {
                    // No reply is read here, so the recorded size is 0 and the result carries
                    // neither value nor exception.
                    AppStatistics.AddRemoteCall(call.Method, timer.ElapsedTicks, sendTime, 0);

                    MethodReturnValue result = new MethodReturnValue(null, null);
                    CallableFactory.TriggerAfterCall(this._channel, null, call, result);
                    return result;
                }
            }
        }

        public override object FakeInvoke(string methodName, object[] args) {
            try {
                MethodCall call = new MethodCall(this.TargetType, methodName, args);
                CacheAttribute cacheInfo = ReflectionCache.ResolveCustomAttribute(call.Method, this.TargetType, typeof(CacheAttribute)) as CacheAttribute;

                if (cacheInfo == null){   
                    MethodReturnValue returnValue = InvokeCall(call);
                
                    if (returnValue.Exception != null){
                        if (returnValue.Exception is TargetInvocationException && returnValue.Exception.InnerException != null)
                            throw returnValue.Exception.InnerException;
                        else
                            throw returnValue.Exception;
                    }

                    return returnValue.ReturnValue;
                } else {
                    CallableCacheKey key = new CallableCacheKey(
                        new CallableCacheMethodKey(cacheInfo.SecurityTokenBehavior, this.TargetType, call.Method),
                        SecurityToken.FromThread(),
                        call.Arguments);
                    // A hit is decided on the stored MethodReturnValue, not its content, so a
                    // cached null return value is still served without a server call; the key
                    // combines the method, the thread's token and the arguments.
                    MethodReturnValue cachedValue = CallableCache.RetrieveCacheValue(key);
                
                    if (cachedValue != null) {
                        return cachedValue.ReturnValue;
                    }

                    MethodReturnValue returnValue = InvokeCall(call);
                    // Exceptions are thrown before insertion, so failed calls are never cached;
                    // only the return value is stored, wrapped with a null exception.
                    if (returnValue.Exception != null) {
                        if (returnValue.Exception is TargetInvocationException && returnValue.Exception.InnerException != null)
                            throw returnValue.Exception.InnerException;
                        else
                            throw returnValue.Exception;
                    }

                    MethodReturnValue valueToCache = new MethodReturnValue(null, returnValue.ReturnValue);
                    CallableCache.InsertCacheValue(key, valueToCache);

                    // The value returned is the one read back from the cache after insertion, not
                    // returnValue directly.
                    cachedValue = CallableCache.RetrieveCacheValue(key);
                    return cachedValue.ReturnValue;

                }
                
                
            }
            catch (Exception ex) {
                // Every failure, including server exceptions rethrown above, is logged with the
                // method name and rethrown with `throw;`, which keeps that exception's stack
                // trace.
                LogWrapper.LogException(ex, "Method:" + methodName, LogCategories.Error);
                throw;
            }
        }
    }

}
