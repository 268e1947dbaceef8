/*
 * Identifies a role by install id and role name so it can key a role cache; both parts must be
 * non-empty at construction. Equals and GetHashCode compare the parts exactly, while CompareTo
 * lowercases them, so keys that differ only in case are unequal but sort as equal.
 */
using System;

namespace ZalneVio.Common
{
    public sealed class RoleKey : IComparable
    {
        public RoleKey(string installId, string roleName)
        {
            if (string.IsNullOrEmpty(installId))
            {
                throw new ArgumentException("InstallId should not be null");
            }
            
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentException("Rolename should not be null");
            }

            InstallId = installId;
            RoleName = roleName;
        }

        public string InstallId { get; set; }

        public string RoleName { get; set; }

        public override bool Equals(object obj)
        {
            var role = obj as RoleKey;
            if (role == null)
            {
                return false;
            }
            return InstallId == role.InstallId && RoleName == role.RoleName;
        }
        public override int GetHashCode()
        {
            return InstallId.GetHashCode() ^ RoleName.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object that is not a RoleKey, and a null
            // obj throws NullReferenceException when its parts are read. Install A with role Admin
            // is compared as the ordinal string "a_admin".
            var other = (RoleKey)obj;
            return string.CompareOrdinal(InstallId.ToLower() + "_" + RoleName.ToLower(), other.InstallId.ToLower() + "_" + other.RoleName.ToLower());
        }
    }
}
