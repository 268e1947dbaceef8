using CyroTix.Toolkit.Enums;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// Interface for common functionalitiy.
    /// </summary>
    public interface ISqlWhereCondition
    {
        /// <summary>
        /// Union with any other condition by AND operator.
        /// </summary>
        /// <param name="other">The other condition.</param>
        /// <returns>A Condition set which contians this and the other conditions.</returns>
        SqlWhereConditionSet And(ISqlWhereCondition other);
        /// <summary>
        /// Union with any other condition by OR operator.
        /// </summary>
        /// <param name="other">The other condition.</param>
        /// <returns>A Condition set which contians this and the other conditions.</returns>
        SqlWhereConditionSet Or(ISqlWhereCondition other);
        /// <summary>
        /// String representation of this condition.
        /// </summary>
        /// <returns>Returns this condition's string representation.</returns>
        string ToString();

        /// <summary>
        /// The join statement before this condition
        /// </summary>
        JoinOperators JoinOperator { get; set; }
    }
}
