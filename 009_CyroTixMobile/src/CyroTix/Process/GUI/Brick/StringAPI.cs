using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.Framework.Session;
using CyroTix.Process.UI.API;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Process.GUI.Brick
{
    /// <summary>
    /// The string, date, time and rule exception bricks (scripts write them "str.Concat" and so on).
    /// The brick table reaches them through <see cref="Instance"/>. The differences (DateDiff,
    /// DateTimeDiff, TimeDiff) count from the first value to the second.
    /// </summary>
    public class StringAPI : IStringAPIScripting
    {
        /// <summary>
        /// The one object the brick table hands the interpreter.
        /// </summary>
        public static readonly IStringAPIScripting Instance = new StringAPI();

        #region Zeichenketten

        #region Abfrage

        /// <inheritdoc />
        public int RealIndexOf(IAppContext env, string str, string search)
        {
            // Zero-based, -1 when not found (also for a missing text).
            return str == null || search == null ? -1 : str.IndexOf(search, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public byte[] StringToByteArray(IAppContext env, string content, string encoding)
        {
            if (string.Equals(encoding, "base64", StringComparison.OrdinalIgnoreCase))
                return Convert.FromBase64String(content);
            return content == null ? null : ParseEncoding(encoding).GetBytes(content);
        }

        /// <inheritdoc />
        public string ByteArrayToString(IAppContext env, byte[] content, string encoding) =>
            content == null ? null : ParseEncoding(encoding).GetString(content);

        /// <summary>
        /// The text of the body (of the whole source when it has no body element) without its
        /// scripts, styles and tags, with the entities decoded.
        /// </summary>
        public string HtmlToText(IAppContext env, string source)
        {
            if (string.IsNullOrEmpty(source))
                return source;
            var body = Regex.Match(source, "<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var html = body.Success ? body.Groups[1].Value : source;
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        }

        /// <summary>
        /// Hands on to the base brick IsMatch (case ignored; false for an empty text or pattern).
        /// </summary>
        public bool MatchRegex(IAppContext env, string data, string regexPattern) => BaseApiDefinition.Instance.IsMatch(env, regexPattern, data);

        /// <summary>
        /// The first match's group <paramref name="groupIndex"/>; a group number the pattern does
        /// not have gives the whole match; null without a match.
        /// </summary>
        public string RegexMatchResult(IAppContext env, string data, string regexPattern, int groupIndex)
        {
            var match = Regex.Match(data ?? "", regexPattern);
            if (!match.Success)
                return null;
            return groupIndex > 0 && groupIndex < match.Groups.Count ? match.Groups[groupIndex].Value : match.Value;
        }

        /// <inheritdoc />
        public string RegexReplace(IAppContext env, string data, string regexPattern, string replacement, bool casesensitive) =>
            data == null ? null : Regex.Replace(data, regexPattern, replacement ?? "", casesensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

        #endregion

        #region Manipulation

        /// <inheritdoc />
        public string Concat(IAppContext env, params string[] args) => string.Concat(args);

        /// <summary>
        /// Appends each SQL string to the ones before it (SqlString.Add renumbers its parameters).
        /// </summary>
        public SqlString ConcatSqlString(IAppContext env, params SqlString[] sqlStrings) =>
            sqlStrings.Where(s => s != null).Aggregate(new SqlString(), (all, next) => all.Add(next));

        /// <summary>
        /// Replaces each pair's search string by its replacement, pair after pair; a search string
        /// without a replacement is left out.
        /// </summary>
        public string Replace(IAppContext env, string content, params string[] args)
        {
            for (var i = 0; content != null && i + 1 < args.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(args[i]))
                    content = content.Replace(args[i], args[i + 1] ?? "");
            }
            return content;
        }

        /// <summary>
        /// A count past the string's end gives the whole string.
        /// </summary>
        public string Left(IAppContext env, string str, int count) => str.Left(count);

        /// <summary>
        /// A count past the string's end gives the rest of the string; an index past its end an
        /// empty string.
        /// </summary>
        public string Mid(IAppContext env, string str, int index, int count) => str.Mid(index, count == 0 ? -1 : count);

        /// <summary>
        /// A count past the string's end gives the whole string.
        /// </summary>
        public string Right(IAppContext env, string str, int count) => str.Right(count);

        /// <summary>
        /// The whole string when it holds no delimiter.
        /// </summary>
        public string Head(IAppContext env, string str, string delim) => str?.Head(delim);

        /// <summary>
        /// An empty string when it holds no delimiter.
        /// </summary>
        public string Tail(IAppContext env, string str, string delim) => str?.Tail(delim);

        /// <inheritdoc />
        public bool IndexOf(IAppContext env, string str, string search) => RealIndexOf(env, str, search) >= 0;

        /// <inheritdoc />
        public string UrlEncode(IAppContext env, string str) => WebUtility.UrlEncode(str);

        /// <inheritdoc />
        public string UrlDecode(IAppContext env, string str) => WebUtility.UrlDecode(str);

        /// <inheritdoc />
        public string Base64Encode(IAppContext env, byte[] data) => data == null ? null : Convert.ToBase64String(data);

        /// <inheritdoc />
        public byte[] Base64Decode(IAppContext env, string str) => str == null ? null : Convert.FromBase64String(str);

        /// <summary>
        /// The first pair's value with that key; null when no pair has it.
        /// </summary>
        public object ValueAtKey(IAppContext env, IList<KeyValuePair<string, object>> dictionary, string key) =>
            dictionary.FirstOrDefault(p => p.Key == key).Value;

        /// <inheritdoc />
        public object KeyValuePairValue(IAppContext env, KeyValuePair<string, object> keyValuePair) => keyValuePair.Value;

        /// <inheritdoc />
        public string KeyValuePairKey(IAppContext env, KeyValuePair<string, object> keyValuePair) => keyValuePair.Key;

        /// <inheritdoc />
        public K GenericKeyValuePairKey<K, V>(IAppContext env, KeyValuePair<K, V> keyValuePair) => keyValuePair.Key;

        /// <inheritdoc />
        public V GenericKeyValuePairValue<K, V>(IAppContext env, KeyValuePair<K, V> keyValuePair) => keyValuePair.Value;

        /// <inheritdoc />
        public bool ContainsKey(IAppContext env, IList<KeyValuePair<string, object>> keyValuePairs, string key) =>
            keyValuePairs.Any(p => p.Key == key);

        /// <inheritdoc />
        public bool ContainsValue(IAppContext env, IList<KeyValuePair<string, object>> keyValuePairs, object value) =>
            keyValuePairs.Any(p => Equals(p.Value, value));

        /// <summary>
        /// The first pair's key with that value; null when no pair has it.
        /// </summary>
        public string KeyAtValue(IAppContext env, IList<KeyValuePair<string, object>> keyValuePairs, object value) =>
            keyValuePairs.FirstOrDefault(p => Equals(p.Value, value)).Key;

        /// <inheritdoc />
        public bool SpecialEquals(IAppContext env, string str1, string str2) => string.Equals(str1, str2);

        /// <inheritdoc />
        public bool SpecialNotEqual(IAppContext env, string str1, string str2) => !SpecialEquals(env, str1, str2);

        /// <summary>
        /// Below zero when the first string sorts before the second, zero when equal, above zero
        /// after it (current culture).
        /// </summary>
        public int Compare(IAppContext env, string str1, string str2) => string.Compare(str1, str2, StringComparison.CurrentCulture);

        /// <summary>
        /// string.Format with the current culture.
        /// </summary>
        public string Format(IAppContext env, string str, params object[] args) => string.Format(CultureInfo.CurrentCulture, str, args);

        /// <inheritdoc />
        public string Format2(IAppContext env, string str, params object[] args) => Format(env, str, args);

        /// <summary>
        /// The arguments are written into the command's text in place of {0...n}.
        /// </summary>
        public SqlString FormatSql(IAppContext env, string str, params object[] args) => new SqlString(Format(env, str, args));

        /// <summary>
        /// Each {n} becomes the SQL parameter @n with the argument n as its value.
        /// </summary>
        public SqlString FormatSqlWithParams(IAppContext env, string str, params object[] args) =>
            new SqlString(SqlString.ConvertWithParamsSyntax(str), args);

        /// <summary>
        /// The command with the parameters' values written in.
        /// </summary>
        public string CastSqlStringToString(IAppContext env, SqlString str) => str?.ToString();

        /// <inheritdoc />
        public SqlString CastStringToSqlString(IAppContext env, string str) => new SqlString(str);

        /// <summary>
        /// The command with its parameters as @n.
        /// </summary>
        public string GetSqlCommandString(IAppContext env, SqlString str) => str.GetStatementArgSet().Item1;

        /// <summary>
        /// The command with each parameter as "?" in the order they stand.
        /// </summary>
        public string CastSqlStringToOleString(IAppContext env, SqlString str) => Ole(str).Item1;

        /// <summary>
        /// The value of the parameter named <paramref name="key"/> ("@n"); null when the command
        /// has no such parameter.
        /// </summary>
        public object GetSqlStringArgument(IAppContext env, SqlString str, string key) =>
            str.GetStatementArgSet().Item2.FirstOrDefault(a => a.Key == key)?.Value;

        /// <inheritdoc />
        public object GetSqlStringOleArgument(IAppContext env, SqlString str, int pos) => Ole(str).Item2[pos];

        /// <summary>
        /// {n} takes argument n as text (a table, a column, a nested SQL string), @n takes it as the
        /// SQL parameter's value.
        /// </summary>
        public SqlString FormatSqlNew(IAppContext env, string str, params object[] args) => new SqlString(str, args);

        /// <inheritdoc />
        public bool IsNullOrEmpty(IAppContext env, string str) => string.IsNullOrEmpty(str);

        /// <inheritdoc />
        public bool NotIsNullOrEmpty(IAppContext env, string str) => !string.IsNullOrEmpty(str);

        /// <inheritdoc />
        public int StringLength(IAppContext env, string str) => str?.Length ?? 0;

        /// <summary>
        /// An empty string when both cuts together reach the string's length.
        /// </summary>
        public string StringTrim(IAppContext env, string str, int left, int right) =>
            str == null || left + right >= str.Length ? "" : str.Substring(left, str.Length - left - right);

        /// <inheritdoc />
        public IList<string> StringList(IAppContext env, params string[] strings) => strings.ToList();

        /// <inheritdoc />
        public bool ContainsStrings(IAppContext env, string value, IList<string> strings) => strings != null && strings.Contains(value);

        /// <inheritdoc />
        public bool ContainsStringEx(IAppContext env, string value, IList<string> strings) => ContainsStrings(env, value, strings);

        /// <inheritdoc />
        public string ToLower(IAppContext env, string value) => value?.ToLower();

        /// <inheritdoc />
        public string ToUpper(IAppContext env, string value) => value?.ToUpper();

        /// <summary>
        /// Doubles the single quotes (023 Sqlify); null gives an empty string.
        /// </summary>
        public string SafeSqlValue(IAppContext env, string value) => value.Sqlify();

        /// <inheritdoc />
        public string CrLf(IAppContext env) => BaseApiDefinition.Instance.CrLf(env);

        /// <summary>
        /// The join expression's result for each element (the element itself without an
        /// expression), as text, between them the delimiter.
        /// </summary>
        public string Join(IAppContext env, IEnumerable enm, string delimiter, object joinTree) =>
            string.Join(delimiter, JoinValues(enm, joinTree).Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)));

        /// <summary>
        /// Like Join, but each value is a SQL parameter (@0, @1, ...) instead of text in the command.
        /// </summary>
        public SqlString JoinSql(IAppContext env, IEnumerable enm, string delimiter, object joinTree)
        {
            var values = JoinValues(enm, joinTree).ToArray();
            return new SqlString(string.Join(delimiter, values.Select((v, i) => "@" + i)), values);
        }

        /// <summary>
        /// The join expression's placeholder: the interpreter hands the element to the expression
        /// itself, so the brick is never run.
        /// </summary>
        public object JoinPlaceHolder(IAppContext env)
        {
            throw new NotSupportedException("JoinPlaceHolder");
        }

        /// <summary>
        /// Without <paramref name="treatAsString"/> every character of the delimiter separates.
        /// </summary>
        public IList<string> Split(IAppContext env, string originalString, string delimiter, bool treatAsString)
        {
            if (originalString == null)
                return new List<string>();
            return treatAsString
                ? originalString.Split(new[] { delimiter }, StringSplitOptions.None)
                : originalString.Split((delimiter ?? "").ToCharArray());
        }

        /// <summary>
        /// The number moved by 2^31 into the unsigned range, ten digits: "0000000000" for
        /// int.MinValue, "2147483648" for 0.
        /// </summary>
        public string IntToSortString(IAppContext env, int number) => ((long)number - int.MinValue).ToString("D10", CultureInfo.InvariantCulture);

        /// <summary>
        /// Each given string's first character is trimmed; without any, white space.
        /// </summary>
        public string Trim(IAppContext env, string str, params string[] trimChars) => str?.Trim(FirstChars(trimChars));

        /// <inheritdoc cref="Trim" />
        public string TrimStart(IAppContext env, string str, params string[] trimChars) => str?.TrimStart(FirstChars(trimChars));

        /// <inheritdoc cref="Trim" />
        public string TrimEnd(IAppContext env, string str, params string[] trimChars) => str?.TrimEnd(FirstChars(trimChars));

        /// <inheritdoc />
        public bool IsStringList(IAppContext env, object o) => o is IList<string>;

        /// <inheritdoc />
        public bool StartsWith(IAppContext env, string input, string startsWith) =>
            input != null && startsWith != null && input.StartsWith(startsWith, StringComparison.Ordinal);

        /// <inheritdoc />
        public bool EndsWith(IAppContext env, string input, string endsWith) =>
            input != null && endsWith != null && input.EndsWith(endsWith, StringComparison.Ordinal);

        #endregion

        #endregion

        #region DateTime

        /// <inheritdoc />
        public DateTime CreateDateTime(IAppContext env, int day, int month, int year, int hours, int minutes, int seconds) =>
            new DateTime(year, month, day, hours, minutes, seconds);

        /// <summary>
        /// Without a format hands on to the base brick StringToDateTime (current culture); with one
        /// the text must have that format.
        /// </summary>
        public DateTime StringToDateTime(IAppContext env, object value, string dateformat)
        {
            if (string.IsNullOrEmpty(dateformat) || value is DateTime)
                return BaseApiDefinition.Instance.StringToDateTime(env, value, null);
            return DateTime.ParseExact(BaseApiDefinition.Instance.CastObjectToString(env, value), dateformat, CultureInfo.CurrentCulture);
        }

        /// <inheritdoc cref="StringToDateTime" />
        public DateTime StringToDateTimeNew(IAppContext env, string value, string dateformat) => StringToDateTime(env, value, dateformat);

        /// <inheritdoc />
        public string DateTimeToString(IAppContext env, DateTime value, string dateformat, string culturename)
        {
            var culture = string.IsNullOrEmpty(culturename) ? SecurityToken.FromThread()?.CultureInfo ?? CultureInfo.CurrentCulture
                : string.Equals(culturename, "invariant", StringComparison.OrdinalIgnoreCase) ? CultureInfo.InvariantCulture
                : new CultureInfo(culturename);
            return string.IsNullOrEmpty(dateformat) ? value.ToString(culture) : value.ToString(dateformat, culture);
        }

        /// <summary>
        /// Hands on to the base brick Time ("h:m", or a number of minutes).
        /// </summary>
        public Intervall StringToTime(IAppContext env, string value) => BaseApiDefinition.Instance.Time(env, value);

        #region Date Functions

        /// <summary>
        /// Compares the days only; two empty dates are equal.
        /// </summary>
        public bool DateEqual(IAppContext env, DateTime? date1, DateTime? date2) => date1?.Date == date2?.Date;

        /// <summary>
        /// Compares the days only; false when a date is empty.
        /// </summary>
        public bool DateGreater(IAppContext env, DateTime? date1, DateTime? date2) => date1?.Date > date2?.Date;

        /// <inheritdoc cref="DateGreater" />
        public bool DateGreaterEqual(IAppContext env, DateTime? date1, DateTime? date2) => date1?.Date >= date2?.Date;

        /// <inheritdoc cref="DateGreater" />
        public bool DateLesser(IAppContext env, DateTime? date1, DateTime? date2) => date1?.Date < date2?.Date;

        /// <inheritdoc cref="DateGreater" />
        public bool DateLesserEqual(IAppContext env, DateTime? date1, DateTime? date2) => date1?.Date <= date2?.Date;

        /// <summary>
        /// Days from the first to the second date (negative when the second is earlier); 0 when a
        /// date is empty.
        /// </summary>
        public int DateDiff(IAppContext env, DateTime? date1, DateTime? date2) =>
            date1.HasValue && date2.HasValue ? (date2.Value.Date - date1.Value.Date).Days : 0;

        /// <summary>
        /// An empty date counts as DateTime.MinValue's day, an empty time as 0:00.
        /// </summary>
        public DateTime DateTimeCombine(IAppContext env, DateTime? date1, Intervall? time1) =>
            (date1 ?? DateTime.MinValue).Date.AddMinutes(time1?.TotalMinutes ?? 0);

        /// <summary>
        /// Minutes from the first to the second time; 0 when one is empty.
        /// </summary>
        public double DateTimeDiff(IAppContext env, DateTime? dateTime1, DateTime? dateTime2) =>
            dateTime1.HasValue && dateTime2.HasValue ? (dateTime2.Value - dateTime1.Value).TotalMinutes : 0;

        /// <summary>
        /// An empty date counts as today.
        /// </summary>
        public DateTime DateAdd(IAppContext env, DateTime? date, string part, int count) => Add(date ?? DateTime.Today, part, count);

        /// <summary>
        /// An empty date counts as now (UTC).
        /// </summary>
        public DateTime DateTimeAdd(IAppContext env, DateTime? date, string part, int count) => Add(date ?? DateTime.UtcNow, part, count);

        /// <summary>
        /// 0 for an empty date.
        /// </summary>
        public int Day(IAppContext env, DateTime? date) => date?.Day ?? 0;

        /// <inheritdoc cref="Day" />
        public int Month(IAppContext env, DateTime? date) => date?.Month ?? 0;

        /// <inheritdoc cref="Day" />
        public int Year(IAppContext env, DateTime? date) => date?.Year ?? 0;

        /// <summary>
        /// DateTime.MinValue for an empty date.
        /// </summary>
        public DateTime Date(IAppContext env, DateTime? datetime) => (datetime ?? DateTime.MinValue).Date;

        /// <summary>
        /// Empty: no date, or DateTime.MinValue.
        /// </summary>
        public bool IsDateEmpty(IAppContext env, DateTime? date) => (date ?? DateTime.MinValue) == DateTime.MinValue;

        /// <summary>
        /// Compares date and time; two empty values are equal.
        /// </summary>
        public bool DateTimeEquals(IAppContext env, DateTime? firstDate, DateTime? secondDate) => firstDate == secondDate;

        /// <summary>
        /// Compares date and time; false when a value is empty.
        /// </summary>
        public bool DateTimeGreaterThan(IAppContext env, DateTime? firstDate, DateTime? secondDate) => firstDate > secondDate;

        /// <inheritdoc cref="DateTimeGreaterThan" />
        public bool DateTimeGreaterThanOrEqual(IAppContext env, DateTime? firstDate, DateTime? secondDate) => firstDate >= secondDate;

        /// <inheritdoc cref="DateTimeGreaterThan" />
        public bool DateTimeLessThan(IAppContext env, DateTime? firstDate, DateTime? secondDate) => firstDate < secondDate;

        /// <inheritdoc cref="DateTimeGreaterThan" />
        public bool DateTimeLessThanOrEqual(IAppContext env, DateTime? firstDate, DateTime? secondDate) => firstDate <= secondDate;

        #endregion

        /// <summary>
        /// Compares the minutes; two empty times are equal.
        /// </summary>
        public bool TimeEqual(IAppContext env, Intervall? time1, Intervall? time2) => time1 == time2;

        /// <summary>
        /// Compares the minutes; false when a time is empty.
        /// </summary>
        public bool TimeGreater(IAppContext env, Intervall? time1, Intervall? time2) => time1 > time2;

        /// <inheritdoc cref="TimeGreater" />
        public bool TimeGreaterEqual(IAppContext env, Intervall? time1, Intervall? time2) => time1 >= time2;

        /// <inheritdoc cref="TimeGreater" />
        public bool TimeLesser(IAppContext env, Intervall? time1, Intervall? time2) => time1 < time2;

        /// <inheritdoc cref="TimeGreater" />
        public bool TimeLesserEqual(IAppContext env, Intervall? time1, Intervall? time2) => time1 <= time2;

        /// <summary>
        /// Minutes from the first to the second time; an empty time counts as 0:00.
        /// </summary>
        public double TimeDiff(IAppContext env, Intervall? time1, Intervall? time2) => (time2?.TotalMinutes ?? 0) - (time1?.TotalMinutes ?? 0);

        /// <summary>
        /// An empty time counts as 0:00.
        /// </summary>
        public Intervall TimeAdd(IAppContext env, Intervall? time, string part, int count)
        {
            switch (part?.ToLowerInvariant())
            {
                case "m": return new Intervall((time?.TotalMinutes ?? 0) + count);
                case "h": return new Intervall((time?.TotalMinutes ?? 0) + count * 60);
                default: throw new ArgumentException("unknown time part: " + part, nameof(part));
            }
        }

        /// <summary>
        /// 0 for an empty time.
        /// </summary>
        public int Minute(IAppContext env, Intervall? time) => time?.Minutes ?? 0;

        /// <inheritdoc cref="Minute" />
        public int Hour(IAppContext env, Intervall? time) => time?.Hours ?? 0;

        /// <summary>
        /// Hours and minutes of the day; the seconds are dropped.
        /// </summary>
        public Intervall TimeOfDay(IAppContext env, DateTime datetime) => new Intervall(datetime.Hour, datetime.Minute);

        /// <inheritdoc />
        public int GetTimeHours(IAppContext env, Intervall datetime) => datetime.Hours;

        /// <inheritdoc />
        public int GetTimeMinutes(IAppContext env, Intervall datetime) => datetime.Minutes;

        #endregion

        #region RuleException

        /// <summary>
        /// Empty: no exception, or one with neither a message number nor errors.
        /// </summary>
        public bool IsRuleExceptionEmpty(IAppContext env, RuleException ruleException) =>
            ruleException == null || ruleException.MessageId == 0 && (ruleException.Errors == null || ruleException.Errors.Length == 0);

        /// <inheritdoc />
        public int GetSysErrorNumber(IAppContext env, SysError sysError) => sysError.ErrorNumber;

        /// <summary>
        /// An exception of the number and message, named after the running rule.
        /// </summary>
        public RuleException CreateRuleException(IAppContext env, int messageId, string message) =>
            new RuleException(env.Find<string>(RuleArgNames.RuleName), messageId, message);

        /// <summary>
        /// An error of the number and message, named after the running rule.
        /// </summary>
        public SysError CreateRuleException2(IAppContext env, int messageId, string message) =>
            new SysError(null, messageId, message, env.Find<string>(RuleArgNames.RuleName));

        /// <summary>
        /// The given errors in their order, empty ones left out (for the base bricks CancelError3,
        /// CancelRuleIfError).
        /// </summary>
        public IList<SysError> CreateRuleExceptionList(IAppContext env, params SysError[] errors) => errors.Where(e => e != null).ToList();

        #endregion

        private static Encoding ParseEncoding(string encoding)
        {
            switch (encoding?.ToLowerInvariant())
            {
                case "ascii": return Encoding.ASCII;
                case "utf-32": return Encoding.UTF32;
                default: return Encoding.UTF8;
            }
        }

        private static Tuple<string, object[]> Ole(SqlString str)
        {
            var formatted = str.CreateFormattedString();
            return SqlString.OleReplace(formatted.Item1, formatted.Item2);
        }

        private static IEnumerable<object> JoinValues(IEnumerable enm, object joinTree)
        {
            var expression = joinTree as Func<object, object>;
            return (enm ?? new object[0]).Cast<object>().Select(e => expression != null ? expression(e) : e);
        }

        private static char[] FirstChars(string[] strings)
        {
            return (strings ?? new string[0]).Where(s => !string.IsNullOrEmpty(s)).Select(s => s[0]).ToArray();
        }

        private static DateTime Add(DateTime date, string part, int count)
        {
            switch (part?.ToLowerInvariant())
            {
                case "s": return date.AddSeconds(count);
                case "n": return date.AddMinutes(count);
                case "h": return date.AddHours(count);
                case "d": return date.AddDays(count);
                case "w": return date.AddDays(7 * count);
                case "m": return date.AddMonths(count);
                case "y": return date.AddYears(count);
                default: throw new ArgumentException("unknown date part: " + part, nameof(part));
            }
        }
    }
}
