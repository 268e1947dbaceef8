/*
 * Opens a pool transaction for an install and registers it with the caller's channel, then commits
 * or rolls it back by resolving that same channel.
 */
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Wcf.Service;

namespace CyroTix.Db.Connectionlib.Transaction.Server
{
    public class TransactionApi : ITransactionApi
    {
        public ClientTransaction CreateTransaction(string installId)
        {
            var trans = Pool.DbConnectionPool.Pool(installId).CreateTransaction(installId, false);

            return ClientTransactionManager.ToClientTransaction(ChannelManager.ResolveChannel(), trans);
        }

        public void RollbackClientTransaction(string installId, ClientTransaction trans)
        {
            // The lookup uses only the current channel and the handle's transaction id, so the
            // call must arrive on the channel that created the transaction.
            ClientTransactionManager.ToTrannsaction(ChannelManager.ResolveChannel(), trans).Rollback();
        }

        public void CommitClientTransaction(string installId, ClientTransaction trans)
        {
            ClientTransactionManager.ToTrannsaction(ChannelManager.ResolveChannel(), trans).Commit();
        }
    }
}
