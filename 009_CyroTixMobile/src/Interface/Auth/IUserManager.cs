/*
 * Contract for the stored login history, kept as four record kinds: user logins, server addresses,
 * install ids and client numbers. Each kind gets the same parallel operations: fetch the latest
 * used record, check whether a key exists, insert, update, count, delete by key, and list keys
 * starting with a prefix. Deletes and prefix searches use the plain string key that each entity
 * marks as its SQLite primary key, while inserts and updates take the whole entity.
 * Bootstrapper.Run registers UserManager as its singleton implementation.
 */
using System.Collections.Generic;
using CyroTix.Mobile.Entity;

namespace CyroTix.Mobile.Interface.Auth
{
    public interface IUserManager
    {
        void CreateTablesIfNotExists();
        UserLogin GetLatestUsedUserLogin();
        ServerAddress GetLatestUsedServerAddress();
        InstallId GetLatestUsedInstallId();
        ClientNumber GetLatestUsedClientNumber();

        void RefreshLatestUsedData();
        bool IsLoginUserExists(string username);
        bool IsServerAddressExists(string serverAddress);
        bool IsInstallIdExists(string installId);
        bool IsClientNumberExists(string clientNumber);

        void InsertUserLogin(UserLogin user);
        void InsertServerAddress(ServerAddress serverAddress);
        void InsertInstallId(InstallId installId);
        void InsertClientNumber(ClientNumber clientNumber);

        void UpdateUserLogin(UserLogin user);
        void UpdateServerAddress(ServerAddress serverAddress);
        void UpdateInstallId(InstallId installId);
        void UpdateClientNumber(ClientNumber clientNumber);

        int GetUserLoginCount();
        int GetServerAddressCount();
        int GetInstallIdCount();
        int GetClientNumberCount();

        void DeleteUserLogin(string login);
        void DeleteServerAddress(string address);
        void DeleteInstallId(string id);
        void DeleteClientNumber(string number);
        IEnumerable<string> GetLoginStartsWith(string startsWith);
        IEnumerable<string> GetServerAddressStartsWith(string startsWith);
        IEnumerable<string> GetInstallIdStartsWith(string startsWith);
        IEnumerable<string> GetClientNumberStartsWith(string startsWith);
    }
}
