/*
 * Groups where conditions under one join operator and renders them as a parenthesized SQL
 * fragment; since a set is itself a condition, sets nest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyroTix.DbLayer.Lib;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// collection of sqlwhereconditions  - used in queries
    /// </summary>
    [Serializable]
    public class SqlWhereConditionSet : List<ISqlWhereCondition>, ISqlWhereCondition
    {
        public SqlWhereConditionSet()
        {
            JoinOperator = JoinOperators.None;
        }

        public SqlWhereConditionSet(JoinOperators joinOp)
        {
            JoinOperator = joinOp;
        }

        public SqlWhereConditionSet(JoinOperators joinOp, ISqlWhereCondition sqlWhereSingleCondition)
            : this(joinOp)
        {
            Add(sqlWhereSingleCondition);
        }

        public SqlWhereConditionSet(JoinOperators joinOp, int tblNo, string key, object value, CompareOperators op)
            : this(joinOp, new SqlWhereSingleCondition(tblNo, key, value, op))
        {
        }

        public JoinOperators JoinOperator { get; set; }

        /// <summary>
        /// Wraps this whole set as one child of a new AND set instead of appending to it, so its
        /// own operator survives: (a OR b).And(c) renders as ((a OR b) AND c).
        /// </summary>
        public SqlWhereConditionSet And(ISqlWhereCondition other)
        {
            return new SqlWhereConditionSet(JoinOperators.AND, this)
            {
                other
            };
        }

        public SqlWhereConditionSet Or(ISqlWhereCondition other)
        {
            return new SqlWhereConditionSet(JoinOperators.OR, this)
            {
                other
            };
        }

        /// <summary>
        /// A set with no conditions, or with operator None, renders as an empty string. Otherwise
        /// the operator's enum name separates the children, so a and b under OR give (a OR b).
        /// </summary>
        public override string ToString()
        {
            if (Count == 0 || JoinOperator == JoinOperators.None) return string.Empty;

            var sb = new StringBuilder("(");

            // The flag turns true after the first child is written, so separators appear only
            // between children.
            var first = false;

            foreach (var sqlWhereCondition in this)
            {
                if (first)
                    sb.AppendFormat(" {0} ", JoinOperator);
                else
                    first = true;

                sb.Append(sqlWhereCondition.ToString());
            }
            sb.Append(")");

            return sb.ToString();
        }
    }
}
