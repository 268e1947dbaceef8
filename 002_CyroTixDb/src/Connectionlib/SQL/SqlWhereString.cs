using System;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// Represents a where condition in a Sql statement.
    /// </summary>
    [Serializable]
    public class SqlWhereString : ISqlWhereCondition
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlWhereString()
        {
        }

        /// <summary>
        /// Constructor with the where string
        /// </summary>
        /// <param name="whereString">The where condition</param>
        public SqlWhereString(string whereString)
        {
            this.WhereString = whereString;
        }

        /// <summary>
        /// The sql string in the where.
        /// </summary>
        public string WhereString { get; set; }

        /// <summary>
        /// The join statement before this condition
        /// </summary>
        public JoinOperators JoinOperator { get; set; }

        /// <summary>
        /// Union with any other condition by AND operator
        /// </summary>
        /// <param name="other">The other condition</param>
        /// <returns>A Condition set which contians this and the other conditions</returns>
        public SqlWhereConditionSet And(ISqlWhereCondition other)
        {
            // Returns a new AND set holding this condition, with other added through Add. This
            // instance is not changed.
            return new SqlWhereConditionSet(JoinOperators.AND, this) { other };
        }

        /// <summary>
        /// Union with any other condition by OR operator
        /// </summary>
        /// <param name="other">The other condition</param>
        /// <returns>A Condition set which contians this and the other condition.</returns>
        public SqlWhereConditionSet Or(ISqlWhereCondition other)
        {
            return new SqlWhereConditionSet(JoinOperators.OR, this) { other };
        }

        /// <summary>
        /// This Where condition as string. Useful for debugging.
        /// </summary>
        /// <returns>This Where condition as string</returns>
        public override string ToString()
        {
            // The parentheses keep an inner OR grouped once the condition is joined: "a=1 OR b=2"
            // becomes "(a=1 OR b=2)". A null WhereString gives "()".
            return string.Format("({0})", WhereString);
        }
    }
}
