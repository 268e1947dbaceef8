/*
 * Contract for a store of security tokens looked up by Guid, with parent and child links. Tokens
 * can be removed one at a time, by install id and TokenSource, or all at once, and OnTokenRemoved
 * passes the authenticator and the removed token.
 */
using CyroTix.Framework.Session;
using System;

namespace CyroTix.Server.Network.Lib.Security
{
    public delegate void SecurityTokenRemoved(ISecurityTokenAuthenticator authenticator, SecurityToken securityToken);

    public interface ISecurityTokenAuthenticator
    {
        event SecurityTokenRemoved OnTokenRemoved;

        bool RemoveSecurityToken(Guid token, bool forced);

        void RemoveAll(string installId, TokenSource source);

        void Clear();

        SecurityToken GetToken(Guid uniqueId);

        int Count { get; }

        /// <summary>
        /// Child tokens are included unless false is passed.
        /// </summary>
        SecurityToken[] GetAllTokens(bool includeChildTokens = true);

        SecurityToken[] GetChildTokens(Guid parentToken);

        SecurityToken GetParentToken(Guid childToken);

        /// <summary>
        /// tokenSource defaults to TokenSource.FatClient.
        /// </summary>
        int CountClients(string installId, TokenSource tokenSource = TokenSource.FatClient);
    }
}
