/*
 * Tests the SQL Server connection layer. Against a DemoServer with the demo admin's session bound,
 * a reader record set holds one pooled connection until it is disposed, and an update inside a
 * transaction is visible there but undone by the rollback. MsSqlConnectionAdapter is also tested
 * without a server: a statement's declared parameter type must reach the SqlParameter even when
 * the value is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.RecordSet.Reader.Server;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using Microsoft.Data.SqlClient;
using Xunit;

namespace CyroTix.Tests.Part002
{
    /// <summary>
    /// The SQL Server adapter and its connection factory in the server (DemoServer) on the demo database of the
    /// stand-in, with the session of the signed-in demo admin.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public sealed class MsSqlConnectionTests
    {
        /// <summary>
        /// Reads the name of client 1, which is "Demo" in the demo database.
        /// </summary>
        private static Statement ClientName() =>
            new Statement("SELECT CLIENTNAME FROM T_MANDANT WHERE CLIENTID = @client", new Dictionary<string, object> { { "client", 1 } });

        [Fact]
        public void ReaderRecordSet_ReadsThroughTheDbLayer_AndHandsItsConnectionBackWhenDisposed()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                var api = new ReaderRecordSetApi();
                // The returned id names the record set. Its connection stays in use until
                // DisposeReaderRecordSet.
                var id = api.InternalCreateReaderRecordSet(DemoServer.InstallId, ClientName());

                Assert.Equal(1, DbConnectionPool.Pool(DemoServer.InstallId).UsedConnectionCount);
                // Read returns one row's values as an array, then null once the rows run out.
                Assert.Equal(new object[] { "Demo" }, api.Read(id));
                Assert.Null(api.Read(id));
                api.DisposeReaderRecordSet(id);
                Assert.Equal(0, DbConnectionPool.Pool(DemoServer.InstallId).UsedConnectionCount);
            }
        }

        [Fact]
        public void ChangeInATransaction_IsSeenInIt_AndGoneAfterTheRollback()
        {
            using (var server = new DemoServer())
            using (server.SignIn().Bind())
            {
                var pool = DbConnectionPool.Pool(DemoServer.InstallId);
                var transaction = pool.CreateTransaction(DemoServer.InstallId);
                transaction.ExecuteNonQuery(new Statement("UPDATE T_MANDANT SET CLIENTNAME = @name WHERE CLIENTID = 1",
                    new Dictionary<string, object> { { "name", "Geändert" } }));

                // A read through the same transaction already sees the uncommitted name.
                Assert.Equal("Geändert", transaction.ExecuteQuery<DataSetRecordSet>(ClientName()).Val2Str(0, 0));
                transaction.Rollback();
                // After the rollback the pool reads the old name, and no connection is still
                // counted as used.
                Assert.Equal("Demo", pool.ExecuteQuery<DataSetRecordSet>(ClientName()).Val2Str(0, 0));
                Assert.Equal(0, pool.UsedConnectionCount);
            }
        }

        [Fact]
        public void ParameterTypeOfTheStatement_IsGivenToSqlClient_AlsoForAClearedValue()
        {
            // A cleared binary field as the record update sends it: null, typed VarBinary.
            var statement = new Statement("UPDATE T_OBJ10 SET F9 = @field0 WHERE G = @g", null, new SqlArg("@field0", null), new SqlArg("g", Guid.NewGuid()));
            // The declared type is keyed by the parameter name including "@".
            statement.ParameterTyps["@field0"] = (int)SqlDbType.VarBinary;
            // The SqlConnection is never opened, so execution has to fail.
            var adapter = new MsSqlConnectionAdapter(new SqlConnection());

            // Not opened: the command is built, then refused.
            Assert.Throws<InvalidOperationException>(() => adapter.ExecuteNonQuery("DEMO", null, statement, false));
            // LastDbCommand keeps the command that was built before the failure, and its parameter
            // carries VarBinary from ParameterTyps.
            Assert.Equal(SqlDbType.VarBinary, ((SqlParameter)adapter.LastDbCommand.Parameters["@field0"]).SqlDbType);
        }
    }
}
