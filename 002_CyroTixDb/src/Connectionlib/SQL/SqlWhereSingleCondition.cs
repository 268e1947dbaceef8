using System;
using CyroTix.DbLayer.Lib;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// Represents a single where condition in a Sql statement
    /// </summary>
    [Serializable]
    public class SqlWhereSingleCondition : SqlArg, ISqlWhereCondition
    {
        /// <summary>
        /// Constructor to create a condition
        /// </summary>
        /// <param name="tblNo">Table number for the where column</param>
        /// <param name="key">The column</param>
        /// <param name="value">The value of the column</param>
        /// <param name="op">The compare operator</param>
        public SqlWhereSingleCondition(int tblNo, string key, object value, CompareOperators op)
            : base(key, value)
        {
            this.TblNo = tblNo;
            this.Op = op;
            // A new condition has no join operator until a condition set assigns one.
            this.JoinOperator = JoinOperators.None;
        }
        /// <summary>
        /// Table number for the where column
        /// </summary>
        public int TblNo { get; set; }
        /// <summary>
        /// Compare operator
        /// </summary>
        public CompareOperators Op { get; set; }
        /// <summary>
        /// The join statement before this condition
        /// </summary>
        public JoinOperators JoinOperator { get; set; }

        /// <summary>
        /// Union with any other condition by AND operator
        /// </summary>
        /// <param name="other">The other condition</param>
        /// <returns>A Condition set which contians this and the other conditions.</returns>
        public SqlWhereConditionSet And(ISqlWhereCondition other)
        {
            // Returns a new AND set holding this condition, with other added through the
            // collection initializer's Add. Neither operand is changed.
            return new SqlWhereConditionSet(JoinOperators.AND, this) { other };
        }
        /// <summary>
        /// Union with any other condition by OR operator
        /// </summary>
        /// <param name="other">The other condition</param>
        /// <returns>A Condition set which contians this and the other conditions.</returns>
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
            // TblNo -1 means no explicit table. Key "Name", Op Equal and Value 5 give "[Name] =
            // 5"; with TblNo 3 they give "#column(3, Name)# = 5". Value is never quoted.
            if (this.TblNo == -1)
                return $"[{Key}] {this.CompareOperatorToString()} {Value}"; // This condition has no explicite table.
            else
                return $"#column({this.TblNo}, {Key})# {this.CompareOperatorToString()} {Value}"; // This condition has an explicte table.
        }

        private string CompareOperatorToString()
        {
            switch (this.Op)
            {
                case CompareOperators.Equal:
                    return "=";
                case CompareOperators.NotEqual:
                    return "!=";
                case CompareOperators.Like:
                    return "LIKE";
                case CompareOperators.IsNull:
                    return "IS NULL";
                default:
                    // Operators without a case fall back to the enum member name.
                    return this.Op.ToString();
            }
        }
    }
}
