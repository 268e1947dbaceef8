/*
 * Declares server authentication: getting a SecurityToken, listing the client contexts for a user,
 * reauthenticating, and creating a reauth ticket from a password.
 */
using CyroTix.Framework.Session;
using CyroTix.Server.VfmApi.Lib.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyroTix.Mobile.Interface.Repository
{
    public interface IApiService
    {
        Task<SecurityToken> AuthenticateAsync(string userName, string passwordHash, string server, string installid, int clientId, bool useCompact);
        Task<IReadOnlyList<ClientContext>> RetrieveClientContextList(string userName, string passwordHash, string server, string installid, int mandantid);
        /// <summary>
        /// One overload takes no arguments and the other takes an explicit id, token source,
        /// server, install id and hashes. Both return a SecurityToken directly rather than a Task.
        /// </summary>
        SecurityToken ReauthAsync();
        SecurityToken ReauthAsync(Guid id, TokenSource tokenSource, string server, string installId, string initHash, string hash);
        Task<string> CreateReauthTicket(string password);
    }
}
