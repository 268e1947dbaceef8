using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using CyroTix.Framework.Util;
using CyroTix.Toolkit.Server;

namespace CyroTix.Toolkit.Util
{
    /// <summary>
    /// General helpers: hashes, product version, type names.
    /// </summary>
    public static class Util
    {
        private static readonly Regex TypeVersionParts = new Regex(@",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", RegexOptions.Compiled);

        /// <summary>
        /// Base64 of the SHA256 of the UTF-8 text (null is hashed as the empty text). Used for passwords.
        /// </summary>
        public static string ComputeHash(string value)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(value ?? "")));
            }
        }

        /// <summary>
        /// The password hash sent at login: the hash of the password's hash followed by the salt the server handed out,
        /// so the password never goes on the wire.
        /// </summary>
        public static string BuildTransportHash(string password, int salt)
        {
            return ComputeHash(ComputeHash(password) + salt.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// MD5 digest of the bytes (checksum of files).
        /// </summary>
        public static byte[] MdHash(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

        /// <summary>
        /// Whether this process is the application server itself (no server address set), not a client of it.
        /// </summary>
        public static bool IsLanrono()
        {
            return !CyroTix.Server.Network.Lib.Callable.CallableFactory.IsClient;
        }

        /// <summary>
        /// Version of the running product.
        /// </summary>
        public static Version GetProductVersion()
        {
            return VersionUtil.GetProductVersion();
        }

        /// <summary>
        /// Marks data (e.g. cached definitions) as written by this build.
        /// </summary>
        public static string GetBuildMarker()
        {
            return GetProductVersion().ToString();
        }

        /// <summary>
        /// Whether <paramref name="version"/> is of a higher release (version number and update step) than <paramref name="other"/>.
        /// </summary>
        public static bool IsVersionHigher(LhVersion version, LhVersion other)
        {
            if (version.VersionNo != other.VersionNo)
                return version.VersionNo > other.VersionNo;
            return version.UpdateStep > other.UpdateStep;
        }

        /// <summary>
        /// Whether both versions are the same in all parts.
        /// </summary>
        public static bool IsEqualRelease(LhVersion version, LhVersion other)
        {
            return version.CompareTo(other) == 0;
        }

        /// <summary>
        /// Whether the text is null, empty or only white space.
        /// </summary>
        public static bool IsNullOrWhitespaces(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Doubles the single quotes so the text can stand in a SQL string literal.
        /// </summary>
        public static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// The assembly-qualified type name without version, culture and public key token (also of generic arguments),
        /// so it still resolves after an update.
        /// </summary>
        public static string GetSimpleTypeName(string assemblyQualifiedName)
        {
            return assemblyQualifiedName == null ? null : TypeVersionParts.Replace(assemblyQualifiedName, "");
        }

        /// <summary>
        /// The type name without version, culture and public key token.
        /// </summary>
        public static string GetTypeWithoutVersion(string typeName)
        {
            return GetSimpleTypeName(typeName);
        }

        /// <summary>
        /// The most specific class or interface all given types derive from (nulls are skipped); null without types.
        /// </summary>
        public static Type GetCommonBaseClass(Type[] types)
        {
            var given = types?.Where(t => t != null).ToArray() ?? new Type[0];
            if (given.Length == 0)
                return null;

            for (var candidate = given[0]; candidate != null; candidate = candidate.BaseType)
            {
                if (candidate != typeof(object) && given.All(candidate.IsAssignableFrom))
                    return candidate;
            }

            return given[0].GetInterfaces().FirstOrDefault(i => given.All(i.IsAssignableFrom)) ?? typeof(object);
        }
    }
}
