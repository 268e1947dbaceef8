/*
 * Properties of one join between a left and a right table, returned in lists by GetMetaJoinInfo.
 * Each side has a table number, name, alias, join field list and Ulfi table array, and the join
 * also carries a join type and ON and AND text.
 */
using System.Collections.Generic;

namespace CyroTix.DbLayer.Lib.Parser
{
    public interface IJoinInfo
    {
        int[] UlfiTablesForLeftJoinTable { get; set; }
        int[] UlfiTablesForRightJoinTable { get; set; }
        string AndClause { get; set; }
        string JoinType { get; set; }
        string LeftTableAlias { get; set; }
        List<string> LeftTableJoinFields { get; set; }
        string LeftTableName { get; set; }
        int LeftTableNr { get; set; }
        string RightTableAlias { get; set; }
        List<string> RightTableJoinFields { get; set; }
        string RightTableName { get; set; }
        int RightTableNr { get; set; }
        string OnStmt { get; set; }
    }
}
