// Stand-in for SQL Server, which can't be had on this machine: an ADO.NET provider over SQLite (Microsoft.Data.Sqlite)
// that takes the T-SQL the parts send, as they send it, one database file per database name in a folder.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>
	/// The stand-in's provider factory. Its connections take SqlClient-style connection strings: <c>Initial Catalog</c> /
	/// <c>Database</c> names the database, the file <c>&lt;folder&gt;/&lt;DbName&gt;.db</c>; a database that doesn't exist
	/// yet is created by running the schema script <c>schemaScriptOf(dbName)</c> (T-SQL as SQL Server takes it, split on
	/// <c>GO</c> lines). Server, user, password and encryption settings are accepted and have no use here.
	/// </summary>
	public sealed class StandInProviderFactory : DbProviderFactory
	{
		private static readonly Regex GoLine = new Regex(@"^[ \t]*GO(?:[ \t]+\d+)?[ \t]*;?[ \t]*\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
		private readonly Dictionary<string, HashSet<string>> _textColumns = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

		static StandInProviderFactory()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		/// <param name="folder">the folder that holds the databases, one file per database name</param>
		/// <param name="schemaScriptOf">the T-SQL schema script that creates a database of the given name</param>
		public StandInProviderFactory(string folder, Func<string, string> schemaScriptOf)
		{
			Folder = Path.GetFullPath(folder ?? throw new ArgumentNullException(nameof(folder)));
			SchemaScriptOf = schemaScriptOf ?? throw new ArgumentNullException(nameof(schemaScriptOf));
		}

		/// <summary>The folder that holds the databases.</summary>
		public string Folder { get; }

		internal Func<string, string> SchemaScriptOf { get; }

		public override DbConnection CreateConnection() => new StandInConnection(this);

		public override DbCommand CreateCommand() => new StandInCommand();

		public override DbParameter CreateParameter() => new StandInParameter();

		public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();

		public override DbDataAdapter CreateDataAdapter() => new StandInDataAdapter();

		public override bool CanCreateDataAdapter => true;

		internal string PathOf(string dbName)
		{
			if (string.IsNullOrWhiteSpace(dbName) || dbName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				throw new ArgumentException($"Cannot open database \"{dbName}\" requested by the login.");
			return Path.Combine(Folder, dbName + ".db");
		}

		/// <summary>Creates the database from its schema script when its file doesn't exist yet.</summary>
		internal void EnsureDatabase(string dbName)
		{
			var path = PathOf(dbName);
			lock (this)
			{
				if (File.Exists(path))
					return;
				var script = SchemaScriptOf(dbName);
				if (script == null)
					throw new InvalidOperationException($"Cannot open database \"{dbName}\" requested by the login. The login failed.");
				Directory.CreateDirectory(Folder);
				var creating = path + ".creating";
				File.Delete(creating);
				try
				{
					using (var con = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = creating, Pooling = false }.ToString()))
					{
						con.Open();
						TSqlFunctions.Register(con);
						Exec(con, "PRAGMA journal_mode=WAL;");
						var translator = new TSqlTranslator(new HashSet<string>(StringComparer.OrdinalIgnoreCase), null);
						foreach (var batch in GoLine.Split(script))
						{
							if (string.IsNullOrWhiteSpace(batch))
								continue;
							try
							{
								foreach (var sql in BatchStep.Resolve(translator.TranslateBatch(batch), s => Exec(con, s), s => Scalar(con, s)))
									Exec(con, sql);
							}
							catch (Exception e)
							{
								throw new InvalidOperationException($"The schema script of {dbName} failed in the batch:\n{batch.Trim()}\n{e.Message}", e);
							}
						}
					}
					File.Move(creating, path);
				}
				finally
				{
					File.Delete(creating);
					File.Delete(creating + "-wal");
					File.Delete(creating + "-shm");
				}
			}
		}

		private static object Scalar(SqliteConnection con, string sql)
		{
			using (var cmd = con.CreateCommand())
			{
				cmd.CommandText = sql;
				return cmd.ExecuteScalar();
			}
		}

		private static void Exec(SqliteConnection con, string sql)
		{
			using (var cmd = con.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>The database's columns of a character type (for <c>+</c> on strings, see <see cref="TSqlTranslator"/>), read once per database.</summary>
		internal HashSet<string> TextColumnsOf(SqliteConnection con, string path)
		{
			lock (_textColumns)
			{
				if (_textColumns.TryGetValue(path, out var known))
					return known;
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				var notText = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				using (var cmd = con.CreateCommand())
				{
					cmd.CommandText = "SELECT m.name, p.name, p.type FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view')";
					using (var r = cmd.ExecuteReader())
						while (r.Read())
						{
							names.Add(r.GetString(0) + ".*");
							if (SqlValues.TypeOfDeclared(r.GetString(2)) == typeof(string))
							{
								names.Add(r.GetString(0) + "." + r.GetString(1));
								names.Add(r.GetString(1));
							}
							else
								notText.Add(r.GetString(1));
						}
				}
				names.ExceptWith(notText);
				_textColumns[path] = names;
				return names;
			}
		}

		/// <summary>Forgets the columns read by <see cref="TextColumnsOf"/> after a statement changed the tables.</summary>
		internal void SchemaChanged(string path)
		{
			lock (_textColumns)
				_textColumns.Remove(path);
		}
	}
}
