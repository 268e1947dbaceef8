/*
 * Tells an on-finish callback whether a transaction committed or rolled back.
 */
namespace CyroTix.Db.Connectionlib.Transaction
{
    public enum Reason
    {
        Commit,
        Rollback
    }

    public delegate void OnFinishDelegate(Transaction trans, Reason reason);
}
