using System;
using System.Reflection;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using Unity;
using ZalneVio.Common.Security;
using Xunit;

namespace CyroTix.Tests.Part015
{
    /// <summary>
    /// The server's session registry: tokens of a login, their per-mandator child tokens and their removal.
    /// </summary>
    [Collection("Part008 UnityBase")]
    public class SecurityTokenAuthenticatorTests
    {
        /// <summary>Stands in for the server's IAdminApi and IRightsApi: install configuration, languages, mandator data.</summary>
        public class InstallApi : DispatchProxy
        {
            /// <summary>
            /// One proxy class serves both IAdminApi and IRightsApi and dispatches by method name;
            /// any other call throws.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(IAdminApi.GetInstallIdData):
                        return new InstallIdConfiguration { Language = "de", DefaultLocale = "de-DE", MainCurrency = LHCurrencies.SwissFrancs };
                    case nameof(IAdminApi.GetInstallIdLangs): return new[] { "de", "en" };
                    // A second argument of 2 answers Swiss francs, any other value a null
                    // currency.
                    case nameof(IRightsApi.GetClientData): return new ClientData("Europe/Berlin", (int)args[1] == 2 ? LHCurrencies.SwissFrancs : (LHCurrencies?)null);
                    default: throw new InvalidOperationException(targetMethod.Name);
                }
            }
        }

        private sealed class Factory : IProxyFactory
        {
            public object CreateProxy(Type interfaceType, ICommunicationChannel channel, bool nonBlocking)
                => interfaceType == typeof(IAdminApi)
                    ? DispatchProxy.Create<IAdminApi, InstallApi>()
                    : (object)DispatchProxy.Create<IRightsApi, InstallApi>();
        }

        /// <summary>
        /// CallableFactory keeps the first proxy factory it resolved in this static field, so each
        /// test clears it to make it resolve this test's Factory.
        /// </summary>
        private static readonly FieldInfo CachedFactory = typeof(CallableFactory).GetField("_proxyFactory", BindingFlags.NonPublic | BindingFlags.Static);

        private static void Run(Action act)
        {
            var container = new UnityContainer();
            container.RegisterInstance<IProxyFactory>(new Factory());
            UnityBase.Reinit(container);
            // Cleared after Reinit, so the next resolve reads the new container instead of a
            // factory left by an earlier test.
            CachedFactory.SetValue(null, null);
            CallableFactory.Server = null;
            try
            {
                act();
            }
            finally
            {
                CachedFactory.SetValue(null, null);
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void Login_RegistersTheToken_AnUnknownLanguageFallsBackToTheInstallLocale()
        {
            Run(() =>
            {
                var auth = SecurityTokenAuthenticator.Instance;
                // "fr-FR" is not among the install languages de and en, so the token gets the
                // install locale "de-DE"; the null currency becomes the main currency, Swiss
                // francs.
                var token = SecurityTokenAuthenticator.CreateToken("inst15", 1, "mmeier", "fr-FR", "DEF", null, TokenSource.Mobile);
                try
                {
                    Assert.Same(token, auth.GetToken(token.Secret));
                    Assert.Equal("de-DE", token.Locale);
                    Assert.Equal(LHCurrencies.SwissFrancs, token.ActiveCurrency);
                    Assert.Null(auth.GetToken(Guid.Empty));
                }
                finally
                {
                    // Instance is shared, so every token made here is removed in finally;
                    // otherwise it would stay registered for later tests.
                    auth.RemoveSecurityToken(token.Secret, true);
                }
            });
        }

        [Fact]
        public void ChildTokens_AreReusedPerMandator_AndGoWithTheirParent()
        {
            Run(() =>
            {
                var auth = SecurityTokenAuthenticator.Instance;
                var parent = SecurityTokenAuthenticator.CreateToken("inst15", 1, "mmeier", "de-DE", "DEF", LHCurrencies.SwissFrancs, TokenSource.Mobile);
                var child = auth.GetChildToken(parent.Secret, 2, "-1");

                Assert.Equal(TokenSource.Child, child.TokenSource);
                Assert.Equal(2, child.MandantId);
                Assert.Equal("mmeier", child.UserId);
                // The same parent and mandator give back the existing child, not a new one.
                Assert.Same(child, auth.GetChildToken(parent.Secret, 2, "-1"));
                Assert.Same(parent, auth.GetParentToken(child.Secret));
                // A child token cannot create client tokens of its own.
                Assert.Throws<ArgumentException>(() => auth.CreateClientToken(child.Secret, 3, "-1"));

                // Removing the parent removes its children too; the second removal returns false
                // because nothing is left.
                Assert.True(auth.RemoveSecurityToken(parent.Secret, true));

                Assert.Null(auth.GetToken(parent.Secret));
                Assert.Null(auth.GetToken(child.Secret));
                Assert.False(auth.RemoveSecurityToken(parent.Secret, true));
            });
        }

        [Fact]
        public void RemovingAChild_LeavesTheParent()
        {
            Run(() =>
            {
                var auth = SecurityTokenAuthenticator.Instance;
                var parent = SecurityTokenAuthenticator.CreateToken("inst15", 1, "mmeier", "de-DE", "DEF", LHCurrencies.SwissFrancs, TokenSource.Mobile);
                var child = auth.GetChildToken(parent.Secret, 2, "-1");
                try
                {
                    // Removing only the child keeps the parent registered, now with no children.
                    Assert.True(auth.RemoveSecurityToken(child.Secret, true));

                    Assert.Same(parent, auth.GetToken(parent.Secret));
                    Assert.Empty(auth.GetChildTokens(parent.Secret));
                }
                finally
                {
                    auth.RemoveSecurityToken(parent.Secret, true);
                }
            });
        }
    }
}
