using System;
using System.Collections.Generic;
using ZalneVio.Common;
using Xunit;

namespace CyroTix.Tests.Part015
{
    public class UserKeyTests
    {
        [Fact]
        public void UserCacheKey_FindsTheSameUserPerSession()
        {
            var session = Guid.NewGuid();
            var cache = new Dictionary<UserKey, string> { { new UserKey("inst", "bob", session), "bob@session" } };

            Assert.True(cache.ContainsKey(new UserKey("inst", "bob", session)));
            // A key without a session differs from the same user with one, so session-scoped
            // entries are never found by a plain key.
            Assert.False(cache.ContainsKey(new UserKey("inst", "bob")));
            Assert.False(cache.ContainsKey(new UserKey("inst", "bob", Guid.NewGuid())));
            Assert.False(cache.ContainsKey(new UserKey("other", "bob", session)));
        }

        /// <summary>
        /// Null and empty are refused alike, for both parts and in both constructors.
        /// </summary>
        [Theory]
        [InlineData(null, "bob")]
        [InlineData("", "bob")]
        [InlineData("inst", null)]
        [InlineData("inst", "")]
        public void Constructor_RejectsEmptyInstallIdOrUsername(string installId, string username)
        {
            Assert.Throws<ArgumentException>(() => new UserKey(installId, username));
            Assert.Throws<ArgumentException>(() => new UserKey(installId, username, Guid.NewGuid()));
        }

        [Fact]
        public void EqualityOperators_HandleNullOnEitherSide()
        {
            UserKey none = null;
            var key = new UserKey("inst", "bob");

            // A null left operand must not throw, so the operators check for null before
            // comparing.
            Assert.True(none == null);
            Assert.False(key == null);
            Assert.False(null == key);
            Assert.True(key != null);
            Assert.True(key == new UserKey("inst", "bob"));
        }

        [Fact]
        public void CompareTo_IgnoresCase_AndSortsKeysWithoutSessionFirst()
        {
            var session = Guid.NewGuid();

            // Case is ignored: "Inst"/"Bob" compares equal to "inst"/"bob".
            Assert.Equal(0, new UserKey("Inst", "Bob").CompareTo(new UserKey("inst", "bob")));
            // With install and user equal, the key without a session sorts first.
            Assert.True(new UserKey("inst", "bob").CompareTo(new UserKey("inst", "bob", session)) < 0);
            Assert.True(new UserKey("inst", "anna").CompareTo(new UserKey("inst", "bob")) < 0);
        }

        [Fact]
        public void ToString_AddsTheSessionOnlyWhenSet()
        {
            var session = Guid.NewGuid();

            // The format is install_user; "_" plus the session is appended only when one is set.
            Assert.Equal("inst_bob", new UserKey("inst", "bob").ToString());
            Assert.Equal("inst_bob_" + session, new UserKey("inst", "bob", session).ToString());
        }
    }
}
