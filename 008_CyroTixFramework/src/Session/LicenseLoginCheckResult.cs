namespace CyroTix.Framework.Session
{
    /// <summary>
    /// Outcome of the licence check made before a session is created; only Success lets the login
    /// go on.
    /// </summary>
    public enum LicenseLoginCheckResult
    {
        Success = 0,

        /// <summary>
        /// No valid licence for the installation.
        /// </summary>
        InvalidLicense = 1,

        /// <summary>
        /// All seats for the client kind are taken.
        /// </summary>
        UserLimitHit = 2,

        /// <summary>
        /// The licence lacks the feature the client kind needs.
        /// </summary>
        FeatureMissing = 3
    }
}
