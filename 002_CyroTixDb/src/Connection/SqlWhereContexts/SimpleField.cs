using System;

namespace CyroTix.Db.Connection.SqlWhereContexts
{
    /// <summary>
    /// A field of a search: field id, its table and, for catalog fields, the field id in the source
    /// table. Equal by value, so it serves as a dictionary key (SearchContext.Priorities).
    /// </summary>
    [Serializable]
    public class SimpleField : IEquatable<SimpleField>
    {
        public int FId { get; set; }

        public int TableNo { get; set; }

        public int SourceFId { get; set; }

        public SimpleField(int fId, int tableNo, int sourceFId)
        {
            FId = fId;
            TableNo = tableNo;
            SourceFId = sourceFId;
        }

        public bool Equals(SimpleField other)
        {
            return other != null && FId == other.FId && TableNo == other.TableNo && SourceFId == other.SourceFId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SimpleField);
        }

        public override int GetHashCode()
        {
            return (FId * 397 ^ TableNo) * 397 ^ SourceFId;
        }
    }
}
