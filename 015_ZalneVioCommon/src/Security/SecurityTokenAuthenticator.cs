/*
 * Keeps a registry of session tokens keyed by their Secret, along with two maps that link child
 * tokens to their parents in both directions. CreateToken registers top-level tokens.
 * CreateClientToken registers a child under a token that is not itself a child, so nesting stops
 * at one level, and GetChildToken reuses a matching child before creating a new one. Removal
 * starts in RemoveSecurityToken, which invalidates the token, cascades to the children of a
 * top-level token and then calls RemoveToken. RemoveToken unlinks the token from both maps, drops
 * it from the registry and notifies rights settings, change ranges and OnTokenRemoved subscribers.
 * All three maps are static, so they are shared across the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalneVio.Common.RightContext;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Numeric;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.Security
{
    public sealed class SecurityTokenAuthenticator : ISecurityTokenAuthenticator
    {
        #region static members

        /// <summary>
        /// The initializer runs the constructor while Instance is still null, so that first call
        /// passes the check. Any later explicit construction throws.
        /// </summary>
        public static SecurityTokenAuthenticator Instance { get; } = new SecurityTokenAuthenticator();

        /// <summary>
        /// Holds every registered token, both top-level and child, keyed by its Secret.
        /// </summary>
        static readonly ThreadSafeDictionary<Guid, SecurityToken> UniqueIdDictionary = new ThreadSafeDictionary<Guid, SecurityToken>();
        /// <summary>
        /// Maps a parent's Secret to the Secrets of its children. RemoveToken deletes the entry
        /// once the list becomes empty.
        /// </summary>
        static readonly ThreadSafeDictionary<Guid, ThreadSafeList<Guid>> ParentChildDictionary = new ThreadSafeDictionary<Guid, ThreadSafeList<Guid>>();
        /// <summary>
        /// Maps a child's Secret to its parent's Secret. A key being present here is what makes
        /// GetParentToken treat a token as a child.
        /// </summary>
        static readonly ThreadSafeDictionary<Guid, Guid> ChildParentDictionary = new ThreadSafeDictionary<Guid, Guid>();
        #endregion

        /// <summary>
        /// Triggers when a token is removed
        /// </summary>
        public event SecurityTokenRemoved OnTokenRemoved;

        /// <exception cref="ArgumentException">is thrown if is already used</exception>
        public SecurityTokenAuthenticator()
        {
            if (Instance != null)
            {
                throw new ArgumentException("only one instance allowed");
            }
        }

        /// <summary>
        /// created a list of clients
        /// </summary>
        public SecurityToken[] GetAllTokens(bool includeChildTokens = true)
        {
            // Child tokens are the ones with TokenSource.Child, so the filter keeps only
            // top-level sessions.
            return includeChildTokens
                ? UniqueIdDictionary.Values.ToArray()
                : UniqueIdDictionary.Values.Where(x => x.TokenSource != TokenSource.Child).ToArray();
        }

        /// <summary>
        /// removes a specific client
        /// </summary>
        public bool RemoveSecurityToken(Guid token, bool force)
        {
            SecurityToken securityToken;
            if (!UniqueIdDictionary.TryGetValue(token, out securityToken))
            {
                return false;
            }

            if (securityToken == null)
            {
                return false;
            }

            // If Invalidate(force) returns false, removal stops and the token stays registered
            // along with all its links.
            if (!securityToken.Invalidate(force))
            {
                return false;
            }

            // Only a top-level token cascades, removing each child through RemoveToken. A null
            // entry from GetChildTokens becomes Guid.Empty, which finds no registry entry, so that
            // call returns false.
            if (GetParentToken(token) == null)
            {
                var childTokens = GetChildTokens(token);
                foreach (var childToken in childTokens)
                {
                    RemoveToken(childToken?.Secret ?? Guid.Empty, force);
                }
            }

            return RemoveToken(token, force);
        }

        /// <summary>
        /// Does the actual unlinking. It repeats the lookup and invalidation because the cascade
        /// above calls it directly for each child.
        /// </summary>
        bool RemoveToken(Guid token, bool force)
        {
            SecurityToken securityToken;
            if (!UniqueIdDictionary.TryGetValue(token, out securityToken))
            {
                return false;
            }

            if (securityToken == null)
            {
                return false;
            }

            if (!securityToken.Invalidate(force))
            {
                return false;
            }

            // For a child, its Secret is removed from the parent's list. For example, if parent P
            // has children {A, B}, removing A leaves {B}, and removing B then empties the list and
            // drops key P.
            var parent = GetParentToken(token);
            if (parent != null)
            {
                ParentChildDictionary.WriteLock(() =>
                {

                    if (ParentChildDictionary.TryGetValue(parent.Secret, out var childClointIds))
                    {
                        childClointIds.Remove(token);
                        if (childClointIds.Count == 0)
                        {
                            ParentChildDictionary.RemoveSafe(parent.Secret);
                        }
                    }
                    return true;
                });
            }
            else
            {
                // For a parent, the child list is copied to an array first, because removing each
                // child changes the same list.
                ParentChildDictionary.WriteLock(() =>
                {
                    if (ParentChildDictionary.TryGetValue(token, out var childs))
                    {
                        var childArray = childs.ToArray();
                        foreach (var childClientId in childArray)
                        {
                            RemoveSecurityToken(childClientId, true);
                        }
                    }
                    return true;
                });

            }

            // The token leaves the registry before its map entries are removed, so GetToken
            // returns null for it from here on.
            UniqueIdDictionary.Remove(token);

            if (force)
            {
                securityToken.Invalidate(true);
            }

            // Both map entries keyed by this token are removed, whichever role it had, so no stale
            // link can outlive the token.
            ChildParentDictionary.RemoveSafe(token);
            ParentChildDictionary.RemoveSafe(token);

            // Logging and downstream cleanup run after the token is already gone from all maps. If
            // one of them throws, the exception is logged, the remaining steps are skipped and the
            // method still returns true.
            try
            {
                LogWrapper.Write($"[SESSION REMOVED]: {token}", LogCategories.Security);
                RightsSettings.RemoveToken(securityToken);
                ChangeRangeManager.RemoveAllChangeRanges(securityToken);

                OnTokenRemoved?.Invoke(this, securityToken);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to remove token: " + token);
            }

            return true;
        }

        /// <summary>
        /// remove all clients from specific install and client using the current token source
        /// </summary>
        public void RemoveAll(string installId, TokenSource source)
        {
            var tokes = UniqueIdDictionary.Where((g, token) => token.InstallId == installId && token.TokenSource == source);
            foreach (var token in tokes)
            {
                RemoveSecurityToken(token, true);
            }
        }

        /// <summary>
        /// creates a instance of SecurityToken with a unused secret 
        /// </summary>
        public static SecurityToken CreateToken(string installId, int mandantId, string userName, string locale, string defWorld, LHCurrencies? currency, TokenSource tokenSource, bool forceLanguage = false)
        {
            // Builds the token from the install's configuration and the mandant's client data.
            // Client data may be null, in which case TimeZone is passed as null. Currency falls
            // back to the install's MainCurrency when none is given.
            var iiconf = CallableFactory.Call<IAdminApi>().GetInstallIdData(installId);
            var data = CallableFactory.Call<IRightsApi>().GetClientData(installId, mandantId);
            var token = new SecurityToken(userName, installId, mandantId, locale, defWorld, tokenSource, TokenType.User, iiconf.Language, locale, iiconf.MainCurrency, currency ?? iiconf.MainCurrency, "-1", data?.TimeZone);

            var languages = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(token.InstallId);
            // If forceLanguage is false and the install does not list the token's two-letter
            // language, the token is rebuilt with the install's DefaultLocale as its locale. The
            // caller's locale still goes in as the later locale argument.
            if (!forceLanguage && !languages.Contains(token.TwoLetterIsoName))
            {
                token = new SecurityToken(userName, installId, mandantId, iiconf.DefaultLocale, defWorld, tokenSource, TokenType.User, iiconf.Language, locale, iiconf.MainCurrency, currency ?? iiconf.MainCurrency, "-1", data?.TimeZone);
            }
            // Only the final token is registered; a discarded first token never enters the
            // registry. The indexer overwrites any entry that has the same Secret.
            UniqueIdDictionary[token.Secret] = token;

            LogWrapper.Write($"[SESSION CREATED]: {token} on {installId}", LogCategories.Security);

            return token;
        }

        /// <summary>
        /// creates a child token to the specified token
        /// </summary>
        /// <exception cref="ArgumentException">is thrown if there is no parentClient or parentClient is a child</exception>
        public SecurityToken CreateClientToken(Guid parentToken, int mandantId, string clientGroupId)
        {
            // GetToken returns null for Guid.Empty as well as for unknown secrets, so both cases
            // throw here.
            var token = GetToken(parentToken);
            if (token == null)
            {
                throw new ArgumentException("token: " + parentToken + " not found");
            }

            if (token.TokenSource == TokenSource.Child)
            {
                throw new ArgumentException("token: " + parentToken + " is a child token and cannot have child tokens");
            }

            var data = CallableFactory.Call<IRightsApi>().GetClientData(token.InstallId, mandantId);
            // The child copies user, install, locale, world, languages and MainCurrency from its
            // parent. Its active currency is the client data's ActiveCurrency, falling back to the
            // parent's MainCurrency.
            var childToken = new SecurityToken(token.UserId, token.InstallId, mandantId, token.Locale, token.DefWorld, TokenSource.Child, TokenType.User, token.MainLanguage,
                token.UiLocale, token.MainCurrency, data?.ActiveCurrency ?? token.MainCurrency, clientGroupId, data?.TimeZone);
            UniqueIdDictionary[childToken.Secret] = childToken;

            // The child is linked in both directions, and the parent's list is created when its
            // first child is added.
            ParentChildDictionary.TryGetValueOrCreate(token.Secret, () => new ThreadSafeList<Guid>()).Add(childToken.Secret);
            ChildParentDictionary[childToken.Secret] = token.Secret;

            return childToken;
        }

        /// <summary>
        /// returns the count if clients
        /// </summary>
        public int Count => UniqueIdDictionary.Count;

        /// <summary>
        /// returns the count of child and parent dictionary
        /// </summary>
        public int ChildAndParentDictionaryCount => ChildParentDictionary.Count;

        /// <summary>
        /// returns the count of parent and child dictionary
        /// </summary>
        public int ParentAndChildDictionaryCount => ParentChildDictionary.Count;

        /// <summary>
        /// returns the a Childclient to the parentToken with the clientID and the clientGroupId
        /// </summary>
        /// <param name="parentToken">the secretID of the parent</param>
        /// <param name="clientId">the ClientID of the child client</param>
        /// <returns>the matching child token, or a newly created one if none exists</returns>
        public SecurityToken GetChildToken(Guid parentToken, int clientId, string clientGroupId)
        {
            // A child is reused only if both MandantId and ClientGroupId match. For example, an
            // existing child (5, "A") is returned for (5, "A"), but (5, "B") creates a new child.
            // Creation throws if the parent is missing or is itself a child.
            var childTokens = GetChildTokens(parentToken);
            foreach (var childToken in childTokens)
            {
                if (childToken.MandantId == clientId && childToken.ClientGroupId == clientGroupId)
                {
                    return childToken;
                }
            }

            return CreateClientToken(parentToken, clientId, clientGroupId);
        }

        /// <summary>
        /// Returns all child clients.
        /// </summary>
        public SecurityToken[] GetChildTokens(Guid parentToken)
        {
            // An unknown parent yields an empty array. A listed Secret that is no longer in the
            // registry comes back as a null element.
            var childClients = ParentChildDictionary.TryGetValueOrDefault(parentToken, new ThreadSafeList<Guid>());
            var modelClients = new List<SecurityToken>();
            foreach (var childToken in childClients.ToArray())
            {
                modelClients.Add(GetToken(childToken));
            }
            return modelClients.ToArray();
        }

        /// <summary>
        /// returns parent client by the clientId of a childclient
        /// </summary>
        public SecurityToken GetParentToken(Guid childToken)
        {
            var client = Guid.Empty;
            // Returns null when the token is not a child, or when its parent is no longer
            // registered.
            return ChildParentDictionary.TryGetValue(childToken, out client) ? GetToken(client) : null;
        }

        /// <summary>
        /// Counts clients with specific InstallID
        /// </summary>
        public int CountClients(string installId, TokenSource tokenSource = TokenSource.FatClient)
        {
            // Counts only tokens whose source, install and non-zero MandantId all match.
            // TryGetValue skips keys removed after the key set was read. If an exception occurs,
            // it is logged and the count reached so far is returned.
            var count = 0;
            try
            {
                var tokens = UniqueIdDictionary.Keys;
                foreach (var token in tokens)
                {
                    SecurityToken securityToken;
                    if (UniqueIdDictionary.TryGetValue(token, out securityToken))
                    {
                        if (securityToken.TokenSource == tokenSource && securityToken.MandantId != 0 &&
                            securityToken.InstallId == installId)
                        {
                            count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "failed to count clients");
            }
            return count;
        }

        /// <summary>
        /// Return a client object with matching secret.
        /// </summary>
        /// <returns>client object with the secret of uniqueId, or null if not found</returns>
        public SecurityToken GetToken(Guid uniqueId)
        {
            SecurityToken securityToken;
            if (uniqueId == Guid.Empty)
            {
                return null;
            }

            // When the Secret is unknown, securityToken stays null and null is returned.
            UniqueIdDictionary.TryGetValue(uniqueId, out securityToken);
            return securityToken;
        }

        /// <summary>
        /// removes all tokens
        /// </summary>
        public void Clear()
        {
            UniqueIdDictionary.WriteLock(() =>
            {
                // The keys are copied first because each removal modifies the dictionary being
                // iterated.
                var tokens = UniqueIdDictionary.Keys.ToArray();
                foreach (var token in tokens)
                {
                    RemoveSecurityToken(token, true);
                }
                return true;
            });
        }
    }
}
