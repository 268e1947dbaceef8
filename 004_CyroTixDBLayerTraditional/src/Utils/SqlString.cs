using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using CyroTix.Db.Connectionlib.SQL;

namespace CyroTix.DBLayer.Traditional.Utils
{
    /// <summary>
    /// Represents an SQL String to execute. It uses the C#/.NET syntax for specifying the
    /// target parameters.
    /// </summary>
    [Serializable]
    public sealed class SqlString
    {
        private static readonly Regex WithParamsRegex = new Regex("{([0-9]+)}", RegexOptions.Compiled);
        private readonly object[] _orgArgs;

        private readonly string _orgString;

        /// <summary>
        /// Creates an empty SqlString instance.
        /// </summary>
        public SqlString()
        {
            _orgString = "";
            _orgArgs = new object[0];
        }

        /// <summary>
        /// Creates an SqlString from a C# String with parameters like string.Format would do it.
        /// Please note that SqlStrings can contain SQL-expressions with format parameters that collides
        /// with the normal C# Syntax, e.g. when you use LIKE passing 'SQL-like parameters' containing a '%'.
        /// '%' has to be a format string for DB2
        /// </summary>
        /// <param name="orgString">The SQL-Statement with C# parameters.</param>
        /// <param name="args">Parameters.</param>
        public SqlString(string orgString, params object[] args)
        {
            // The caller's array is used as it is and its null entries are overwritten with "", so
            // the caller sees that change.
            _orgArgs = args;

            for (var i = 0; i < _orgArgs.Length; i++)
            {
                if (_orgArgs[i] == null)
                {
                    _orgArgs[i] = "";
                }
            }

            _orgString = orgString;
        }

        /// <summary>
        /// Appends a SQL Sting to this SQL-String.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public SqlString Add(SqlString str)
        {
            // The appended statement's placeholders are shifted past this statement's arguments:
            // "@0" with two existing arguments becomes "@2".
            var tmpString = OrgString + WithParamsRegex.Replace(ReorderArguments(str.OrgString, _orgArgs.Length),
                m => "{" + (int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) + _orgArgs.Length) + "}");

            var arguments = new List<object>(_orgArgs);
            arguments.AddRange(str._orgArgs);

            return new SqlString(tmpString, arguments.ToArray());
        }

        /// <summary>
        /// Appends a string to the SQL-String.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public SqlString Add(string str)
        {
            // Raw text is appended unchanged; any @N in it refers to this statement's own
            // arguments.
            return new SqlString(OrgString + str, _orgArgs);
        }

        /// <summary>
        /// Obsolete: Returns a parameter as object by its name.
        /// </summary>
        /// <param name="key">Key of the Parameter to retrieve.</param>
        /// <returns>The object supplied by Key.</returns>
        public object GetParameter(string key)
        {
            // Always returns null.
            return null;
        }

        /// <summary>
        /// Obsolete: Retrieves the argument found at the given index
        /// </summary>
        /// <param name="pos">Index of the argument.</param>
        public object GetOleParameter(int pos)
        {
            // Always returns null.
            return null;
        }

        /// <summary>
        /// The arguments used to construc the instance.
        /// </summary>
        public object[] Arguments => _orgArgs;

        /// <summary>
        /// The original sql-string.
        /// </summary>
        public string OrgString => _orgString;

        /// <summary>
        /// Creates a formatted string with all arguments replaced in the "{0}"-Syntax (string.Format) as well
        /// as a matching array of all parameters. The arguments have to match the order of the parameters.     
        /// </summary>
        /// <returns></returns>
        public Tuple<string, object[]> CreateFormattedString()
        {
            // Nested SqlString arguments are flattened: the argument slot receives the nested text
            // with renumbered placeholders, and the nested arguments are appended after it.
            var args = new List<object>(_orgArgs);
            var clonedArgs = (object[]) _orgArgs.Clone();

            // Make sure we also have the arguments of arguments...
            for (var i = 0; i < clonedArgs.Length; i++)
            {
                if (_orgArgs[i] is SqlString str)
                {
                    var tuple = str.CreateFormattedString();
                    // The numbering is shifted by the current length of the argument list, so
                    // several nested statements do not collide.
                    args[i] = ReorderArguments(tuple.Item1, args.Count);
                    args.AddRange(tuple.Item2);
                }
            }

            var replaceArgs = args.ToArray();

            // string.Format inserts the nested text for {i}; braces in the SQL that are not
            // placeholders make it throw FormatException.
            return new Tuple<string, object[]>(string.Format(OrgString, replaceArgs), replaceArgs);
        }

        /// <summary>
        /// Retrieves a classical SQL-String with SQL-Parameters. That is N-Parameters from the form @N, 
        /// where N are numbers.
        /// </summary>
        /// <returns></returns>
        public string GetReplacedString()
        {
            // Inlines the argument values as literals in place of @N; placeholders inside '...'
            // quotes are ignored.
            var formattedString = CreateFormattedString();
            var placeHolders = ParsePlaceHolders(formattedString.Item1);
            var offset = 0;
            var resultingString = formattedString.Item1;

            foreach (var placeHolder in placeHolders)
            {
                var parameterStr = "";
                // A placeholder number with no matching argument throws.
                if (formattedString.Item2.Length <= placeHolder.Number)
                {
                    throw new FormatException("the sql string: " + _orgString + " doesnt not have an argument with number: " + placeHolder.Number);
                }

                var arg = formattedString.Item2[placeHolder.Number];
                if (arg is Guid guid)
                {
                    parameterStr = "'" + guid + "'";
                }
                else if (arg is DateTime time)
                {
                    // Dates are inlined as 'yyyy-MM-dd HH:mm:ss', so milliseconds are lost.
                    parameterStr = "'" + time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                }
                else
                {
                    // Strings are inserted without quotes or escaping.
                    parameterStr = Convert.ToString(arg, CultureInfo.InvariantCulture);
                }

                resultingString = resultingString.Substring(0, placeHolder.Begin + offset) + parameterStr + resultingString.Substring(placeHolder.End + offset, resultingString.Length - (placeHolder.End + offset));
                // The offset keeps later placeholder positions valid: replacing "@1" with "42"
                // adds 0, and with "'x'" adds 1.
                offset += parameterStr.Length - (placeHolder.End - placeHolder.Begin);
            }

            return resultingString;
        }

