using System;
using System.Collections.Concurrent;
using System.Linq;
using CyroTix.Framework.Session;

namespace CyroTix.Server.Network.Lib.Security.Impl
{
    /// <summary>
    /// Holds the session tokens handed out to clients (logins, guests, tokens returned by a server), keyed by their
    /// secret. It makes no child tokens.
    /// </summary>
    public sealed class ClientSecurityAuthenticator : ISecurityTokenAuthenticator
    {
        /// <summary>
        /// Keyed by the token's Secret, so two tokens with the same secret cannot both be held; the
        /// later one replaces the earlier.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, SecurityToken> _tokens = new ConcurrentDictionary<Guid, SecurityToken>();

        public static ClientSecurityAuthenticator Instance { get; } = new ClientSecurityAuthenticator();

        public event SecurityTokenRemoved OnTokenRemoved;

        /// <summary>
        /// Adds the token, or replaces the one with the same secret.
        /// </summary>
        public void AddToken(SecurityToken token)
        {
            _tokens[token.Secret] = token;
        }

        public bool RemoveSecurityToken(Guid token, bool forced)
        {
            SecurityToken securityToken;
            // A token is removed only if it exists and its own Invalidate(forced) agrees.
            // Otherwise nothing is removed, no event is raised and the result is false.
            if (!_tokens.TryGetValue(token, out securityToken) || !securityToken.Invalidate(forced))
                return false;

            _tokens.TryRemove(token, out securityToken);
            OnTokenRemoved?.Invoke(this, securityToken);
            return true;
        }

        public void RemoveAll(string installId, TokenSource source)
        {
            // Snapshot the matches before removing any. The removal is forced, so each token's
            // Invalidate is asked with forced = true.
            foreach (var token in _tokens.Values.Where(t => t.InstallId == installId && t.TokenSource == source).ToList())
                RemoveSecurityToken(token.Secret, true);
        }

        public void Clear()
        {
            // Drops every token at once, without Invalidate and without raising OnTokenRemoved.
            _tokens.Clear();
        }

        public SecurityToken GetToken(Guid uniqueId)
        {
            SecurityToken token;
            return _tokens.TryGetValue(uniqueId, out token) ? token : null;
        }

        public int Count => _tokens.Count;

        /// <summary>
        /// This authenticator holds no child tokens, so includeChildTokens changes nothing.
        /// </summary>
        public SecurityToken[] GetAllTokens(bool includeChildTokens = true)
        {
            return _tokens.Values.ToArray();
        }

        public SecurityToken[] GetChildTokens(Guid parentToken)
        {
            return new SecurityToken[0];
        }

        public SecurityToken GetParentToken(Guid childToken)
        {
            return null;
        }

        /// <summary>
        /// Counts only the tokens of the given source, FatClient unless another is named.
        /// </summary>
        public int CountClients(string installId, TokenSource tokenSource = TokenSource.FatClient)
        {
            return _tokens.Values.Count(t => t.InstallId == installId && t.TokenSource == tokenSource);
        }
    }
}
