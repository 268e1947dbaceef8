using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// Is simply a container class containing a SQL statement.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("SQL: {HumanReadableSQL}")]
    public sealed class Statement
    {
        /// <summary>
        /// Constructor with SQL string. Parameter and options are initializes with a default value.
        /// </summary>
        /// <param name="sql">The SQL string with placeholders for parameters.</param>
        public Statement(string sql)
        {
            this.Sql = sql;
            // Parameter and ParameterTyps are never null after any constructor.
            this.Parameter = new Dictionary<string, object>();
            this.ParameterTyps = new Dictionary<string, int>();
            this.RestrictionOptions = null;
        }
        /// <summary>
        /// Constructor with SQL string and parameter dictionary. The options are initialized with a default value.
        /// </summary>
        /// <param name="sql">The SQL string with placeholders for parameters.</param>
        public Statement(string sql, Dictionary<string, object> parameter)
            : this(sql, null, parameter)
        { }
        /// <summary>
        /// Constructor with SQL string, options, and parameter dictionary.
        /// </summary>
        /// <param name="sql">The SQL string with placeholders for parameters.</param>
        /// <param name="options">Optional restriction options for this statement</param>
        public Statement(string sql, RestrictionSet options, Dictionary<string, object> parameter)
        {
            this.Sql = sql;
            this.Parameter = parameter ?? new Dictionary<string, object>();
            this.ParameterTyps = new Dictionary<string, int>();
            this.RestrictionOptions = options;
        }
        /// <summary>
        /// Constructor with SQL string, options and parameter list.
        /// </summary>
        /// <param name="sql">The SQL string with placeholders for parameters.</param>
        /// <param name="options">Optional restriction options for this statement</param>
        /// <param name="arguments">Array of parameters and the given values.</param>
        public Statement(string sql, RestrictionSet options, params SqlArg[] arguments)
            : this(sql)
        {
            // This replaces the dictionary set by this(sql). A later argument with the same Key
            // overwrites an earlier one.
            this.Parameter = new Dictionary<string, object>();
            foreach (SqlArg arg in arguments)
                Parameter[arg.Key] = arg.Value;
            this.RestrictionOptions = options;
        }
        /// <summary>
        /// Constructor with SQL strings and parameter lists (for prepared mutli inserts).
        /// </summary>
        /// <param name="sql">The SQL string with placeholders for parameters.</param>
        /// <param name="parameterLists">List of parameter dictionaries.</param>
        public Statement(string sql, ICollection<Dictionary<string, object>> parameterLists)
        {
            // Get entry count.
            int i = 0;

            // Clone parameter dictionarys woth new suffix.
            Dictionary<string, object> newParams = new Dictionary<string, object>();
            this.ParameterTyps = new Dictionary<string, int>();
            // Appends one "(...)" group per dictionary, with keys suffixed by the row index. With
            // sql "INSERT INTO t VALUES " and two rows of @a and @b, the result is "INSERT INTO t
            // VALUES (@a0, @b0), (@a1, @b1)". An empty collection leaves sql unchanged.
            foreach (Dictionary<string, object> dic in parameterLists)
            {
                sql += "(";
                int k = 0;
                foreach (KeyValuePair<string, object> item in dic)
                {
                    if (k != 0)
                        sql += ", ";
                    sql += string.Format("{0}{1}", item.Key, i);
                    // Add throws ArgumentException when two suffixed names collide: key "@a1" in
                    // row 1 and key "@a" in row 11 both give "@a11".
                    newParams.Add(item.Key + i.ToString(CultureInfo.InvariantCulture), item.Value);
                    k++;
                }
                sql += ")";
                i++;
                // A separator goes between groups but never after the last one.
                if (i != parameterLists.Count)
                    sql += ", ";
            }
            this.Sql = sql;
            this.Parameter = newParams;
            this.RestrictionOptions = null;
        }
        public RestrictionSet RestrictionOptions { get; set; }
        /// <summary>
        /// The SQL string.
        /// </summary>
        public string Sql { get; private set; }

        /// <summary>
        /// The sql with parameter values plugged in.
        /// </summary>
        public string HumanReadableSQL
        {
            get
            {
                string sql = this.Sql;
                foreach (var para in Parameter)
                {
                    // Each key is substituted as plain text, in the dictionary's enumeration
                    // order.
                    if (para.Value == null)
                        sql = sql.Replace(para.Key, "NULL");
                    else if (para.Value is string)
                        sql = sql.Replace(para.Key, "'" + Util.SqlEscape((string)para.Value) + "'");
                    else if (para.Value is Guid)
                        sql = sql.Replace(para.Key, "'" + para.Value + "'");
                    else if (para.Value is DateTime)
                    {
                        DateTime t = (DateTime)para.Value;
                        // Seconds precision in the invariant culture; milliseconds are dropped.
                        string s = t.ToString("yyyy-MM-dd' 'HH:mm:ss", CultureInfo.InvariantCulture);
                        sql = sql.Replace(para.Key, "'" + s + "'");
                    }
                    else
                        sql = sql.Replace(para.Key, para.Value.ToString());
                }
                return sql;
            }
        }
        /// <summary>
        /// The dictionary of parameters and values.
        /// </summary>
        public Dictionary<string, object> Parameter { get; private set; }
        /// <summary>
        /// The dictionary of parameter values and types.
        /// </summary>
        public Dictionary<string, int> ParameterTyps { get; private set; }
        /// <summary>
        /// The Sql code and all parameters as humane readble string.
        /// </summary>
        /// <returns>The HumanReasableSQL string in case of no exception else the normal statement string.</returns>
        public override string ToString()
        {
            // Falls back to the raw Sql if building the readable text throws, for example from a
            // value's ToString, so ToString itself does not throw for that reason.
            try
            {
                return HumanReadableSQL;
            }
            catch (Exception)
            {
                return Sql;
            }
        }
    }
}
