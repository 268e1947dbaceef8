/*
 * Gives scripts string helpers that mostly return the input or an empty string instead of throwing
 * on null, empty or out-of-range arguments. Head, Tail and Replace hand valid input on to the
 * extension methods Head, Tail and ReplaceIs.
 */
using System;
using System.Linq;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Toolkit.Scripting
{
    public class RubyStringApi
    {
        public string Reverse(String value)
        {
            if (String.IsNullOrEmpty(value))
                return value;
            return new string(value.Reverse().ToArray());
        }

        public string Head(String str, String delim, int count = 1)
        {
            // A count below 1 returns the whole string here, whereas Tail returns an empty string
            // for the same count.
            if (count < 1)
                return str;
            if (String.IsNullOrEmpty(str))
                return str;
            return str.Head(delim, count);
        }
        
        public string Tail(String str, String delim, int count = 1)
        {
            if (count < 1)
                return "";
            if (String.IsNullOrEmpty(str))
                return str;
            return str.Tail(delim, count);
        }

        public string Substring(String str, int startIndex, int length = 0)
        {
            // A negative start returns str unchanged, a start at or past the end returns "", and a
            // positive length is clamped, so Substring("abcdef", 2, 10) gives "cdef"; a length of
            // 0 or less takes the rest of the string.
            if (startIndex < 0)
                return str;
            
            if (String.IsNullOrEmpty(str) || str.Length <= startIndex)
                return "";

            if (length > 0)
                return str.Substring(startIndex, Math.Min(length, str.Length - startIndex));

            return str.Substring(startIndex);
        }

        public string Mid(String str, int startIndex, int length = 0)
        {
            return Substring(str, startIndex, length);
        }

        /// <summary>
        /// str must be non-null and length non-negative; a length beyond the string's length
        /// returns the whole string.
        /// </summary>
        public string Left(String str, int length)
        {
            if (length <= str.Length)
                return str.Substring(0, length);
            return str;
        }

        public string Right(String str, int length)
        {
            if (length <= str.Length)
                return str.Substring(str.Length - length);
            return str;
        }

        public string Replace(String str, String oldValue, String newValue)
        {
            if (String.IsNullOrEmpty(str) || String.IsNullOrEmpty(oldValue))
                return str;
            return str.ReplaceIs(oldValue, newValue ?? "");
        }

        public string Format(string fmt, params object[] args)
        {
            return string.Format(fmt, args);
        }
    }
}
