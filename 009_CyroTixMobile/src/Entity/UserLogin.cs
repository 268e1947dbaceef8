namespace CyroTix.Mobile.Entity
{
    using System;
    using SQLite;

    /// <summary>
    /// Class containing the user login informations
    /// </summary>
    public class UserLogin
    {
        /// <summary>
        /// Gets or sets the user login name
        /// </summary>
        /// <value>The user login name</value>
        [PrimaryKey]
        [Column("login")]
        public string Login { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is latest used
        /// </summary>
        [Column("isLatestUsed")]
        public bool IsLatestUsed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is compact
        /// </summary>
        [Column("isCompact")]
        public bool IsCompact { get; set; }

        /// <summary>
        /// Gets or sets the last access date.
        /// </summary>
        /// <value>The last access date.</value>
        [Column("lastAccessDate")]
        public DateTime LastAccessDate { get; set; }
    }
}
