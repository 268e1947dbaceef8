/*
 * Identifies a cached user by install id, username and optional API session id. The first two must
 * be non-empty at construction; the session id is set afterwards. Because equality and hashing
 * include the session id, the same user with and without a session, or with two sessions, gives
 * separate keys. ToString gives A_u without a session and A_u followed by an underscore and the
 * guid with one.
 */
using System;

namespace ZalneVio.Common
{
    public sealed partial class UserKey
    {
        public UserKey(string installId, string username)
        {
            if (string.IsNullOrEmpty(installId))
            {
                throw new ArgumentException("InstallId should not be null");
            }

            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentException("Username should not be null");
            }

            InstallId = installId;
            Username = username;
        }

        public string InstallId { get; set; }
        public string Username { get; set; }
        public Guid? ApiSessionGuid { get; set; }

        public override bool Equals(object obj)
        {
            var key = obj as UserKey;
            if (key == null)
            {
                return false;
            }
            return InstallId == key.InstallId && Username == key.Username && ApiSessionGuid == key.ApiSessionGuid;
        }
        public override int GetHashCode()
        {
            // A null session id adds 0 to the XOR, so the hash is that of the two strings alone.
            return InstallId.GetHashCode() ^ Username.GetHashCode() ^ (ApiSessionGuid?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            if (ApiSessionGuid == null)
            {
                return string.Format("{0}_{1}", InstallId, Username);
            }

            return string.Format("{0}_{1}_{2}", InstallId, Username, ApiSessionGuid);
        }
    }
}
