/*
 * Carries an Id and two salts, and provides SHA-256 hash chains over them. The parameterless
 * constructor leaves every property at its default.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CyroTix.Framework.Util;

namespace CyroTix.Server.CoreApi.Lib.Model.Reauthentication
{
    [Serializable]
    public class ReauthToken
    {
        public ReauthToken()
        {
            
        }

        public ReauthToken(Guid id, string initSalt, string salt)
        {
            Id = id;
            InitSalt = initSalt;
            Salt = salt;
        }

        public Guid Id { get; set; }
        public string InitSalt { get; set; }
        public string Salt { get; set; }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public string ComputeInitialHash(string password)
        {
            return Sha256.Hash(InitSalt + Sha256.Hash(password));
        }

        /// <summary>
        /// Computes H(initSalt + H(password)), where the salt goes before the inner hash. A null
        /// initSalt concatenates as an empty string, so no exception occurs.
        /// </summary>
        public static string ComputeInitialHash(string initSalt, string password)
        {
            return Sha256.Hash(initSalt + Sha256.Hash(password));
        }

        /// <summary>
        /// Adds one step to a chain by appending the salt after the existing hash and hashing
        /// again.
        /// </summary>
        public static string ComputeHash(string hash, string salt)
        {
            return Sha256.Hash(hash + salt);
        }

        /// <summary>
        /// Equals ComputeHash(H(initSalt + passwordHash), salt). So when passwordHash is
        /// H(password), it gives the same result as ComputeHash(ComputeInitialHash(initSalt,
        /// password), salt).
        /// </summary>
        public static string ComputeHash(string passwordHash, string initSalt, string salt)
        {
            return Sha256.Hash(Sha256.Hash(initSalt + passwordHash) + salt);
        }
    }
}
