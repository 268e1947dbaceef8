// Stand-in for SQL Server (which can't be had on this machine): a connection to one database of the stand-in.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>A connection of the stand-in: SqlClient-style connection string, a SQLite file underneath.</summary>
	public sealed class StandInConnection : DbConnection
	{
		private readonly StandInProviderFactory _factory;
		private string _connectionString = "";
		private string _database = "";

		internal StandInConnection(StandInProviderFactory factory)
		{
			_factory = factory;
		}

		internal SqliteConnection Inner { get; private set; }

		internal StandInTransaction CurrentTransaction { get; set; }

		internal string Path { get; private set; }

		internal StandInProviderFactory Factory => _factory;

		protected override DbProviderFactory DbProviderFactory => _factory;

		public override string ConnectionString
		{
			get => _connectionString;
			set
			{
				if (State != ConnectionState.Closed)
					throw new InvalidOperationException("The ConnectionString property cannot be changed while the connection is open.");
				_connectionString = value ?? "";
				_database = DatabaseOf(_connectionString);
			}
		}

		public override string Database => _database;

		public override string DataSource
		{
			get
			{
				var b = new DbConnectionStringBuilder { ConnectionString = _connectionString };
				return b.TryGetValue("Data Source", out var ds) || b.TryGetValue("Server", out ds) ? Convert.ToString(ds) : "";
			}
		}

		public override string ServerVersion => "SQLite " + (Inner?.ServerVersion ?? "") + " (SQL Server stand-in)";

		public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

		private static string DatabaseOf(string connectionString)
		{
			var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
			foreach (var key in new[] { "Initial Catalog", "Database" })
				if (b.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(Convert.ToString(value)))
					return Convert.ToString(value).Trim();
			return "";
		}

		public override void Open()
		{
			if (State == ConnectionState.Open)
				throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
			_factory.EnsureDatabase(_database);
			Path = _factory.PathOf(_database);
			// no pooling underneath: the callers pool their connections, and a closed one lets go of its file
			var inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path, Mode = SqliteOpenMode.ReadWrite, DefaultTimeout = 30, Pooling = false }.ToString());
			inner.Open();
			TSqlFunctions.Register(inner);
			Inner = inner;
		}

		public override void Close()
		{
			CurrentTransaction = null;
			Inner?.Close();
			Inner?.Dispose();
			Inner = null;
		}

		public override void ChangeDatabase(string databaseName)
		{
			var open = State == ConnectionState.Open;
			Close();
			_database = databaseName;
			if (open)
				Open();
		}

		/// <summary>
		/// SQL Server's isolation levels are all taken (the adapter begins Snapshot, or Serializable for data
		/// management). SQLite's transactions are serializable and take the write lock at once: a transaction that read
		/// from a snapshot could not write after another connection wrote, where SQL Server's snapshot can.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			if (State != ConnectionState.Open)
				throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
			if (CurrentTransaction != null)
				throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
			CurrentTransaction = new StandInTransaction(this, Inner.BeginTransaction(IsolationLevel.Serializable, false), isolationLevel);
			return CurrentTransaction;
		}

		protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}

	/// <summary>A transaction of the stand-in over SQLite's.</summary>
	public sealed class StandInTransaction : DbTransaction
	{
		private readonly StandInConnection _connection;
		private readonly IsolationLevel _isolationLevel;

		internal StandInTransaction(StandInConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
		{
			_connection = connection;
			Inner = inner;
			_isolationLevel = isolationLevel;
		}

		internal SqliteTransaction Inner { get; private set; }

		/// <summary>The connection, null once the transaction has ended (as SqlClient's).</summary>
		protected override DbConnection DbConnection => Inner == null ? null : _connection;

		public override IsolationLevel IsolationLevel => _isolationLevel;

		public override void Commit()
		{
			if (Inner == null)
				throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
			Inner.Commit();
			End();
		}

		public override void Rollback()
		{
			if (Inner == null)
				throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
			Inner.Rollback();
			End();
		}

		private void End()
		{
			Inner.Dispose();
			Inner = null;
			if (_connection.CurrentTransaction == this)
				_connection.CurrentTransaction = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Inner != null)
			{
				if (_connection.Inner != null)
					Rollback();
				else
					Inner = null;
			}
			base.Dispose(disposing);
		}
	}
}
