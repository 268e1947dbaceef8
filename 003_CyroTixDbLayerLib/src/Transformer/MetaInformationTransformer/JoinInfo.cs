namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using Parser;

    /// <summary>
    ///   This extension holds information about Joins
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplayValue}")]
    public class JoinInfo : IJoinInfo
    {
        /// <summary>
        ///   Gets or sets the _and clause.
        /// </summary>
        public string AndClause { get; set; }

        /// <summary>
        ///   Gets or sets the _join type.
        /// </summary>
        public string JoinType { get; set; }

        /// <summary>
        ///   Gets or sets the _left table alias.
        /// </summary>
        public string LeftTableAlias { get; set; }

        /// <summary>
        ///   Gets or sets the _left table join fields.
        /// </summary>
        public List<string> LeftTableJoinFields { get; set; }

        /// <summary>
        ///   Gets or sets the _left table name.
        /// </summary>
        public string LeftTableName { get; set; }

        /// <summary>
        ///   Gets or sets the _left table nr.
        /// </summary>
        public int LeftTableNr { get; set; }

        /// <summary>
        ///   Gets or sets the _right table alias.
        /// </summary>
        public string RightTableAlias { get; set; }

        /// <summary>
        ///   Gets or sets the _right table join fields.
        /// </summary>
        public List<string> RightTableJoinFields { get; set; }

        /// <summary>
        ///   Gets or sets the _right table name.
        /// </summary>
        public string RightTableName { get; set; }

        /// <summary>
        ///   Gets or sets the _right table nr.
        /// </summary>
        public int RightTableNr { get; set; }

        /// <summary>
        ///   Gets or sets the _on stmt.
        /// </summary>
        public string OnStmt { get; set; }

        /// <summary>
        ///   Gets or sets the ulfi tables for left join table.
        /// </summary>
        public int[] UlfiTablesForLeftJoinTable { get; set; }

        /// <summary>
        ///   Gets or sets the ulfi tables for right join table.
        /// </summary>
        public int[] UlfiTablesForRightJoinTable { get; set; }

        /// <summary>
        /// Gets the debugger display value.
        /// </summary>
        private string DebuggerDisplayValue
        {
            // Renders the value shown in the debugger, for example "Orders.Id - Items", followed
            // by the right table's join fields. Each join field is appended with a leading dot.
            get
            {
                // A null left name becomes empty, and a null right name concatenates as empty.
                // Null field lists are skipped, so a partly filled instance can still be
                // displayed.
                var dbgVal = this.LeftTableName ?? string.Empty;
                if (this.LeftTableJoinFields != null)
                {
                    dbgVal = this.LeftTableJoinFields.Aggregate(dbgVal, (current, jf) => current + ("." + jf));
                }

                dbgVal += " - " + this.RightTableName;
                if (this.RightTableJoinFields != null)
                {
                    dbgVal = this.RightTableJoinFields.Aggregate(dbgVal, (current, jf) => current + ("." + jf));
                }

                return dbgVal;
            }
        }
    }
}
