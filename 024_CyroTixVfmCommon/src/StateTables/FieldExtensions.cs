using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Vfm.Common.StateTables
{
	// ReSharper disable once StyleCop.SA1649
	public static class FieldExtensions
	{
		private static readonly Regex EmailRegex = new Regex(
			@"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$",
			RegexOptions.Compiled);

		private static readonly Regex TelephoneRegex = new Regex(
			@"(((?:\+|00)[17](?: |\-)?|(?:\+|00)[1-9]\d{0,2}(?: |\-)?|(?:\+|00)1\-\d{3}(?: |\-)?)?(0\d|\([0-9]{3}\)|[1-9]{0,3})(?:((?: |\-)[0-9]{2}){4}|((?:[0-9]{2}){4})|((?: |\-)[0-9]{3}(?: |\-)[0-9]{4})|([0-9]{7}))|[0-9]+)",
			RegexOptions.Compiled);

		private static volatile IBinaryImageTestService _imageTestService;

		private static IBinaryImageTestService ImageTestService
		{
			get
			{
				// Two threads may both resolve the service at the same time; the one stored last
				// is kept.
				if (_imageTestService == null)
				{
					return _imageTestService = UnityBase.Resolve<IBinaryImageTestService>();
				}

				return _imageTestService;
			}
		}

		/// <summary>
		/// liefert den DatenBankValue DEFAULT des Datentyps
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <returns>default Wert für den DatenBankTyp</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static string DefaultValue(this Field field)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::DefaultValue");
			}

			// Returns the SQL default expression text with its own quotes, for example '0' for
			// numbers and '' for text.
			switch (field.FieldType)
			{
				case FieldType.Currency:
				case FieldType.Decimal:
				case FieldType.Number:
				case FieldType.AutoIncrement:
				case FieldType.SmallNumber:
					return "'0'";
				case FieldType.Memo:
				case FieldType.String:
				case FieldType.Symbol:
				case FieldType.EMail:
				case FieldType.Telephone:
					return "''";
				case FieldType.Date:
					return "'1753.01.01'";
				case FieldType.Time:
					return "0";
				case FieldType.Duration:
					return "0";
				case FieldType.Guid:
					return "newid()";
				case FieldType.Image:
				case FieldType.Binary:
					return "NULL";
				case FieldType.Bool:
					return "0";
				default:
					throw new ArgumentOutOfRangeException(field.FieldType + " unbekannter Feldtyp");
			}
		}

		/// <summary>
		/// liefert den DatenBankValue DEFAULT des Datentyps
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <returns>default Wert für den DatenBankTyp</returns>
		public static object Empty(this Field field)
		{
			// Only types stored as strings have a non-null empty value, which is the empty string.
			if (LhFieldType(field) == typeof(string))
			{
				return string.Empty;
			}

			return null;
		}

		/// <summary>
		/// liefert den LiveHUB DataTyp
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <returns>LiveHUB DataTyp</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static Type LhFieldType(this IField field)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::LhFieldType");
			}

			switch (field.FieldType)
			{
				case FieldType.Currency:
				case FieldType.Decimal:
					return typeof(decimal?);
				case FieldType.Memo:
				case FieldType.String:
				case FieldType.Symbol:
				case FieldType.EMail:
				case FieldType.Telephone:
					return typeof(string);
				case FieldType.Date:
					return typeof(DateTime?);
				case FieldType.Time:
				case FieldType.Duration:
					return typeof(Intervall?);
				case FieldType.Guid:
					return typeof(Guid?);
				case FieldType.Number:
					return typeof(long?);
				case FieldType.AutoIncrement:
				case FieldType.SmallNumber:
					return typeof(int?);
				case FieldType.Bool:
					return typeof(bool?);
				case FieldType.Image:
				case FieldType.Binary:
					return typeof(byte[]);
				default:
					throw new ArgumentOutOfRangeException(field.FieldType + " unbekannter Feldtyp");
			}
		}

		/// <summary>
		/// prüft ob der Übergebene Wert für das Feld konform ist
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value">zu prüfender Wert</param>
		/// <returns>true wenn conform, sonst false</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static bool IsValueCompliant(this Field field, ref object value)
		{
			// Null and DBNull are always compliant and are both turned into null, even when field
			// is null.
			if (value is DBNull || value == null)
			{
				value = null;
				return true;
			}

			// A null field means no type is known, so any non-null value passes unchanged.
			if (field == null)
			{
				return true;
			}

			switch (field.FieldType)
			{
				case FieldType.Currency:
				case FieldType.Decimal:
					return CheckDecimalIsValueCompliant(field, ref value);
				case FieldType.Number:
					return CheckNumberIsValueCompliant(ref value);
				case FieldType.AutoIncrement:
				case FieldType.SmallNumber:
					return CheckSmallNumberIsValueCompliant(ref value);
				case FieldType.Bool:
					return CheckBoolIsValueCompliant(ref value);
				case FieldType.Memo:
				case FieldType.String:
				case FieldType.Symbol:
					return CheckSymbolIsValueCompliant(ref value);
				case FieldType.Telephone:
					return CheckTelephoneIsValueCompliant(ref value);
				case FieldType.EMail:
					return CheckEmailIsValueCompliant(ref value);
				case FieldType.Date:
					return CheckDateIsValueCompliant(ref value);
				case FieldType.Time:
				case FieldType.Duration:
					return CheckDurationIsValueCompliant(field, ref value);
				case FieldType.Guid:
					return CheckGuidIsValueCompliant(ref value);
				case FieldType.Image:
				case FieldType.Binary:
					return CheckBinaryIsValueCompliant(ref value);
				default:
					throw new ArgumentOutOfRangeException(field.FieldType + " unbekannter Feldtyp");
			}
		}

		internal static bool CheckEmailIsValueCompliant(ref object value)
		{
			if (value == null)
			{
				return true;
			}

			var val = value.ToString();

			if (string.IsNullOrEmpty(val))
			{
				value = null;
				return true;
			}

			if (EmailRegex.IsMatch(val))
			{
				value = val;
				return true;
			}

			return false;
		}

		internal static bool CheckTelephoneIsValueCompliant(ref object value)
		{
			if (value == null)
			{
				return true;
			}

			var src = value.ToString();
			if (string.IsNullOrEmpty(src))
			{
				value = null;
				return true;
			}

			// Spaces and tabs are stripped only for the pattern test; the stored value keeps the
			// user's own spacing, just trimmed at both ends.
			var val = src.Replace(" ", "").Replace("\t", "");

			// The pattern has no ^ or $ anchors and ends in a plain digit run, so any text
			// containing one digit matches.
			if (TelephoneRegex.IsMatch(val))
			{
				value = src.Trim();
				return true;
			}

			return false;
		}

		internal static bool CheckBinaryIsValueCompliant(ref object value)
		{
			return ImageTestService.CheckBinaryIsValueCompliant(ref value);
		}

		internal static bool CheckGuidIsValueCompliant(ref object value)
		{
			if (value is string)
			{
				var str = (string)value;

				if (Guid.TryParse(str, out var gui))
				{
					value = gui;
					return true;
				}

				return false;
			}

			if (value is Guid)
			{
				// Boxing a Guid? that has a value yields a boxed Guid, so this line does not
				// change what the check below sees.
				value = (Guid?)value;
			}

			return value is Guid?;
		}

		private static bool CheckDurationIsValueCompliant(Field field, ref object value)
		{
			// A value like "90:" is turned into "90:00" so that Intervall.TryParse gets an
			// hours:minutes form.
			if (value.ToString().EndsWith(":"))
			{
				value = ConvertToMinutes(value.ToString());
			}

			if (!Intervall.TryParse(value, out var iv))
			{
				return false;
			}

			// TIME only allows up to 1440 minutes (24:00); DURATION has no upper limit here.
			if (field.FieldType == FieldType.Time && iv.TotalMinutes > 1440)
			{
				return false;
			}

			value = iv;
			return true;
		}

		private static bool CheckSymbolIsValueCompliant(ref object value)
		{
			// Numbers are accepted in text fields and stored as their ToString text in the current
			// culture.
			if (value is int || value is float || value is double || value is long || value is decimal)
			{
				value = value.ToString();
			}

			return value is string;
		}

		private static bool CheckBoolIsValueCompliant(ref object value)
		{
			if (value is bool)
			{
				return true;
			}

			switch (value)
			{
				// Only 0 and 1 are valid as integers; other numbers fail.
				case int num:
					switch (num)
					{
						case 0:
							value = false;
							return true;
						case 1:
							value = true;
							return true;
						default:
							return false;
					}
				// Accepts "true" or "false" in any case first; any other integer text gives true
				// only when it is 1, so "5" gives false and is still reported as compliant.
				case string _:
					if (bool.TryParse(value.ToString(), out var bv))
					{
						value = bv;
						return true;
					}

					if (int.TryParse(value.ToString(), out var iv))
					{
						value = iv == 1;
						return true;
					}

					return false;
				default:
					return false;
			}
		}

		private static bool CheckNumberIsValueCompliant(ref object value)
		{
			if (value is string)
			{
				if (!long.TryParse((string)value, out var lv))
				{
					return false;
				}

				value = lv;
				return true;
			}

			if (value is decimal)
			{
				// The cast cuts off the fraction, for example 3.9 becomes 3; a value outside the
				// long range throws OverflowException.
				value = (long)(decimal)value;
			}

			if (value is double)
			{
				value = (long)(double)value;
			}

			if (value is int)
			{
				value = (long)(int)value;
			}

			return value is long;
		}

		private static bool CheckSmallNumberIsValueCompliant(ref object value)
		{
			if (value is string)
			{
				if (!int.TryParse((string)value, out var iv))
				{
					return false;
				}

				value = iv;
				return true;
			}

			if (value is decimal)
			{
				// Fractions are cut off; a decimal outside the int range throws OverflowException,
				// a double may not, and a long out of range wraps around.
				value = (int)(decimal)value;
			}

			if (value is double)
			{
				value = (int)(double)value;
			}

			if (value is long)
			{
				value = (int)(long)value;
			}

			if (value is short)
			{
				value = (int)(short)value;
			}

			return value is int;
		}

		private static bool CheckDecimalIsValueCompliant(Field field, ref object value)
		{
			// A negative DecimalDigits means it is not set, and two places are used instead.
			int decDigits = field.DecimalDigits;
			if (decDigits < 0)
			{
				decDigits = 2;
			}

			try
			{
				if (value is string || value is int || value is long)
				{
					if (string.IsNullOrEmpty(value.ToString()))
					{
						value = null;
						return true;
					}

					// This parse uses the thread's current culture; text it cannot read becomes
					// null and is then reported as compliant rather than rejected.
					if (decimal.TryParse(value.ToString(), out var dec))
					{
						value = dec;
					}
					else
					{
						value = null;
					}
				}
				else if (value is double)
				{
					// NaN and both infinities have no decimal form, so they become null instead of
					// making the cast throw.
					if (double.IsNaN((double)value))
					{
						value = null;
					}
					else if (double.IsNegativeInfinity((double)value))
					{
						value = null;
					}
					else if (double.IsPositiveInfinity((double)value))
					{
						value = null;
					}
					else
					{
						value = (decimal)(double)value;
					}
				}
				else if (value is float)
				{
					if (float.IsNaN((float)value))
					{
						value = null;
					}
					else if (float.IsNegativeInfinity((float)value))
					{
						value = null;
					}
					else if (float.IsPositiveInfinity((float)value))
					{
						value = null;
					}
					else
					{
						value = (decimal)(float)value;
					}
				}
				else if (value is decimal)
				{
					value = (decimal?)value;
				}

				if (value == null)
				{
					return true;
				}

				if (value is decimal?)
				{
					if (((decimal?)value).HasValue)
					{
						// Rounds to the field's precision with halves going away from zero, for
						// example with 2 digits 2.345 gives 2.35 and -2.345 gives -2.35.
						value = decimal.Round((decimal)value, decDigits, MidpointRounding.AwayFromZero);
					}
				}

				return value is decimal?;
			}
			catch
			{
				/* Ignore */
			}

			return false;
		}

		private static string ConvertToMinutes(string value)
		{
			// This is only called for text that ends with ':', so the split always has at least
			// two parts; an empty minutes part parses as 0.
			var hhmm = value.Split(':');

			int h;
			if (!int.TryParse(hhmm[0], out h))
			{
				h = 0;
			}

			int m;
			if (!int.TryParse(hhmm[1], out m))
			{
				m = 0;
			}

			var iv = new TimeSpan(0, h, m, 0);
			// The TimeSpan carries overflowing minutes over into hours, for example "0:90" gives
			// "01:30", and "1:75" gives "02:15".
			return $"{(int)iv.TotalHours:00}:{iv.Minutes:00}";
		}

		/// <summary>
		/// vergleicht die Werte und liefert true wenn Wert entspricht
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value1">erster Wert</param>
		/// <param name="value2">zweiter Wert</param>
		/// <returns>true wenn Werte entsprechen, sonst false</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static bool ValueEquals(this Field field, object value1, object value2)
		{
			if (field.FieldType == FieldType.Memo || field.FieldType == FieldType.String || field.FieldType == FieldType.Symbol || field.FieldType == FieldType.EMail || field.FieldType == FieldType.Telephone)
			{
				// The cast throws InvalidCastException if a text field is given a value that is
				// not a string.
				if (string.IsNullOrEmpty((string)value1) && string.IsNullOrEmpty((string)value2))
				{
					return true;
				}
			}

			if (value1 == null && value2 == null)
			{
				return true;
			}

			if (value1 == null || value2 == null)
			{
				return false;
			}

			// double und decimal sind nur gleich wenn die Precessions passen
			// wenn die eine double und die andere decimaml ist dann in decimal vergleichen
			if (value1 is double || value2 is double)
			{
				if (value1 is decimal || value2 is decimal)
				{
					var dv1 = value1 is double ? (decimal)(double)value1 : (decimal)value1;
					var dv2 = value2 is double ? (decimal)(double)value2 : (decimal)value2;
					return dv1 == dv2;
				}
			}

			// Decimal or Integer
			// Convert both values to double and subtract values and take absolute to compare to epsilon
			if (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency || field.FieldType == FieldType.Duration || field.FieldType == FieldType.AutoIncrement)
			{
				// Values are compared as doubles with a tolerance of 1e-10; the text of each value
				// is parsed with the current culture.
				if (double.TryParse(value1.ToString(), out var doubleValue1) && double.TryParse(value2.ToString(), out var doubleValue2))
				{
					return Math.Abs(doubleValue1 - doubleValue2) < 1e-10;
				}
			}

			// A boxed int never equals a boxed long through Equals, so both are widened to long
			// first.
			if ((value1 is int && value2 is long) || (value1 is long && value2 is int))
			{
				long lv1 = value1 is int ? (int)value1 : (long)value1;
				long lv2 = value2 is int ? (int)value2 : (long)value2;

				return lv1.Equals(lv2);
			}

			return value1.Equals(value2);
		}

		/// <summary>
		/// prüft ob der Feldwert den Filter enthält
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="fieldValue">zu prüfender Wert</param>
		/// <param name="containsValue">Filterwert</param>
		/// <returns>true wenn enthalten, sonst false</returns>
		public static bool ValueContains(this Field field, object fieldValue, object containsValue)
		{
			// A missing value or filter counts as a match.
			if (fieldValue == null || containsValue == null)
			{
				return true;
			}

			string fValue = fieldValue.ToString().ToLowerInvariant();
			string cValue = containsValue.ToString().ToLowerInvariant();
			// Leading and trailing '%' are removed so that SQL LIKE style filters such as "%abc%"
			// work as plain substring tests.
			cValue = cValue.TrimStart('%').TrimEnd('%');

			return (fValue.Contains(cValue));
		}

		/// <summary>
		/// liefert den Vergleichswert von zwei Objekten zurück (wie .Net CompareTo)
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value1">1. Vergleichswert</param>
		/// <param name="value2">2. Vergleichswert</param>
		/// <returns>-1|0|1</returns>
		public static int ValueComparer(this Field field, object value1, object value2)
		{
			if (ValueEquals(field, value1, value2))
			{
				return 0;
			}

			if (IsNumeric(field))
			{
				// Both values go through FormatLhToDb, so non-compliant values throw; null becomes
				// "0".
				string s = Convert.ToString(FormatLhToDb(field, value1) ?? "0", CultureInfo.InvariantCulture);
				string d = Convert.ToString(FormatLhToDb(field, value2) ?? "0", CultureInfo.InvariantCulture);

				decimal din, ddb;

				if (decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out din) && decimal.TryParse(d, NumberStyles.Any, CultureInfo.InvariantCulture, out ddb))
				{
					return din.CompareTo(ddb);
				}

				// Values that cannot be read as decimals are treated as equal.
				return 0;
			}

			if (field.FieldType == FieldType.Date)
			{
				// Null sorts before every date.
				if (value1 == null)
				{
					return -1;
				}

				if (value2 == null)
				{
					return 1;
				}

				var d1 = (DateTime)value1;
				var d2 = (DateTime)value2;

				return d1.CompareTo(d2);
			}

			string s1 = (FormatLhToDb(field, value1) ?? string.Empty).ToString();
			string s2 = (FormatLhToDb(field, value2) ?? string.Empty).ToString();

			// Other types are compared as their stored text, ignoring case, with invariant culture
			// rules.
			return string.Compare(s1, s2, true, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// prüft ob Datentyp ein numerischer Datentyp ist
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <returns>true wenn ja, sonst false</returns>
		public static bool IsNumeric(this Field field)
		{
			if (FieldType.Currency == field.FieldType
				|| FieldType.Decimal == field.FieldType
				|| FieldType.Number == field.FieldType
				|| FieldType.Time == field.FieldType
				|| FieldType.Duration == field.FieldType
				|| FieldType.SmallNumber == field.FieldType)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// prüft ob der Wert gefüllt ist
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value">zu prüfender Wert</param>
		/// <returns>true wenn gefüllt, sonst false</returns>
		public static bool IsFilled(this Field field, object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return false;
			}

			return !(value is string) || !string.IsNullOrEmpty((string)value);
		}

		/// <summary>
		/// prüft ob der Wert gefüllt ist
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value1">1. Vergleichswert</param>
		/// <param name="value2">2. Vergleichswert</param>
		/// <returns>true wenn identisch, sonst false</returns>
		public static bool IsIdentic(this Field field, object value1, object value2)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::IsIdentic");
			}

			if (field.IsEmpty(value1) && field.IsEmpty(value2))
			{
				return true;
			}

			if (field.IsEmpty(value1) || field.IsEmpty(value2))
			{
				return false;
			}

			// The results are compared by value through object.Equals.
			return object.Equals(FormatLhToDb(field, value1), FormatLhToDb(field, value2));
		}

		/// <summary>
		/// prüft ob der Wert leer(NULL) ist
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value">zu prüfender Wert</param>
		/// <returns>true wenn leer, sonst false</returns>
		public static bool IsEmpty(this Field field, object value)
		{
			if (value == null)
			{
				return true;
			}

			if (field.FieldType == FieldType.Duration)
			{
				// A DURATION of zero minutes counts as empty; the cast throws if the value is not
				// an Intervall.
				if (((Intervall)value).TotalMinutes == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Wandle eine Zeitangabe im String-Format in ein Intervall
		/// </summary>
		/// <param name="str">Zeitangabe im String-Format</param>
		/// <param name="timeFormat">Zeitangabe im String-Format</param>
		/// <param name="ci">CultureInfo</param>
		/// <param name="iv">Timeangabe als Intervall</param>
		/// <returns>ergebnis ist gültig</returns>
		public static bool ToIntervall(this string str, string timeFormat, CultureInfo ci, out Intervall iv)
		{
			if (string.IsNullOrEmpty(str))
			{
				iv = new Intervall(0.0);
				return false;
			}

			// Finds where the hour digits sit in the format pattern, taking lower-case 'h' before
			// 'H'.
			int i = timeFormat.IndexOf("h", StringComparison.Ordinal);
			if (i == -1)
			{
				i = timeFormat.IndexOf("H", StringComparison.Ordinal);
			}

			bool isFour = false;
			// DateTime cannot parse an hour of 24, so "24" in the hour position is swapped for
			// "00" before parsing and restored after it.
			if (i > -1 && str.Length > i
						&& str.Substring(i, 1) == "2"
						&& str.Length > i + 1
						&& str.Substring(i + 1, 1) == "4")
			{
				// enthält eine 24 zumeist im HH Teil
				string newStr = str.Substring(0, i) + "00";
				if (str.Length > i + 2)
				{
					newStr += str.Substring(i + 2);
				}

				str = newStr;
				isFour = true;
			}

			if (!DateTime.TryParseExact(str, timeFormat, ci, DateTimeStyles.None, out var dt))
			{
				iv = new Intervall(0.0);
				return false;
			}

			if (isFour)
			{
				// Only exactly 24:00 is allowed; something like 24:30 is rejected.
				if (dt.Minute != 0)
				{
					iv = new Intervall(0.0);
					return false;
				}

				iv = new Intervall(24, 0);
			}
			else
			{
				iv = new Intervall(dt.Hour, dt.Minute);
			}

			return true;
		}

		/// <summary>
		/// liefert den Spalten/Feldnamen der Datenbank des LiveHUB Datentyps
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <returns>Spalten/Feldname der Datenbank</returns>
		public static string GetColumnName(this Field field)
		{
			// The column name is the table number and the field id joined by an underscore, for
			// example "12_550".
			return $"{field.Table.TableNo}_{field.GetLangFId()}";
		}

		/// <summary>
		/// Liefert Wert als String konvertiert zur Speicherung in der DB zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="dbFormatValue">Wert</param>
		/// <returns>Wert für die Speicherung in der DB</returns>
		public static object FormatDbToLh(this Field field, object dbFormatValue)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FormatDbToLh");
			}

			if (dbFormatValue != null)
			{
				return FormatDbValueToLhFormat(field, dbFormatValue);
			}

			return null;
		}

		/// <summary>
		/// Liefert dbFORMAT value zur Ausgabe nach Lh Ausgabeformat
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="dbFormatValue">DBFormat Wert</param>
		/// <returns>bei zu aktualisierendes Intervall 'HH:mm' sonst dbFormatValue</returns>
		public static object FormatDbValueToLhFormat(this Field field, object dbFormatValue)
		{
			// alles NULL oder empty ist null
			if (string.IsNullOrEmpty(dbFormatValue?.ToString()))
			{
				return null;
			}

			object val = dbFormatValue;

			switch (field.FieldType)
			{
				case FieldType.Time:
				case FieldType.Duration:
					val = new Intervall(dbFormatValue.ToString());
					break;
			}

			return val;
		}

		/// <summary>
		/// Liefert dbFORMAT value als userFormat zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="dbFormatValue">DBFormat Wert</param>
		/// <returns>userFormat Wert</returns>
		public static string FormatDbToUser(this Field field, string dbFormatValue)
		{
			return FormatLhToUser(field, SecurityToken.FromThread().CultureInfo, FormatDbToLh(field, dbFormatValue));
		}

		/// <summary>
		/// Liefert userFormat value zur Speicherung als DBFormat zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="dbFormatValue">userFormat Wert</param>
		/// <returns>DBFormat Wert</returns>
		public static object FormatUserToDb(this Field field, string dbFormatValue)
		{
			return FormatLhToDb(field, FormatUserToLh(field, SecurityToken.FromThread().CultureInfo, dbFormatValue));
		}

		/// <summary>
		/// Liefert Wert im LiveHUB Datatype zur Speicherung in der DB zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="value">Wert</param>
		/// <returns>Wert für die Speicherung in der DB</returns>
		public static object FormatLhToDb(this Field field, object value)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FormatLhToDb");
			}

			if (!field.IsValueCompliant(ref value))
			{
				throw new TypeComplianceException(field, value);
			}

			// faszination SPALTENNAME bzw FId und Tatsache das FId und SPALTENNAME nicht verglichen werden können
			if (field.FId == (int)FKenns.UniqueId || field.FId == (int)FKenns.VariantId)
			{
				return value;
			}

			// Every field id from 100000 to 200000 inclusive stores 0 instead of null, whatever
			// its field type.
			if (field.FId >= (int)FKenns.SpeedUpColumnOffset && field.FId <= (int)FKenns.SpeedUpColumnMax)
			{
				return value ?? 0;
			}

			if (field.FId == (int)FKenns.MandatorId)
			{
				// The unboxing cast only works if IsValueCompliant left an int or null here; any
				// other boxed type throws InvalidCastException.
				return (int?)value ?? 0;
			}

			if (field.FId == (int)FKenns.TimeStamp || field.FId == (int)FKenns.CrTimeStamp)
			{
				// A null value for these ids is stored as the current local time, so each call can
				// write a different value.
				return (DateTime?)value ?? DateTime.Now;
			}

			if (field.FId == (int)FKenns.FlagHidden || field.FId == (int)FKenns.FlagLocked || field.FId == (int)FKenns.FlagDeleted)
			{
				// Parses the value's text with the thread's current culture; text that is not an
				// integer throws FormatException.
				return value != null ? int.Parse(value.ToString()) : 0;
			}

			// dann noch sonderbehandlung der Werte
			if (value is DBNull || value == null || (value is string && string.IsNullOrEmpty(value.ToString())) || !IsFilled(field, value))
			{
				return null;
			}

			switch (field.FieldType)
			{
				case FieldType.Date:
					// Only the date part is stored; the time of day is dropped.
					return ((DateTime)value).Date;
				case FieldType.Time:
				case FieldType.Duration:
					// TIME and DURATION are stored as the invariant text of the total minutes, for
					// example 90 minutes becomes "90".
					return ((Intervall?)value).Value.TotalMinutes.ToString(CultureInfo.InvariantCulture).Trim();
				default:
					return value;
			}
		}

		/// <summary>
		/// Liefert Wert im AUsgabeformat zumm Ausdruck zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="cultureInfo">zu verwendender CultureInfo</param>
		/// <param name="value">Wert</param>
		/// <returns>Wert so wie im UserFormat dargestellt</returns>
		public static string FormatLhToCard(this Field field, CultureInfo cultureInfo, object value)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FormatLhToUser");
			}

			if (!field.IsValueCompliant(ref value))
			{
				throw new TypeComplianceException(field, value);
			}

			if (value is DBNull || value == null || !IsFilled(field, value))
			{
				return string.Empty;
			}

			switch (field.FieldType)
			{
				// Entfernt das Geldsymbol und hängt Tausender Trennzeichen ab wie es beim Ausdruck
				// gefordert ist
				case FieldType.Currency:
					decimal valD;
					// The value's text is written and read with the same culture, allowing a sign,
					// a decimal point and thousands separators.
					if (!decimal.TryParse(Convert.ToString(value, cultureInfo), NumberStyles.Number, cultureInfo, out valD))
					{
						throw new TypeComplianceException(field, value);
					}

					string decP = string.Empty;
					if (field.FillDecimalDigits)
					{
						// With FillDecimalDigits the pattern gets DecimalDigits fixed zeros, for
						// example 2 gives "#.00#".
						decP = decP.AppendString("0", field.DecimalDigits);
					}

					string pattern = string.Format("#.{0}#;-#.{0}#", decP);

					if (field.ShowThousandsSeparator)
					{
						var numFormat = NumberFormatInfo.GetInstance(cultureInfo);

						var patternList = new[]
						{
							string.Format("#,0.{0}#", decP),
							string.Format("-#,0.{0}#", decP),
							string.Format("- #,0.{0}#", decP),
							string.Format("#,0.{0}#-", decP),
							string.Format("#,0.{0}# -", decP)
						};

						// NumberNegativePattern is 0 to 4, which picks the negative part of the
						// pattern in the order of patternList.
						pattern = string.Format("#,0.{0}#;", decP) + patternList[numFormat.NumberNegativePattern];
					}

					return valD.ToString(pattern, cultureInfo);

				default:
					return field.FormatLhToUser(cultureInfo, value);
			}
		}

		public static string FieldPattern(this Field field, CultureInfo cultureInfo)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FieldPattern");
			}

			switch (field.FieldType)
			{
				case FieldType.Currency:
					// Standard currency format; the precision is added only with
					// FillDecimalDigits, for example "C2".
					string pattern = "C";
					if (field.FillDecimalDigits)
					{
						pattern += field.DecimalDigits;
					}

					return pattern;

				case FieldType.Decimal:
					// inhalt for 0
					string decP = string.Empty;
					// With FillDecimalDigits the digits are fixed zeros; otherwise they are
					// optional '#' places.
					decP = decP.AppendString(field.FillDecimalDigits ? "0" : "#", field.DecimalDigits);

					string rPattern = "0." + decP + ";-0." + decP;

					if (field.ShowThousandsSeparator)
					{
						var numFormat = NumberFormatInfo.GetInstance(cultureInfo);

						var patternList = new[]
						{
							"#,0." + decP,
							"-#,0." + decP,
							"- #,0." + decP,
							"#,0." + decP + "-",
							"#,0." + decP + " -"
						};

						rPattern = "#,0." + decP + ";" + patternList[numFormat.NumberNegativePattern];
					}

					return rPattern;

				case FieldType.Date:
					return "d";

				case FieldType.Number:
				case FieldType.SmallNumber: // hat kein Nachkomma
					return "#0";

				default: // TEXT or more
					return null;
			}
		}

		/// <summary>
		/// Liefert Wert zur Ausgabe zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="cultureInfo">zu verwendende Cultur</param>
		/// <param name="value">Wert</param>
		/// <returns>Wert so wie im UserFormat dargestellt</returns>
		public static string FormatLhToUser(this Field field, CultureInfo cultureInfo, object value)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FormatLhToUser");
			}

			if (!field.IsValueCompliant(ref value))
			{
				throw new TypeComplianceException(field, value);
			}

			if (value is DBNull || value == null || !IsFilled(field, value))
			{
				return string.Empty;
			}

			switch (field.FieldType)
			{
				case FieldType.Currency:
					// The culture is cloned so that removing the currency symbol and group
					// separator does not change the caller's CultureInfo.
					var ci = (CultureInfo)cultureInfo.Clone();

					if (!field.ShowThousandsSeparator)
					{
						ci.NumberFormat.CurrencyGroupSeparator = string.Empty;
					}

					ci.NumberFormat.CurrencySymbol = string.Empty;

					// With the symbol blanked, cultures that put a space between number and symbol
					// leave a trailing space, which is trimmed here.
					return ((decimal?)value).Value.ToString(field.FieldPattern(ci), ci).TrimEnd(' ');

				case FieldType.Decimal:
					return ((decimal?)value).Value.ToString(field.FieldPattern(cultureInfo), cultureInfo);

				case FieldType.Number:
				case FieldType.Bool:
					long l;

					if (!long.TryParse((value is bool ? Convert.ToInt64(value) : value).ToString(), out l))
					{
						return string.Empty;
					}

					return l.ToString("#0", cultureInfo);

				case FieldType.SmallNumber:
					int i;

					if (!int.TryParse(value.ToString(), out i))
					{
						return string.Empty;
					}

					return i.ToString("#0", cultureInfo);

				// für diese Felder keine Umwandlung in cultureInfo
				case FieldType.Memo:
				case FieldType.String:
				case FieldType.Symbol:
				case FieldType.EMail:
				case FieldType.Telephone:
					return value.ToString();

				case FieldType.Date:
					return ((DateTime?)value).Value.ToString("d", cultureInfo);

				case FieldType.Time:
				case FieldType.Duration:
					// This is the Nullable ToString, which is never null here because IsFilled has
					// already returned false for null.
					return ((Intervall?)value).ToString();

				case FieldType.Guid:
					return ((Guid?)value).ToString();

				case FieldType.AutoIncrement:
					int val;

					if (!int.TryParse(value.ToString(), out val))
					{
						return string.Empty;
					}

					return val.ToString(cultureInfo);

				default:
					throw new ArgumentOutOfRangeException(field.FieldType + " unbekannter Feldtyp");
			}
		}

		/// <summary>
		/// Liefert userFormat value als LiveHUB Format zurück
		/// </summary>
		/// <param name="field">auf Datentyp zu prüfendes Feld</param>
		/// <param name="cultureInfo">zu verwendende Cultur</param>
		/// <param name="userFormatValue">userFormat Wert</param>
		/// <returns>LiveHUB Wert</returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public static object FormatUserToLh(this Field field, CultureInfo cultureInfo, string userFormatValue)
		{
			if (field == null)
			{
				throw new ArgumentNullException(nameof(field), "FieldExtensions::FormatUserToLh");
			}

			if (string.IsNullOrEmpty(userFormatValue))
			{
				return null;
			}

			object val = null;

			switch (field.FieldType)
			{
				case FieldType.Currency:
				case FieldType.Decimal:
					// Parse throws FormatException or OverflowException on bad input instead of
					// returning a failure.
					val = decimal.Parse(userFormatValue, cultureInfo);
					break;

				case FieldType.Bool:
					// LogicToggle is parsed as an int and then becomes a bool in IsValueCompliant:
					// 0 gives false, 1 gives true, and anything else fails.
					val = int.Parse(userFormatValue, cultureInfo);
					break;

				case FieldType.Number:
					val = long.Parse(userFormatValue, cultureInfo);
					break;

				case FieldType.AutoIncrement:
				case FieldType.SmallNumber:
					val = int.Parse(userFormatValue, cultureInfo);
					break;

				case FieldType.Memo:
				case FieldType.String:
				case FieldType.Symbol:
				case FieldType.EMail:
				case FieldType.Telephone:
					val = userFormatValue;
					break;

				case FieldType.Date:
					// A date that cannot be parsed leaves val null, which is compliant, so bad
					// dates become null instead of throwing.
					if (DateTime.TryParse(userFormatValue, cultureInfo, DateTimeStyles.None, out var dt))
					{
						val = dt;
					}

					break;

				case FieldType.Duration:
				case FieldType.Time:
					val = new Intervall(userFormatValue);
					break;

				case FieldType.Guid:
					val = Guid.Parse(userFormatValue);
					break;
				case FieldType.Image:
				case FieldType.Binary:
					val = userFormatValue;
					break;

				default:
					throw new ArgumentOutOfRangeException(field.FieldType + " unbekannter Feldtyp");
			}

			// Checking again here turns parsed values into their final type and applies rounding
			// and range rules.
			if (!field.IsValueCompliant(ref val))
			{
				throw new TypeComplianceException(field, val);
			}

			return val;
		}

		internal static bool CheckDateIsValueCompliant(ref object value)
		{
			if (value is string)
			{
				var val = (string)value;

				// besser den Wert trimmen
				val = val.TrimStart('0');

				if (!DateTime.TryParse(val, out var dt))
				{
					return false;
				}

				// The parsed date is written back even when the year check below fails, so a
				// caller sees a DateTime in value together with false.
				value = dt;

				// 1753 is the same lower bound as the DATETIME default '1753.01.01' in
				// DefaultValue; earlier dates are rejected.
				if (dt.Year < 1753)
				{
					return false;
				}

				return true;
			}

			if (!(value is DateTime))
			{
				return false;
			}

			var val2 = (DateTime)value;

			if (val2.Year < 1753)
			{
				return false;
			}

			value = val2;
			return true;
		}
	}
}
