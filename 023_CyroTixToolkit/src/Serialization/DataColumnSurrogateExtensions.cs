using System.Linq;

namespace CyroTix.Toolkit.Serialization
{
    /// <summary>
    /// Operations on a result column loaded page by page.
    /// </summary>
    public static class DataColumnSurrogateExtensions
    {
        /// <summary>
        /// Appends the rows of the next page's column to this column, so row indexes go on where
        /// the loaded rows end.
        /// </summary>
        public static void Merge(this DataColumnSurrogate column, DataColumnSurrogate nextPage)
        {
            if (nextPage?.Values == null)
                return;
            column.Values = (column.Values ?? new object[0]).Concat(nextPage.Values).ToArray();
        }
    }
}
