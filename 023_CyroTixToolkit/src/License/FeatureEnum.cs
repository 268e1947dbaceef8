namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// Features a license (or the machine license) can enable. Licenses name them by these member names.
    /// </summary>
    public enum FeatureEnum
    {
        /// <summary>
        /// Not a feature: marks a name that could not be read.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// A feature name this program does not know.
        /// </summary>
        UnsopprtedFeature,
        /// <summary>
        /// Demo license.
        /// </summary>
        Demo,
        /// <summary>
        /// System scripts may be changed.
        /// </summary>
        SystemScripter,
        /// <summary>
        /// Several clients (mandators) may be used.
        /// </summary>
        MultiClientSupport,
        /// <summary>
        /// Web access (legacy and concurrent licenses).
        /// </summary>
        Web,
        /// <summary>
        /// Web client (named user licenses).
        /// </summary>
        WebClient,
        /// <summary>
        /// Mobile client (named user licenses).
        /// </summary>
        MobileClient,
        /// <summary>
        /// Third-party UI controls.
        /// </summary>
        Telerik,
        /// <summary>
        /// BIM tables.
        /// </summary>
        Bim,
    }
}
