/*
 * Implements IAppCommunication with no logic of its own. Each member forwards to the injected
 * IProxy's FakeInvoke, passing its own name (taken with nameof, so renames stay in step) and its
 * arguments in declared order. Members with a return value then cast the result back to the
 * declared type, and void members ignore it.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.ExtensionMethods;
using CyroTix.Framework.Session;
using CyroTix.Framework.Tools;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Sessions;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public class AppCommunicationMockUp : IAppCommunication
    {
        IProxy _proxy;
        
        public AppCommunicationMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ResetChannel()
        {
            // Parameterless members pass an empty array rather than null.
            _proxy.FakeInvoke(nameof(ResetChannel), new object[]{});
        }

        public IAppCommunicationEndPoint RegisterInternal(string sourceProcess, Type apiType, IAppCommunicationFilter filter, string installId, string userId)
        {
            // A null result casts to null; an object that does not implement the interface throws
            // InvalidCastException.
            return (IAppCommunicationEndPoint)_proxy.FakeInvoke(nameof(RegisterInternal), new object[] {sourceProcess, apiType, filter, installId, userId});
        }

        public IAppCommunicationEndPoint[] RegisterMultipleInternal(string sourceProcess, AppCommunicationTypeFilter[] apiList)
        {
            return (IAppCommunicationEndPoint[])_proxy.FakeInvoke(nameof(RegisterMultipleInternal), new object[] { sourceProcess, apiList });
        }

        public void UnRegisterInternal(Guid appEndpoint)
        {
            _proxy.FakeInvoke(nameof(UnRegisterInternal), new object[] {appEndpoint});
        }

        public void Call(AppCommunicationCallMessage call)
        {
            _proxy.FakeInvoke(nameof(Call), new object[] { call });
        }

        public void SendByTargetId(object msg, Guid senderId, Guid targetId)
        {
            _proxy.FakeInvoke(nameof(SendByTargetId), new object[] {msg, senderId, targetId});
        }

        public void SendByAttributes(object msg, Guid senderId, IEnumerable<Filter> attributes)
        {
            _proxy.FakeInvoke(nameof(SendByAttributes), new object[] { msg, senderId, attributes});
        }

        public void Dispatch(object msg, Guid senderId, Guid targetId)
        {
            _proxy.FakeInvoke(nameof(Dispatch), new object[]{msg, senderId, targetId});
        }

        /// <summary>
        /// These defaults apply only when the call is made through this class; calls through
        /// IAppCommunication use the interface's defaults, where installId is optional as well.
        /// </summary>
        public List<TokenSessionInfo> GetSessions(string installId, bool? inDatamanagement = false)
        {
            return (List<TokenSessionInfo>)_proxy.FakeInvoke(nameof(GetSessions), new object[]{installId, inDatamanagement});
        }

        public List<TokenSessionInfo> GetSessionsForAllInstallIds()
        {
            return (List<TokenSessionInfo>)_proxy.FakeInvoke(nameof(GetSessionsForAllInstallIds), new object[]{});
        }

        public TokenSessionInfo GetMySession()
        {
            return (TokenSessionInfo) _proxy.FakeInvoke(nameof(GetMySession), new object[]{});
        }

        public int CountClients(string installId, TokenSource tokenSource)
        {
            // Unboxing a null result throws NullReferenceException, since int cannot hold null.
            return (int) _proxy.FakeInvoke(nameof(CountClients), new object[] {installId, tokenSource});
        }
    }
}
