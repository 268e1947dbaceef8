namespace CyroTix.BrickSDK1.Attr
{
    /// <summary>
    /// use flag for eval graph node cos conversion
    /// </summary>
    public enum CpsFlag
    {
        /// <summary>
        /// NoCpsNeeded is 0, so it is the default.
        /// </summary>
        NoCpsNeeded,
        CpsNeeded,
        Cps = CpsNeeded
    }
}
