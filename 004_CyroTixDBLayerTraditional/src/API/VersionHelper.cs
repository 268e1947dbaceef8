namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Texts of the Obsolete attributes on bricks that a release deprecated.
    /// </summary>
    internal static class VersionHelper
    {
        /// <summary>
        /// Bricks deprecated with release 18.03 (they are kept so that old rules still load).
        /// </summary>
        public const string XDoc1803Deprecated = "Deprecated since release 18.03.";
    }
}
