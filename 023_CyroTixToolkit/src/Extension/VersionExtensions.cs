using System;

namespace CyroTix.Toolkit.Extension
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Major and minor must match. Up to major 10, build and revision must also match; above
        /// that, only the build is compared.
        /// </summary>
        public static bool IsCompatible(this Version v, Version serverVersion)
        {
            //return false if versions are not similar
            if (v.Major != serverVersion.Major || v.Minor != serverVersion.Minor) return false;

            if (v.Major <= 10 && serverVersion.Major <= 10)
            {
                return v.Build.Equals(serverVersion.Build) && v.Revision.Equals(serverVersion.Revision);
            }
            else
            {
                return v.Build.Equals(serverVersion.Build);
            }
        }
    }
}
