/*
 * Declares the reauthentication operations: administrators list and remove entries or sessions,
 * and a ticket is created for a token source and device and later exchanged through
 * AuthenticateWithReauthenticationTicket.
 */
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using CyroTix.Server.Network.Lib.Attributes;
using Permissions = CyroTix.Server.Network.Lib.Attributes.Permissions;
using System;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Diese Interface beinhaltet alle API-Methoden, die das Revalidierung-Mechanismus umsetzen
    /// </summary>
    public interface IReauthApi
    {

        #region Reauthentication
        [Permissions.DataManagamentAdministratorPermission]
        ReauthEntry[] GetReauthEntries(string installId = null);

        // Reset only a single token or all tokens
        [Permissions.DataManagamentAdministratorPermission]
        void RemoveReauthSession(Guid g);

        [Permissions.DataManagamentAdministratorPermission]
        void RemoveAllSessions();

        /// <summary>
        /// The signature pairs with AuthenticateWithReauthenticationTicket, which repeats the
        /// source and device id and adds install id, ticket id and hash.
        /// </summary>
        ReauthToken CreateReauthenticationTicket(TokenSource source, string deviceId);

        /// <summary>
        /// The only member of this interface marked NonAuthorize.
        /// </summary>
        [Permissions.NonAuthorize]
        ReauthResult AuthenticateWithReauthenticationTicket(string installId,
            string deviceId, TokenSource source, Guid ticketId, string hash);
        #endregion
    }
}
