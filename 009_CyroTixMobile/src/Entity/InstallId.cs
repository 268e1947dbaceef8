namespace CyroTix.Mobile.Entity
{
    using SQLite;

    /// <summary>
    /// Class containing the installation id as a string
    /// </summary>
    public class InstallId
    {
        /// <summary>
        /// Gets or sets the iD.
        /// </summary>
        /// <value>The iD.</value>
        [PrimaryKey]
        [Column("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is latest used.
        /// </summary>
        /// <value><c>true</c> if this instance is latest  used; otherwise, <c>false</c>.</value>
        [Column("isLatestUsed")]
        public bool IsLatestUsed { get; set; }
    }
}
