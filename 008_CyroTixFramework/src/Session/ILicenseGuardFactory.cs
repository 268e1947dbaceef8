using CyroTix.Toolkit.License;

namespace CyroTix.Framework.Session
{
    /// <summary>
    /// Gives the licence guard of an installation (registered in the container).
    /// </summary>
    public interface ILicenseGuardFactory
    {
        /// <summary>
        /// The guard for the installation; without <paramref name="license"/> the installation's
        /// licence is fetched. Without any licence a guard that grants nothing is returned.
        /// </summary>
        ILicenseGuard Create(string installId, ILicense license = null);
    }
}
