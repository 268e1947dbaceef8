/*
 * Creates a connection adapter for an install, given the statement about to run.
 */
using CyroTix.Db.Connectionlib.SQL;

namespace CyroTix.Db.Connectionlib.Connection
{
    public interface IConnectionFactory
    {
        DbConnectionAdapter CreateConnection(string installId, Statement tryingToExecute, bool fromDataManagement = false);
    }
}
