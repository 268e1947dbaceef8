namespace CyroTix.Selection.Common.Server.Data
{
    /// <summary>
    /// A having filter is a filter which belongs to the mymainData table, not to the original table.
    /// <para>A having filter can consist from multiple filters though, which are applied to different tables</para>
    /// </summary>
    public class HavingFilter
    {
        /// <summary>
        /// Gets or sets the visible index. Operator and brackets are gathered from the filter which belongs to this VisibleIndex
        /// </summary>
        public int VisibleIndex;

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public FilterData Filter;
    }
}
