using CyroTix.Framework;
using CyroTix.Server.CoreApi.Lib;
using Xunit;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// The install id configuration exposes no database credentials under Windows authentication.
    /// </summary>
    public class InstallIdConfigurationTests
    {
        [Fact]
        public void WindowsAuthentication_DropsDbCredentials_SqlAuthenticationKeepsThem()
        {
            var config = new InstallIdConfiguration { DbAuth = DbAuthentication.MsSql, DbUser = "sa", DbPassword = "pw" };
            Assert.Equal("sa", config.DbUser);
            Assert.Equal("pw", config.DbPassword);

            config.DbAuth = DbAuthentication.MsWindows;
            config.DbUser = "other";
            Assert.Null(config.DbUser);

            config.DbAuth = DbAuthentication.MsSql;
            Assert.Equal("other", config.DbUser);   // set later, kept
            Assert.Null(config.DbPassword);         // cleared by the switch to Windows
        }
    }
}
