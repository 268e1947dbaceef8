using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using CyroTix.Framework.Session;

namespace CyroTix.Toolkit.Extension
{
    public static class StringExtensions
    {
        public const char StarPlaceholder = '*';
        public const char ProcentagePlaceholder = '%';
        public const char QuestionmarkPlaceholder = '?';
        public const char UnderscorePlaceholder = '_';

        private static readonly char[] Numbers = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        /// <summary>
        /// The backslash must be escaped first; otherwise the backslashes added for quotes would be
        /// doubled.
        /// </summary>
        public static string EscapeSomeChars(this string? str)
        {
            str = str?.EscapeBackslash().EscapeApostrophe().EscapeDoubleQuots();
            return str;
        }

        public static string? EscapeApostrophe(this string? str)
        {
            return str?.Replace(@"'", @"\'");
        }

        public static string? EscapeBackslash(this string? str)
        {
            return str?.Replace(@"\", @"\\");
        }

        public static string? EscapeDoubleQuots(this string? str)
        {
            return str?.Replace(@"""", @"\""");
        }

        /// <summary>
        /// Splits only on CRLF, drops empty lines, and treats lines starting with ';' as comments
        /// and removes them.
        /// </summary>
        public static List<string> SplitLines(this string str)
        {
            return str.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => !s.StartsWith(";"))
                .ToList();
        }

        public static int Int(this string? str)
        {
            return int.TryParse(str, out var result) ? result : throw new Exception($"Expexted number. Sulking. \"{str ?? "null"}\".");
        }

        public static int Int(this string? str, int defaultvalue)
        {
            return int.TryParse(str, out var result) ? result : defaultvalue;
        }

        /// <summary>
        /// Splits on delimChar but ignores delimiters nested between startChar and endChar; for
        /// example "a,(b,c),d" on ',' with '(' and ')' gives "a", "(b,c)", "d". The bracket
        /// characters are kept in the pieces. Unbalanced brackets throw ArgumentException.
        /// </summary>
        public static string[] Split(this string? str, char delimChar, char startChar, char endChar, StringSplitOptions stringSplitOptions = StringSplitOptions.None)
        {
            if (str == null)
            {
                return Array.Empty<string>();
            }

            if (startChar == endChar)
            {
                // When the opening and closing characters are the same, quote-style toggling is
                // used instead of nesting depth.
                return Split(str, delimChar, startChar, stringSplitOptions);
            }

            var array = str.ToCharArray();
            int tally = 0;
            var output = new List<string>();
            var word = "";
            foreach (char c in array)
            {
                if (c == startChar) tally++;
                else if (c == endChar)
                {
                    if (tally > 0) tally--;
                    else throw new ArgumentException($@"Number of opening tags ""{startChar}"" does not match number of closing tags ""{endChar}""");
                }

                if (c == delimChar && tally == 0)
                {
                    if (word.Length > 0 || stringSplitOptions != StringSplitOptions.RemoveEmptyEntries)
                    {
                        output.Add(word);
                    }
                    word = "";
                }
                else word += c;
            }
            if (word.Length > 0 || stringSplitOptions != StringSplitOptions.RemoveEmptyEntries)
            {
                output.Add(word);
            }
            if (tally > 0) throw new ArgumentException($@"Number of opening tags ""{startChar}"" does not match number of closing tags ""{endChar}""");

            return output.ToArray();
        }

        /// <summary>
        /// A toggling quote character hides delimiters; an unclosed quote makes the whole result a
        /// single empty string instead of throwing.
        /// </summary>
        public static string[] Split(this string str, char delimChar, char startEndChar, StringSplitOptions stringSplitOptions)
        {
            var array = str.ToCharArray();
            var tally = false;
            var output = new List<string>();
            var word = "";
            foreach (char c in array)
            {
                if (!tally && c == startEndChar) tally = true;
                else if (tally && c == startEndChar) tally = false;


                if (c == delimChar && !tally)
                {
                    if (word.Length > 0 || stringSplitOptions != StringSplitOptions.RemoveEmptyEntries)
                    {
                        output.Add(word);
                    }
                    word = "";
                }
                else word += c;
            }
            if (word.Length > 0 || stringSplitOptions != StringSplitOptions.RemoveEmptyEntries)
            {
                output.Add(word);
            }
            if (tally) return new[] { "" };

            return output.ToArray();
        }

