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
        SelectionView
    }
}
