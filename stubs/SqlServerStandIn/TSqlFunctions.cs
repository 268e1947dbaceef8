// Stand-in for SQL Server (which can't be had on this machine): T-SQL's built-in functions that SQLite lacks,
// registered on every connection of the stand-in.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace CyroTix.Stubs.SqlServerStandIn
{
	internal static class TSqlFunctions
	{
		private static readonly ConcurrentDictionary<string, Regex> LikePatterns = new ConcurrentDictionary<string, Regex>();

		internal static void Register(SqliteConnection con)
		{
			// SQL Server's default collation: case ignored (beyond ASCII too), trailing spaces ignored
			con.CreateCollation("NOCASE", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase));
			// datetime columns compare as dates whatever the form of the text compared with them ('2020-01-01', '2020.01.01' ...)
			con.CreateCollation("TSQL_DATETIME", CompareDates);
			// T-SQL's LIKE: %, _, [set], [^set], ESCAPE; ignoring case as the default collation does
			con.CreateFunction("like", (object[] a) => IsNull(a[0]) || IsNull(a[1]) ? DBNull.Value : (object)(Like(Str(a[0]), a.Length > 2 && !IsNull(a[2]) ? Str(a[2]) : null).IsMatch(Str(a[1])) ? 1L : 0L), true);
			con.CreateFunction("NEWID", (object[] a) => (object)SqlValues.ToStorage(Guid.NewGuid()), false);
			con.CreateFunction("GETDATE", (object[] a) => SqlValues.ToStorage(DateTime.Now), false);
			con.CreateFunction("GETUTCDATE", (object[] a) => SqlValues.ToStorage(DateTime.UtcNow), false);
			// SQLite's upper and lower change ASCII letters only
			con.CreateFunction("UPPER", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)Str(a[0]).ToUpperInvariant(), true);
			con.CreateFunction("LOWER", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)Str(a[0]).ToLowerInvariant(), true);
			con.CreateFunction("LEN", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)(long)Str(a[0]).TrimEnd(' ').Length, true);
			con.CreateFunction("DATALENGTH", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)(long)(a[0] is byte[] b ? b.Length : Str(a[0]).Length * 2), true);
			con.CreateFunction("CHARINDEX", (object[] a) => CharIndex(a), true);
			con.CreateFunction("TSQL_LEFT", (object[] a) => IsNull(a[0]) || IsNull(a[1]) ? DBNull.Value : (object)Left(Str(a[0]), Int(a[1])), true);
			con.CreateFunction("TSQL_RIGHT", (object[] a) => IsNull(a[0]) || IsNull(a[1]) ? DBNull.Value : (object)Right(Str(a[0]), Int(a[1])), true);
			// A negative count gives an empty string in this stub, unlike SQL Server, where SPACE
			// and REPLICATE give NULL.
			con.CreateFunction("SPACE", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)new string(' ', Math.Max(0, Int(a[0]))), true);
			con.CreateFunction("REPLICATE", (object[] a) => IsNull(a[0]) || IsNull(a[1]) ? DBNull.Value : (object)Replicate(Str(a[0]), Int(a[1])), true);
			// This stub always returns a double, unlike SQL Server, where CEILING and FLOOR of an
			// integer stay integer.
			con.CreateFunction("CEILING", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)Math.Ceiling(Dbl(a[0])), true);
			con.CreateFunction("FLOOR", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)Math.Floor(Dbl(a[0])), true);
			con.CreateFunction("DATEADD", (object[] a) => DateAdd(a), true);
			con.CreateFunction("DATEDIFF", (object[] a) => DateDiff(a), true);
			con.CreateFunction("DATEPART", (object[] a) => IsNull(a[1]) ? DBNull.Value : (object)(long)DatePart(Str(a[0]), SqlValues.ToDateTime(a[1])), true);
			con.CreateFunction("YEAR", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)(long)SqlValues.ToDateTime(a[0]).Year, true);
			con.CreateFunction("MONTH", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)(long)SqlValues.ToDateTime(a[0]).Month, true);
			con.CreateFunction("DAY", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)(long)SqlValues.ToDateTime(a[0]).Day, true);
			con.CreateFunction("ISNUMERIC", (object[] a) => (object)(IsNumeric(a[0]) ? 1L : 0L), true);
			con.CreateFunction("TSQL_GLOB_PATTERN", (object[] a) => IsNull(a[0]) ? DBNull.Value : (object)GlobPattern(Str(a[0])), true);
			con.CreateFunction("TSQL_CONVERT", (object[] a) => Convert(Str(a[0]), a[1], a.Length > 2 && !IsNull(a[2]) ? Int(a[2]) : 0), true);
		}

		private static bool IsNull(object o) => o == null || o is DBNull;

		private static string Str(object o) => o is double d ? d.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(o, CultureInfo.InvariantCulture);

		private static int Int(object o) => o is string s ? int.Parse(s.Trim(), CultureInfo.InvariantCulture) : System.Convert.ToInt32(o, CultureInfo.InvariantCulture);

		private static double Dbl(object o) => System.Convert.ToDouble(o, CultureInfo.InvariantCulture);

		private static bool IsNumeric(object o)
		{
			if (o is long || o is double)
				return true;
			if (!(o is string s) || s.Trim().Length == 0)
				return false;
			return decimal.TryParse(s.Trim(), NumberStyles.Number | NumberStyles.AllowCurrencySymbol | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _)
				|| s.Trim() == "." || s.Trim() == "-" || s.Trim() == "+" || s.Trim() == "$";
		}

		private static int CompareDates(string a, string b)
		{
			if (a.Length == b.Length && a.Length == SqlValues.DateTimeFormat.Length && a[10] == ' ' && b[10] == ' ')
				return string.CompareOrdinal(a, b);
			if (SqlValues.TryParseDate(a, out var x) && SqlValues.TryParseDate(b, out var y))
				return x.CompareTo(y);
			return string.CompareOrdinal(a, b);
		}

		private static Regex Like(string pattern, string escape)
		{
			return LikePatterns.GetOrAdd((escape ?? "") + "\u0001" + pattern, key =>
			{
				var sb = new StringBuilder("^");
				for (var i = 0; i < pattern.Length; i++)
				{
					var c = pattern[i];
					if (escape != null && escape.Length > 0 && c == escape[0] && i + 1 < pattern.Length)
						sb.Append(Regex.Escape(pattern[++i].ToString()));
					else if (c == '%')
						sb.Append(".*");
					else if (c == '_')
						sb.Append('.');
					else if (c == '[' && pattern.IndexOf(']', i + 1) > i + 1)
					{
						var end = pattern.IndexOf(']', i + 1);
						var set = pattern.Substring(i + 1, end - i - 1);
						sb.Append('[').Append(set.StartsWith("^") ? "^" + set.Substring(1).Replace("\\", "\\\\") : set.Replace("\\", "\\\\")).Append(']');
						i = end;
					}
					else
						sb.Append(Regex.Escape(c.ToString()));
				}
				return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
			});
		}

		/// <summary>A LIKE pattern as a GLOB pattern: % -> *, _ -> ?, a literal * or ? in brackets; [...] stays.</summary>
		private static string GlobPattern(string like)
		{
			var sb = new System.Text.StringBuilder();
			var inClass = false;
			foreach (var c in like)
			{
				if (inClass)
				{
					sb.Append(c);
					inClass = c != ']';
					continue;
				}
				switch (c)
				{
					case '%': sb.Append('*'); break;
					case '_': sb.Append('?'); break;
					case '*': sb.Append("[*]"); break;
					case '?': sb.Append("[?]"); break;
					case '[': sb.Append(c); inClass = true; break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// A negative length gives an empty string in this stub, unlike SQL Server's LEFT and
		/// RIGHT, which raise an invalid length error.
		/// </summary>
		private static string Left(string s, int n) => n >= s.Length ? s : s.Substring(0, Math.Max(0, n));

		private static string Right(string s, int n) => n >= s.Length ? s : s.Substring(s.Length - Math.Max(0, n));

		private static string Replicate(string s, int n)
		{
			var sb = new System.Text.StringBuilder();
			for (var i = 0; i < n; i++)
				sb.Append(s);
			return sb.ToString();
		}

		/// <summary>CHARINDEX(find, in [, start]): 1-based, 0 when not found, ignoring case as the default collation does.</summary>
		private static object CharIndex(object[] a)
		{
			if (IsNull(a[0]) || IsNull(a[1]))
				return DBNull.Value;
			var start = a.Length > 2 && !IsNull(a[2]) ? Math.Max(1, Int(a[2])) : 1;
			var hay = Str(a[1]);
			if (start > hay.Length)
				return 0L;
			return (long)(hay.IndexOf(Str(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
		}

		private static string Part(string part)
		{
			switch (part.Trim().Trim('\'', '"').ToLowerInvariant())
			{
				case "year": case "yy": case "yyyy": return "year";
				case "quarter": case "qq": case "q": return "quarter";
				case "month": case "mm": case "m": return "month";
				case "dayofyear": case "dy": case "y": return "dayofyear";
				case "day": case "dd": case "d": return "day";
				case "week": case "wk": case "ww": return "week";
				case "iso_week": case "isowk": case "isoww": return "iso_week";
				case "weekday": case "dw": case "w": return "weekday";
				case "hour": case "hh": return "hour";
				case "minute": case "mi": case "n": return "minute";
				case "second": case "ss": case "s": return "second";
				case "millisecond": case "ms": return "millisecond";
				default: throw new ArgumentException($"'{part}' is not a recognized datepart option.");
			}
		}

		private static object DateAdd(object[] a)
		{
			if (IsNull(a[1]) || IsNull(a[2]))
				return DBNull.Value;
			var d = SqlValues.ToDateTime(a[2]);
			var n = Int(a[1]);
			switch (Part(Str(a[0])))
			{
				case "year": d = d.AddYears(n); break;
				case "quarter": d = d.AddMonths(3 * n); break;
				case "month": d = d.AddMonths(n); break;
				case "week": d = d.AddDays(7 * n); break;
				case "hour": d = d.AddHours(n); break;
				case "minute": d = d.AddMinutes(n); break;
				case "second": d = d.AddSeconds(n); break;
				case "millisecond": d = d.AddMilliseconds(n); break;
				default: d = d.AddDays(n); break;
			}
			return SqlValues.ToStorage(d);
		}

		/// <summary>DATEDIFF counts the boundaries of the part crossed between the two dates, as SQL Server does.</summary>
		private static object DateDiff(object[] a)
		{
			if (IsNull(a[1]) || IsNull(a[2]))
				return DBNull.Value;
			var from = SqlValues.ToDateTime(a[1]);
			var to = SqlValues.ToDateTime(a[2]);
			switch (Part(Str(a[0])))
			{
				case "year": return (long)(to.Year - from.Year);
				case "quarter": return (long)((to.Year - from.Year) * 4 + (to.Month - 1) / 3 - (from.Month - 1) / 3);
				case "month": return (long)((to.Year - from.Year) * 12 + to.Month - from.Month);
				case "week": return (long)Math.Floor(((to.Date - from.Date).TotalDays + (int)from.DayOfWeek) / 7);
				case "hour": return (long)Math.Floor((Trunc(to, TimeSpan.TicksPerHour) - Trunc(from, TimeSpan.TicksPerHour)).TotalHours);
				case "minute": return (long)Math.Floor((Trunc(to, TimeSpan.TicksPerMinute) - Trunc(from, TimeSpan.TicksPerMinute)).TotalMinutes);
				case "second": return (long)Math.Floor((Trunc(to, TimeSpan.TicksPerSecond) - Trunc(from, TimeSpan.TicksPerSecond)).TotalSeconds);
				case "millisecond": return (long)(to - from).TotalMilliseconds;
				default: return (long)(to.Date - from.Date).TotalDays;
			}
		}

		private static DateTime Trunc(DateTime d, long ticks) => new DateTime(d.Ticks - d.Ticks % ticks);

		private static int DatePart(string part, DateTime d)
		{
			switch (Part(part))
			{
				case "year": return d.Year;
				case "quarter": return (d.Month - 1) / 3 + 1;
				case "month": return d.Month;
				case "dayofyear": return d.DayOfYear;
				case "week": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
				case "iso_week": return ISOWeek.GetWeekOfYear(d);
				// Sunday is always day 1 here, as with SET DATEFIRST 7; SQL Server counts weekday
				// and week from the session's DATEFIRST.
				case "weekday": return (int)d.DayOfWeek + 1;
				case "hour": return d.Hour;
				case "minute": return d.Minute;
				case "second": return d.Second;
				case "millisecond": return d.Millisecond;
				default: return d.Day;
			}
		}

		/// <summary>
		/// CONVERT(type, value [, style]) and CAST(value AS type). A date converted to a character type with a style
		/// (102, 104, 120 ...) is written in it; datetime columns compare with such text as dates (TSQL_DATETIME).
		/// </summary>
		private static object Convert(string type, object value, int style)
		{
			if (IsNull(value))
				return DBNull.Value;
			var target = SqlValues.TypeOfDeclared(type) ?? typeof(string);
			var inv = CultureInfo.InvariantCulture;
			if (target == typeof(DateTime))
			{
				var d = value is string s ? ParseStyled(s, style) : SqlValues.ToDateTime(value);
				return type.Trim().ToLowerInvariant().StartsWith("date") && !type.Trim().ToLowerInvariant().StartsWith("datetime") ? d.ToString("yyyy-MM-dd", inv) : SqlValues.ToStorage(d);
			}
			if (target == typeof(string))
			{
				if (value is string text && StyleFormat(style) != null && text.Length >= 10 && SqlValues.TryParseDate(text, out var date))
					return date.ToString(StyleFormat(style), inv);
				return Str(value);
			}
			if (target == typeof(Guid))
				return SqlValues.ToStorage(SqlValues.ToGuid(value));
			if (target == typeof(bool))
				return value is string bs ? (bs.Trim() == "1" || bs.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : 0L) : Dbl(value) != 0 ? 1L : 0L;
			if (target == typeof(int) || target == typeof(long) || target == typeof(short) || target == typeof(byte))
				return (long)Math.Truncate(value is string ns ? double.Parse(ns.Trim(), inv) : Dbl(value));
			if (target == typeof(decimal))
			{
				var m = value is string ds ? decimal.Parse(ds.Trim(), NumberStyles.Float, inv) : (decimal)Dbl(value);
				return type.Trim().ToLowerInvariant().StartsWith("money") ? (object)(double)Math.Round(m, 4) : SqlValues.ToStorage(m);
			}
			if (target == typeof(double) || target == typeof(float))
				return value is string fs ? double.Parse(fs.Trim(), inv) : Dbl(value);
			return value;
		}

		/// <summary>The text form of a date in a CONVERT style, as SQL Server writes it.</summary>
		private static string StyleFormat(int style)
		{
			switch (style)
			{
				case 101: return "MM/dd/yyyy";
				case 102: return "yyyy.MM.dd";
				case 103: return "dd/MM/yyyy";
				case 104: return "dd.MM.yyyy";
				case 105: return "dd-MM-yyyy";
				case 108: return "HH:mm:ss";
				case 111: return "yyyy/MM/dd";
				case 112: return "yyyyMMdd";
				case 20: case 120: return "yyyy-MM-dd HH:mm:ss";
				case 21: case 121: return "yyyy-MM-dd HH:mm:ss.fff";
				case 23: return "yyyy-MM-dd";
				case 126: return "yyyy-MM-ddTHH:mm:ss.fff";
				default: return null;
			}
		}

		private static DateTime ParseStyled(string s, int style)
		{
			var formats = style == 104 ? new[] { "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss" } : style == 103 ? new[] { "dd/MM/yyyy" } : style == 101 ? new[] { "MM/dd/yyyy" } : new string[0];
			if (formats.Length > 0 && DateTime.TryParseExact(s.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
				return d;
			return SqlValues.ToDateTime(s);
		}
	}
}
