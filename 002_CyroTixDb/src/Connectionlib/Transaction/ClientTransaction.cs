/*
 * Lets a remote client hold a server-side database transaction by id. The server registers each
 * transaction in a static map keyed by channel id and transaction id and returns a
 * ClientTransaction. The client's Commit and Rollback go back through ITransactionApi. Closing the
 * channel rolls back any transaction still in the map, and finishing a transaction removes its
 * entry and its close handler.
 */
using System;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.Transaction.Server;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;

namespace CyroTix.Db.Connectionlib.Transaction
{
    [Serializable]
    public sealed class ClientTransaction : IDisposable
    {
        public Guid TransactionId { get; private set; }

        public ClientTransaction(string installId, Guid transactionId)
        {
            _installId = installId;
            TransactionId = transactionId;
        }

        public void Commit()
        {
            CallableFactory.Call<ITransactionApi>().CommitClientTransaction(_installId, this);
            // The id is cleared only after the remote call returns, so a commit that throws leaves
            // it set, and Dispose will then try a rollback.
            TransactionId = Guid.Empty;
        }

        public void Rollback()
        {
            CallableFactory.Call<ITransactionApi>().RollbackClientTransaction(_installId, this);
            TransactionId = Guid.Empty;
        }

        public void Dispose()
        {
            // Guid.Empty marks a handle already committed or rolled back, so Dispose after either
            // does nothing.
            if (TransactionId != Guid.Empty)
                Rollback();
        }
		
		private readonly string _installId;
    }

    public static class ClientTransactionManager
    {
        static readonly Framework.Collection.ThreadSafeDictionary<string, Transaction> ClientTransactions = new Framework.Collection.ThreadSafeDictionary<string, Transaction>();

        public static ClientTransaction ToClientTransaction(ICommunicationChannel channel, Transaction trans)
        {
            var key = channel.Id + "_" + trans.Id;

            // A transaction already registered for this channel gets a new handle but no second
            // close or finish handler.
            if (ClientTransactions.ContainsKey(key))
                return new ClientTransaction(Framework.Session.SecurityToken.InstallIdFromThread(), trans.Id);

            ClientTransactions.Add(key, trans);

            OnChannelClosed removeDelegate = source =>
            {
                if (ClientTransactions.TryGetValue(key, out Transaction outTrans))
                    outTrans.Rollback();
            };

            channel.OnClose += removeDelegate;

            // Removing the entry keeps a finished transaction from being rolled back when the
            // channel later closes.
            trans.OnFinish += (x, reason) =>
            {
                channel.OnClose -= removeDelegate;
                ClientTransactions.Remove(key);
            };

            return new ClientTransaction(Framework.Session.SecurityToken.InstallIdFromThread(), trans.Id);
        }

        public static Transaction ToTrannsaction(ICommunicationChannel channel, ClientTransaction clTrans)
        {
            return ClientTransactions[channel.Id + "_" + clTrans.TransactionId];
        }
    }
}
