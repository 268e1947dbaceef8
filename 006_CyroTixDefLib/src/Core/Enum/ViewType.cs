namespace CyroTix.DefLib.Core.Enum
{
    /// <summary>
    /// All is 0, the default value.
    /// </summary>
    public enum ViewType
    {
        All, 
        ErbView,
        CadView,
        CardView,
        PropertyView,
        Mobile,
        SelectionView,

        /// <summary>
        /// Request every view; the same value as All.
        /// </summary>
        Default = All,

        /// <summary>
        /// Request the views together with the mobile views, which All already covers.
        /// </summary>
        View_And_MobileView = All
    }
}
