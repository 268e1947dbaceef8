/*
 * Declares an internal class WhereCondition that has no members.
 */
namespace CyroTix.DBLayer.Traditional.WhereConditions
{
    internal class WhereCondition
    {
    }
}
