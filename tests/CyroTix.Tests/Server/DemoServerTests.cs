using CyroTix.Framework.Currency;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Tests.Part008;
using Xunit;

namespace CyroTix.Tests.Server
{
    /// <summary>
    /// The demo installation behind the licence check, through the in-process server and the stand-in database.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class DemoServerTests
    {
        [Fact]
        public void DemoAdminSignsIn_AndTheSessionReadsItsClient()
        {
            using (var server = new DemoServer())
            {
                var token = server.SignIn();

                Assert.Equal("admin", token.UserId);
                Assert.Equal(1, token.MandantId);
                Assert.Equal(LHCurrencies.Euro, server.Call<IRightsApi>().GetClientData(DemoServer.InstallId, 1).ActiveCurrency);
            }
        }
    }
}
