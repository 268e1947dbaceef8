using System.Security.Cryptography;
using System.Text;

namespace CyroTix.Framework.Util
{
    /// <summary>
    /// SHA-256 digests as used for session ids and password hashes.
    /// </summary>
    public static class Sha256
    {
        /// <summary>
        /// The 32-byte digest of the data.
        /// </summary>
        public static byte[] Hash(byte[] data)
        {
            return SHA256.HashData(data);
        }

        /// <summary>
        /// Base64 of the digest of the UTF-8 text (44 characters); null is hashed as empty text.
        /// This is the form the server expects for SHA256(SHA256(password) + salt) logins.
        /// </summary>
        public static string Hash(string value)
        {
            return System.Convert.ToBase64String(Hash(Encoding.UTF8.GetBytes(value ?? "")));
        }
    }
}
