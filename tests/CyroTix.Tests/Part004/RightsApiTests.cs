/*
 * Checks RightsApi's guards against running an expression under another identity or without user
 * restrictions, and its session count. The first two tests need no setup. The others go through
 * WithTokens, which swaps UnityBase's container and fills the process-wide
 * ClientSecurityAuthenticator singleton, then empties it again. Because that state is global, the
 * class joins a shared xUnit collection, and tests in one collection do not run in parallel with
 * one another.
 */
using System;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.Network.Lib.Security.Impl;
using Unity;
using Xunit;
using ZalneVio.Common.Security;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The rights bricks' guards: what runs an expression under another identity or without user restrictions.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public class RightsApiTests
    {
        /// <summary>
        /// Only user, mandant and source vary. The second text, the culture and language values and
        /// both currencies (Euro) are fixed, and the type is always TokenType.User.
        /// </summary>
        private static SecurityToken NewToken(string user, int mandantId, TokenSource source)
        {
            return new SecurityToken(user, "test004rights", mandantId, "de-DE", "DEF", source, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "1");
        }

        /// <summary>
        /// Runs the test with the given tokens registered on the client authenticator, as the server's start registers it.
        /// </summary>
        private static void WithTokens(Action test, params SecurityToken[] tokens)
        {
            // The factory wraps both authenticator singletons, so RightsApi resolves through
            // UnityBase the very instance the tokens are added to below.
            var container = new UnityContainer();
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            container.RegisterInstance<ISecurityTokenAuthenticatorFactory>(
                new SecurityTokenAuthenticatorFactory(SecurityTokenAuthenticator.Instance, ClientSecurityAuthenticator.Instance));
            UnityBase.Reinit(container);
            // Tokens are added only once the container is in place.
            foreach (var token in tokens)
                ClientSecurityAuthenticator.Instance.AddToken(token);
            try
            {
                test();
            }
            finally
            {
                // This runs even when the test throws. Each token is removed by its secret so none
                // stays in the singleton for later tests, and Reinit without a container then
                // drops the one built above.
                foreach (var token in tokens)
                    ClientSecurityAuthenticator.Instance.RemoveSecurityToken(token.Secret, true);
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void RunAsUser_WithoutUserOrLambdaRunsNothing()
        {
            var ran = false;
            // Running the lambda would set ran, so the false check below proves RunAsUser never
            // invoked it.
            Func<object, object> expression = a => ran = true;

            // An empty user name yields null, and so does a string passed where a lambda is
            // expected.
            Assert.Null(RightsApi.Instance.RunAsUser(new DictionaryAppContext(), "", expression));
            Assert.Null(RightsApi.Instance.RunAsUser(new DictionaryAppContext(), "planner", "no lambda"));
            Assert.False(ran);
        }

        [Fact]
        public void ExecuteWithoutUserRestrictions_RejectsALambdaWithParameterBeforeTouchingRestrictions()
        {
            var ran = false;
            Func<object, object> withParameter = a => ran = true;

            // Assert.Throws needs the exact type Exception, not a subclass. The lambda takes a
            // parameter, and ran staying false shows it was refused before being run.
            Assert.Throws<Exception>(() => RightsApi.Instance.ExecuteWithoutUserRestrictions(new DictionaryAppContext(), withParameter));
            Assert.False(ran);
        }

        [Fact]
        public void RunAsToken_RemovesTheGuestTokenAndKeepsTheCallers()
        {
            var caller = NewToken("planner", 1, TokenSource.FatClient);
            var guest = NewToken("guest", 1, TokenSource.FatClient);
            // Reads the user of the token bound to the current thread, so the result names whoever
            // the expression ran as.
            Func<object, object> expression = a => SecurityToken.FromThread().UserId;

            WithTokens(() =>
            {
                // The caller is bound to the thread only for this call, and the guest is handed
                // over in its string form.
                using (caller.Bind())
                    Assert.Equal("guest", RightsApi.Instance.RunAsToken(new DictionaryAppContext(), guest.ToString(), expression));

                // Only the caller was registered. Afterwards it is still the same instance, and
                // the guest's secret finds nothing, so RunAsToken leaves no guest token behind.
                Assert.Same(caller, ClientSecurityAuthenticator.Instance.GetToken(caller.Secret));
                Assert.Null(ClientSecurityAuthenticator.Instance.GetToken(guest.Secret));
            }, caller);
        }

        [Fact]
        public void GetSessionCount_LeavesOutChildAndSystemSessionsByTheirOwnSource()
        {
            // All three tokens share this mandant: a FatClient planner, a Child planner and a
            // System user.
            const int mandantId = 7045;

            WithTokens(() =>
            {
                // Expected counts are 1 with the first two flags set, whether Unknown or FatClient
                // is asked for, and 3 with both cleared, when every token of the mandant counts.
                Assert.Equal(1, RightsApi.Instance.GetSessionCount(null, TokenSource.Unknown, mandantId, true, true, false));
                Assert.Equal(1, RightsApi.Instance.GetSessionCount(null, TokenSource.FatClient, mandantId, true, true, false));
                Assert.Equal(3, RightsApi.Instance.GetSessionCount(null, TokenSource.Unknown, mandantId, false, false, false));
            }, NewToken("planner", mandantId, TokenSource.FatClient), NewToken("planner", mandantId, TokenSource.Child),
                NewToken("system", mandantId, TokenSource.System));
        }
    }
}
