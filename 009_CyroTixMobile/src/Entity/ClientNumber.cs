namespace CyroTix.Mobile.Entity
{
    using SQLite;

    /// <summary>
    /// Class containing the clientId as a string
    /// </summary>
    public class ClientNumber
    {
        /// <summary>
        /// Gets or sets the  mandant number.
        /// </summary>
        [PrimaryKey]
        [Column("number")]
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is latest used.
        /// </summary>
        /// <value><c>true</c> if this instance is latest  used; otherwise, <c>false</c>.</value>
        [Column("isLatestUsed")]
        public bool IsLatestUsed { get; set; }
    }
}
