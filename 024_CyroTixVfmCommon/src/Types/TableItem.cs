namespace CyroTix.Vfm.Common.Types
{
    /// <summary>
    /// A table offered for selection: its display name and its table number. A picker shows it
    /// by its name.
    /// </summary>
    public class TableItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableItem"/> class.
        /// </summary>
        public TableItem(string name, int? tableNo)
        {
            Name = name;
            TableNo = tableNo;
        }

        /// <summary>
        /// The display name of the table.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The table number.
        /// </summary>
        public int? TableNo { get; }

        /// <inheritdoc />
        public override string ToString() => Name;
    }
}
