/*
 * Static string helpers for three jobs: rewriting XML namespace text and URL query strings,
 * splitting, reversing and XOR-ing strings, and reading or editing command-line argument arrays.
 * In those arrays a switch is '-' followed by a name, and its value, if any, is the next element.
 * The argument helpers share that convention but match differently: ArgExist, the string and int
 * ParseArg and ParseArgArray ignore case, while RemoveArgument, AddOrReplaceArgument, the bool
 * ParseArg and ParseFlagArg compare exactly. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CyroTix.Toolkit
{
    public sealed class CommonString
    {
        /// <summary>
        /// Microsoft is using a wrong schema for their xml content
        /// http://www.w3.org/2001/XMLSchema
        /// instead of
        /// http://www.w3.org/2001/XMLSchema-instance
        /// 
        /// This function replaces some content to parse xml again
        /// </summary>
        /// <param name="content"></param>
        /// <returns>replaced content</returns>
        public static string FixMsNameSpaces(string content)
        {
            // Null or empty input comes back as given.
            if (string.IsNullOrEmpty(content))
                return content;
            // Only the exact text, with both declarations in xsd-then-xsi order and one space
            // between them, is matched, and every such occurrence is rewritten to xsi-then-xsd
            // order.
            return content.Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"");
        }

        /// <summary>
        /// Splits at each split character that is not escaped, and the escape characters stay in
        /// the pieces. An escape toggles the escaped state, so a doubled escape cancels itself, and
        /// any other character clears it. Example with ',' and '\': a\,b,c gives "a\,b" and "c",
        /// while a\\,b gives "a\\" and "b".
        /// </summary>
        public static string[] SplitWithEscape(String cmd, char splitChar, char escapeChar)
        {
            // A null string gives an empty array, while an empty string gives one empty element
            // from the final Add.
            if (cmd == null)
                return new string[0];
            var list = new List<string>();
            // idx is the position of the last split, starting at -1 so the first piece begins at
            // index 0.
            var idx = -1;
            var escaped = false;
            for (var i = 0; i < cmd.Length; ++i)
            {
                var c = cmd[i];
                if (c == splitChar && !escaped)
                {
                    // Leading or consecutive split characters produce empty pieces, and nothing is
                    // trimmed.
                    list.Add(cmd.Substring(idx + 1, i - idx - 1));
                    idx = i;
                }
                else
                {
                    if (c == escapeChar)
                    {
                        escaped = !escaped;
                    }
                    else
                    {
                        escaped = false;
                    }
                }
            }

            // The text after the last split is always added, even when empty, so n unescaped
            // splits give n + 1 pieces.
            list.Add(cmd.Substring(idx + 1, cmd.Length - idx - 1));

            return list.ToArray();
        }


        /// <summary>
        /// Replaces the first occurence of search in the text with the replacement and returns the new full replacement
        /// </summary>
        /// <param name="text"></param>
        /// <param name="search"></param>
        /// <param name="replace"></param>
        /// <returns>Replaced string</returns>
        public static string ReplaceFirst(string text, string search, string replace)
        {
            // The search is ordinal, comparing chars exactly, and an empty search matches at 0 so
            // replace is prepended. Example: "a-b-c" with "-" and "+" gives "a+b-c", and with no
            // match the text comes back unchanged.
            var pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        public static string Reverse(string val)
        {
            // Enumerable.Reverse reverses the UTF-16 chars one by one, so "abc" becomes "cba".
            return new string(val.Reverse().ToArray());
        }

		/// <summary>
		/// Removes the first "argument=" pair together with one separator. Traced: removing "a"
		/// from "p?a=1&amp;b=2" keeps '?' and drops the following '&amp;', giving "p?b=2". From
		/// "p?b=2&amp;a=1" it drops the preceding '&amp;', giving "p?b=2". From "p?a=1" it drops
		/// the '?' as well, giving "p".
		/// </summary>
		public static string RemoveGetArgumentFromUrl(string url, string argument)
		{
			// A null or empty URL yields null, and an empty argument name leaves the URL
			// unchanged.
			if (string.IsNullOrEmpty(url))
				return null;

			if (string.IsNullOrEmpty(argument))
				return url;

		    // The ordinal search takes the first place where the name is followed by '='.
		    var indexOfArgument = url.IndexOf(argument + "=", StringComparison.Ordinal);
			if (indexOfArgument < 0)
				return url;

		    var indexOfNextArgument = url.IndexOf("&", indexOfArgument, StringComparison.Ordinal);
			// IndexOf gives -1 when no '&' follows the pair, so the value is taken to run to the
			// end of the URL.
			if (indexOfNextArgument < indexOfArgument)
				indexOfNextArgument = url.Length;

			// When the pair directly follows '?' and more text comes after it, the '?' is kept and
			// the '&' after the value is skipped. Otherwise the character before the pair is
			// removed along with it.
			if (url.Substring(indexOfArgument - 1, 1) == "?" && !string.IsNullOrEmpty(url.Substring(indexOfNextArgument)))
				return url.Substring(0, indexOfArgument) + url.Substring(indexOfNextArgument + 1);
			return url.Substring(0, indexOfArgument - 1) + url.Substring(indexOfNextArgument);
		}


        /// <summary>
        /// Any element equal to '-' plus par, ignoring case, counts, and a null array counts as
        /// absent.
        /// </summary>
        public static bool ArgExist(string[] args, string par)
        {
            if (args == null) return false;
            par = "-" + par;
            for (var i = 0; i < args.Length; ++i)
            {
                if (String.Compare(args[i], par, StringComparison.OrdinalIgnoreCase) == 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the first element equal to '-' plus key, case-sensitive. Unless keyOnly is set,
        /// it also removes the element right after it, whatever that holds. Example: ["-a", "1",
        /// "-b"] with key "a" gives ["-b"], or ["1", "-b"] with keyOnly.
        /// </summary>
        public static string[] RemoveArgument(string[] args, string key, bool keyOnly = false)
        {
            try
            {
                var list = new List<string>(args);
                var keyContent = "-" + key;
                var idx = -1;
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i] == keyContent)
                    {
                        idx = i;
                        break;
                    }
                }

                // Without a match the copy is returned unchanged.
                if (idx < 0 || idx >= list.Count)
                {
                    return list.ToArray();
                }
                list.RemoveAt(idx);

                // A key in last position has no following element to remove.
                if (idx >= list.Count || keyOnly)
                {
                    return list.ToArray();
                }

                list.RemoveAt(idx);

                return list.ToArray();
            }
            catch (Exception ex)
            {
                // Any exception, such as the List constructor's for a null args, is logged and the
                // input array itself is returned.
                CyroTix.Framework.Logging.LogWrapper.LogException(ex, "unable to remove argument", CyroTix.Framework.Logging.LogCategories.Error);
                return args;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. An existing key keeps its position; the value
        /// after it is replaced, or inserted when none follows.
        /// </summary>
        public static string[] AddOrReplaceArgument(string[] args, string key, string value = null)
        {
            // The copy leaves the caller's array untouched. With a null value, an existing key is
            // left as it is.
            var list = new List<string>(args);

            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] == "-" + key)
                {
                    if (value != null)
                    {
                        // When the key is the last element or is followed by another switch, the
                        // value is inserted after it instead of replacing an element.
                        if (i + 1 < list.Count && !list[i + 1].StartsWith("-"))
                            list[i + 1] = value;
                        else
                            list.Insert(i + 1, value);
                    }
                    return list.ToArray();
                }
            }

            // A new key is appended at the end, followed by its value when one is given. Example:
            // ["-a", "1"] with key "b" and value "2" gives ["-a", "1", "-b", "2"].
            list.Add("-" + key);
            if (value != null)
            {
                list.Add(value);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Joins the elements with one space after each, skipping nulls and wrapping any element
        /// that contains a space in double quotes, so the result ends with a space. Example:
        /// ["run", "my file"] gives run "my file" plus a trailing space.
        /// </summary>
        public static string CommandLineString(string[] args)
        {
            var result = new StringBuilder();
            foreach (var s in args)
            {
                if (s == null)
                {
                    continue;
                }
                if (s.Contains(" "))
                {
                    result.Append("\"" + s + "\"");
                }
                else
                {
                    result.Append(s);
                }
                result.Append(" ");
            }
            return result.ToString();
        }


        /// <summary>
        /// Returns the element after the first match of '-' plus par, ignoring case, whose next
        /// element is not itself a switch. A match followed by a switch is passed over and the
        /// search goes on. Example: ["-n", "-x", "-n", "v"] with "n" gives "v".
        /// </summary>
        public static string ParseArg(string[] args, string par, string defaultValue)
        {
            if (args == null) return defaultValue;
            par = "-" + par;
            // The loop stops before the last element, so a key in last position has no value and
            // falls through to the default.
            for (var i = 0; i < args.Length - 1; ++i)
            {
                if (String.Compare(args[i], par, StringComparison.OrdinalIgnoreCase) == 0 && !args[i + 1].StartsWith("-"))
                    return args[i + 1];
            }
            return defaultValue;
        }

        public static int ParseArg(string[] args, string par, int defaultValue)
        {
            if (args == null) return defaultValue;
            par = "-" + par;
            for (var i = 0; i < args.Length - 1; ++i)
            {
                int res;
                // Only a following value that Int32.TryParse accepts counts. Otherwise later
                // occurrences are tried, then the default is used.
                if (String.Compare(args[i], par, StringComparison.OrdinalIgnoreCase) == 0 && Int32.TryParse(args[i + 1], out res))
                    return res;
            }
            return defaultValue;
        }

        /// <summary>
        /// Matching here is exact and case-sensitive. A "-par-" element anywhere forces false,
        /// ahead of "-par".
        /// </summary>
        public static bool ParseArg(string[] args, string par, bool defaultValue)
        {
            if (args == null) return defaultValue;
            par = "-" + par;
            if (args.Any(a => a == par + "-"))
            {
                return false;
            }

            // The switch being present gives true. When it is absent the default decides, so a
            // default of true can be turned off only with "-par-".
            return args.Any(a => a == par) | defaultValue;
        }

        /// <summary>
        /// Reads a switch that may carry a yes/no value. Examples with "v": ["-v"] gives true,
        /// ["-v", "no"] false, ["-v", "maybe"] true, ["-v", "-q"] false, ["-v-"] false, and an
        /// array without "-v" gives initalValue.
        /// </summary>
        public static bool ParseFlagArg(string[] args, string par, bool initalValue)
        {
            // A null array gives false, not initalValue.
            if (args == null) return false;
            par = "-" + par;
            if (args.Any(a => a == par + "-"))
            {
                return false;
            }

            for (var i = 0; i < args.Length; ++i)
            {
                // Only the first exact, case-sensitive match decides the result.
                if (args[i] != par) continue;

                if (i + 1 >= args.Length)
                {
                    return true;
                }

                var next = args[i + 1];
                if (next.StartsWith("-"))
                {
                    return false;
                }

                // Words are compared lower-cased, so "TRUE" and "No" are recognised. Any value
                // outside both lists still counts as true.
                if (next == "1" || next.ToLower() == "true" || next.ToLower() == "yes")
                {
                    return true;
                }

                if (next == "0" || next.ToLower() == "false" || next.ToLower() == "no")
                {
                    return false;
                }

                return true;
            }

            return initalValue;
        }

        /// <summary>
        /// Collects the element after every match, ignoring case, even one that starts with '-'.
        /// Example: ["-f", "a", "-f", "b"] gives ["a", "b"]. With no match the default array is
        /// returned.
        /// </summary>
        public static string[] ParseArgArray(string[] args, string par, string[] defaultValue)
        {
            if (args == null) return defaultValue;
            par = "-" + par;
            var res = new List<string>();
            for (var i = 0; i < args.Length - 1; ++i)
            {
                if (String.Compare(args[i], par, StringComparison.OrdinalIgnoreCase) == 0)
                    res.Add(args[i + 1]);
            }
            if (res.Count == 0)
                return defaultValue;
            return res.ToArray();
        }

        /// <summary>
        /// '+' becomes a space before any escape is decoded, so an encoded "%2b" still ends up as
        /// '+'.
        /// </summary>
        public static string UrlDecode(string str)
        {
            str = str.Replace('+', ' ');

            // Whole runs of consecutive escapes are matched so their bytes decode together. A '%'
            // without two hex digits after it stays as written.
            var regex = new Regex("(%[0-9a-fA-F][0-9a-fA-F])+", RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(str);

            if (matches.Count > 0)
            {
                // Going from the last match backwards also keeps each earlier match's Index valid,
                // since only text after it changes length. Example: "%41%42" is one run and
                // becomes "AB".
                foreach (var match in matches.Cast<Match>().Reverse())
                {
                    // Each run of "%XX" is read as UTF-8 bytes, so a character encoded as several
                    // bytes decodes to itself. Runs are replaced where they stand, from the last
                    // one on, so a decoded '%' never starts a new escape.
                    str = str.Remove(match.Index, match.Length).Insert(match.Index, Encoding.UTF8.GetString(match.Value.Split(new[] { '%' }, StringSplitOptions.RemoveEmptyEntries).Select(hex => Convert.ToByte(hex, 16)).ToArray()));
                }
            }
            return str;
        }

        public static string UrlEncode(string sStr)
        {
            // '%' is escaped first so the percent signs added by later replacements are not
            // escaped again. The lowercase hex is accepted by UrlDecode. Example: "a+b c" gives
            // "a%2bb%20c", which UrlDecode turns back into "a+b c".
            return sStr.Replace("%", "%25")
                        .Replace("\n", "%0a")
                        .Replace("\r", "%0d")
                        .Replace(" ", "%20")
                        .Replace("\"", "%22")
                        .Replace(",", "%2c")
                        .Replace("'", "%27")
                        .Replace(".", "%2e")
                        .Replace("/", "%2f")
                        .Replace(";", "%3b")
                        .Replace("=", "%3d")
                        .Replace("\\", "%5c")
                        .Replace("|", "%7c")
                        .Replace("+", "%2b");
        }

        /// <summary>
        /// XORs every char with key and keeps the low 16 bits, so a second call with the same key
        /// restores the input. Example: 'A' with key 1 becomes '@'.
        /// </summary>
        public static string Cry(string str, int key)
        {
            var array = str.ToArray();
            var list = new List<char>();
            foreach (var c in array)
            {
                list.Add((char) (c ^ key));
            }
            return new string(list.ToArray());
        }
    }
}
