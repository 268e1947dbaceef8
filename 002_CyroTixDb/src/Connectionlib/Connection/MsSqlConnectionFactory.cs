using System;
using System.Data.Common;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using Microsoft.Data.SqlClient;

namespace CyroTix.Db.Connectionlib.Connection
{
    /// <summary>
    /// Opens the connections of the pools: a connection of the given ADO.NET provider (SqlClient unless told otherwise)
    /// with the installation's connection string (IAdminApi.InternalConnectionString), wrapped in the adapter of the
    /// installation's database type.
    /// </summary>
    public class MsSqlConnectionFactory : IConnectionFactory
    {
        private readonly DbProviderFactory _providerFactory;

        public MsSqlConnectionFactory() : this(SqlClientFactory.Instance)
        {
        }

        public MsSqlConnectionFactory(DbProviderFactory providerFactory)
        {
            _providerFactory = providerFactory;
        }

        public DbConnectionAdapter CreateConnection(string installId, Statement tryingToExecute, bool fromDataManagement = false)
        {
            var adminApi = CallableFactory.Call<IAdminApi>();
            var dbType = adminApi.GetInstallIdData(installId).DbType;
            if (dbType != DbTypes.MsSql)
                throw new NotSupportedException("no connection adapter for " + dbType);

            var con = _providerFactory.CreateConnection();
            con.ConnectionString = adminApi.InternalConnectionString(installId, fromDataManagement);
            con.Open();
            return new MsSqlConnectionAdapter(con);
        }
    }
}
