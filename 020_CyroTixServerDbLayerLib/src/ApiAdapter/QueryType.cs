/*
 * Names the query result shapes: first row, all, count, next, previous, last.
 */
namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public enum QueryType
    {
        Top1,
        All,
        Count,
        Next,
        Prev,
        Last,
    }
}
