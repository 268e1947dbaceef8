using System;
using CyroTix.Framework.Util;
using CyroTix.Server.CoreApi.Lib.Model.Reauthentication;
using Xunit;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// Reauthentication hashes: the client's one-step hash from a stored password hash equals the two-step hash
    /// (initial hash of the password, then the per-use salt).
    /// </summary>
    public class ReauthTokenTests
    {
        [Fact]
        public void ComputeHash_OneStepFromPasswordHashEqualsTwoSteps()
        {
            var token = new ReauthToken(Guid.NewGuid(), "init-salt", "use-salt");

            string twoSteps = ReauthToken.ComputeHash(token.ComputeInitialHash("secret"), token.Salt);

            Assert.Equal(twoSteps, ReauthToken.ComputeHash(Sha256.Hash("secret"), token.InitSalt, token.Salt));
            Assert.NotEqual(twoSteps, ReauthToken.ComputeHash(Sha256.Hash("secret"), token.InitSalt, "other-salt"));
        }
    }
}
