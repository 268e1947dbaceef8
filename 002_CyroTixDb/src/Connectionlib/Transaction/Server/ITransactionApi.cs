/*
 * Creates, commits and rolls back client transactions, each call scoped by install ID.
 */
using CyroTix.Db.Connectionlib.Transaction;

namespace CyroTix.Db.Connectionlib.Transaction.Server
{
    public interface ITransactionApi
    {
        ClientTransaction CreateTransaction(string installId);

        void RollbackClientTransaction(string installId, ClientTransaction trans);

        void CommitClientTransaction(string installId, ClientTransaction trans);
    }
}