        /// <summary>
        /// Retrieves the default GetReplacedString Value.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetReplacedString();
        }

        private Tuple<string, Dictionary<string, object>> GetSimpleStatement()
        {
            var parameters = new Dictionary<string, object>();
            var result = CreateFormattedString();
            if (result.Item2 == null)
            {
                return new Tuple<string, Dictionary<string, object>>(result.Item1, parameters);
            }

            // Arguments that were flattened from nested statements keep their own entries under
            // their new numbers.
            for (var i = 0; i < result.Item2.Length; i++)
            {
                parameters["@" + i] = result.Item2[i];
            }

            var placeholders = ParsePlaceHolders(result.Item1);
            var removedItems = new List<string>();
            foreach (var param in parameters)
            {
                if (placeholders.All(x => "@" + x.Number != param.Key))
                {
                    removedItems.Add(param.Key);
                }
            }

            foreach (var removedItem in removedItems)
            {
                parameters.Remove(removedItem);
            }

            return new Tuple<string, Dictionary<string, object>>(result.Item1, parameters);
        }

        public Tuple<string, SqlArgSet> GetStatementArgSet()
        {
            var statement = GetSimpleStatement();
            return new Tuple<string, SqlArgSet>(statement.Item1, new SqlArgSet(statement.Item2));
        }

        /// <summary>
        /// Converts a given SQL Statement to fit to a 'WITH PARAMS' Statement.
        /// </summary>
        /// <param name="sql">The sql statement to convert.</param>
        /// <returns></returns>
        public static string ConvertWithParamsSyntax(string sql)
        {
            // "a = {0}" becomes "a = @0".
            return WithParamsRegex.Replace(sql, "@$1");
        }

        public static Tuple<string, object[]> OleReplace(string sql, object[] args)
        {
            var placeHolders = ParsePlaceHolders(sql);
            var actualParameters = new List<object>();
            var offset = 0;
            foreach (var placeHolder in placeHolders)
            {
                sql = sql.Substring(0, placeHolder.Begin + offset) + "?" + sql.Substring(placeHolder.End + offset, sql.Length - (placeHolder.End + offset));
                actualParameters.Add(args[placeHolder.Number]);
                offset += 1 - (placeHolder.End - placeHolder.Begin);
            }

            return new Tuple<string, object[]>(sql, actualParameters.ToArray());
        }

        /// <summary>
        /// Parses an sql string for all its sql-placeholders. Handles ''
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        internal static List<PlaceHolder> ParsePlaceHolders(string sql)
        {
            var retVal = new List<PlaceHolder>();
            if (string.IsNullOrEmpty(sql))
            {
                return retVal;
            }

            var currentPos = 0;
            var begin = 0;
            var quoted = false;
            var startFound = false;
            do
            {
                var c = sql[currentPos++];
                if (c == '\'')
                    quoted = !quoted;
                // A lone '@' with no digits after it throws FormatException.
                if (!startFound && !quoted && c == '@')
                {
                    begin = currentPos;
                    startFound = true;
                }
                else if (startFound)
                {
                    if (c < '0' || c > '9')
                    {
                        var value = sql.Substring(begin, currentPos - begin - 1);
                        if (string.IsNullOrEmpty(value))
                        {
                            throw new FormatException("invalid sql placeholder found in: " + sql);
                        }

                        if (!int.TryParse(value, out var number))
                        {
                            throw new FormatException("invalid sql placeholder found in: " + sql);
                        }

                        retVal.Add(new PlaceHolder(begin - 1, currentPos - 1, number));
                        startFound = false;
                        // Handles back-to-back placeholders such as "@1@2", where the '@' that
                        // ends one placeholder starts the next.
                        if (!quoted && c == '@')
                        {
                            begin = currentPos;
                            startFound = true;
                        }
                    }
                }
            } while (currentPos < sql.Length);

            // A placeholder at the very end of the string is completed here, with End equal to the
            // string length.
            if (!startFound)
            {
                return retVal;
            }

            {
                var value = sql.Substring(begin, currentPos - begin);
                if (string.IsNullOrEmpty(value))
                {
                    throw new FormatException("invalid sql placeholder found in: " + sql);
                }

                if (!int.TryParse(value, out var number))
                {
                    throw new FormatException("invalid sql placeholder found in: " + sql);
                }

                retVal.Add(new PlaceHolder(begin - 1, currentPos, number));
                return retVal;
            }
        }

        public static string ReorderArguments(string sql, int newOffset)
        {
            var placeHolders = ParsePlaceHolders(sql);
            var offset = 0;
            foreach (var placeHolder in placeHolders)
            {
                var newArg = "@" + (placeHolder.Number + newOffset);
                sql = sql.Substring(0, placeHolder.Begin + offset) + newArg + sql.Substring(placeHolder.End + offset, sql.Length - (placeHolder.End + offset));
                offset += newArg.Length - (placeHolder.End - placeHolder.Begin);
            }

            return sql;
        }

        internal struct PlaceHolder
        {
            public int Begin;
            public int End;
            public int Number;

            public PlaceHolder(int begin, int end, int number)
            {
                Begin = begin;
                End = end;
                Number = number;
            }
        }
    }
}
