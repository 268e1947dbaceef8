namespace CyroTix.Framework
{
    /// <summary>
    /// How the server logs on to the database. With MsWindows the service account is used, so no
    /// database user or password is kept.
    /// </summary>
    public enum DbAuthentication
    {
        /// <summary>
        /// SQL-Server login with database user and password.
        /// </summary>
        MsSql = 0,

        /// <summary>
        /// Windows (integrated) authentication.
        /// </summary>
        MsWindows = 1
    }
}
