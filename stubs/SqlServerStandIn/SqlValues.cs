// Stand-in for SQL Server (which can't be had on this machine): how values of SQL Server's types are stored in SQLite
// and read back as the types SQL Server's provider gives for the declared column types.
using System;
using System.Globalization;

namespace CyroTix.Stubs.SqlServerStandIn
{
	/// <summary>
	/// Storage forms that compare and sort as SQL Server compares them: a uniqueidentifier as upper-case text
	/// (the way SQL Server prints it), a datetime as ISO text, a bit as 0/1, a decimal as a number.
	/// </summary>
	internal static class SqlValues
	{
		internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

		private static readonly string[] DateFormats =
		{
			DateTimeFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss",
			"yyyy.MM.dd", "yyyy.MM.dd HH:mm:ss", "yyyy/MM/dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF"
		};

		/// <summary>The value a parameter or function result is stored as.</summary>
		internal static object ToStorage(object value)
		{
			switch (value)
			{
				case null:
				case DBNull _:
					return DBNull.Value;
				case Guid g:
					return g.ToString("D").ToUpperInvariant();
				case DateTime d:
					return d.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
				case DateTimeOffset o:
					return o.DateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
				case TimeSpan t:
					return t.ToString("c", CultureInfo.InvariantCulture);
				case bool b:
					return b ? 1L : 0L;
				case decimal m:
					return m == decimal.Truncate(m) && m >= long.MinValue && m <= long.MaxValue ? (object)(long)m : (double)m;
				case char c:
					return c.ToString();
				case Enum e:
					return Convert.ToInt64(e, CultureInfo.InvariantCulture);
				case byte _:
				case sbyte _:
				case short _:
				case ushort _:
				case int _:
				case uint _:
				case long _:
					return Convert.ToInt64(value, CultureInfo.InvariantCulture);
				case float f:
					return (double)f;
				default:
					return value;
			}
		}

		/// <summary>The .NET type that SQL Server's provider gives for a declared column type, or null when unknown.</summary>
		internal static Type TypeOfDeclared(string declared)
		{
			if (string.IsNullOrWhiteSpace(declared))
				return null;
			var name = declared.Trim().ToLowerInvariant();
			var paren = name.IndexOf('(');
			if (paren >= 0)
				name = name.Substring(0, paren).Trim();
			switch (name)
			{
				case "uniqueidentifier": return typeof(Guid);
				case "datetime": case "datetime2": case "smalldatetime": case "date": return typeof(DateTime);
				case "datetimeoffset": return typeof(DateTimeOffset);
				case "time": return typeof(TimeSpan);
				case "bit": return typeof(bool);
				case "tinyint": return typeof(byte);
				case "smallint": return typeof(short);
				case "int": case "integer": return typeof(int);
				case "bigint": return typeof(long);
				case "decimal": case "numeric": case "money": case "smallmoney": return typeof(decimal);
				case "float": return typeof(double);
				case "real": case "float4": return typeof(float);
				case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext": case "xml": case "sysname":
					return typeof(string);
				case "binary": case "varbinary": case "image": case "timestamp": case "rowversion": return typeof(byte[]);
				default: return null;
			}
		}

		/// <summary>The type of a column that has no declared type (an expression), from its first value.</summary>
		internal static Type TypeOfValue(object raw)
		{
			switch (raw)
			{
				case long l: return l >= int.MinValue && l <= int.MaxValue ? typeof(int) : typeof(long);
				case double _: return typeof(double);
				case byte[] _: return typeof(byte[]);
				case string s:
					if (s.Length == 36 && Guid.TryParseExact(s, "D", out _) && s == s.ToUpperInvariant())
						return typeof(Guid);
					if ((s.Length == DateTimeFormat.Length && s[10] == ' ' || s.Length == 10) && s[4] == '-' && s[7] == '-' && TryParseDate(s, out _))
						return typeof(DateTime);
					return typeof(string);
				default: return typeof(string);
			}
		}

		internal static bool TryParseDate(string s, out DateTime value)
		{
			s = s.Trim();
			return DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value)
				|| DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value);
		}

		internal static DateTime ToDateTime(object raw)
		{
			switch (raw)
			{
				case DateTime d: return d;
				case string s:
					if (TryParseDate(s, out var value))
						return value;
					throw new InvalidCastException($"Conversion failed when converting date and/or time from character string '{s}'.");
				case long l: return new DateTime(1900, 1, 1).AddDays(l);
				case double x: return new DateTime(1900, 1, 1).AddDays(x);
				default: throw new InvalidCastException($"Cannot convert {raw.GetType().Name} to datetime.");
			}
		}

		internal static Guid ToGuid(object raw)
		{
			switch (raw)
			{
				case Guid g: return g;
				case string s: return Guid.Parse(s.Trim());
				case byte[] b when b.Length == 16: return new Guid(b);
				default: throw new InvalidCastException("Conversion failed when converting to uniqueidentifier.");
			}
		}

		/// <summary>Converts a stored value to the .NET type of the column.</summary>
		internal static object FromStorage(object raw, Type type)
		{
			if (raw == null || raw is DBNull)
				return DBNull.Value;
			if (type == null || type == typeof(object) || raw.GetType() == type)
				return raw;
			var inv = CultureInfo.InvariantCulture;
			if (type == typeof(string))
				return raw is double x ? x.ToString("R", inv) : raw is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : Convert.ToString(raw, inv);
			if (type == typeof(Guid))
				return ToGuid(raw);
			if (type == typeof(DateTime))
				return ToDateTime(raw);
			if (type == typeof(DateTimeOffset))
				return new DateTimeOffset(ToDateTime(raw));
			if (type == typeof(TimeSpan))
				return raw is string ts ? TimeSpan.Parse(ts, inv) : TimeSpan.FromTicks(Convert.ToInt64(raw, inv));
			if (type == typeof(bool))
				return raw is string bs ? bs == "1" || bool.Parse(bs) : Convert.ToDouble(raw, inv) != 0;
			if (type == typeof(decimal))
				return raw is double d ? (decimal)d : Convert.ToDecimal(raw, inv);
			if (type == typeof(byte[]))
				return raw is string str ? System.Text.Encoding.UTF8.GetBytes(str) : raw;
			if (raw is double dbl && (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)))
				raw = Math.Truncate(dbl);
			return Convert.ChangeType(raw, type, inv);
		}
	}
}
