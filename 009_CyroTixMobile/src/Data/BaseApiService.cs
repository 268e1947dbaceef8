/*
 * Signs the mobile client in to a server and restores a session later without the password. A
 * password login asks the server for a salt, hashes the password with it, and sets the returned
 * session as the client token. CreateReauthTicket runs while a session is bound to the thread: it
 * asks the server for a reauthentication ticket and saves the ticket id, salts, server, install id
 * and token source as one secure-store entry. Both ReauthAsync overloads derive a second hash from
 * the first hash and salt and exchange it for a new session. On success the server's new salt
 * replaces the stored one; on rejection the entry is removed. CallableFactory.Server is shared
 * state and is set before each call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalneVio.Common.RightContext;
using ZalneVio.Common.Session;
using CyroTix.Mobile.Interface.Repository;
using CyroTix.MultiLang;
using CyroTix.Framework.Session;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Util;
using Xamarin.Forms;

namespace CyroTix.Mobile.Data
{
    /// <summary>
    /// Every method here sets CallableFactory.Server or relies on its current value, so the last
    /// value set decides where the next call goes.
    /// </summary>
    public class BaseApiService : IApiService
    {
        #region Secure store keys

        /// <summary>
        /// The secure store installid.
        /// </summary>
        private const string SecureStoreInstallId = "installid";

        /// <summary>
        /// The secure store server.
        /// </summary>
        private const string SecureStoreServer = "server";

        /// <summary>
        /// The secure store salt.
        /// </summary>
        private const string SecureStoreSalt = "salt";

        /// <summary>
        /// The secure store first hash
        /// </summary>
        private const string SecureStoreFirstHash = "firstHash";

        /// <summary>
        /// The secure store ticket id.
        /// </summary>
        private const string SecureStoreTicketId = "ticketId";

        /// <summary>
        /// The secure store name.
        /// </summary>
        private const string SecureStoreName = "reauth";

        /// <summary>
        /// The secure store token source.
        /// </summary>
        private const string SecureStoreTokenSource = "tokenSource";

        #endregion

        public SecurityToken ReauthAsync()
        {
            // All six keys must be present. A missing entry or any missing key skips the whole
            // attempt and returns null without changing the store.
            var reauthdata = RuntimeEnvironment.Platform.RetrieveSecureInformation(SecureStoreName);
            if (reauthdata != null &&
                reauthdata.ContainsKey(SecureStoreFirstHash) &&
                reauthdata.ContainsKey(SecureStoreSalt) &&
                reauthdata.ContainsKey(SecureStoreInstallId) &&
                reauthdata.ContainsKey(SecureStoreTicketId) &&
                reauthdata.ContainsKey(SecureStoreServer) &&
                reauthdata.ContainsKey(SecureStoreTokenSource))
            {
                // decrypt data
                LoadingView.Instance.Show(
                    LangHelper.T("9576#Benutze Informationen der letzten Anmeldung um die Verbindung wiederherzustellen") + "...");
                var initHash = reauthdata[SecureStoreFirstHash];
                var salt = reauthdata[SecureStoreSalt];
                var server = reauthdata[SecureStoreServer];
                var installId = reauthdata[SecureStoreInstallId];
                // Guid.Parse and Enum.Parse run outside the try block, so a malformed stored value
                // throws to the caller and the entry stays in the store.
                var ticketId = Guid.Parse(reauthdata[SecureStoreTicketId]);
                var tokenSource = (TokenSource)Enum.Parse(typeof(TokenSource), reauthdata[SecureStoreTokenSource]);

                // A null hash returns null and leaves the stored entry in place.
                var secondHash = ReauthToken.ComputeHash(initHash, salt);
                if (secondHash == null)
                    return null;

                // The server must be set before Call, because the proxy goes to whatever
                // CallableFactory.Server holds.
                CallableFactory.Server = server;

                try
                {
                    // The device id is read from the platform, not stored, so the ticket is
                    // presented together with the current device.
                    var result = CallableFactory.Call<IReauthApi>().AuthenticateWithReauthenticationTicket(installId,
                        RuntimeEnvironment.Platform.DeviceId, tokenSource, ticketId, secondHash);
                    if (result != null && result.Session != null)
                    {
                        // store the salt as secure store
                        reauthdata[SecureStoreSalt] = result.Salt;
                        RuntimeEnvironment.Platform.StoreSecureInformation(SecureStoreName, reauthdata);

                        if (result.Session != null)
                        {
                            SecurityToken.ClientToken = result.Session;
                        }

                        return result.Session;
                    }

                    // The server answered without a session, so the entry is removed. The next
                    // call then finds no data and returns null at once.
                    LoadingView.Instance.Hide();
                    RuntimeEnvironment.Platform.RemoveSecureInformation(SecureStoreName);
                }
                catch (Exception)
                {
                    // Any exception, including a failed network call, also discards the stored
                    // entry.
                    LoadingView.Instance.Hide();
                    RuntimeEnvironment.Platform.RemoveSecureInformation(SecureStoreName);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the entry from the arguments instead of reading it from the store, then runs the
        /// same exchange. It is saved only after the server accepts it. There is no try block here,
        /// so exceptions reach the caller. A rejected ticket removes whatever entry was stored
        /// before.
        /// </summary>
        public SecurityToken ReauthAsync(Guid ticketId, TokenSource tokenSource, string server, string installId, string initHash, string salt)
        {
            // store to secure storage
            var reauthdata = new Dictionary<string, string>
            {
                [SecureStoreInstallId] = installId,
                [SecureStoreSalt] = salt,
                [SecureStoreFirstHash] = initHash,
                [SecureStoreServer] = server,
                [SecureStoreTicketId] = ticketId.ToString(),
                [SecureStoreTokenSource] = tokenSource.ToString()
            };

            var secondHash = ReauthToken.ComputeHash(initHash, salt);
            if (secondHash == null)
                return null;

            CallableFactory.Server = server;
            var result = CallableFactory.Call<IReauthApi>().AuthenticateWithReauthenticationTicket(installId,
                RuntimeEnvironment.Platform.DeviceId, tokenSource, ticketId, secondHash);
            if (result != null && result.Session != null)
            {
                // store the salt as secure store
                reauthdata[SecureStoreSalt] = result.Salt;
                RuntimeEnvironment.Platform.StoreSecureInformation(SecureStoreName, reauthdata);

                if (result.Session != null)
                {
                    SecurityToken.ClientToken = result.Session;
                }
                return result.Session;
            }

            RuntimeEnvironment.Platform.RemoveSecureInformation(SecureStoreName);
            return null;
        }

        /// <summary>
        /// Reads the session bound to the current thread three times, so a token must be bound
        /// before this call. The result is an empty string on success or the message of an
        /// ArgumentException. Other exceptions propagate.
        /// </summary>
        public Task<string> CreateReauthTicket(string password)
        {
            try
            {
                var result =
                    CallableFactory.Call<IReauthApi>()
                        .CreateReauthenticationTicket(SecurityToken.FromThread().TokenSource,
                            RuntimeEnvironment.Platform.DeviceId);
                // The password itself is never stored. Only the hash of InitSalt and the password
                // is kept, next to the server's Salt that later yields the second hash.
                var reauthdata = new Dictionary<string, string>
                {
                    [SecureStoreSalt] = result.Salt,
                    [SecureStoreFirstHash] = ReauthToken.ComputeInitialHash(result.InitSalt, password),
                    [SecureStoreTicketId] = result.Id.ToString(),
                    [SecureStoreServer] = CallableFactory.Server,
                    [SecureStoreInstallId] = SecurityToken.FromThread().InstallId,
                    [SecureStoreTokenSource] = SecurityToken.FromThread().TokenSource.ToString()
                };

                RuntimeEnvironment.Platform.StoreSecureInformation(SecureStoreName, reauthdata);
                // The empty string is the success signal for callers.
                return Task.FromResult("");
            }
            catch (ArgumentException e)
            {
                return Task.FromResult(e.Message);
            }
        }

        public async Task<SecurityToken> AuthenticateAsync(string userName, string password, string server,
            string installid, int clientId, bool compact)
        {
            // Null inputs pass through the trims as null.
            userName = userName?.Trim();
            installid = installid?.Trim();
            server = server?.Trim();

            var runtimeVersion = Util.GetProductVersion().ToString();
            CallableFactory.Server = server;
            // The salt is fetched first and the transport hash is built from it, so both calls
            // must reach the same server.
            var salt = CallableFactory.Call<IRightsApi>().Salt();
            var passwordHash = Util.BuildTransportHash(password, salt);
            // The compact flag only chooses between the MobileCompact and Mobile token sources.
            var result = CallableFactory.Call<IRightsApi>().Authenticate(installid, runtimeVersion, clientId,
                userName, passwordHash, false, compact ? TokenSource.MobileCompact : TokenSource.Mobile);
            // A null result leaves any previous ClientToken unchanged.
            if (result != null)
            {
                SecurityToken.ClientToken = result;
            }

            // All work above runs synchronously, so the returned task is already complete.
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Logs in with the Mobile token source only to list the user's client contexts. It does
        /// not change ClientToken and closes the session before returning.
        /// </summary>
        public Task<IReadOnlyList<ClientContext>> RetrieveClientContextList(string userName, string password, string server, string installid, int mandantid)
        {
            userName = userName?.Trim();
            installid = installid?.Trim();
            server = server?.Trim();

            var runtimeVersion = Util.GetProductVersion().ToString();
            CallableFactory.Server = server;
            var salt = CallableFactory.Call<IRightsApi>().Salt();
            var passwordHash = Util.BuildTransportHash(password, salt);
            var token = CallableFactory.Call<IRightsApi>().Authenticate(installid, runtimeVersion, mandantid,
                userName, passwordHash, false, TokenSource.Mobile);

            // A failed login yields a completed task whose value is null, not an exception.
            if (token == null)
                return Task.FromResult<IReadOnlyList<ClientContext>>(null);

            IReadOnlyList<ClientContext> result;
            // Binding the token makes the next two calls run under this session. The using block
            // releases the binding after the session is closed.
            using (token.Bind(false))
            {
                result = CallableFactory.Call<IRightsApiExtended>().GetClientContextListOfUser(null);
                // The session is closed with the token's secret right after the list is read, so
                // the token cannot be reused.
                CallableFactory.Call<IRightsApiExtended>().CloseSession(token.Secret);
            }

            return Task.FromResult(result);
        }
    }
}
