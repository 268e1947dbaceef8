namespace CyroTix.Mobile.Entity
{
    using SQLite;

    /// <summary>
    /// Class containing the server and port number informations
    /// </summary>
    public class ServerAddress
    {
        /// <summary>
        /// Gets or sets the address, optionally with scheme and port.
        /// </summary>
        /// <value>The address.</value>
        [PrimaryKey]
        [Column("address")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is latest used.
        /// </summary>
        /// <value><c>true</c> if this instance is latest  used; otherwise, <c>false</c>.</value>
        [Column("isLatestUsed")]
        public bool IsLatestUsed { get; set; }
    }
}
