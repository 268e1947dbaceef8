/*
 * Service contract for app communication. It registers and removes endpoints for a process,
 * delivers call messages and other payloads by target id or attribute filters, and answers session
 * queries. Callers in this code obtain it as a proxy from CallableFactory.Call.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Sessions;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public interface IAppCommunication
    {
        void ResetChannel();

        IAppCommunicationEndPoint RegisterInternal(string sourceProcess, Type apiType, IAppCommunicationFilter filter, string installId, string userId);

        IAppCommunicationEndPoint[] RegisterMultipleInternal(string sourceProcess, AppCommunicationTypeFilter[] apiList);
        
        void UnRegisterInternal(Guid appEndpoint);

        void Call(AppCommunicationCallMessage call);

        void SendByTargetId(object msg, Guid senderId, Guid targetId);

        void SendByAttributes(object msg, Guid senderId, IEnumerable<Filter> attributes);

        void Dispatch(object msg, Guid senderId, Guid targetId);

        /// <summary>
        /// These defaults apply only when the call is made through this interface; the mock-up
        /// declares its own, with no default for installId.
        /// </summary>
        List<TokenSessionInfo> GetSessions(string installId = null, bool? inDatamanagement = false);

        List<TokenSessionInfo> GetSessionsForAllInstallIds();

        TokenSessionInfo GetMySession();

        int CountClients(string installId, TokenSource tokenSource);
    }
}
