using System;

namespace CyroTix.Server.CoreApi.Lib.Model.Reauthentication
{
    public static class ReauthHelper
    {
        /// <summary>
        /// Identifies the device by machine name, so repeated logins from the same host map to one
        /// entry.
        /// </summary>
        public static string CreateDeviceId()
        {
            // Do not use Auth.GetClient when going login repeatedly by windows system or web browser -
            // the client identifier changes

            return Environment.MachineName;
        }
    }
}
