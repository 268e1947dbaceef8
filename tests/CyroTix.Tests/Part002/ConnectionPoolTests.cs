using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.VfmApi.Lib.DbConnection;
using Xunit;

namespace CyroTix.Tests.Part002
{
    /// <summary>
    /// DbConnectionPool, Transaction and ClientTransactionManager over connections the test's factory hands out.
    /// </summary>
    public class ConnectionPoolTests
    {
        /// <summary>A connection without a database: records what the pool and the transaction do with it.</summary>
        private sealed class TestConnection : DbConnectionAdapter
        {
            public readonly List<string> Log = new List<string>();
            public bool Closed;
            /// <summary>
            /// Makes the query report freeConnection false, as a result that still reads from the
            /// connection would; the pool then keeps the connection in its used list.
            /// </summary>
            public bool KeepOpen;
            /// <summary>
            /// Thrown after the call is logged, so every attempt shows up in Log.
            /// </summary>
            public Exception Fail;
            public Exception CommitFail;
            public bool FromDataManagement;

            public TestConnection() : base(null)
            {
            }

            public override T ExecuteQuery<T>(string installId, DbConnectionPool pool, Statement cmd, out bool freeConnection, bool transform)
            {
                Log.Add("query");
                // freeConnection is false only when KeepOpen is set.
                freeConnection = !KeepOpen;
                if (Fail != null)
                    throw Fail;
                return null;
            }

            public override void ExecuteNonQuery(string installId, DbConnectionPool pool, Statement sql, bool transform, bool ignoreColumnErrors = false, int timeout = 0)
            {
                Log.Add("nonquery");
                if (Fail != null)
                    throw Fail;
            }

            /// <summary>
            /// The pool tests never build a provider command.
            /// </summary>
            protected override DbCommand GetDbCommand(string installId, Statement statement, out string sql, bool transform, bool ignoreColumnErrors)
                => throw new NotSupportedException();

            /// <summary>
            /// Only a TimeoutException counts as a reconnect case. The retry tests rely on this,
            /// and any other exception must be thrown without a retry.
            /// </summary>
            public override bool IsReconnectException(Exception e) => e is TimeoutException;

            public override bool IsClosed => Closed;

            public override void BeginTransaction(bool fromDatamanagement = false) => Log.Add("begin");

            public override void Commit()
            {
                // Throws before "commit" is logged, so a failed commit leaves no commit entry.
                if (CommitFail != null)
                    throw CommitFail;
                Log.Add("commit");
            }

            public override void Rollback() => Log.Add("rollback");

            public override void Dispose() => Log.Add("dispose");
        }

        private sealed class TestFactory : IConnectionFactory
        {
            public readonly List<TestConnection> Created = new List<TestConnection>();
            /// <summary>
            /// Each test swaps Next to choose what the next CreateConnection gives: a configured
            /// connection, null, or a throw.
            /// </summary>
            public Func<TestConnection> Next = () => new TestConnection();

            public DbConnectionAdapter CreateConnection(string installId, Statement tryingToExecute, bool fromDataManagement = false)
            {
                var con = Next();
                // A null result is not recorded, so Created holds only connections the pool
                // actually received.
                if (con != null)
                {
                    con.FromDataManagement = fromDataManagement;
                    Created.Add(con);
                }
                return con;
            }
        }

        /// <summary>
        /// xUnit creates a new class instance for every test. The pool is built anew with this
        /// test's factory, and the counts below assume it starts empty.
        /// </summary>
        private readonly TestFactory _factory = new TestFactory();
        private readonly DbConnectionPool _pool;

        public ConnectionPoolTests()
        {
            _pool = DbConnectionPool.CreateDbConnectionPool("test002", _factory);
        }

        private static Statement Stmt() => new Statement("UPDATE T SET A = 1");

        [Fact]
        public void FreedConnection_IsReusedForTheNextStatement()
        {
            // The nonquery frees its connection, so the query reuses it: one connection is created
            // and both calls are logged on it.
            _pool.ExecuteNonQuery(Stmt());
            _pool.ExecuteQuery<IRecordSet>(Stmt());

            var con = Assert.Single(_factory.Created);
            Assert.Equal(new[] { "nonquery", "query" }, con.Log);
            Assert.Equal(1, _pool.FreeConnectionCount);
            Assert.Equal(0, _pool.UsedConnectionCount);
        }

        [Fact]
        public void ClosedFreeConnection_IsReplacedByANewOne()
        {
            _pool.ExecuteNonQuery(Stmt());
            // A free connection that reports itself closed is not handed out again; the pool
            // creates a new one.
            _factory.Created[0].Closed = true;

            _pool.ExecuteNonQuery(Stmt());

            Assert.Equal(2, _factory.Created.Count);
            Assert.Equal(new[] { "nonquery" }, _factory.Created[1].Log);
        }

