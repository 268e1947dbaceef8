// Stand-in for SQL Server (which can't be had on this machine): a command that takes T-SQL and runs it on SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>A command of the stand-in: its T-SQL is translated (<see cref="TSqlTranslator"/>) when it runs.</summary>
	public sealed class StandInCommand : DbCommand
	{
		private StandInConnection _connection;
		private readonly StandInParameterCollection _parameters = new StandInParameterCollection();
		private SqliteCommand _running;
		private int _affected;

		public override string CommandText { get; set; } = "";

		public override int CommandTimeout { get; set; } = 30;

		public override CommandType CommandType { get; set; } = CommandType.Text;

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

		protected override DbConnection DbConnection
		{
			get => _connection;
			set => _connection = (StandInConnection)value;
		}

		protected override DbParameterCollection DbParameterCollection => _parameters;

		/// <summary>Taken as SqlClient takes it; the command always runs in its connection's current transaction.</summary>
		protected override DbTransaction DbTransaction { get; set; }

		protected override DbParameter CreateDbParameter() => new StandInParameter();

		public override void Cancel() => _running?.Cancel();

		public override void Prepare()
		{
			if (_connection == null || _connection.State != ConnectionState.Open)
				throw new InvalidOperationException("Prepare requires an open and available Connection.");
		}

		public override int ExecuteNonQuery()
		{
			_affected = 0;
			foreach (var sql in Resolve(Translate()))
				Run(sql);
			return _affected;
		}

		public override object ExecuteScalar()
		{
			using (var reader = ExecuteDbDataReader(CommandBehavior.Default))
				return reader.Read() ? reader.GetValue(0) : null;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			var sqls = Resolve(Translate());
			for (var n = 0; n < sqls.Count - 1; n++)
				Run(sqls[n]);
			var last = sqls.Count == 0 ? "SELECT NULL WHERE 0" : sqls[sqls.Count - 1];
			var cmd = Inner(last);
			try
			{
				var reader = cmd.ExecuteReader();
				return new StandInDataReader(reader, cmd, behavior.HasFlag(CommandBehavior.CloseConnection) ? _connection : null);
			}
			catch
			{
				cmd.Dispose();
				throw;
			}
		}

		private List<BatchStep> Translate()
		{
			if (_connection == null || _connection.State != ConnectionState.Open)
				throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
			if (CommandType != CommandType.Text)
				throw new NotSupportedException("The SQL Server stand-in runs text commands only.");
			var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (StandInParameter p in _parameters)
				values[p.ParameterName.TrimStart('@')] = p.Value;
			var translator = new TSqlTranslator(_connection.Factory.TextColumnsOf(_connection.Inner, _connection.Path), values, _connection.CurrentTransaction != null);
			return translator.TranslateBatch(CommandText ?? "");
		}

		/// <summary>The statements to run (<see cref="BatchStep.Resolve"/>): for a reader, all but the last run here and the last gives the results.</summary>
		private List<string> Resolve(List<BatchStep> steps) => BatchStep.Resolve(steps, Run, sql =>
		{
			using (var cond = Inner(sql))
				return cond.ExecuteScalar();
		});

		/// <summary>Runs a statement, counting the rows it changed; a transaction statement changes none.</summary>
		private void Run(string sql)
		{
			using (var cmd = Inner(sql))
			{
				var n = cmd.ExecuteNonQuery();
				if (!Regex.IsMatch(sql, @"^\s*(BEGIN|COMMIT|ROLLBACK)\b", RegexOptions.IgnoreCase))
					_affected += Math.Max(0, n);
			}
		}

		private SqliteCommand Inner(string sql)
		{
			var cmd = _connection.Inner.CreateCommand();
			cmd.CommandText = sql;
			cmd.CommandTimeout = CommandTimeout;
			cmd.Transaction = _connection.CurrentTransaction?.Inner;
			// T-SQL's parameter names ignore case, SQLite's don't: each is bound as the statement spells it
			var byName = new Dictionary<string, StandInParameter>(StringComparer.OrdinalIgnoreCase);
			foreach (StandInParameter p in _parameters)
				byName["@" + p.ParameterName.TrimStart('@')] = p;
			foreach (var name in TSqlTranslator.Tokenize(sql).Where(x => x.Kind == TokKind.Param).Select(x => x.Text).Distinct())
				if (byName.TryGetValue(name, out var p))
					cmd.Parameters.Add(new SqliteParameter(name, p.StorageValue()));
			if (IsSchemaChange(sql))
				_connection.Factory.SchemaChanged(_connection.Path);
			_running = cmd;
			return cmd;
		}

		private static bool IsSchemaChange(string sql) => Regex.IsMatch(sql, @"\b(CREATE|ALTER|DROP)\s+(TABLE|VIEW)\b", RegexOptions.IgnoreCase);
	}
}
