/*
 * Sort direction for a query, with minus one meaning no order.
 */
namespace CyroTix.Db.Connection.SqlWhereContexts
{
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1,
        Unspecified = -1
    }
}
