/*
 * Keeps a process-wide registry of app-communication endpoints and of the implementation types
 * that serve each API interface, and turns incoming messages into local method calls. Register and
 * RegisterMultipleEndPoints record interface-to-implementation mappings, ask the remote
 * IAppCommunication service for endpoints, and subscribe OnMessageHandler to each endpoint. When a
 * message arrives, the handler maps its numeric method code back to a MethodInfo and invokes it on
 * a new instance of each mapped implementation. GetCaller supplies the sending side: a proxy whose
 * calls become AppCommunicationCallMessage sends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.RemoteTable;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public class AppCommunicationClientWrapper
    {
        /// <summary>
        /// Endpoints obtained by this process, grouped by install id; RegisterMultipleEndPoints
        /// keys them by the token's InstallId, Register by its installId argument or the empty
        /// string.
        /// </summary>
        public static readonly Dictionary<string, List<IAppCommunicationEndPoint>> MyEndpoints = new Dictionary<string, List<IAppCommunicationEndPoint>>();
        /// <summary>
        /// Maps a trimmed assembly-qualified interface name to its implementation types in
        /// registration order, with each type listed once.
        /// </summary>
        public static readonly Dictionary<string, List<Type>> InterfaceToImplMapping = new Dictionary<string, List<Type>>();

        public static List<Type> ResolveImplTypes(string interfaceType)
        {
            // Trims the same spaces and commas as the registration methods so the keys match; an
            // interface that was never registered throws KeyNotFoundException.
            return InterfaceToImplMapping[interfaceType.Trim(' ', ',')];
        }

		/// <summary>
		/// Tuples are (API interface, implementation, filter). Mappings are recorded tuple by tuple
		/// as each one is validated, so a throw on a later tuple leaves the earlier mappings in
		/// place with no remote registration made.
		/// </summary>
		public static void RegisterMultipleEndPoints(SecurityToken securityToken, Tuple<Type, Type, IAppCommunicationFilter>[] registrationList)
        {            
            var implProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            var registrationTypes = new List<AppCommunicationTypeFilter>();
            foreach (var registration in registrationList)
            {
                var implType = registration.Item2;
                var apiType = registration.Item1;
                var filter = registration.Item3;
                if (implType == null)
                    throw new ArgumentException("implType may not be null");
                if (!apiType.IsAssignableFrom(implType))
                    throw new ArgumentException("implType must be assignable to apiType");

                // A type without an assembly-qualified name, such as a generic parameter, skips
                // the mapping but is still registered remotely.
                if (apiType.AssemblyQualifiedName != null)
                {
                    var interfaceName = apiType.AssemblyQualifiedName.Trim(' ', ',');
                    List<Type> implTypes;
                    if (!InterfaceToImplMapping.TryGetValue(interfaceName, out implTypes))
                    {
                        implTypes = new List<Type> {implType};
                        InterfaceToImplMapping[interfaceName] = implTypes;
                    }
                    else if (!implTypes.Contains(implType))
                    {
                        implTypes.Add(implType);
                    }
                }

                // Only the API type and its filter go to the service; implementation types stay
                // local in InterfaceToImplMapping.
                registrationTypes.Add(new AppCommunicationTypeFilter {TargetType = apiType, Filter = filter});
            }

            var gate = CallableFactory.Call<IAppCommunication>();

            // One remote call registers every API under this process's name; each returned
            // endpoint then gets the token and the shared message handler.
            var endpoints = gate.RegisterMultipleInternal(implProcessName, registrationTypes.ToArray());
            foreach (var endpoint in endpoints)
            {
                var appEndpoint = endpoint;
                endpoint.SecurityToken = securityToken;
                appEndpoint.OnMessage += OnMessageHandler;

                if (!MyEndpoints.ContainsKey(securityToken.InstallId))
                    MyEndpoints[securityToken.InstallId] = new List<IAppCommunicationEndPoint>();
                MyEndpoints[securityToken.InstallId].Add(endpoint);
            }
        }

        /// <summary>
        /// Registers one API as an endpoint. userId falls back to the token's UserId when omitted,
        /// and the endpoint is tracked under installId, or under the empty string when none is
        /// given. Any failure is logged with all inputs and rethrown.
        /// </summary>
        public static IAppCommunicationEndPoint Register(SecurityToken securityToken, Type apiType, Type implType, IAppCommunicationFilter filter = null, string installId = null, string userId = null)
        {
            try
            {
                if (userId == null && securityToken != null)
                    userId = securityToken.UserId;

                if (implType == null)
                    throw new ArgumentException("implType may not be null");
                if (!apiType.IsAssignableFrom(implType))
                    throw new ArgumentException("implType must be assignable to apiType");

                if (apiType.AssemblyQualifiedName != null)
                {
                    var interfaceName = apiType.AssemblyQualifiedName.Trim(' ', ',');
                    List<Type> implTypes;
                    if (!InterfaceToImplMapping.TryGetValue(interfaceName, out implTypes))
                    {
                        implTypes = new List<Type> {implType};
                        InterfaceToImplMapping[interfaceName] = implTypes;
                    }
                    else if (!implTypes.Contains(implType))
                    {
                        implTypes.Add(implType);
                    }
                }

                var implProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

                var gate = CallableFactory.Call<IAppCommunication>();

                var endpoint = gate.RegisterInternal(implProcessName, apiType, filter, installId, userId);
                endpoint.SecurityToken = securityToken;
                endpoint.OnMessage += OnMessageHandler;

                // Track all registered endpoints
                if (!MyEndpoints.ContainsKey(installId ?? ""))
                    MyEndpoints[installId ?? ""] = new List<IAppCommunicationEndPoint>();
                MyEndpoints[installId ?? ""].Add(endpoint);
                return endpoint;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to register: " + apiType + "/" + implType + "/" + filter + "/" + installId + "/" + userId);
                throw;
            }
        }

        public static void UnRegister(SecurityToken securityToken, IAppCommunicationEndPoint endPoint)
        {
            var gate = CallableFactory.Call<IAppCommunication>();

            // The remote endpoint is removed first. The handler and the list entry go afterwards,
            // looked up under the token's InstallId or the empty string, so an endpoint tracked
            // under a different key stays listed.
            gate.UnRegisterInternal(endPoint.CommId);

            endPoint.OnMessage -= OnMessageHandler;
            if (MyEndpoints.ContainsKey(securityToken.InstallId ?? ""))
                MyEndpoints[securityToken.InstallId ?? ""].Remove(endPoint);
        }

        /// <summary>
        /// Shared OnMessage handler for every endpoint registered here; the sender id is not used.
        /// </summary>
        static void OnMessageHandler(SecurityToken securityToken, object message, Guid sender)
        {
            // The payload must be an AppCommunicationCallMessage; anything else throws
            // InvalidCastException.
            var msg = (AppCommunicationCallMessage)message;
            var client = UnityBase.Resolve<IClientRemoteCallTable>();

            // Turns the numeric TargetMethod back into the interface MethodInfo, the reverse of
            // the GetCode lookup in AppCommunicationApiProxy.
            var methodInfo = client.ResolveMethod(msg.TargetMethod);
            
            // Every implementation registered for the declaring interface runs. For example, with
            // A and B mapped to an interface, one message creates a new A and invokes the method,
            // then does the same with a new B. Each type needs a public parameterless constructor,
            // and the return values are discarded.
            var implTypes = ResolveImplTypes(methodInfo.DeclaringType.AssemblyQualifiedName);
            foreach (var implMethod in implTypes)
            {
                var implObj = Activator.CreateInstance(implMethod);
                // The endpoint's token takes precedence over the one carried in the message; when
                // both are null nothing is bound, because using accepts a null resource.
                using ((securityToken ?? msg.SecurityToken)?.Bind())
                {
                    methodInfo.Invoke(implObj, msg.Args);
                }
            }
        }

        /// <summary>
        /// Builds a proxy for the interface whose calls AppCommunicationApiProxy turns into call
        /// messages, so every call returns null.
        /// </summary>
        public static object GetCaller(Type apiInterfaceType)
        {
            return UnityBase.Resolve<IClientRemoteCallTable>().GetProxy(apiInterfaceType, new AppCommunicationApiProxy(apiInterfaceType));
        }

        public static T GetCaller<T>() where T : class
        {
            // Returns null when the proxy does not implement T.
            return GetCaller(typeof (T)) as T;
        }

        public static List<Guid> GetEndpoints(string installId)
        {
            // An unknown install id returns null rather than an empty list; otherwise the result
            // is a new list of the endpoints' CommIds.
            if (!MyEndpoints.ContainsKey(installId))
                return null;
            return MyEndpoints[installId].Select(x => x.CommId).ToList();
        }
    }
}
