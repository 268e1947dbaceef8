using CyroTix.Toolkit.Enums;

namespace CyroTix.Db.Connectionlib.SQL
{
    /// <summary>
    /// And and Or combine this condition with another into a SqlWhereConditionSet.
    /// </summary>
    public interface ISqlWhereCondition
    {
        JoinOperators JoinOperator { get; set; }

        SqlWhereConditionSet And(ISqlWhereCondition other);

        SqlWhereConditionSet Or(ISqlWhereCondition other);

    }
}
