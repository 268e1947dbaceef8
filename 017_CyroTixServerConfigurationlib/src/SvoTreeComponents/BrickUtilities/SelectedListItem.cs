using System;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;

namespace CyroTix.Server.Configuration.Lib.SvoTreeComponents.BrickUtilities
{
    /// <summary>
    /// The list entry a table design is bound to: the tables its rows are read from and the
    /// argument every row's editor takes.
    /// </summary>
    [Serializable]
    public class SelectedListItem
    {
        /// <summary>
        /// Object or catalog table the rows belong to; -1 for none.
        /// </summary>
        public int ObjCatTableNo { get; set; } = -1;

        /// <summary>
        /// Transaction table the rows belong to; -1 for none.
        /// </summary>
        public int TransTableNo { get; set; } = -1;

        /// <summary>
        /// Table the rows are read from; -1 for none.
        /// </summary>
        public int TableNo { get; set; } = -1;

        /// <summary>
        /// Argument definition handed (as a copy) to each row editor.
        /// </summary>
        public EditorArgumentDefinition Argument { get; set; } = new EditorArgumentDefinition();
    }
}
