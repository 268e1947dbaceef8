/*
 * Builds a user identity from an install id, a username and an optional API session GUID, and
 * gives it null-aware equality operators and a case-insensitive ordering.
 */
using System;

namespace ZalneVio.Common
{
    [System.Diagnostics.DebuggerDisplay("UserKey - User: {" + nameof(Username) +
                                        "}/InstallId: {" + nameof(InstallId) +
                                        "}/SessionGuid={" + nameof(ApiSessionGuid) + "}")]
    public sealed partial class UserKey : IComparable
    {
        public UserKey(string installId, string username, Guid? apiSessionGuid = null)
        {
            // Both identifying strings must be non-empty, while the session GUID may stay null.
            if (string.IsNullOrEmpty(installId))
            {
                throw new ArgumentException("InstallId should not be null");
            }

            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentException("Username should not be null");
            }

            this.InstallId = installId;
            this.Username = username;
            this.ApiSessionGuid = apiSessionGuid;
        }

        public static bool operator ==(UserKey globalKey1, UserKey globalKey2)
        {
            // Casting to object keeps these null checks from calling this operator again, so two
            // null keys compare equal.
            if ((object) globalKey1 != null)
                return globalKey1.Equals(globalKey2);
            return (object) globalKey2 == null;
        }

        public static bool operator !=(UserKey globalKey1, UserKey globalKey2)
        {
            return !(globalKey1 == globalKey2);
        }

        public int CompareTo(object obj)
        {
            var user = (UserKey) obj;

            // Each key becomes a lowercased installId_username_guid string, and the two strings
            // are compared ordinally; a null GUID adds nothing, so InstallId "A" with Username
            // "Bob" gives "a_bob_".
            return string.CompareOrdinal(this.InstallId.ToLower() + "_" + this.Username.ToLower() +
                                         "_" + this.ApiSessionGuid?.ToString().ToLower(),
                user.InstallId.ToLower() + "_" + user.Username.ToLower() + "_" +
                user.ApiSessionGuid?.ToString().ToLower());
        }
    }
    
}
