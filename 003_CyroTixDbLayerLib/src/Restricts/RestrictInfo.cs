/*
 * Holds one restriction as plain strings, covering its type, user or group, table, column,
 * operator, restriction text and value, with no behavior of its own.
 */
namespace CyroTix.DbLayer.Lib.Restricts
{
    public class RestrictInfo
    {
        public string Type { get; set; }
        public string User { get; set; }
        public string Group { get; set; }
        public string TableNumber { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string ResOperator { get; set; }
        public string ResString { get; set; }
        public string ResStringStat { get; set; }
        public string Value { get; set; }
        public string Identifier { get; set; }
        public string SingleDbRestriction { get; set; }
    }
}
