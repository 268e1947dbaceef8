/*
 * Loads licenses verified against the Wave certificate, either from the data directory the admin
 * API reports for an install or from a given file path.
 */
using System;
using CyroTix.Framework.Logging;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.License.Serialization;

namespace CyroTix.Db.Connection.License
{
    public class WaveLicenseFactory : ILicenseFactory
    {
        public ILicense CreateLicenseForInstallId(string installId)
        {
            var path = CallableFactory.Call<IAdminApi>().GetDataPath(installId);

            return JsonLicenseSerializer.FromDirectory(path, LicenseHelper.GetWaveCertificate());
        }

        public ILicense CreateLiceseFromFile(string path)
        {
            try
            {
                return JsonLicenseSerializer.FromFile(path, LicenseHelper.GetWaveCertificate());
            }
            catch (Exception e)
            {
                // A failed file read is logged with its path and rethrown with throw;, which keeps
                // the original exception and stack trace; a directory load gets no such logging.
                LogWrapper.LogException(e, "unable to read license from: " + path, LogCategories.Error);

                throw;
            }
        }
    }
}