        [Fact]
        public void DatamanagementStatements_UseTheirOwnConnections()
        {
            _pool.ExecuteNonQuery(Stmt());
            // Admin statements ask the factory for a datamanagement connection instead of taking
            // the free ordinary one. Both connections end up free.
            _pool.ExecuteAdminNonQuery(Stmt());

            Assert.Equal(2, _factory.Created.Count);
            Assert.False(_factory.Created[0].FromDataManagement);
            Assert.True(_factory.Created[1].FromDataManagement);
            Assert.Equal(2, _pool.FreeConnectionCount);
        }

        [Fact]
        public void ResultThatNeedsTheConnection_KeepsItInUse()
        {
            _factory.Next = () => new TestConnection { KeepOpen = true };

            // With KeepOpen the query reports that its result still needs the connection, so it
            // stays in the used list.
            _pool.ExecuteQuery<IRecordSet>(Stmt());

            Assert.Equal(1, _pool.UsedConnectionCount);
            Assert.Equal(0, _pool.FreeConnectionCount);
        }

        [Fact]
        public void ReconnectFailure_RetriesOnNewConnectionsTenTimesThenThrows()
        {
            _factory.Next = () => new TestConnection { Fail = new TimeoutException() };

            Assert.Throws<TimeoutException>(() => _pool.ExecuteQuery<IRecordSet>(Stmt()));

            // 11 connections: the first attempt plus ten retries, each on a new connection.
            Assert.Equal(11, _factory.Created.Count);
            // The broken connections are dropped and disposed, the last one goes back to the free list.
            for (var i = 0; i < 10; i++)
                Assert.Contains("dispose", _factory.Created[i].Log);
            Assert.DoesNotContain("dispose", _factory.Created[10].Log);
            Assert.Equal(1, _pool.FreeConnectionCount);
        }

        [Fact]
        public void ReconnectFailure_SucceedsOnTheRetry()
        {
            var first = true;
            _factory.Next = () =>
            {
                // Only the first connection times out, so the single retry on the second
                // connection succeeds.
                var con = new TestConnection { Fail = first ? new TimeoutException() : null };
                first = false;
                return con;
            };

            _pool.ExecuteNonQuery(Stmt());

            Assert.Equal(2, _factory.Created.Count);
            Assert.Contains("dispose", _factory.Created[0].Log);
            Assert.Equal(1, _pool.FreeConnectionCount);
        }

        [Fact]
        public void OtherFailure_IsThrownAtOnceAndTheConnectionFreed()
        {
            _factory.Next = () => new TestConnection { Fail = new InvalidOperationException("syntax") };

            // Not a reconnect exception: there is no retry, only one connection is created, and it
            // still goes back to the free list.
            Assert.Throws<InvalidOperationException>(() => _pool.ExecuteNonQuery(Stmt()));

            Assert.Single(_factory.Created);
            Assert.Equal(1, _pool.FreeConnectionCount);
        }

        [Fact]
        public void FactoryWithoutConnection_FailsTheStatement()
        {
            _factory.Next = () => null;

            // A factory that returns null makes the statement fail with ArgumentException.
            Assert.Throws<ArgumentException>(() => _pool.ExecuteNonQuery(Stmt()));
        }

        [Fact]
        public void TestConnection_IsFalseWhenTheFactoryFails_AndTouchesNoList()
        {
            // TestConnection leaves no connection in either list, whether it succeeds or the
            // factory throws.
            Assert.True(_pool.TestConnection("test002"));
            _factory.Next = () => throw new InvalidOperationException("no server");
            Assert.False(_pool.TestConnection("test002"));
            Assert.Equal(0, _pool.FreeConnectionCount + _pool.UsedConnectionCount);
        }

        [Fact]
        public void CloseAll_DisposesTheConnectionsAndThePoolWorksOn()
        {
            _pool.ExecuteNonQuery(Stmt());

            // CloseAll disposes the free connections and empties the list, so the next statement
            // needs a new connection.
            _pool.CloseAll();

            Assert.Contains("dispose", _factory.Created[0].Log);
            Assert.Equal(0, _pool.FreeConnectionCount);
            _pool.ExecuteNonQuery(Stmt());
            Assert.Equal(2, _factory.Created.Count);
        }

        [Fact]
        public void Commit_CommitsFreesAndReportsTheEnd()
        {
            // Creating a transaction takes a connection at once and keeps it in use until the
            // transaction ends.
            var trans = _pool.CreateTransaction("test002");
            var con = _factory.Created[0];
            Assert.Equal(1, _pool.UsedConnectionCount);
            Reason? reason = null;
            var finishedSeen = false;
            // OnFinish gets the reason, and by then the transaction is already marked finished.
            trans.OnFinish += (t, r) => { reason = r; finishedSeen = t.IsFinished; };

            trans.ExecuteNonQuery(Stmt());
            trans.Commit();
            // Dispose after a commit does not roll back; the log ends with "commit".
            trans.Dispose();

            Assert.Equal(new[] { "begin", "nonquery", "commit" }, con.Log);
            Assert.Equal(Reason.Commit, reason);
            Assert.True(finishedSeen);
            Assert.Equal(1, _pool.FreeConnectionCount);
            Assert.Equal(0, _pool.UsedConnectionCount);
        }

