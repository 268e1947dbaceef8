using System;
using System.Security;
using System.Threading.Tasks;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace CyroTix.Tests.Part008
{
    [Collection(UnityCollection.Name)]
    public class SecurityTokenTests
    {
        /// <summary>
        /// Runs before every test. It registers only when nothing is registered, so an earlier
        /// registration wins. The container-controlled lifetime keeps a single instance.
        /// </summary>
        public SecurityTokenTests()
        {
            // The app start registers the culture settings the thread binding needs.
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
        }

        private static SecurityToken NewToken(string user = "anna", string installId = "inst1")
        {
            return new SecurityToken(user, installId, 7, "de-AT", "DEF", TokenSource.Mobile, TokenType.Customizer, "de", "en-US",
                LHCurrencies.SwissFrancs, LHCurrencies.UsDollar, "12", "Europe/Vienna");
        }

        [Fact]
        public void TokenString_IsParsedBackIntoAllFields()
        {
            var original = NewToken();
            var text = original.ToString();
            Assert.True(SecurityToken.IsValid(text));
            // The token text has 16 fields separated by InformationSeperator.
            Assert.Equal(16, text.Split(SecurityToken.InformationSeperator).Length);

            // Same secret: the registered instance comes back.
            Assert.Same(original, SecurityToken.FromString(text));

            // Unknown secret: a new token is read from the text.
            var secret = Guid.NewGuid();
            // Replacing the text before the first '~' gives a secret that no token is registered
            // under.
            var parsed = SecurityToken.FromString(secret + text.Substring(text.IndexOf('~')));
            Assert.NotSame(original, parsed);
            Assert.Equal(secret, parsed.Secret);
            Assert.Equal("anna", parsed.UserId);
            Assert.Equal("inst1", parsed.InstallId);
            Assert.Equal(7, parsed.MandantId);
            Assert.Equal("de-AT", parsed.Locale);
            Assert.Equal("en-US", parsed.UiLocale);
            // UiLanguage is taken from UiLocale: en-US gives en.
            Assert.Equal("en", parsed.UiLanguage);
            Assert.Equal(TokenSource.Mobile, parsed.TokenSource);
            // The Customizer type sets IsCustomizer and IsDatamanagement, but not
            // IsDataManagementAdmin.
            Assert.True(parsed.IsCustomizer);
            Assert.True(parsed.IsDatamanagement);
            Assert.False(parsed.IsDataManagementAdmin);
            Assert.Equal(LHCurrencies.SwissFrancs, parsed.MainCurrency);
            Assert.Equal(LHCurrencies.UsDollar, parsed.ActiveCurrency);
            Assert.Equal("12", parsed.ClientGroupId);
            Assert.Equal("Europe/Vienna", parsed.TimeZone);
            // GuidFromToken reads the secret back out of the text.
            Assert.Equal(SecurityToken.GuidFromToken(text), original.Secret);
        }

        [Fact]
        public void MalformedTokens_AreRejected()
        {
            // Too few fields make the token invalid.
            Assert.False(SecurityToken.IsValid("a~b~c"));
            var text = NewToken().ToString().Split('~');
            text[8] = "deu"; // main language must have two letters
            Assert.False(SecurityToken.IsValid(string.Join("~", text)));
            text[8] = "de";
            text[5] = "x"; // mandant must be a number
            Assert.False(SecurityToken.IsValid(string.Join("~", text)));

            // FromString throws when the first field is not a guid.
            Assert.Throws<ArgumentException>(() => SecurityToken.FromString("no-guid~x"));
            // '~' separates the fields, so a user id containing it is refused.
            Assert.Throws<ArgumentException>(() => NewToken(user: "a~b"));
            Assert.Throws<ArgumentException>(() => NewToken(installId: null));
            // The constructor also refuses a three-letter main language.
            Assert.Throws<ArgumentException>(() => new SecurityToken("u", "i", 1, "de-DE", "DEF", TokenSource.Mobile, TokenType.User,
                "deu", "de-DE", LHCurrencies.Euro, LHCurrencies.Euro, "-1"));
        }

        [Fact]
        public void Binding_SetsTheThreadToken_AndNestedBindingsRestoreTheOuterOne()
        {
            var outer = NewToken();
            var inner = NewToken("bert");
            // The test expects no token to be bound on the thread when it starts.
            Assert.Null(SecurityToken.FromThread());

            var outerBinding = outer.Bind();
            Assert.Same(outer, SecurityToken.FromThread());
            Assert.Equal("inst1", SecurityToken.InstallIdFromThread());
            Assert.True(outer.IsActive);
            // BoundCount counts the active bindings of this token.
            Assert.Equal(1, outer.BoundCount);

            using (inner.Bind())
            {
                Assert.Same(inner, SecurityToken.FromThread());
                // Binding the token that is already bound changes nothing.
                using (inner.Bind())
                    Assert.Equal(1, inner.BoundCount);
            }
            Assert.Same(outer, SecurityToken.FromThread());
            // Leaving the inner binding restores the outer token and deactivates the inner one.
            Assert.False(inner.IsActive);

            outerBinding.Dispose();
            Assert.Null(SecurityToken.FromThread());
            // Disposing the same binding a second time throws.
            Assert.Throws<ArgumentException>(() => outerBinding.Dispose());
            // A binding of null leaves the thread without a token.
            using (new SecurityTokenThreadBinding(null))
                Assert.Null(SecurityToken.FromThread());
        }

        [Fact]
        public void InvalidatedToken_CannotBeBoundSecurely_BindSecureCreatesAReplacement()
        {
            var token = NewToken();
            using (token.Bind())
                Assert.False(token.Invalidate()); // refused while bound
            // Once the token is unbound, Invalidate succeeds and marks the session invalid.
            Assert.True(token.Invalidate());
            Assert.True(token.SessionInvalid);

            // A secure bind refuses an invalidated token and leaves BoundCount at 0.
            Assert.Throws<SecurityException>(() => token.Bind(true));
            Assert.Equal(0, token.BoundCount);

            var replacement = NewToken("carl");
            var used = token;
            // BindSecure passes the invalid token to the factory, writes the replacement back into
            // the ref variable and binds it.
            using (SecurityToken.BindSecure(ref used, old => replacement))
            {
                Assert.Same(replacement, used);
                Assert.Same(replacement, SecurityToken.FromThread());
            }
            // Disposal unbinds the replacement, and no token is left on the thread.
            Assert.Null(SecurityToken.FromThread());
        }

        [Fact]
        public void TaskUtilRun_CarriesTheCallersTokenToTheWorker()
        {
            var token = NewToken();
            string seen;
            using (token.Bind())
            {
                // The worker sees the token that was bound when Run was called.
                seen = TaskUtil.Run(() => Task.FromResult(SecurityToken.InstallIdFromThread())).Result;
            }
            Assert.Equal("inst1", seen);
            // With no token bound, the worker sees a null install id.
            Assert.Null(TaskUtil.Run(() => Task.FromResult(SecurityToken.InstallIdFromThread())).Result);
        }

        [Fact]
        public void Payloads_AreKeptPerType_AndClearedByPrefix()
        {
            var token = NewToken();
            token.SetPayload(PayloadTypes.Session, "grid.a", 1);
            token.SetPayload(PayloadTypes.Session, "grid.b", 2);
            token.SetPayload(PayloadTypes.Session, "menu", 3);
            // Payloads are kept per type, so the Session value under "menu" is not visible as
            // Default.
            Assert.Null(token.GetPayload(PayloadTypes.Default, "menu"));
            Assert.Equal(5, token.GetOrCreatePayload(PayloadTypes.Default, "menu", () => 5));

            // A prefix clears only the keys that start with "grid.".
            token.ClearPayloads(PayloadTypes.Session, "grid.");
            Assert.Null(token.GetPayload(PayloadTypes.Session, "grid.a"));
            Assert.Equal(3, token.GetPayload(PayloadTypes.Session, "menu"));

            // Without a prefix every payload of that type is cleared; Default stays untouched.
            token.ClearPayloads(PayloadTypes.Session);
            Assert.Null(token.GetPayload(PayloadTypes.Session, "menu"));
            Assert.Equal(5, token.GetPayload(PayloadTypes.Default, "menu"));
        }

        [Fact]
        public void CsrfToken_IsValidUntilRefreshed()
        {
            var token = NewToken();
            var first = token.InitWebCsrfToken();
            Assert.True(token.CheckWebCsrfToken(first));
            Assert.False(token.CheckWebCsrfToken("forged"));

            // Refresh needs the current CSRF token and makes it invalid. A wrong token gets an
            // empty string and no new token.
            var second = token.RefreshWebCsrfToken(first);
            Assert.NotEqual(first, second);
            Assert.False(token.CheckWebCsrfToken(first));
            Assert.True(token.CheckWebCsrfToken(second));
            Assert.Equal(string.Empty, token.RefreshWebCsrfToken("forged"));

            // Removing with the stale first token still drops the current one.
            token.RemoveWebCsrfToken(first);
            Assert.False(token.CheckWebCsrfToken(second));
        }

        [Fact]
        public void InstallIdBinding_NestsAndRestores()
        {
            // Bindings nest. Each disposal restores the outer install id, and finally null.
            using (new InstallIdBinding("a"))
            {
                using (new InstallIdBinding("b"))
                    Assert.Equal("b", InstallIdBinding.CurrentInstallId);
                Assert.Equal("a", InstallIdBinding.CurrentInstallId);
            }
            Assert.Null(InstallIdBinding.CurrentInstallId);
        }
    }
}
