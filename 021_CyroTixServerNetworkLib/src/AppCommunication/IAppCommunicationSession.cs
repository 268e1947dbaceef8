/*
 * Describes one client session by user, client, install id, login time and token, and can compare
 * itself with another session.
 */
using System;

namespace CyroTix.Server.Network.Lib.AppCommunication
{
    public interface IAppCommunicationSession
    {
        string UserId { get; set; }
        string Client { get; set; }
        string InstallId { get; set; }
        DateTime DateOfLogin { get; set; }
        Guid Token { get; set; }
        bool IsEqual(IAppCommunicationSession session);
    }
}
