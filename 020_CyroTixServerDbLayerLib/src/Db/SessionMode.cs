/*
 * Two-valued mode, Root or Recursive, for a database-layer session.
 */
namespace CyroTix.Server.DbLayer.Lib.Db
{
    public enum SessionMode
    {
        Root,
        Recursive,
    }
}