        /// <summary>
        /// Parses one delimited line. A field that starts with the quote string is read up to the
        /// closing quote, with doubled or backslash-escaped quotes unescaped; other fields run to
        /// the next separator. The quote and separator strings are substituted into the regex
        /// templates after escaping.
        /// </summary>
        public static List<string> SplitIntoColumns(this string line, string stringQuote = "\"", string columnSeparator = ";")
        {
            var pattern = "\"([^\"\\\\\\\\]*(?:(?:\\\\.|\"\")[^\"\\\\\\\\]*)*)\"?(?:;|$)";
            pattern = pattern.Replace("\"", Regex.Escape(stringQuote)).Replace(";", Regex.Escape(columnSeparator));

            var pattern1 = "([^;]*)(?:$|;)";
            pattern1 = pattern1.Replace(";", Regex.Escape(columnSeparator));

            var reg = new Regex(pattern); // match optional quotes
            var reg1 = new Regex(pattern1);
            var result = new List<string>();

            string remainingLine;
            do
            {
                var match = (stringQuote != string.Empty && line.StartsWith(stringQuote) ? reg : reg1).Match(line);
                remainingLine = match.Groups[0].Value;
                var field = match.Groups[1].Value;
                field = field.Replace(stringQuote + stringQuote, stringQuote).Replace(@"\" + stringQuote, stringQuote);
                result.Add(field);
                // Looping continues while the consumed text ends with the separator, so a trailing
                // separator produces a final empty field.
                line = line.Substring(remainingLine.Length);
            } while (remainingLine.EndsWith(columnSeparator));

            return result;
        }

        /// <summary>
        /// Returns the text between the first startChar and the last endChar; if either is missing
        /// or out of order, the input comes back unchanged.
        /// </summary>
        public static string InnerToken(this string str, char startChar, char endChar)
        {
            var start = str.IndexOf(startChar);
            var end = str.LastIndexOf(endChar);

            if (start >= 0 && end > start)
            {
                return str.Substring(start + 1, end - start - 1);
            }

            return str;
        }

        /// <summary>
        /// Returns the first count delimiter-separated tokens; when there are not more than count
        /// tokens, the whole string is returned. For example "a.b.c".Head('.') gives "a".
        /// </summary>
        public static string Head(this string str, string delim, int count = 1)
        {
            var tokens = str.Split(new[] { delim }, StringSplitOptions.None);
            return tokens.Length > count ? string.Join(delim, tokens, 0, count) : str;
        }

        public static string Head(this string str, string delim)
        {
            return Head(str, delim, 1);
        }

        public static string Head(this string str, char delim, int count)
        {
            return Head(str, delim.ToString(), count);
        }

        public static string Head(this string str, char delim)
        {
            return Head(str, delim.ToString(), 1);
        }

        /// <summary>
        /// Returns everything after the first count tokens, or an empty string when there are not
        /// more tokens than that; "a.b.c".Tail('.') gives "b.c".
        /// </summary>
        public static string Tail(this string str, string delim, int count)
        {
            var tokens = str.Split(new[] { delim }, StringSplitOptions.None);
            return tokens.Length > count ? string.Join(delim, tokens, count, tokens.Length - count) : "";
        }

        public static string Tail(this string str, string delim)
        {
            return Tail(str, delim, 1);
        }

        public static string Tail(this string str, char delim, int count)
        {
            return Tail(str, delim.ToString(), count);
        }

        public static string Tail(this string str, char delim)
        {
            return Tail(str, delim.ToString(), 1);
        }

        /// <summary>
        /// The input must first parse as a long. integerStrict then also rejects signs and
        /// whitespace, so "-5" and " 5" fail it.
        /// </summary>
        public static bool IsNumeric(this string str, bool integerStrict = false)
        {
            if (!long.TryParse(str, out _)) return false;
            if (!integerStrict) return true;
            foreach (var c in str)
            {
                if (!Numbers.Contains(c)) return false;
            }
            return true;
        }

        public static StringBuilder Append(this StringBuilder stringBuilder, string format, params object[] args)
        {
            stringBuilder.Append(string.Format(format, args));
            return stringBuilder;
        }

        /// <summary>
        /// Doubles single quotes for SQL literals; null or empty input becomes an empty string.
        /// </summary>
        public static string? Sqlify(this string str)
        {
            return string.IsNullOrEmpty(str) ? "" : str.Replace("'", "''");
        }

        /// <summary>
        /// Adds any missing square brackets, so "x" and "[x" both become "[x]".
        /// </summary>
        public static string SqlFieldEscape(this string str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            if (!str.StartsWith("[")) str = "[" + str;
            if (!str.EndsWith("]")) str += "]";
            return str;
        }

        public static string UnSqlify(this string str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            if (str.Contains("''") == false) return str;
            return str.Replace("''", "'");
        }

        /// <summary>
        /// Existing % and _ are bracketed so that SQL LIKE treats them as literal characters, and
        /// already bracketed ones are collapsed back. After that, * and ? from the user become the
        /// LIKE wildcards % and _.
        /// </summary>
        public static string? ReplaceWildcards(this string? s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            s = s.Replace(string.Format("{0}", ProcentagePlaceholder), string.Format("[{0}]", ProcentagePlaceholder));
            s = s.Replace(string.Format("{0}", UnderscorePlaceholder), string.Format("[{0}]", UnderscorePlaceholder));
            s = s.Replace(string.Format("[[{0}]]", ProcentagePlaceholder), string.Format("[{0}]", ProcentagePlaceholder));
            s = s.Replace(string.Format("[[{0}]]", UnderscorePlaceholder), string.Format("[{0}]", UnderscorePlaceholder));

            // der Anwender sucht also nicht nach * oder ?
            // prozent und unterstrich werden also im string escaped und für die suche wieder erzeugt
            s = s.Replace(StarPlaceholder, ProcentagePlaceholder);
            s = s.Replace(QuestionmarkPlaceholder, UnderscorePlaceholder);
            return s;
        }

        public static string? ReplaceFirst(this string? input, string? pattern, string? replacement)
        {
            // Matching is ordinal, so the comparison is case and culture insensitive to neither.
            var i = input.IndexOf(pattern, StringComparison.Ordinal);
            return i < 0 ? input : input.Remove(i, pattern.Length).Insert(i, replacement);
        }

        public static string? ReplaceLast(this string? input, string? pattern, string? replacement)
        {
            var i = input.LastIndexOf(pattern, StringComparison.Ordinal);
            return i < 0 ? input : input.Remove(i, pattern.Length).Insert(i, replacement);
        }

        internal static string Reverse(this string str)
        {
            return new string(str.ToArray().Reverse().ToArray());
        }

        public static string RemoveApostrophes(this string str)
        {
            if (str.StartsWith(@"'")) str = str.Substring(1);
            if (str.EndsWith(@"'")) str = str.Remove(str.Length - 1);
            return str;
        }

        public static string RemoveDoubleQuotes(this string str)
        {
            if (str.StartsWith(@"""")) str = str.Substring(1);
            if (str.EndsWith(@"""")) str = str.Remove(str.Length - 1);
            return str;
        }

        // ReSharper disable once InconsistentNaming
        public static string ReplaceIs(this string str, string pattern, string replacement)
        {
            int i, found;
            var count = i = 0;
            var myDest = str.ToUpper();
            var myFind = pattern.ToUpper();

            // The buffer is sized for the worst case, where every pattern-length slice is
            // replaced; when the replacement is shorter, the extra is clamped to zero. An empty
            // pattern divides by zero here.
            var reUsableLength = (str.Length / pattern.Length) * (replacement.Length - pattern.Length);
            char[] chars = new char[str.Length + Math.Max(0, reUsableLength)];

            while ((found = myDest.IndexOf(myFind, i)) != -1)
            {
                for (var ii = i; ii < found; ii++)
                {
                    chars[count++] = str[ii];
                }
                for (var ii = 0; ii < replacement.Length; ii++)
                {
                    chars[count++] = replacement[ii];
                }

                i = found + pattern.Length;
            }

            // If nothing was found, the original instance is returned as is.
            if (i == 0)
                return str;

            for (var ii = i; ii < str.Length; ii++)
            {
                chars[count++] = str[ii];
            }

            return new string(chars, 0, count);
        }

        public static string ReplaceBracketedChars(this string str)
        {
            // {CRLF} must be replaced before {CR} and {LF}; otherwise it would turn into separate
            // CR and LF fragments.
            return str.ReplaceIs("{CRLF}", "\r\n").ReplaceIs("{CR}", "\r").ReplaceIs("{LF}", "\n").ReplaceIs("{TAB}", "\t").ReplaceIs("{Space}", " ");
        }

        public static string? ReplaceControlChars(this string? str)
        {
            return str?.Replace("\b", "").Replace("\n", "").Replace("\r", "").Replace("\a", "").Replace("\t", "").Replace("\v", "").Replace("\f", "");
        }

        public static bool IsValidUrl(this string? str)
        {
            if (string.IsNullOrEmpty(str)) return false;

            try
            {
                var uri = new Uri(str);
                // Any absolute URI that is not a file URI counts as a URL; relative strings throw
                // and yield false.
                return !uri.IsFile;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // ReSharper disable once InconsistentNaming
        public static bool IsValidTimestemp(this string? s)
        {
            // An empty value counts as valid, meaning the timestamp is optional.
            if (string.IsNullOrEmpty(s)) return true;
            return ParseTimestemp(s) != null;
        }

        // ReSharper disable once InconsistentNaming
        public static DateTime? ParseTimestemp(this string s)
        {
            // Only the exact format yyyy-MM-dd HH:mm:ss.fff is accepted, using the current
            // culture's calendar settings.
            return DateTime.TryParseExact(s, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out DateTime d)
                ? d
                : (DateTime?)null;
        }

        public static bool IsFilePath(this string? str)
        {
            if (string.IsNullOrEmpty(str)) return false;

            try
            {
                var uri = new Uri(str);
                return uri.IsFile;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string? ConvertTemplatedValues(this string? value)
        {
            // Without a security token, placeholders are left untouched. {Username} is filled with
            // the user id as well.
            var securityToken = SecurityToken.FromThread();
            if (securityToken == null)
            {
                return value;
            }
            return value.Replace("{User-ID}", securityToken.UserId)
                .Replace("{Username}", securityToken.UserId)
                .Replace("{yyyy}", $"{DateTime.Now:yyyy}")
                .Replace("{yy}", $"{DateTime.Now:yy}")
                .Replace("{MM}", $"{DateTime.Now:MM}")
                .Replace("{dd}", $"{DateTime.Now:dd}")
                .Replace("{hh}", $"{DateTime.Now:hh}")
                .Replace("{HH}", $"{DateTime.Now:HH}")
                .Replace("{mm}", $"{DateTime.Now:mm}")
                .Replace("{ss}", $"{DateTime.Now:ss}")
                .Replace("{ms}", DateTime.Now.Millisecond.ToString(CultureInfo.InvariantCulture))
                .Replace("{mandator-id}", securityToken.MandantId.ToString());
        }

        public static string ConvertTemplatedSelectionValues(this string value, string installId,
            string userId, string userName, string selectionName, string selectionFilter, string selectionList)
        {
            return value.Replace("{User-ID}", userId)
                .Replace("{Username}", userName)
                .Replace("{SelectionName}", selectionName)
                .Replace("{SelectionFilter}", selectionFilter)
                .Replace("{SelectionList}", selectionList);
        }

        /// <summary>
        /// Bubble sort on a copy of the list. The comparer may return int, long, double or decimal;
        /// any other type throws InvalidCastException. Each pass stops at the last swap position.
        /// </summary>
        public static IList<string> BubbleSort(this IList<string> strings, Func<string, string, object> comparer)
        {
            var list = strings.ToList(); ;
            var n = list.Count;
            do
            {
                var newN = 0;
                for (var i = 1; i < n; i++)
                {
                    var comp = comparer.Invoke(list[i - 1], list[i]);
                    var compInt = 0;
                    switch (comp)
                    {
                        case int _:
                            compInt = (int)comp;
                            break;
                        case long _:
                            compInt = (int)(long)comp;
                            break;
                        case double _:
                            // Fractional results truncate toward zero, so 0.5 counts as equal and
                            // causes no swap.
                            compInt = (int)(double)comp;
                            break;
                        case decimal _:
                            compInt = (int)(decimal)comp;
                            break;
                        default:
                            throw new InvalidCastException($"Don't know how to cast {comp.GetType()} to int");
                    }
                    if (compInt > 0)
                    {
                        var tmp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = tmp;
                        newN = i;
                    }
                }
                n = newN;
            } while (n > 0);

            return list;
        }

        /// <param name="value"></param>
        /// <param name="pattern">e.g "," for Semicolon (with or without spaces and tabs)</param>
        /// <returns>count of matches</returns>
        /// <example>count_Semikolon = [Value].Count("(\s|\t)*,(\s|\t)*")</example>
        public static int Count(this string value, string pattern)
        {
            var compiledRegex = new Regex(pattern);
            return compiledRegex.Matches(value).Count;
        }

        /// <summary>
        /// Check {filename} after rootpath!
        /// Check {ext} after {filename}!
        /// Checks {#} after {filename} and {ext}
        /// </summary>
        /// <param name="stringToParse"></param>
        /// <param name="rootpath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string? Parse(this string stringToParse, string? rootpath, string fileName = "")
        {
            var tmp = stringToParse.ConvertTemplatedValues();
            tmp = tmp.Replace("{filename}", System.IO.Path.GetFileNameWithoutExtension(fileName));

            if (tmp.Contains("{ext}"))
            {
                tmp = tmp.Replace("{ext}", string.Empty);
                tmp = Path.ChangeExtension(tmp, Path.GetExtension(fileName));
            }

            var start = tmp.IndexOf("{#", StringComparison.Ordinal);
            var end = -1;
            if (start > -1) end = tmp.IndexOf("}", start, StringComparison.Ordinal);

            var strDynString = string.Empty;

            // The first {#...} token sets the width: "{###}" yields numbers 001 to 998. The first
            // number whose file does not exist under rootpath is used.
            if (start >= 0 && end >= start + 1)
            {
                strDynString = tmp.Substring(start, end - start + 1);
            }

            if (string.IsNullOrEmpty(strDynString) && tmp.Contains("{#}"))
            {
                strDynString = @"{#}";
            }

            // NOTE: only the first {#} token will be parsed (otherwise we would need a loop)!
            // replace {#} token with number
            if (!string.IsNullOrEmpty(strDynString))
            {
                var count = Count(strDynString, "#");
                if (count > 0)
                {
                    var x = "";
                    var parseStr = "";
                    for (var i = 0; i < count; i++)
                    {
                        x += "9";
                        parseStr += "0";
                    }

                    var max = int.Parse(x);
                    var dest = tmp;
                    var found = false;

                    // The loop stops before max, so 999 is never tried for width 3; when every
                    // candidate exists, an ArgumentException is thrown.
                    for (var i = 1; i < max; i++)
                    {
                        tmp = tmp.Replace(strDynString, i.ToString(parseStr));

                        if (!File.Exists(rootpath != null ? Path.Combine(rootpath, tmp) : tmp))
                        {
                            found = true;
                            break;
                        }
                        tmp = dest;
                    }

                    if (!found)
                    {
                        throw new ArgumentException();
                    }
                }
            }

            if (rootpath != null)
            {
                tmp = Path.Combine(rootpath, tmp);
            }

            return tmp;
        }

        public static string Right(this string str, int length)
        {
            if (string.IsNullOrEmpty(str) || length < 1) return "";
            if (length >= str.Length) return str;
            return str.Substring(str.Length - length);
        }

        public static string Left(this string str, int length)
        {
            if (string.IsNullOrEmpty(str) || length < 1) return "";
            if (length >= str.Length) return str;
            return str.Substring(0, length);
        }

        /// <summary>
        /// start is one-based, as in VB Mid; a start of 0 or below throws from Substring. A
        /// negative length returns the rest of the string.
        /// </summary>
        public static string Mid(this string str, int start, int length = -1)
        {
            if (string.IsNullOrEmpty(str) || start > str.Length || length == 0) return "";
            var tmp = str.Substring(start - 1);
            if (length < 0 || length >= tmp.Length) return tmp;
            return tmp.Left(length);
        }

        public static string StrReverse(this string str)
        {
            return string.IsNullOrEmpty(str) ? "" : str.Reverse();
        }

        public static string CleanPathFromExplorerPasteGarbage(this string path)
        {
            // Removes the quotes that pasting a path from Explorer adds at both ends.
            return string.IsNullOrEmpty(path) ? path : path.Trim('"');
        }

        public static string AppendString(this string str, string strToAdd, int count)
        {
            for (int i = 0; i < count; i++)
            {
                str += strToAdd;
            }
            return str;
        }
    }
}
