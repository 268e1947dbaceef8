/*
 * Keeps the mobile app's remembered login data in a local SQLite store. There are four tables:
 * user logins, server addresses, install ids and client numbers. Every method opens its own
 * connection and disposes it before returning, so no connection is shared between calls. Each
 * table marks rows with an IsLatestUsed flag. RefreshLatestUsedData clears that flag in all four
 * tables, and the Insert or Update methods set it again, which the GetLatestUsed* readers then
 * find. The StartsWith methods feed prefix suggestions, such as autocomplete lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Entity;
using CyroTix.Mobile.Interface.Auth;
using CyroTix.Mobile.Interface.Repository;
using CyroTix.Mobile.Interface.Service;
using Unity;

namespace CyroTix.Mobile.Service.Auth
{
    public class UserManager : IUserManager
    {
        private readonly IApiService _apiService;
        /// <summary>
        /// The injected API service is stored but not used by any method of this class.
        /// </summary>
        public UserManager(IApiService apiService)
        {
            _apiService = apiService;
        }
        /// <summary>
        /// Resolved from the container on every access, so each method gets whatever ISQLite is
        /// registered at that moment.
        /// </summary>
        public ISQLite SqLite => Bootstrapper.Container.Resolve<ISQLite>();
        /// <summary>
        /// Must run before the other methods so that all four tables exist.
        /// </summary>
        public void CreateTablesIfNotExists()
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.CreateTable<UserLogin>();
                connection.CreateTable<ServerAddress>();
                connection.CreateTable<InstallId>();
                connection.CreateTable<ClientNumber>();
            }
        }

        public UserLogin GetLatestUsedUserLogin()
        {
            using (var connection = SqLite.GetConnection())
            {
                var statement = "Select * From UserLogin Where IsLatestUsed=1";
                // Returns null when no row is flagged. If several rows carry the flag, the first
                // one the query yields is taken.
                return connection.Query<UserLogin>(statement).FirstOrDefault();
            }
        }
       
        public ServerAddress GetLatestUsedServerAddress()
        {
            using (var connection = SqLite.GetConnection())
            {
                // Only the Address column is selected, so the other properties of the returned
                // object keep their default values. The same holds for the install-id and
                // client-number readers, which select only Id and Number.
                var statement = "Select Address From ServerAddress Where IsLatestUsed=1";
                return connection.Query<ServerAddress>(statement).FirstOrDefault();
            }
        }
        public InstallId GetLatestUsedInstallId()
        {
            using (var connection = SqLite.GetConnection())
            {
                var statement = "Select Id From InstallId Where IsLatestUsed=1";
                return connection.Query<InstallId>(statement).FirstOrDefault();
            }
        }
        public ClientNumber GetLatestUsedClientNumber()
        {
            using (var connection = SqLite.GetConnection())
            {
                var statement = "Select Number From ClientNumber Where IsLatestUsed=1";
                return connection.Query<ClientNumber>(statement).FirstOrDefault();
            }
        }

        /// <summary>
        /// Clears the flag in all four tables in one go. Afterwards every GetLatestUsed* call
        /// returns null until some row is flagged again.
        /// </summary>
        public void RefreshLatestUsedData()
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Query<UserLogin>("Update UserLogin Set IsLatestUsed=0 Where IsLatestUsed=1");
                connection.Query<ServerAddress>("Update ServerAddress Set IsLatestUsed=0 Where IsLatestUsed=1");
                connection.Query<InstallId>("Update InstallId Set IsLatestUsed=0 Where IsLatestUsed=1");
                connection.Query<ClientNumber>("Update ClientNumber Set IsLatestUsed=0 Where IsLatestUsed=1");
            }
        }
        public bool IsLoginUserExists(string username)
        {
            using (var connection = SqLite.GetConnection())
            {
                // The name is bound as the query parameter, not pasted into the SQL. Any match,
                // case-sensitive or not as SQLite decides, gives true.
                var isExists = connection.Query<UserLogin>(@"Select * From UserLogin Where [Login] = @username",
                    username).Any();
                return isExists;
            }
        }
        public bool IsServerAddressExists(string serverAddress)
        {

            using (var connection = SqLite.GetConnection())
            {
                // The result is true when the address already exists, despite the variable's name.
                var isNewEntry =
                    connection.Query<ServerAddress>(@"SELECT * From ServerAddress Where [Address]= @serverAddress",
                        serverAddress).Any();
                return isNewEntry;
            }
        }
        public bool IsInstallIdExists(string installId)
        {
            using (var connection = SqLite.GetConnection())
            {
                var isExists = connection.Query<UserLogin>(@"SELECT * FROM InstallId Where [Id]= @installId",
                    installId).Any();
                return isExists;
            }
        }
        public bool IsClientNumberExists(string clientNumber)
        {
            using (var connection = SqLite.GetConnection())
            {
                var isNewEntry =
                    connection.Query<UserLogin>(@"SELECT * FROM ClientNumber Where [Number]= @clientNumber",
                        clientNumber).Any();
                return isNewEntry;
            }
        }
        public void InsertUserLogin(UserLogin user)
        {
            using (var connection = SqLite.GetConnection())
            {
                // A fresh entity is built, so only Login, IsLatestUsed and IsCompact are copied
                // from the argument. LastAccessDate is always set to the current local time,
                // whatever the caller passed.
                connection.Insert(new UserLogin()
                {
                    Login=user.Login,
                    IsLatestUsed = user.IsLatestUsed,
                    IsCompact=user.IsCompact,
                    LastAccessDate = DateTime.Now
                });
            }
        }
       
        public void InsertServerAddress(ServerAddress serverAddress)
        {
            using (var connection = SqLite.GetConnection())
            {
                // Only Address and IsLatestUsed are copied; the other two Insert methods likewise
                // copy just their key value and flag.
                connection.Insert(new ServerAddress()
                {
                    Address=serverAddress.Address,
                    IsLatestUsed = serverAddress.IsLatestUsed
                });
            }
        }
        public void InsertInstallId(InstallId installId)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Insert(new InstallId()
                {
                    Id=installId.Id,
                    IsLatestUsed = installId.IsLatestUsed
                });
            }
        }
        public void InsertClientNumber(ClientNumber clientNumber)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Insert(new ClientNumber()
                {
                    Number=clientNumber.Number,
                    IsLatestUsed = clientNumber.IsLatestUsed
                });
            }
        }
        public void UpdateUserLogin(UserLogin user)
        {
            using (var connection = SqLite.GetConnection())
            {
                // Writes the caller's object as given, so the flag and any date are stored exactly
                // as the caller set them.
                connection.Update(user);
            }
        }   
        public void UpdateServerAddress(ServerAddress serverAddress)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Update(serverAddress);
            }
        }   
        public void UpdateInstallId(InstallId installId)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Update(installId);
            }
        }
        public void UpdateClientNumber(ClientNumber clientNumber)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Update(clientNumber);
            }
        }
        public int GetUserLoginCount()
        {
            using (var connection = SqLite.GetConnection())
            {
                // Loads every row and counts it in memory. The other Count methods do the same.
                var results = connection.Query<UserLogin>("Select * From UserLogin");
                return results.Count;
            }
        }
        public int GetServerAddressCount()
        {
            using (var connection = SqLite.GetConnection())
            {
                var results = connection.Query<ServerAddress>("Select * From ServerAddress");
                return results.Count;
            }
        }
        public int GetInstallIdCount()
        {
            using (var connection = SqLite.GetConnection())
            {
                var results = connection.Query<InstallId>("Select * From InstallId");
                return results.Count;
            }
        }
        public int GetClientNumberCount()
        {
            using (var connection = SqLite.GetConnection())
            {
                var results = connection.Query<ClientNumber>("Select * From ClientNumber");
                return results.Count;
            }
        }
        public void DeleteUserLogin(string login)
        {
            using (var connection = SqLite.GetConnection())
            {
                // Deletes by exact value; a value that matches no row leaves the table unchanged.
                connection.Execute(@"Delete From UserLogin Where [Login]= @login", login);
            }
        }
        public void DeleteServerAddress(string address)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Execute(@"Delete From ServerAddress Where [Address]= @address", address);
            }
        }
        public void DeleteInstallId(string id)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Execute(@"Delete From InstallId Where [Id]= @id", id);
            }
        }
        public void DeleteClientNumber(string number)
        {
            using (var connection = SqLite.GetConnection())
            {
                connection.Execute(@"Delete From ClientNumber Where [Number]= @number", number);
            }
        }
        public IEnumerable<string> GetLoginStartsWith(string startsWith)
        {
            using (var connection = SqLite.GetConnection())
            {
                var sb = new StringBuilder("Select * From UserLogin");
                // An empty prefix leaves out the Where clause, so all logins are candidates. A
                // null prefix still adds the clause, and null + "%" gives "%", which matches every
                // non-null login.
                if (startsWith != string.Empty)
                {
                    sb.Append(" Where [Login] Like @startsWith");
                }
                // Only the five most recently accessed logins are returned, newest first. The
                // other StartsWith methods have no ordering and no limit.
                sb.Append(" Order by [LastAccessDate] DESC");
                sb.Append(" Limit 5");
                // The "%" appended to the prefix makes LIKE match any value that begins with it:
                // "ad" matches "admin". ToList runs the query before the connection is disposed.
                return connection.Query<UserLogin>(sb.ToString(), startsWith + "%").Select(x => x.Login).ToList();
            }
        }
        public IEnumerable<string> GetServerAddressStartsWith(string startsWith)
        {
            using (var connection = SqLite.GetConnection())
            {
                var sb = new StringBuilder("Select * From ServerAddress");
                if (startsWith != string.Empty)
                {
                    sb.Append(" Where [Address] Like @startsWith");
                }
                return connection.Query<ServerAddress>(sb.ToString(), startsWith + "%").Select(x => x.Address).ToList();
            }
        }
        public IEnumerable<string> GetInstallIdStartsWith(string startsWith)
        {
            using (var connection = SqLite.GetConnection())
            {
                var sb = new StringBuilder("Select * From InstallId");
                if (startsWith != string.Empty)
                {
                    sb.Append(" Where [Id] Like @startsWith");
                }
                return connection.Query<InstallId>(sb.ToString(), startsWith + "%").Select(x => x.Id).ToList();
            }
        }
        public IEnumerable<string> GetClientNumberStartsWith(string startsWith)
        {
            using (var connection = SqLite.GetConnection())
            {
                var sb = new StringBuilder("Select * From ClientNumber");
                if (startsWith != string.Empty)
                {
                    sb.Append(" Where [Number] Like @startsWith");
                }
                return connection.Query<ClientNumber>(sb.ToString(), startsWith + "%").Select(x => x.Number).ToList();
            }
        }
    }
}
