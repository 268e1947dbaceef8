/*
 * Forwards every ITransactionApi call to the proxy's FakeInvoke, passing the method name as a
 * string and the arguments in parameter order.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Db.Connectionlib.Transaction.Server
{
    public class TransactionApiMockUp : ITransactionApi
    {
        public TransactionApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public ClientTransaction CreateTransaction(string installId)
        {
            // The result is cast directly, so a non-null value of another type throws
            // InvalidCastException, while null passes through.
            return (ClientTransaction)_proxy.FakeInvoke("CreateTransaction", new object[] { installId });
        }

        public void RollbackClientTransaction(string installId, ClientTransaction trans)
        {
            _proxy.FakeInvoke("RollbackClientTransaction", new object[] { installId, trans });
        }

        public void CommitClientTransaction(string installId, ClientTransaction trans)
        {
            _proxy.FakeInvoke("CommitClientTransaction", new object[] { installId, trans });
        }

        private IProxy _proxy;
    }
}
