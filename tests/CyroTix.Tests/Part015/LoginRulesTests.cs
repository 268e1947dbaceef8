using System;
using System.Reflection;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using Unity;
using ZalneVio.Common.Factory;
using ZalneVio.Common.Util;
using Xunit;
using ToolkitUtil = CyroTix.Toolkit.Util.Util;

namespace CyroTix.Tests.Part015
{
    /// <summary>
    /// Login without a database: the salted password hash the client sends (VfmFactory) and the password guidelines
    /// (RightsUtil) that the change-password page checks.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class LoginRulesTests
    {
        /// <summary>
        /// A salt is spent by the first successful check, so resending the same hash fails. A wrong
        /// password does not spend it, since the right one still succeeds afterwards.
        /// </summary>
        [Fact]
        public void SaltedClientHash_IsAcceptedOnce()
        {
            var stored = ToolkitUtil.ComputeHash("Geheim!1");
            var salt = VfmFactory.GetTempSalt();
            var sent = ToolkitUtil.BuildTransportHash("Geheim!1", salt);

            Assert.True(VfmFactory.ValidSalt(salt));
            Assert.False(VfmFactory.IsValid(stored, ToolkitUtil.BuildTransportHash("falsch", salt)));
            Assert.True(VfmFactory.IsValid(stored, sent));
            Assert.False(VfmFactory.IsValid(stored, sent));
        }

        [Fact]
        public void UserWithoutPassword_LogsInWithTheEmptyPassword()
        {
            var salt = VfmFactory.GetTempSalt();

            // A user with no stored hash is accepted with the transport hash of the empty
            // password.
            Assert.True(VfmFactory.IsValid(null, ToolkitUtil.BuildTransportHash("", salt)));
        }

        /// <summary>Stands in for the server's IRightsApi: the policy switch and the guideline options.</summary>
        public class GuidelineApi : DispatchProxy
        {
            /// <summary>
            /// These are static because DispatchProxy.Create builds the proxy instance itself, so
            /// the test can only reach it through shared state.
            /// </summary>
            public static bool Active;
            public static PasswordGuideline Guide;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(IRightsApi.PasswordPolicyActive): return Active;
                    case nameof(IRightsApi.PasswordGuideLineOptions): return Guide;
                    // Any other member throws, so the guideline check must use only these two.
                    default: throw new InvalidOperationException(targetMethod.Name);
                }
            }
        }

        private sealed class Factory : IProxyFactory
        {
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => DispatchProxy.Create<IRightsApi, GuidelineApi>();
        }

        /// <summary>
        /// This is the private static proxy factory that CallableFactory caches. It is cleared so
        /// the next call picks up the factory registered here.
        /// </summary>
        private static readonly FieldInfo CachedFactory = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// The order matters. The fake factory is registered and the container reinitialised before
        /// the cache and server are cleared and the guideline set. The finally block clears the
        /// cache again and restores the default container for later tests.
        /// </summary>
        private static string Check(bool active, PasswordGuideline guide, string password)
        {
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new Factory());
            UnityBase.Reinit(container);
            CachedFactory.SetValue(null, null);
            CallableFactory.Server = null;
            GuidelineApi.Active = active;
            GuidelineApi.Guide = guide;
            try
            {
                return RightsUtil.CheckPasswordGuideLines(password, "mmeier", "inst15");
            }
            finally
            {
                CachedFactory.SetValue(null, null);
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void WithoutPolicy_AnyPasswordPasses()
        {
            // With the policy off, even a long-length, complexity and login-name rule lets the
            // login name itself through.
            Assert.Null(Check(false, new PasswordGuideline { MinLength = 20, Complexity = true, PreventLoginName = true }, "mmeier"));
        }

        [Fact]
        public void MinLength_RejectsShortPasswords_ButAllowsClearing()
        {
            var guide = new PasswordGuideline { MinLength = 8 };

            // The refusal names the minimum length. An empty password still passes, so a password
            // can be cleared.
            Assert.Contains("8", Check(true, guide, "abc12"));
            Assert.Null(Check(true, guide, ""));
            Assert.Null(Check(true, guide, "abcdefgh"));
        }

        [Fact]
        public void LoginName_InThePassword_IsRejectedIgnoringCase()
        {
            var guide = new PasswordGuideline { MinLength = 1, PreventLoginName = true };

            // "xxMMeier2026" contains the login name "mmeier" when case is ignored.
            Assert.NotNull(Check(true, guide, "xxMMeier2026"));
            Assert.Null(Check(true, guide, "Sommer2026"));
        }

        [Fact]
        public void Complexity_AllowsOneMissingAspect_NotTwo()
        {
            var guide = new PasswordGuideline { MinLength = 1, Complexity = true };

            // "sommer2026" differs from the accepted "Sommer2026" only by lacking an upper-case
            // letter. That one further missing aspect tips it into a refusal.
            Assert.Null(Check(true, guide, "Sommer2026"));
            Assert.NotNull(Check(true, guide, "sommer2026"));
            Assert.Null(Check(true, guide, "Sommer!2026"));
        }
    }
}
