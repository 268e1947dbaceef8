namespace CyroTix.Toolkit.License
{
    /// <summary>
    /// Loads the licenses of installations.
    /// </summary>
    public interface ILicenseFactory
    {
        /// <summary>
        /// Loads (and merges) the license files of the installation; null if there are none.
        /// </summary>
        ILicense CreateLicenseForInstallId(string installId);

        /// <summary>
        /// Loads the license from the file.
        /// </summary>
        ILicense CreateLiceseFromFile(string path);
    }
}
