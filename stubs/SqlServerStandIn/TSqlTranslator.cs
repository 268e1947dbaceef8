// Stand-in for SQL Server (which can't be had on this machine): turns the T-SQL the parts send into SQLite's SQL.
// A small rewriter, not a parser: a tokenizer that respects string literals and brackets, then one rule per construct.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroTix.Stubs.SqlServerStandIn
{
	internal enum TokKind { Space, String, Ident, Quoted, Number, Param, Punct, Raw }

	internal sealed class Tok
	{
		public TokKind Kind;
		public string Text;

		public Tok(TokKind kind, string text)
		{
			Kind = kind;
			Text = text;
		}

		public bool Is(string word) => (Kind == TokKind.Ident) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);

		public bool IsName(string name) => (Kind == TokKind.Ident || Kind == TokKind.Quoted) && string.Equals(Text, name, StringComparison.OrdinalIgnoreCase);

		public bool IsPunct(string p) => Kind == TokKind.Punct && Text == p;

		public override string ToString() => Render();

		public string Render()
		{
			switch (Kind)
			{
				case TokKind.Quoted: return "\"" + Text.Replace("\"", "\"\"") + "\"";
				default: return Text;
			}
		}
	}

	/// <summary>One piece of a batch: plain SQL for SQLite, or an IF with its condition and branches.</summary>
	internal sealed class BatchStep
	{
		public string Sql;
		public string Condition;
		public List<BatchStep> Then;
		public List<BatchStep> Else;

		/// <summary>
		/// The statements to run, in order: an IF's condition is evaluated by <paramref name="scalar"/> when it is reached,
		/// after <paramref name="run"/> has run the statements before it; the statements after the last IF are left to the caller.
		/// </summary>
		internal static List<string> Resolve(List<BatchStep> steps, Action<string> run, Func<string, object> scalar)
		{
			var sqls = new List<string>();
			Resolve(steps, sqls, run, scalar);
			return sqls;
		}

		private static void Resolve(List<BatchStep> steps, List<string> sqls, Action<string> run, Func<string, object> scalar)
		{
			foreach (var step in steps)
			{
				if (step.Sql != null)
				{
					sqls.Add(step.Sql);
					continue;
				}
				// run what comes before the IF, then decide
				foreach (var sql in sqls)
					run(sql);
				sqls.Clear();
				var yes = Convert.ToInt64(scalar("SELECT CASE WHEN " + step.Condition + " THEN 1 ELSE 0 END")) == 1;
				Resolve((yes ? step.Then : step.Else) ?? new List<BatchStep>(), sqls, run, scalar);
			}
		}
	}

	internal sealed class TSqlTranslator
	{
		private static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"NOLOCK", "READUNCOMMITTED", "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "SNAPSHOT", "UPDLOCK", "ROWLOCK",
			"PAGLOCK", "TABLOCK", "TABLOCKX", "HOLDLOCK", "XLOCK", "READPAST", "NOWAIT", "INDEX", "FORCESEEK", "READCOMMITTEDLOCK"
		};

		private static readonly HashSet<string> SetOptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"NOCOUNT", "ANSI_NULLS", "ANSI_PADDING", "ANSI_WARNINGS", "ANSI_NULL_DFLT_ON", "QUOTED_IDENTIFIER", "ARITHABORT",
			"CONCAT_NULL_YIELDS_NULL", "NUMERIC_ROUNDABORT", "XACT_ABORT", "DATEFORMAT", "DATEFIRST", "LANGUAGE", "LOCK_TIMEOUT",
			"DEADLOCK_PRIORITY", "TRANSACTION", "IDENTITY_INSERT", "ROWCOUNT", "IMPLICIT_TRANSACTIONS", "STATISTICS"
		};

		private static readonly HashSet<string> TextFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SUBSTRING", "SUBSTR", "TSQL_LEFT", "TSQL_RIGHT", "LTRIM", "RTRIM", "TRIM", "UPPER", "LOWER", "REPLACE", "REPLICATE",
			"SPACE", "STR", "CHAR", "NCHAR", "CONCAT", "FORMAT", "QUOTENAME"
		};

		private static readonly HashSet<string> PassThroughFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"IFNULL", "ISNULL", "COALESCE", "NULLIF", "IIF", "MAX", "MIN"
		};

		private static readonly HashSet<string> ChainBreakers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"AND", "OR", "NOT", "WHEN", "THEN", "ELSE", "END", "CASE", "SELECT", "FROM", "WHERE", "SET", "AS", "ON", "IN", "IS",
			"LIKE", "BETWEEN", "VALUES", "ORDER", "GROUP", "BY", "HAVING", "UNION", "JOIN"
		};

		private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "PRINT", "CREATE", "DROP", "ALTER", "EXEC", "EXECUTE",
			"RETURN", "IF", "BEGIN", "WITH", "TRUNCATE", "MERGE"
		};

		private readonly ISet<string> _textColumns;
		private readonly IDictionary<string, object> _parameters;
		private readonly bool _inTransaction;

		/// <param name="textColumns">the database's columns of a character type (for <c>+</c> on strings): <c>T.*</c> for each table,
		/// <c>T.COL</c> for each such column, <c>COL</c> for a name that is one in every table that has it</param>
		/// <param name="parameters">the command's parameter values by name without <c>@</c></param>
		/// <param name="inTransaction">whether the connection has a transaction open (a batch's own BEGIN/COMMIT TRANSACTION then nest in it)</param>
		internal TSqlTranslator(ISet<string> textColumns, IDictionary<string, object> parameters, bool inTransaction = false)
		{
			_inTransaction = inTransaction;
			_textColumns = textColumns ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			_parameters = parameters ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}

		#region Tokenizer

		internal static List<Tok> Tokenize(string sql)
		{
			var toks = new List<Tok>();
			var i = 0;
			while (i < sql.Length)
			{
				var c = sql[i];
				var start = i;
				if (char.IsWhiteSpace(c))
				{
					while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
					toks.Add(new Tok(TokKind.Space, sql.Substring(start, i - start)));
				}
				else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					while (i < sql.Length && sql[i] != '\n') i++;
					toks.Add(new Tok(TokKind.Space, " "));
				}
				else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? sql.Length : end + 2;
					toks.Add(new Tok(TokKind.Space, " "));
				}
				else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
				{
					if (c != '\'') { i++; start = i; }
					i++;
					while (i < sql.Length)
					{
						if (sql[i] == '\'')
						{
							if (i + 1 < sql.Length && sql[i + 1] == '\'') { i += 2; continue; }
							i++;
							break;
						}
						i++;
					}
					toks.Add(new Tok(TokKind.String, sql.Substring(start, i - start)));
				}
				else if (c == '[' || c == '"')
				{
					// Text in double quotes is always read as a name here, as SQL Server reads it
					// with QUOTED_IDENTIFIER ON. SET QUOTED_IDENTIFIER OFF is blanked by
					// DropSettingsAndHints, so SQL Server's reading of "..." as a string literal
					// under that setting does not happen.
					var close = c == '[' ? ']' : '"';
					var sb = new StringBuilder();
					i++;
					while (i < sql.Length)
					{
						if (sql[i] == close)
						{
							if (i + 1 < sql.Length && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
							i++;
							break;
						}
						sb.Append(sql[i++]);
					}
					toks.Add(new Tok(TokKind.Quoted, sb.ToString()));
				}
				else if (c == '@')
				{
					i++;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '$' || sql[i] == '#')) i++;
					toks.Add(new Tok(TokKind.Param, sql.Substring(start, i - start)));
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
				{
					while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
					if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < sql.Length && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < sql.Length && char.IsDigit(sql[i + 2]))))
					{
						i += 2;
						while (i < sql.Length && char.IsDigit(sql[i])) i++;
					}
					toks.Add(new Tok(TokKind.Number, sql.Substring(start, i - start)));
				}
				else if (char.IsLetter(c) || c == '_' || c == '#')
				{
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#')) i++;
					toks.Add(new Tok(TokKind.Ident, sql.Substring(start, i - start)));
				}
				else
				{
					var two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
					if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "||" || two == "!<" || two == "!>")
						i += 2;
					else
						i++;
					toks.Add(new Tok(TokKind.Punct, sql.Substring(start, i - start)));
				}
			}
			return toks;
		}

		private static string Render(IEnumerable<Tok> toks)
		{
			var sb = new StringBuilder();
			foreach (var t in toks)
				sb.Append(t.Render());
			return sb.ToString();
		}

		private static int Next(List<Tok> t, int i)
		{
			for (i++; i < t.Count; i++)
				if (t[i].Kind != TokKind.Space)
					return i;
			return -1;
		}

		private static int Prev(List<Tok> t, int i)
		{
			for (i--; i >= 0; i--)
				if (t[i].Kind != TokKind.Space)
					return i;
			return -1;
		}

		private static bool At(List<Tok> t, int i, Func<Tok, bool> test) => i >= 0 && i < t.Count && test(t[i]);

		/// <summary>Index of the parenthesis closing the one at <paramref name="open"/>.</summary>
		private static int Match(List<Tok> t, int open)
		{
			var depth = 0;
			for (var i = open; i < t.Count; i++)
			{
				if (t[i].IsPunct("(")) depth++;
				else if (t[i].IsPunct(")") && --depth == 0) return i;
			}
			return t.Count - 1;
		}

		private static int MatchBack(List<Tok> t, int close)
		{
			var depth = 0;
			for (var i = close; i >= 0; i--)
			{
				if (t[i].IsPunct(")")) depth++;
				else if (t[i].IsPunct("(") && --depth == 0) return i;
			}
			return 0;
		}

		private static void Blank(List<Tok> t, int from, int to)
		{
			for (var i = from; i <= to; i++)
				t[i] = new Tok(TokKind.Space, i == from ? " " : "");
		}

		#endregion

		#region Batches

		/// <summary>Splits a batch into SQLite statements and IF steps, each translated.</summary>
		internal List<BatchStep> TranslateBatch(string tsql)
		{
			var toks = Tokenize(tsql);
			var pos = 0;
			return ParseBlock(toks, ref pos, false);
		}

		private List<BatchStep> ParseBlock(List<Tok> t, ref int pos, bool untilEnd)
		{
			var steps = new List<BatchStep>();
			var plain = new List<Tok>();
			var depth = 0;
			var cases = 0;
			while (pos < t.Count)
			{
				var tok = t[pos];
				if (tok.IsPunct("(")) depth++;
				else if (tok.IsPunct(")")) depth--;
				else if (tok.Is("CASE")) cases++;
				else if (tok.Is("END") && cases > 0)
				{
					cases--;
					plain.Add(tok);
					pos++;
					continue;
				}
				if (depth == 0 && tok.Is("IF") && !At(t, Prev(t, pos), p => p.Is("TABLE") || p.Is("INDEX") || p.Is("VIEW") || p.Is("TRIGGER")))
				{
					Flush(steps, plain);
					pos++;
					steps.Add(ParseIf(t, ref pos));
					continue;
				}
				if (depth == 0 && untilEnd && tok.Is("END"))
				{
					pos++;
					break;
				}
				if (depth == 0 && (tok.Is("COMMIT") || tok.Is("ROLLBACK") || tok.Is("BEGIN") && At(t, Next(t, pos), n => n.Is("TRAN") || n.Is("TRANSACTION"))))
				{
					// a transaction statement is a step of its own (it changes no rows)
					Flush(steps, plain);
					plain.Add(tok);
					for (pos++; pos < t.Count && !t[pos].IsPunct(";") && !(t[pos].Kind == TokKind.Ident && (StatementStarts.Contains(t[pos].Text) || AlwaysStarts.Contains(t[pos].Text) || t[pos].Is("END") || t[pos].Is("ELSE"))); pos++)
						plain.Add(t[pos]);
					Flush(steps, plain);
					continue;
				}
				if (depth == 0 && tok.Is("BEGIN"))
				{
					Flush(steps, plain);
					pos++;
					steps.AddRange(ParseBlock(t, ref pos, true));
					continue;
				}
				plain.Add(tok);
				pos++;
			}
			Flush(steps, plain);
			return steps;
		}

		private BatchStep ParseIf(List<Tok> t, ref int pos)
		{
			var cond = new List<Tok>();
			var depth = 0;
			while (pos < t.Count)
			{
				var tok = t[pos];
				if (depth == 0 && tok.Kind == TokKind.Ident && StatementStarts.Contains(tok.Text) && !tok.Is("SET") && cond.Any(c => c.Kind != TokKind.Space))
					break;
				if (tok.IsPunct("(")) depth++;
				else if (tok.IsPunct(")")) depth--;
				cond.Add(tok);
				pos++;
			}
			var step = new BatchStep { Condition = Translate(Render(cond)), Then = ParseBranch(t, ref pos) };
			var next = Next(t, pos - 1);
			if (next >= 0 && t[next].Is("ELSE"))
			{
				pos = next + 1;
				step.Else = ParseBranch(t, ref pos);
			}
			return step;
		}

		private List<BatchStep> ParseBranch(List<Tok> t, ref int pos)
		{
			var first = Next(t, pos - 1);
			if (first < 0)
			{
				pos = t.Count;
				return new List<BatchStep>();
			}
			pos = first;
			if (t[first].Is("BEGIN"))
			{
				pos++;
				return ParseBlock(t, ref pos, true);
			}
			if (t[first].Is("IF"))
			{
				pos++;
				return new List<BatchStep> { ParseIf(t, ref pos) };
			}
			var stmt = new List<Tok>();
			var depth = 0;
			var cases = 0;
			while (pos < t.Count)
			{
				var tok = t[pos];
				if (depth == 0 && cases == 0 && (tok.IsPunct(";") || tok.Is("ELSE") || tok.Is("END")))
					break;
				if (tok.IsPunct("(")) depth++;
				else if (tok.IsPunct(")")) depth--;
				else if (tok.Is("CASE")) cases++;
				else if (tok.Is("END")) cases--;
				stmt.Add(tok);
				pos++;
			}
			if (pos < t.Count && t[pos].IsPunct(";"))
				pos++;
			var steps = new List<BatchStep>();
			Flush(steps, stmt);
			return steps;
		}

		private void Flush(List<BatchStep> steps, List<Tok> plain)
		{
			if (plain.Any(p => p.Kind != TokKind.Space && !p.IsPunct(";")))
			{
				var sql = Translate(Render(plain));
				if (sql.Trim().Trim(';').Trim().Length > 0)
					steps.Add(new BatchStep { Sql = sql });
			}
			plain.Clear();
		}

		#endregion

		#region Rules

		/// <summary>Translates one piece of T-SQL (no IF) into SQLite's SQL.</summary>
		internal string Translate(string tsql)
		{
			var t = Tokenize(tsql);
			SeparateStatements(t);
			RewriteTransactionStatements(t);
			DropSchemaPrefix(t);
			DropSettingsAndHints(t);
			RewriteFunctions(t);
			RewriteCaseSensitiveLike(t);
			CollateDates(t);
			RewriteTop(t);
			RewriteUpdateSet(t);
			RewriteInsertColumns(t);
			RewriteConcatenation(t);
			RewriteCreateTable(t);
			return Render(t);
		}

		private static readonly HashSet<string> AlwaysStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "DECLARE", "MERGE", "TRUNCATE", "EXEC", "EXECUTE", "PRINT", "USE",
			"BEGIN", "COMMIT", "ROLLBACK"
		};

		/// <summary>T-SQL's statements need no ';' between them, SQLite's do: one goes before each statement that follows another.</summary>
		private static void SeparateStatements(List<Tok> t)
		{
			var depth = 0;
			string current = null;
			var hasBody = false;
			for (var i = 0; i < t.Count; i++)
			{
				var tok = t[i];
				if (tok.IsPunct("(")) depth++;
				else if (tok.IsPunct(")")) depth--;
				else if (tok.IsPunct(";") && depth == 0) current = null;
				if (depth != 0 || tok.Kind != TokKind.Ident)
					continue;
				var prev = Prev(t, i);
				bool starts;
				if (AlwaysStarts.Contains(tok.Text))
					starts = !At(t, prev, p => p.Is("ON") || p.Is("OF") || p.Is("FOR") || p.Is("AFTER") || p.Is("INSTEAD") || p.IsPunct(",") || p.Is("GRANT"));
				else if (tok.Is("SELECT"))
					starts = !(current == "INSERT" && !hasBody) && current != "CREATE" && current != "ALTER"
						&& !At(t, prev, p => p.Is("UNION") || p.Is("ALL") || p.Is("EXCEPT") || p.Is("INTERSECT") || p.Is("AS") || p.IsPunct("("));
				else if (tok.Is("SET"))
					starts = !(current == "UPDATE" && !hasBody) && !At(t, prev, p => p.Is("DELETE") || p.Is("UPDATE"));
				else
				{
					if (tok.Is("VALUES") && current == "INSERT")
						hasBody = true;
					continue;
				}
				if (!starts)
				{
					if (tok.Is("SELECT") && current == "INSERT" || tok.Is("SET") && current == "UPDATE")
						hasBody = true;
					continue;
				}
				if (current != null)
				{
					t.Insert(i, new Tok(TokKind.Punct, ";"));
					i++;
				}
				current = tok.Text.ToUpperInvariant();
				hasBody = false;
			}
		}

		/// <summary>
		/// <c>BEGIN TRAN[SACTION] [name]</c>, <c>COMMIT [TRAN[SACTION]] [name]</c> -> SQLite's BEGIN/COMMIT; inside the
		/// connection's open transaction they nest as in SQL Server and are dropped. <c>INSERT t</c> -> <c>INSERT INTO t</c>.
		/// </summary>
		private void RewriteTransactionStatements(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				var next = Next(t, i);
				if (t[i].Is("INSERT") && At(t, next, n => !n.Is("INTO")))
				{
					t[i] = new Tok(TokKind.Raw, "INSERT INTO");
					continue;
				}
				var begin = t[i].Is("BEGIN") && At(t, next, n => n.Is("TRAN") || n.Is("TRANSACTION"));
				if (!begin && !t[i].Is("COMMIT"))
					continue;
				var end = At(t, next, n => n.Is("TRAN") || n.Is("TRANSACTION") || n.Is("WORK")) ? next : i;
				var name = Next(t, end);
				if (end != i && At(t, name, n => (n.Kind == TokKind.Ident || n.Kind == TokKind.Param) && !StatementStarts.Contains(n.Text) && !AlwaysStarts.Contains(n.Text)))
					end = name;
				Blank(t, i, end);
				// Outside a connection transaction, BEGIN TRAN becomes BEGIN IMMEDIATE, which
				// takes SQLite's write lock on the whole file at once, so other connections'
				// writes wait from this point. SQL Server's BEGIN TRAN takes no lock until rows
				// are touched. Any transaction name is blanked and has no further use.
				if (!_inTransaction)
					t[i] = new Tok(TokKind.Raw, begin ? "BEGIN IMMEDIATE TRANSACTION" : "COMMIT");
			}
		}

		/// <summary><c>dbo.T</c>, <c>[dbo].[T]</c> -> <c>T</c>; <c>INFORMATION_SCHEMA.TABLES</c> -> the same from SQLite's catalogue.</summary>
		private static void DropSchemaPrefix(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				var dot = Next(t, i);
				if (!At(t, dot, d => d.IsPunct(".")))
					continue;
				if (t[i].IsName("dbo"))
					Blank(t, i, dot);
				else if (t[i].IsName("INFORMATION_SCHEMA"))
				{
					var view = Next(t, dot);
					if (At(t, view, v => v.IsName("TABLES")))
					{
						Blank(t, i, view);
						// SQL Server's INFORMATION_SCHEMA.TABLES also has a TABLE_CATALOG column
						// and lists views with TABLE_TYPE 'VIEW'. This replacement has neither,
						// and it gives 'dbo' as the schema of every table.
						t[i] = new Tok(TokKind.Raw, "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'dbo' AS TABLE_SCHEMA, 'BASE TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table')");
					}
				}
			}
		}

		/// <summary>
		/// Drops what SQLite has no use for: <c>SET NOCOUNT ON</c> and the other session options, <c>USE db</c>,
		/// <c>PRINT</c>, table hints <c>WITH (NOLOCK)</c> / <c>(NOLOCK)</c>, index and storage options
		/// (<c>WITH (PAD_INDEX = OFF ...)</c>, <c>CLUSTERED</c>, <c>ON [PRIMARY]</c>, <c>TEXTIMAGE_ON</c>, <c>INCLUDE (...)</c>);
		/// a collation becomes NOCASE, or BINARY where it is case sensitive (<c>_CS</c>) or binary.
		/// </summary>
		private static void DropSettingsAndHints(List<Tok> t)
		{
			// Table hints and PRINT are blanked, so they have no effect. NOLOCK or READUNCOMMITTED
			// here never reads another connection's uncommitted rows, UPDLOCK and HOLDLOCK hold no
			// locks, and PRINT sends no message, unlike SQL Server.
			for (var i = 0; i < t.Count; i++)
			{
				var tok = t[i];
				if (tok.Kind == TokKind.Space)
					continue;
				var next = Next(t, i);
				// Blanking these options makes them do nothing. SET ROWCOUNT n no longer caps the
				// rows a statement touches. SET TRANSACTION ISOLATION LEVEL, LOCK_TIMEOUT and
				// XACT_ABORT change nothing. Inserting an explicit identity value does not fail
				// when IDENTITY_INSERT is off, as it does in SQL Server.
				if (tok.Is("SET") && At(t, next, n => n.Kind == TokKind.Ident && SetOptions.Contains(n.Text)))
				{
					var end = next;
					if (t[next].Is("TRANSACTION"))
					{
						// SET TRANSACTION ISOLATION LEVEL READ COMMITTED / SNAPSHOT / ...
						end = Next(t, Next(t, next));
						var level = Next(t, end);
						end = At(t, level, l => l.Is("READ") || l.Is("REPEATABLE")) ? Next(t, level) : level;
					}
					else if (t[next].Is("IDENTITY_INSERT"))
					{
						end = Next(t, next);
						while (At(t, Next(t, end), n => n.IsPunct("."))) end = Next(t, Next(t, end));
						end = Next(t, end);
					}
					else
						end = Next(t, next);
					Blank(t, i, end < 0 ? t.Count - 1 : end);
				}
				else if (tok.Is("USE") && (i == 0 || Prev(t, i) < 0 || t[Prev(t, i)].IsPunct(";")))
					Blank(t, i, next < 0 ? i : next);
				else if (tok.Is("PRINT"))
					Blank(t, i, next < 0 ? i : next);
				else if (tok.Is("WITH") && At(t, next, n => n.IsPunct("(")))
					Blank(t, i, Match(t, next));
				else if (tok.Is("INCLUDE") && At(t, next, n => n.IsPunct("(")))
					Blank(t, i, Match(t, next));
				else if (tok.IsPunct("(") && At(t, next, n => n.Kind == TokKind.Ident && TableHints.Contains(n.Text))
					&& At(t, Prev(t, i), p => p.Kind == TokKind.Ident || p.Kind == TokKind.Quoted) && !At(t, Prev(t, i), p => p.Is("INDEX") || p.Is("ON") || p.Is("TABLE"))
					&& !At(t, Prev(t, Prev(t, i)), p => p.Is("INTO") || p.Is("INSERT") || p.Is("TABLE") || p.Is("VIEW") || p.Is("INDEX") || p.Is("ON")))
					Blank(t, i, Match(t, i));
				else if (tok.Is("CLUSTERED") || tok.Is("NONCLUSTERED") || tok.Is("ROWGUIDCOL") || tok.Is("SPARSE"))
					Blank(t, i, i);
				else if (tok.Is("ON") && At(t, next, n => n.IsName("PRIMARY")) && !At(t, Next(t, next), n => n.Is("KEY")))
					Blank(t, i, next);
				else if (tok.Is("TEXTIMAGE_ON") || tok.Is("FILESTREAM_ON"))
					Blank(t, i, next < 0 ? i : next);
				else if (tok.Is("COLLATE") && At(t, next, n => n.Kind == TokKind.Ident || n.Kind == TokKind.Quoted))
					t[next] = new Tok(TokKind.Ident, t[next].Text.IndexOf("_CS", StringComparison.OrdinalIgnoreCase) >= 0 || t[next].Text.IndexOf("BIN", StringComparison.OrdinalIgnoreCase) >= 0 ? "BINARY" : "NOCASE");
				else if (tok.Is("GO") && Next(t, i) < 0 && Prev(t, i) < 0)
					Blank(t, i, i);
			}
		}

		/// <summary>
		/// T-SQL's functions: ISNULL -> IFNULL, LEFT/RIGHT -> TSQL_LEFT/TSQL_RIGHT, CONVERT(type, x[, style]) and
		/// CAST(x AS type) -> TSQL_CONVERT('type', x[, style]), the date part of DATEADD/DATEDIFF/DATEPART as text,
		/// SCOPE_IDENTITY()/@@IDENTITY -> last_insert_rowid(), @@ROWCOUNT -> changes(), CURRENT_TIMESTAMP -> GETDATE().
		/// NEWID, GETDATE, GETUTCDATE, LEN, CHARINDEX ... are functions of the connection (<see cref="TSqlFunctions"/>).
		/// </summary>
		private static void RewriteFunctions(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				var tok = t[i];
				if (tok.Kind == TokKind.Param)
				{
					// changes() counts only rows changed by the last INSERT, UPDATE or DELETE, so
					// after a SELECT it does not give the rows read, as SQL Server's @@ROWCOUNT
					// does. last_insert_rowid() gives 0, not NULL, when the connection has
					// inserted nothing, and it also counts inserts into tables without an IDENTITY
					// column. It also leaves out identities made by triggers, which SQL Server's
					// @@IDENTITY includes.
					if (tok.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase))
						t[i] = new Tok(TokKind.Raw, "last_insert_rowid()");
					else if (tok.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase))
						t[i] = new Tok(TokKind.Raw, "changes()");
					continue;
				}
				if (tok.Kind != TokKind.Ident)
					continue;
				if (tok.Is("CURRENT_TIMESTAMP"))
				{
					t[i] = new Tok(TokKind.Raw, "GETDATE()");
					continue;
				}
				var open = Next(t, i);
				if (!At(t, open, o => o.IsPunct("(")))
					continue;
				if (At(t, Prev(t, i), p => p.IsPunct(".")))
					continue;
				var name = tok.Text.ToUpperInvariant();
				switch (name)
				{
					// SQL Server's ISNULL gives its result the type and length of the first
					// argument. For example, ISNULL on a varchar(2) column with 'abcdef' gives
					// 'ab' there. IFNULL gives 'abcdef' here.
					case "ISNULL":
						t[i] = new Tok(TokKind.Ident, "IFNULL");
						break;
					case "LEFT":
					case "RIGHT":
						t[i] = new Tok(TokKind.Ident, "TSQL_" + name);
						break;
					case "SCOPE_IDENTITY":
						t[i] = new Tok(TokKind.Raw, "last_insert_rowid()");
						Blank(t, open, Match(t, open));
						break;
					case "DATEADD":
					case "DATEDIFF":
					case "DATEPART":
					case "DATENAME":
						var part = Next(t, open);
						if (At(t, part, p => p.Kind == TokKind.Ident))
							t[part] = new Tok(TokKind.String, "'" + t[part].Text + "'");
						break;
					case "CONVERT":
					{
						// CONVERT(NVARCHAR(50), x, 102): the type up to the first comma becomes a text argument
						var close = Match(t, open);
						var comma = open + 1;
						var depth = 0;
						for (; comma < close; comma++)
						{
							if (t[comma].IsPunct("(")) depth++;
							else if (t[comma].IsPunct(")")) depth--;
							else if (depth == 0 && t[comma].IsPunct(",")) break;
						}
						var type = Render(t.GetRange(open + 1, comma - open - 1)).Trim();
						Blank(t, open + 1, comma - 1);
						t[open + 1] = new Tok(TokKind.String, "'" + type.Replace("'", "''") + "'");
						t[i] = new Tok(TokKind.Ident, "TSQL_CONVERT");
						break;
					}
					case "CAST":
					{
						// CAST(x AS type) -> TSQL_CONVERT('type', x)
						var close = Match(t, open);
						var asAt = -1;
						var depth = 0;
						for (var k = open + 1; k < close; k++)
						{
							if (t[k].IsPunct("(")) depth++;
							else if (t[k].IsPunct(")")) depth--;
							else if (depth == 0 && t[k].Is("AS")) asAt = k;
						}
						if (asAt < 0)
							break;
						var type = Render(t.GetRange(asAt + 1, close - asAt - 1)).Trim();
						Blank(t, asAt, close - 1);
						t.InsertRange(open + 1, new[] { new Tok(TokKind.String, "'" + type.Replace("'", "''") + "'"), new Tok(TokKind.Punct, ","), new Tok(TokKind.Space, " ") });
						t[i] = new Tok(TokKind.Ident, "TSQL_CONVERT");
						break;
					}
				}
			}
		}

		/// <summary>
		/// A date that GETDATE, GETUTCDATE, DATEADD or a CONVERT to a date type gives compares as a date with text in any
		/// date form (<c>(... COLLATE TSQL_DATETIME)</c>), as SQL Server converts the text to the date's type.
		/// </summary>
		private static void CollateDates(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				var open = Next(t, i);
				if (t[i].Kind != TokKind.Ident || !At(t, open, o => o.IsPunct("(")))
					continue;
				var isDate = t[i].Is("GETDATE") || t[i].Is("GETUTCDATE") || t[i].Is("DATEADD")
					|| t[i].Is("TSQL_CONVERT") && At(t, Next(t, open), a => a.Kind == TokKind.String && SqlValues.TypeOfDeclared(a.Text.Trim('\'')) == typeof(DateTime));
				if (!isDate)
					continue;
				var close = Match(t, open);
				t.Insert(close + 1, new Tok(TokKind.Raw, " COLLATE TSQL_DATETIME)"));
				t.Insert(i, new Tok(TokKind.Raw, "("));
				i++;
			}
		}

		/// <summary>
		/// <c>x LIKE p COLLATE &lt;case sensitive&gt;</c> -> <c>x GLOB TSQL_GLOB_PATTERN(p)</c>: SQLite's LIKE ignores case
		/// whatever the collation, its GLOB doesn't.
		/// </summary>
		private static void RewriteCaseSensitiveLike(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("LIKE"))
					continue;
				var first = Next(t, i);
				if (first < 0)
					return;
				var last = first;
				if (t[first].IsPunct("("))
					last = Match(t, first);
				else if (t[first].Kind == TokKind.Ident && At(t, Next(t, first), n => n.IsPunct("(")))
					last = Match(t, Next(t, first));
				var collate = Next(t, last);
				if (!At(t, collate, c => c.Is("COLLATE")) || !At(t, Next(t, collate), c => c.Is("BINARY")))
					continue;
				Blank(t, collate, Next(t, collate));
				t.Insert(last + 1, new Tok(TokKind.Punct, ")"));
				t.Insert(first, new Tok(TokKind.Raw, "TSQL_GLOB_PATTERN("));
				t[i] = new Tok(TokKind.Ident, "GLOB");
			}
		}

		/// <summary><c>SELECT [DISTINCT] TOP n / TOP (n) [PERCENT] [WITH TIES]</c> -> <c>LIMIT n</c> at the end of that SELECT.</summary>
		private static void RewriteTop(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("SELECT"))
					continue;
				var j = Next(t, i);
				if (At(t, j, x => x.Is("DISTINCT") || x.Is("ALL")))
					j = Next(t, j);
				if (!At(t, j, x => x.Is("TOP")))
					continue;
				var k = Next(t, j);
				string limit;
				int last;
				if (At(t, k, x => x.IsPunct("(")))
				{
					last = Match(t, k);
					limit = Render(t.GetRange(k + 1, last - k - 1)).Trim();
				}
				else
				{
					last = k;
					limit = t[k].Render();
				}
				// TOP n PERCENT is blanked with no LIMIT, so every row comes back, while SQL
				// Server returns that share of the rows. WITH TIES is dropped, so LIMIT n cuts at
				// exactly n rows, while SQL Server also returns rows that tie with the last one on
				// the ORDER BY.
				var percent = At(t, Next(t, last), x => x.Is("PERCENT"));
				if (percent)
					last = Next(t, last);
				if (At(t, Next(t, last), x => x.Is("WITH")) && At(t, Next(t, Next(t, last)), x => x.Is("TIES")))
					last = Next(t, Next(t, last));
				Blank(t, j, last);
				if (percent)
					continue;
				// the end of this SELECT: the parenthesis that closes its level, a ';' or the end
				var depth = 0;
				var end = j;
				for (; end < t.Count; end++)
				{
					if (t[end].IsPunct("(")) depth++;
					else if (t[end].IsPunct(")") && --depth < 0) break;
					else if (depth == 0 && (t[end].IsPunct(";") || t[end].Is("UNION") || t[end].Is("EXCEPT") || t[end].Is("INTERSECT")))
						break;
				}
				t.Insert(end, new Tok(TokKind.Raw, " LIMIT " + limit + " "));
			}
		}

		/// <summary><c>UPDATE T SET T.A = ...</c> -> <c>SET A = ...</c>: SQLite takes no table before a column that is set.</summary>
		private static void RewriteUpdateSet(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("UPDATE"))
					continue;
				var depth = 0;
				var inSet = false;
				var itemStart = true;
				for (var k = i + 1; k < t.Count; k++)
				{
					var tok = t[k];
					if (tok.IsPunct("(")) depth++;
					else if (tok.IsPunct(")")) depth--;
					if (depth > 0 || tok.Kind == TokKind.Space)
						continue;
					if (depth < 0 || tok.IsPunct(";") || tok.Is("WHERE") || tok.Is("FROM") || tok.Is("OUTPUT"))
						break;
					if (tok.Is("SET"))
					{
						inSet = true;
						itemStart = true;
						continue;
					}
					if (!inSet)
						continue;
					if (itemStart && (tok.Kind == TokKind.Ident || tok.Kind == TokKind.Quoted))
					{
						// T.A = / dbo.T.A = : keep the column only
						var last = k;
						while (At(t, Next(t, last), n => n.IsPunct(".")) && At(t, Next(t, Next(t, last)), n => n.Kind == TokKind.Ident || n.Kind == TokKind.Quoted))
							last = Next(t, Next(t, last));
						if (last != k)
						{
							Blank(t, k, last - 1);
							k = last;
						}
					}
					itemStart = tok.IsPunct(",");
				}
			}
		}

		/// <summary><c>INSERT INTO T (T.A, T.B)</c> -> <c>INSERT INTO T (A, B)</c>: SQLite takes the column list's columns unqualified.</summary>
		private static void RewriteInsertColumns(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("INTO") || !At(t, Prev(t, i), p => p.Is("INSERT")))
					continue;
				var open = Next(t, i);
				while (At(t, open, n => n.Kind == TokKind.Ident || n.Kind == TokKind.Quoted || n.IsPunct(".")) && !t[open].Is("VALUES") && !t[open].Is("SELECT"))
					open = Next(t, open);
				if (!At(t, open, n => n.IsPunct("(")))
					continue;
				var close = Match(t, open);
				for (var k = open + 1; k < close; k++)
					if ((t[k].Kind == TokKind.Ident || t[k].Kind == TokKind.Quoted) && At(t, Next(t, k), n => n.IsPunct(".")))
						Blank(t, k, Next(t, k));
			}
		}

		/// <summary><c>+</c> between strings -> <c>||</c>: where an operand is a string literal, a string parameter, a column of a character type or a string function's result.</summary>
		private void RewriteConcatenation(List<Tok> t)
		{
			var lastPlusConcat = new Dictionary<int, bool>();
			var depth = 0;
			for (var i = 0; i < t.Count; i++)
			{
				var tok = t[i];
				if (tok.IsPunct("(")) { depth++; continue; }
				if (tok.IsPunct(")")) { lastPlusConcat.Remove(depth); depth--; continue; }
				if (tok.Kind == TokKind.Space)
					continue;
				if (!tok.IsPunct("+"))
				{
					if (tok.Kind == TokKind.Punct && !tok.IsPunct(".") && !tok.IsPunct("||") || tok.Kind == TokKind.Ident && ChainBreakers.Contains(tok.Text))
						lastPlusConcat.Remove(depth);
					continue;
				}
				var concat = lastPlusConcat.TryGetValue(depth, out var before) && before
					|| IsTextBefore(t, Prev(t, i)) || IsTextAfter(t, Next(t, i));
				if (concat)
					t[i] = new Tok(TokKind.Punct, "||");
				lastPlusConcat[depth] = concat;
			}
		}

		/// <summary>
		/// A string literal, a string parameter, or a column of a character type: of the named table where the column is
		/// qualified by one, else a name that is a character column in every table that has it.
		/// </summary>
		private bool IsTextToken(List<Tok> t, int i)
		{
			var tok = t[i];
			switch (tok.Kind)
			{
				case TokKind.String: return true;
				case TokKind.Param: return _parameters.TryGetValue(tok.Text.TrimStart('@'), out var v) && (v is string || v is char);
				case TokKind.Ident:
				case TokKind.Quoted:
					var dot = Prev(t, i);
					var table = At(t, dot, d => d.IsPunct(".")) ? Prev(t, dot) : -1;
					if (At(t, table, q => (q.Kind == TokKind.Ident || q.Kind == TokKind.Quoted) && _textColumns.Contains(q.Text + ".*")))
						return _textColumns.Contains(t[table].Text + "." + tok.Text);
					return _textColumns.Contains(tok.Text);
				default: return false;
			}
		}

		private bool IsTextBefore(List<Tok> t, int i)
		{
			if (i < 0)
				return false;
			if (t[i].IsPunct(")"))
				return IsTextCall(t, MatchBack(t, i), i);
			if (t[i].Is("END"))
			{
				for (var k = i; k >= 0; k--)
				{
					if (t[k].Is("CASE"))
						return IsTextRange(t, k, i);
				}
				return false;
			}
			return IsTextToken(t, i);
		}

		private bool IsTextAfter(List<Tok> t, int i)
		{
			if (i < 0)
				return false;
			if (t[i].IsPunct("("))
				return IsTextCall(t, i, Match(t, i));
			var next = Next(t, i);
			if (t[i].Kind == TokKind.Ident && At(t, next, n => n.IsPunct("(")))
				return IsTextCall(t, next, Match(t, next));
			if ((t[i].Kind == TokKind.Ident || t[i].Kind == TokKind.Quoted) && At(t, next, n => n.IsPunct(".")))
				return IsTextAfter(t, Next(t, next));
			if (t[i].Is("CASE"))
				return IsTextRange(t, i, t.Count - 1);
			return IsTextToken(t, i);
		}

		/// <summary>Whether the call (or parenthesised expression) from <paramref name="open"/> to <paramref name="close"/> gives text.</summary>
		private bool IsTextCall(List<Tok> t, int open, int close)
		{
			var fn = Prev(t, open);
			if (At(t, fn, f => f.Kind == TokKind.Ident))
			{
				if (t[fn].Is("TSQL_CONVERT"))
				{
					var type = Next(t, open);
					return At(t, type, x => x.Kind == TokKind.String && SqlValues.TypeOfDeclared(x.Text.Trim('\'')) == typeof(string));
				}
				if (TextFunctions.Contains(t[fn].Text))
					return true;
				if (!PassThroughFunctions.Contains(t[fn].Text))
					return false;
			}
			return IsTextRange(t, open, close);
		}

		private bool IsTextRange(List<Tok> t, int from, int to)
		{
			for (var k = from + 1; k < to && k < t.Count; k++)
			{
				if (t[k].IsPunct("||"))
					return true;
				if (t[k].Kind == TokKind.Ident && At(t, Next(t, k), n => n.IsPunct("(")) || At(t, Next(t, k), n => n.IsPunct(".")))
					continue;
				if (t[k].Kind == TokKind.String && At(t, Prev(t, k), p => p.Is("THEN") || p.Is("ELSE") || p.IsPunct("(") || p.IsPunct(",")))
					return true;
				if ((t[k].Kind == TokKind.Ident || t[k].Kind == TokKind.Quoted || t[k].Kind == TokKind.Param) && IsTextToken(t, k))
					return true;
			}
			return false;
		}

		/// <summary>
		/// CREATE TABLE: SQL Server's column types are kept as declared (the reader gives values by them); character
		/// columns compare ignoring case (COLLATE NOCASE, as SQL Server's default collation), date columns as dates
		/// (COLLATE TSQL_DATETIME); <c>(max)</c> is dropped;
		/// a DEFAULT expression is put in parentheses; an IDENTITY column becomes SQLite's INTEGER PRIMARY KEY
		/// AUTOINCREMENT, and the table's declared primary key then a UNIQUE constraint.
		/// </summary>
		private void RewriteCreateTable(List<Tok> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				if (!t[i].Is("CREATE") || !At(t, Next(t, i), n => n.Is("TABLE")))
					continue;
				var open = Next(t, Next(t, Next(t, i)));
				while (open >= 0 && !t[open].IsPunct("("))
					open = Next(t, open);
				if (open < 0)
					return;
				var close = Match(t, open);
				var items = new List<List<Tok>>();
				var current = new List<Tok>();
				var depth = 0;
				for (var k = open + 1; k < close; k++)
				{
					if (t[k].IsPunct("(")) depth++;
					else if (t[k].IsPunct(")")) depth--;
					if (depth == 0 && t[k].IsPunct(","))
					{
						items.Add(current);
						current = new List<Tok>();
						continue;
					}
					current.Add(t[k]);
				}
				items.Add(current);
				var identity = items.Any(it => it.Any(x => x.Is("IDENTITY")));
				var defs = items.Select(it => RewriteTableItem(it.Where(x => x.Kind != TokKind.Space).ToList(), identity)).ToList();
				var table = Render(t.GetRange(Next(t, i) + 1, open - Next(t, i) - 1).Where(x => x.Kind != TokKind.Space)).Trim();
				Blank(t, open + 1, close - 1);
				t[open + 1] = new Tok(TokKind.Raw, "\n  " + string.Join(",\n  ", defs) + "\n");
				t.Insert(close + 1, new Tok(TokKind.Raw, NormalizingTriggers(table, items)));
				i = close + 1;
			}
		}

		/// <summary>
		/// Triggers that keep uniqueidentifier and date values in their stored form (<see cref="SqlValues"/>) whatever
		/// writes them, literals included, as SQL Server converts a literal to the column's type.
		/// </summary>
		private static string NormalizingTriggers(string table, List<List<Tok>> items)
		{
			var typed = items.Select(it => it.Where(x => x.Kind != TokKind.Space).ToList())
				.Where(it => it.Count > 1 && !(it[0].Kind == TokKind.Ident && ConstraintStarts.Contains(it[0].Text)))
				.Where(it => SqlValues.TypeOfDeclared(it[1].Text) == typeof(Guid) || SqlValues.TypeOfDeclared(it[1].Text) == typeof(DateTime))
				.Select(it => new { Column = it[0].Render(), Type = it[1].Text })
				.ToList();
			if (typed.Count == 0)
				return "";
			var name = table.Trim('"');
			var set = string.Join(", ", typed.Select(c => $"{c.Column} = TSQL_CONVERT('{c.Type}', {c.Column})"));
			var differs = string.Join(" OR ", typed.Select(c => $"{c.Column} IS NOT TSQL_CONVERT('{c.Type}', {c.Column}) COLLATE BINARY"));
			var body = $"BEGIN UPDATE {table} SET {set} WHERE rowid = NEW.rowid AND ({differs}); END";
			return $";\nCREATE TRIGGER \"{name}__standin_ins\" AFTER INSERT ON {table} {body};\n"
				+ $"CREATE TRIGGER \"{name}__standin_upd\" AFTER UPDATE OF {string.Join(", ", typed.Select(c => c.Column))} ON {table} {body}";
		}

		private static readonly HashSet<string> ConstraintStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX"
		};

		private string RewriteTableItem(List<Tok> it, bool tableHasIdentity)
		{
			if (it.Count == 0)
				return "";
			var sb = new StringBuilder();
			if (it[0].Kind == TokKind.Ident && ConstraintStarts.Contains(it[0].Text))
			{
				// a table constraint
				for (var k = 0; k < it.Count; k++)
				{
					if (tableHasIdentity && it[k].Is("PRIMARY") && k + 1 < it.Count && it[k + 1].Is("KEY"))
					{
						sb.Append("UNIQUE ");
						k++;
						continue;
					}
					sb.Append(it[k].Render()).Append(' ');
				}
				return sb.ToString().Trim();
			}
			var name = it[0].Render();
			var pos = 1;
			var type = pos < it.Count ? it[pos++].Text : "";
			var typeArgs = "";
			if (pos < it.Count && it[pos].IsPunct("("))
			{
				var close = pos;
				while (close < it.Count && !it[close].IsPunct(")")) close++;
				var args = string.Concat(it.Skip(pos + 1).Take(close - pos - 1).Select(x => x.Render()));
				if (!args.Trim().Equals("max", StringComparison.OrdinalIgnoreCase))
					typeArgs = "(" + args + ")";
				pos = close + 1;
			}
			var isIdentity = it.Any(x => x.Is("IDENTITY"));
			sb.Append(name).Append(' ');
			if (isIdentity)
				sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
			else
				// INTEGER, TEXT and REAL are also the names SQLite gives the storage of an expression: declared as INT, VARCHAR, FLOAT4
				sb.Append(type.Equals("INTEGER", StringComparison.OrdinalIgnoreCase) ? "INT" : type.Equals("TEXT", StringComparison.OrdinalIgnoreCase) ? "VARCHAR"
					: type.Equals("REAL", StringComparison.OrdinalIgnoreCase) ? "FLOAT4" : type.ToUpperInvariant()).Append(typeArgs);
			var isText = SqlValues.TypeOfDeclared(type) == typeof(string) || SqlValues.TypeOfDeclared(type) == typeof(Guid);
			var collated = false;
			for (var k = pos; k < it.Count; k++)
			{
				var x = it[k];
				// The IDENTITY(seed, increment) arguments are skipped, so IDENTITY(100, 5) numbers
				// rows 1, 2, 3 here, as INTEGER PRIMARY KEY AUTOINCREMENT does. SQL Server gives
				// 100, 105, 110.
				if (x.Is("IDENTITY"))
				{
					if (k + 1 < it.Count && it[k + 1].IsPunct("("))
						while (k < it.Count && !it[k].IsPunct(")")) k++;
					continue;
				}
				if (x.Is("COLLATE") && k + 1 < it.Count)
				{
					// already NOCASE or BINARY (DropSettingsAndHints)
					sb.Append(" COLLATE ").Append(it[++k].Text);
					collated = true;
					continue;
				}
				if (x.Is("PRIMARY") && k + 1 < it.Count && it[k + 1].Is("KEY"))
				{
					k++;
					if (!isIdentity)
						sb.Append(tableHasIdentity ? " UNIQUE" : " PRIMARY KEY");
					continue;
				}
				if (x.Is("DEFAULT") && k + 1 < it.Count)
				{
					var start = ++k;
					if (it[k].IsPunct("(") || (it[k].Kind == TokKind.Ident && k + 1 < it.Count && it[k + 1].IsPunct("(")))
						k = Match(it, it[k].IsPunct("(") ? k : k + 1);
					else if ((it[k].IsPunct("-") || it[k].IsPunct("+")) && k + 1 < it.Count)
						k++;
					var expr = string.Join(" ", it.Skip(start).Take(k - start + 1).Select(y => y.Render()));
					sb.Append(" DEFAULT (").Append(Translate(expr)).Append(')');
					continue;
				}
				sb.Append(' ').Append(x.Render());
			}
			// SQLite's NOCASE folds only ASCII letters, so 'É' and 'é' compare as different here,
			// while SQL Server's case-insensitive collations treat them as equal. An
			// accent-insensitive collation (_AI) is also mapped to NOCASE, which keeps accents
			// distinct.
			if (isText && !collated && !isIdentity)
				sb.Append(" COLLATE NOCASE");
			else if (SqlValues.TypeOfDeclared(type) == typeof(DateTime))
				sb.Append(" COLLATE TSQL_DATETIME");
			return sb.ToString();
		}

		#endregion
	}
}
