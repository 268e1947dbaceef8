using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;

namespace CyroTix.Server.Network.Lib.Security
{
    /// <summary>
    /// Process wide access to the session tokens of all authenticators that the registered
    /// ISecurityTokenAuthenticatorFactory creates (created once, on the first use after it is registered).
    /// </summary>
    public static class SecurityTokenManager
    {
        private static readonly object InitLock = new object();
        private static volatile ISecurityTokenAuthenticator[] _authenticators;

        /// <summary>
        /// Raised when any authenticator removes a token.
        /// </summary>
        public static event SecurityTokenRemoved OnTokenRemoved;

        private static ISecurityTokenAuthenticator[] Authenticators
        {
            get
            {
                if (_authenticators != null)
                {
                    return _authenticators;
                }
                lock (InitLock)
                {
                    if (_authenticators == null)
                    {
                        // Until a factory is registered there are no tokens; nothing is cached then, so a later
                        // registration still takes effect.
                        var container = UnityBase.Container;
                        if (container == null || !global::Unity.UnityContainerExtensions.IsRegistered<ISecurityTokenAuthenticatorFactory>(container))
                        {
                            return new ISecurityTokenAuthenticator[0];
                        }
                        var authenticators = UnityBase.Resolve<ISecurityTokenAuthenticatorFactory>().CreateAuthenticators() ?? new ISecurityTokenAuthenticator[0];
                        foreach (var authenticator in authenticators)
                        {
                            authenticator.OnTokenRemoved += (source, token) => OnTokenRemoved?.Invoke(source, token);
                        }
                        _authenticators = authenticators;
                    }
                    return _authenticators;
                }
            }
        }

        /// <summary>
        /// The token with the given secret, or null when no authenticator knows it.
        /// </summary>
        public static SecurityToken ResolveToken(Guid uniqueId)
        {
            foreach (var authenticator in Authenticators)
            {
                var token = authenticator.GetToken(uniqueId);
                if (token != null)
                {
                    return token;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the token with the given secret from every authenticator.
        /// </summary>
        public static void RemoveSecurityToken(Guid uniqueId, bool forced)
        {
            foreach (var authenticator in Authenticators)
            {
                authenticator.RemoveSecurityToken(uniqueId, forced);
            }
        }

        /// <summary>
        /// The tokens of all authenticators.
        /// </summary>
        public static SecurityToken[] GetAllSessions(bool includeChildTokens)
        {
            return Authenticators.SelectMany(a => a.GetAllTokens(includeChildTokens) ?? new SecurityToken[0]).ToArray();
        }
    }
}