        [Fact]
        public void DisposeWithoutCommit_RollsBack()
        {
            // true asks the factory for a datamanagement connection.
            var trans = _pool.CreateTransaction("test002", true);
            Reason? reason = null;
            trans.OnFinish += (t, r) => reason = r;

            // Disposing an unfinished transaction rolls it back, reports Rollback and frees the
            // connection.
            trans.Dispose();

            Assert.True(_factory.Created[0].FromDataManagement);
            Assert.Equal(new[] { "begin", "rollback" }, _factory.Created[0].Log);
            Assert.Equal(Reason.Rollback, reason);
            Assert.True(trans.IsFinished);
            Assert.Equal(1, _pool.FreeConnectionCount);
        }

        [Fact]
        public void CommitOnClosedConnection_Throws()
        {
            var trans = _pool.CreateTransaction("test002");
            // On a closed connection, Commit throws without calling the connection's Commit, and
            // the transaction stays open.
            _factory.Created[0].Closed = true;

            Assert.Throws<InvalidOperationException>(() => trans.Commit());

            Assert.DoesNotContain("commit", _factory.Created[0].Log);
            Assert.False(trans.IsFinished);
        }

        [Fact]
        public void FailedCommit_LeavesTheTransactionOpenForTheRollback()
        {
            var trans = _pool.CreateTransaction("test002");
            var con = _factory.Created[0];
            con.CommitFail = new InvalidOperationException("deadlock");

            // A failed commit keeps the transaction open and its connection in use, so Dispose can
            // still roll back.
            Assert.Throws<InvalidOperationException>(() => trans.Commit());
            Assert.False(trans.IsFinished);
            Assert.Equal(1, _pool.UsedConnectionCount);

            trans.Dispose();

            Assert.Equal(new[] { "begin", "rollback" }, con.Log);
            Assert.Equal(1, _pool.FreeConnectionCount);
        }

        /// <summary>A channel that only has an id and its close event.</summary>
        public class TestChannel : DispatchProxy
        {
            public readonly Guid ChannelId = Guid.NewGuid();
            public OnChannelClosed Closed;

            /// <summary>
            /// DispatchProxy routes every interface member here. The Id getter arrives as get_Id
            /// and the event accessors as add_/remove_ methods; any other member the code under
            /// test touches fails the test.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case "get_Id": return ChannelId;
                    case "add_OnClose": Closed += (OnChannelClosed)args[0]; return null;
                    case "remove_OnClose": Closed -= (OnChannelClosed)args[0]; return null;
                    default: throw new NotSupportedException(targetMethod.Name);
                }
            }
        }

        /// <summary>
        /// The object DispatchProxy.Create returns derives from TestChannel, which is why the tests
        /// can cast it to reach Closed.
        /// </summary>
        private static ICommunicationChannel NewChannel() => DispatchProxy.Create<ICommunicationChannel, TestChannel>();

        [Fact]
        public void ClientTransaction_IsRolledBackWhenItsChannelCloses()
        {
            var channel = NewChannel();
            var trans = _pool.CreateTransaction("test002");

            // Registering the transaction subscribes to the channel's OnClose. Closing the channel
            // while the transaction is open then rolls it back.
            var client = ClientTransactionManager.ToClientTransaction(channel, trans);

            // The client handle carries the transaction id, but it resolves only on the channel it
            // was created for; any other channel gives KeyNotFoundException.
            Assert.Equal(trans.Id, client.TransactionId);
            Assert.Same(trans, ClientTransactionManager.ToTrannsaction(channel, client));
            Assert.ThrowsAny<KeyNotFoundException>(() => ClientTransactionManager.ToTrannsaction(NewChannel(), client));

            ((TestChannel)(object)channel).Closed(channel);

            Assert.True(trans.IsFinished);
            Assert.Equal(new[] { "begin", "rollback" }, _factory.Created[0].Log);
        }

        [Fact]
        public void ClientTransaction_FinishedBeforeTheChannelCloses_IsLeftAlone()
        {
            var channel = NewChannel();
            var trans = _pool.CreateTransaction("test002");
            ClientTransactionManager.ToClientTransaction(channel, trans);

            // Finishing the transaction removes its OnClose handler, so a later channel close has
            // nothing left to roll back.
            trans.Commit();

            Assert.Null(((TestChannel)(object)channel).Closed);
            Assert.Equal(new[] { "begin", "commit" }, _factory.Created[0].Log);
        }
    }
}
