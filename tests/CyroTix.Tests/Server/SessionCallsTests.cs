using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Session;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Shared.Controls.DrawingContext;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Util;
using Xunit;
using ZalneVio.Common.RightContext;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The session calls of the app and the parts (IRightsApiExtended, IReauthApi, IMandantApi, IImageApi, ISettingsApi) on
    /// the demo installation, through the in-process server and the stand-in database.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class SessionCallsTests
    {
        /// <summary>
        /// Reads admin's stored hash straight from the database, past the server's API, so a
        /// password change can be checked where it is kept. The admin row must exist.
        /// </summary>
        private static string StoredPassword()
        {
            var sql = new Statement("SELECT PASSWD FROM T_OBJ26 WHERE USERID = @userid", new Dictionary<string, object> { { "userid", "admin" } });
            using (var set = DbConnectionPool.Pool(DemoServer.InstallId).ExecuteQuery<DataSetRecordSet>(sql, false, false))
            using (var reader = set.CreateDataReader())
            {
                Assert.True(reader.Read());
                return reader["PASSWD"].ToString();
            }
        }

        [Fact]
        public void ClientListOfTheDemoUser_IsTheDemoClient()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                // There must be exactly one client, and it must have id 1.
                var client = Assert.Single(server.Call<IRightsApiExtended>().GetClientContextListOfUser(null));
                Assert.Equal(1, client.ClientId);
                Assert.Equal("Demo", client.ClientName);
            }
        }

        [Fact]
        public void RoleOfTheScriptsAdministration_IsMadeGivenToTheUserTakenBackAndDeleted()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var rights = server.Call<IRightsApiExtended>();

                // Each step needs the one before it: the role must exist before it is given, and
                // it is taken back before it is deleted. The role is gone at the end.
                rights.AddNewRole(null, "Pruefer");
                rights.AddRoleToUser(null, "admin", "Pruefer");
                Assert.True(rights.UserHasRole(null, "admin", "Pruefer"));
                rights.RemoveRoleFromUser(null, "admin", "Pruefer");
                Assert.False(rights.UserHasRole(null, "admin", "Pruefer"));
                rights.DeleteRole(null, "Pruefer");
                Assert.False(rights.RoleExist(null, "Pruefer"));
            }
        }

        [Fact]
        public void PasswordChange_RefusesAWrongOldPassword_AndStoresTheNewOne()
        {
            using (var server = new DemoServer())
            {
                var rights = server.Call<IRightsApi>();
                var extended = server.Call<IRightsApiExtended>();
                var before = StoredPassword();
                var version = Util.GetProductVersion().ToString();

                var refused = extended.ChangePassword(DemoServer.InstallId, version, 1, "admin",
                    Util.BuildTransportHash("wrong", rights.Salt()), Util.ComputeHash("Neu!2345"), true);
                // A wrong old password gives a non-empty message and leaves the stored hash
                // unchanged.
                Assert.False(string.IsNullOrEmpty(refused.Message));
                Assert.Equal(before, StoredPassword());

                var changed = extended.ChangePassword(DemoServer.InstallId, version, 1, "admin",
                    Util.BuildTransportHash("secret", rights.Salt()), Util.ComputeHash("Neu!2345"), true);
                Assert.True(string.IsNullOrEmpty(changed.Message));
                Assert.Equal(Util.ComputeHash("Neu!2345"), StoredPassword());

                // After the change the old password is refused.
                Assert.EndsWith("(PasswordInvalid)", Assert.Throws<AuthenticationException>(() => server.SignIn("admin", "secret")).Message);
                Assert.Equal("admin", server.SignIn("admin", "Neu!2345").UserId);
            }
        }

        [Fact]
        public void ReauthenticationTicket_SignsInAgain_AndEachSaltServesOnce()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                var ticket = server.Call<IReauthApi>().CreateReauthenticationTicket(TokenSource.Mobile, "device-1");
                // Drops the session, so the ticket sign-in below runs without one.
                SecurityToken.AppendSecurityId(null);
                // Each attempt hashes this first hash with the salt it currently expects.
                var firstHash = ReauthToken.ComputeInitialHash(ticket.InitSalt, "secret");

                var result = server.Call<IReauthApi>().AuthenticateWithReauthenticationTicket(DemoServer.InstallId, "device-1",
                    TokenSource.Mobile, ticket.Id, ReauthToken.ComputeHash(firstHash, ticket.Salt));

                Assert.Equal("admin", result.Session.UserId);
                Assert.Equal(1, result.Session.MandantId);
                // Replaying the salt already used gives null. The salt returned in the last answer
                // is accepted.
                Assert.Null(server.Call<IReauthApi>().AuthenticateWithReauthenticationTicket(DemoServer.InstallId, "device-1",
                    TokenSource.Mobile, ticket.Id, ReauthToken.ComputeHash(firstHash, ticket.Salt)));
                Assert.NotNull(server.Call<IReauthApi>().AuthenticateWithReauthenticationTicket(DemoServer.InstallId, "device-1",
                    TokenSource.Mobile, ticket.Id, ReauthToken.ComputeHash(firstHash, result.Salt)).Session);
            }
        }

        [Fact]
        public void AllMandants_NameTheDemoClient()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();

                var client = Assert.Single(server.Call<IMandantApi>().GetAllMandants());
                Assert.Equal("Demo", client.ClientName);
            }
        }

        [Fact]
        public void ImageNamesOfTheSymbolPicker_AreTheDemoImages_AndTheAppsImageKeyReadsOne()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();
                var images = server.Call<IImageApi>();

                // The names come back in lower case and in this order.
                Assert.Equal(new[] { "blue", "green" }, images.AllImageNames(0, ImageCacheSize.Medium));
                var png = images.GetInstallIdImage(Toolkit.Enums.ImageCacheSizeUtil.ImageKey(token.InstallId, ImageCacheSize.Medium, "0#Green"));
                // These four bytes are the PNG signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            }
        }

        [Fact]
        public void SettingsOfAnIniFileInTheDataPath_AreReadBySectionAndKey()
        {
            using (var server = new DemoServer())
            {
                server.SignIn();
                // The unique name keeps the file apart from other runs, and the finally block
                // deletes it.
                var appName = "test" + Guid.NewGuid().ToString("N");
                var file = Path.Combine(server.DataPath, appName + ".ini");
                // The line starting with ';' is not a setting.
                File.WriteAllLines(file, new[] { "; Kalender", "[BusinessDay]", "country = deutschland", "[deutschland]", "2026.12.25=Weihnachten" });
                try
                {
                    var settings = server.Call<ISettingsApi>();

                    // Section and key differ in case from the file, and spaces around '=' are not
                    // part of the value.
                    Assert.Equal("deutschland", settings.ReadSettingsValue("businessday", "Country", "x", appName));
                    // A key the file lacks gives the default back.
                    Assert.Equal("1;0;1", settings.ReadSettingsValue("businessday", "WeekdaysByCalendar", "1;0;1", appName));
                    Assert.Equal("Weihnachten", Assert.Single(settings.ReadSection("deutschland", appName)).Value);
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }
    }
}
