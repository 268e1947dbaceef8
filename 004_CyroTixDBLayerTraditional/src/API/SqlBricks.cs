/*
 * Builds SQL condition fragments by joining SqlString pieces: parenthesised groups, AND/OR joins,
 * IN lists, column markers, parameterised values, equality with NULL handling, negation and
 * comparisons. Each SqlString-returning method grows its text through Add. Each string-returning
 * method wraps its string inputs in SqlString, calls the matching SqlString method and returns
 * ToString of the result. The inequality method reuses the equality and negation builders. Every
 * method takes env, but none of them reads it.
 */
using CyroTix.DBLayer.Traditional.Utils;
using ZalroNor.Context;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Vfm.Common.StateTables;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.API
{
    public sealed class SqlBricks : ISqlBricksScripting
    {
        /// <summary>
        /// The class has no instance fields, so this one shared object serves every caller.
        /// </summary>
        public static ISqlBricksScripting Instance = new SqlBricks();

        /// <summary>
        /// Joins the parts with AND inside parentheses, with a space on each side. Parts a and b
        /// give " (a AND b) ", one part gives " (a) ", and none gives " () ". The separator goes
        /// only between parts, never after the last one.
        /// </summary>
        public SqlString SqlAndNew(IAppContext env, params SqlString[] and)
        {
            SqlString sql = new SqlString(" (");

            for (int i = 0; i < and.Length; i++)
            {
                sql = sql.Add(and[i]);

                if (i < and.Length - 1)
                {
                    sql = sql.Add(" AND ");
                }
            }

            sql = sql.Add(") ");

            return sql;
        }

        /// <summary>
        /// Same layout as the AND join but with OR, so parts a and b give " (a OR b) ".
        /// </summary>
        public SqlString SqlOrNew(IAppContext env, params SqlString[] or)
        {
            SqlString sql = new SqlString(" (");

            for (int i = 0; i < or.Length; i++)
            {
                sql = sql.Add(or[i]);

                if (i < or.Length - 1)
                {
                    sql = sql.Add(" OR ");
                }
            }

            sql = sql.Add(") ");

            return sql;
        }

        /// <summary>
        /// Wraps one fragment, so x becomes " (x) ".
        /// </summary>
        public SqlString SqlNew(IAppContext env, SqlString sql)
        {
            SqlString result = new SqlString(" (");

            return result.Add(sql).Add(") ");
        }

        /// <summary>
        /// The column name is inserted as raw text. Column X with values 1 and 2 gives " (X IN (1,
        /// 2)) ", and with no values the list stays empty, " (X IN ()) ".
        /// </summary>
        public SqlString SqlInNew(IAppContext env, string column, params SqlString[] sqlIn)
        {
            SqlString result = new SqlString(" (");

            result = result.Add(column + " IN (");

            for (int i = 0; i < sqlIn.Length; i++)
            {
                result = result.Add(sqlIn[i]);

                if (i < sqlIn.Length - 1)
                {
                    result = result.Add(", ");
                }
            }

            result = result.Add(")) ");

            return result;
        }

        /// <summary>
        /// Emits a #Column(...)# marker instead of a column name. defNo 3 and fId 7 give "
        /// #Column(3, 7)# ", and a default of 0 adds a third argument, " #Column(3, 7, 0)# ". A
        /// null or empty default is left out.
        /// </summary>
        public SqlString SqlColumnNew(IAppContext env, int defNo, int fId, string defaultValue)
        {
            SqlString result = new SqlString(" #Column(" + defNo + ", " + fId);

            if (!string.IsNullOrEmpty(defaultValue))
            {
                result = result.Add(", " + defaultValue);
            }

            result = result.Add(")# ");

            return result;
        }

        public SqlString SqlValueNew(IAppContext env, FieldValue value)
        {
            // The field definition found by the value's table number and field id converts the
            // value to its database form.
            object dbValue = DefUtils.Field(value.DefDbTableNo, value.FId).FormatLhToDb(value.Value);

            // The text is only the placeholder @0. The converted value, or the string NULL when
            // conversion yields null, is passed as the constructor's second argument.
            return new SqlString($"@0", dbValue ?? "NULL");
        }

        /// <summary>
        /// A missing fragment, or one whose trimmed text is exactly NULL (case-sensitive), counts
        /// as SQL NULL, since a plain = never matches NULL. Two NULL sides give the always-true "
        /// 1=1 ", one NULL side gives " (other) IS NULL ", and otherwise the result is " (a)=(b) ".
        /// </summary>
        public SqlString SqlEqualsNew(IAppContext env, SqlString value1, SqlString value2)
        {
            bool value1Null = value1 == null || value1.ToString().Trim() == "NULL";
            bool value2Null = value2 == null || value2.ToString().Trim() == "NULL";

            if (value1Null && value2Null)
            {
                return new SqlString(" 1=1 ");
            }
            else
            {
                SqlString result = new SqlString(" ");

                if (value1Null)
                {
                    result = result.Add("(");
                    result = result.Add(value2);
                    result = result.Add(") IS NULL ");
                }
                else if (value2Null)
                {
                    result = result.Add("(");
                    result = result.Add(value1);
                    result = result.Add(") IS NULL ");
                }
                else
                {
                    result = result.Add("(");
                    result = result.Add(value1);
                    result = result.Add(")=(");
                    result = result.Add(value2);
                    result = result.Add(") ");
                }

                return result;
            }
        }

        /// <summary>
        /// Negates the equality result, so two NULL sides give NOT ( 1=1 ) and one NULL side gives
        /// NOT ( (x) IS NULL ).
        /// </summary>
        public SqlString SqlUnequalsNew(IAppContext env, SqlString value1, SqlString value2)
        {
            return SqlNotNew(env, SqlEqualsNew(env, value1, value2));
        }

        public SqlString SqlNotNew(IAppContext env, SqlString value)
        {
            SqlString sql = new SqlString("NOT (");

            return sql.Add(value).Add(")");
        }

        /// <summary>
        /// Writes smaller on the left, so a and b give "((a)&lt;(b))".
        /// </summary>
        public SqlString SqlGreaterThanNew(IAppContext env, SqlString smaller, SqlString greater)
        {
            SqlString sql = new SqlString("((");

            return sql.Add(smaller).Add(")<(").Add(greater).Add("))");
        }

        public SqlString SqlGreaterEqualThanNew(IAppContext env, SqlString smaller, SqlString greater)
        {
            SqlString sql = new SqlString("((");

            return sql.Add(smaller).Add(")<=(").Add(greater).Add("))");
        }

        /// <summary>
        /// The parameters come greater first, yet smaller is still written on the left. Greater g
        /// and smaller s give "((s)&lt;(g))", the same shape as the Greater variants.
        /// </summary>
        public SqlString SqlSmallerThanNew(IAppContext env, SqlString greater, SqlString smaller)
        {
            SqlString sql = new SqlString("((");

            return sql.Add(smaller).Add(")<(").Add(greater).Add("))");
        }

        public SqlString SqlSmallerEqualThanNew(IAppContext env, SqlString greater, SqlString smaller)
        {
            SqlString sql = new SqlString("((");

            return sql.Add(smaller).Add(")<=(").Add(greater).Add("))");
        }

        public string SqlAnd(IAppContext env, params string[] and)
        {
            return SqlAndNew(env, and.Select(s => new SqlString(s)).ToArray()).ToString();
        }

        public string SqlOr(IAppContext env, params string[] or)
        {
            return SqlOrNew(env, or.Select(s => new SqlString(s)).ToArray()).ToString();
        }

        public string Sql(IAppContext env, string sql)
        {
            return SqlNew(env, new SqlString(sql)).ToString();
        }

        public string SqlIn(IAppContext env, string column, params string[] sqlIn)
        {
            return SqlInNew(env, column, sqlIn.Select(s => new SqlString(s)).ToArray()).ToString();
        }

        public string SqlColumn(IAppContext env, int defNo, int fId, string defaultValue)
        {
            return SqlColumnNew(env, defNo, fId, defaultValue).ToString();
        }

        public string SqlValue(IAppContext env, FieldValue value)
        {
            return SqlValueNew(env, value).ToString();
        }

        public string SqlEquals(IAppContext env, string value1, string value2)
        {
            return SqlEqualsNew(env, new SqlString(value1), new SqlString(value2)).ToString();
        }

        public string SqlUnequals(IAppContext env, string value1, string value2)
        {
            return SqlUnequalsNew(env, new SqlString(value1), new SqlString(value2)).ToString();
        }

        public string SqlNot(IAppContext env, string value)
        {
            return SqlNotNew(env, new SqlString(value)).ToString();
        }

        public string SqlGreaterThan(IAppContext env, string smaller, string greater)
        {
            return SqlGreaterThanNew(env, new SqlString(smaller), new SqlString(greater)).ToString();
        }

        public string SqlGreaterEqualThan(IAppContext env, string smaller, string greater)
        {
            return SqlGreaterEqualThanNew(env, new SqlString(smaller), new SqlString(greater)).ToString();
        }

        public string SqlSmallerThan(IAppContext env, string greater, string smaller)
        {
            return SqlSmallerThanNew(env, new SqlString(greater), new SqlString(smaller)).ToString();
        }

        public string SqlSmallerEqualThan(IAppContext env, string greater, string smaller)
        {
            return SqlSmallerEqualThanNew(env, new SqlString(greater), new SqlString(smaller)).ToString();
        }
    }
}
