using System;
using CyroTix.Db.Connectionlib.SQL;

namespace CyroTix.Db.Connectionlib.SqlWhereContexts
{
    /// <summary>
    /// Represents a transfer search context.
    /// </summary>
    [Serializable]
    public class TransSearchContext : CyroTix.Db.Connection.SqlWhereContexts.SearchContext
    {
        /// <summary>
        /// Constructor to create a transfer search context.
        /// </summary>
        /// <param name="transTblNo">Table number of transfer table.</param>
        /// <param name="objectTblNo">Table number of object table.</param>
        /// <param name="parentKey">Key of the parent item.</param>
        public TransSearchContext(int transTblNo, int objectTblNo, Guid parentKey)
            : base(transTblNo)
        {
            // transTblNo goes to the base search context. These two values are get-only and fixed
            // for the life of the object.
            this.ObjectTableNo = objectTblNo;
            this.ParentKey = parentKey;
        }

        /// <summary>
        /// Table number of the searchable items.
        /// </summary>
        public int ObjectTableNo { get; }
        /// <summary>
        /// Key of the parent
        /// </summary>
        public Guid ParentKey { get; }
    }
}
