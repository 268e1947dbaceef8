/*
 * Reads the ShowGlobalData flag from the first entry of the install's access manager.
 */
using CyroTix.Restricts.Restriction;
using CyroTix.Server.Configuration.Lib.Util;

namespace CyroTix.Server.Configuration.Util
{
    public class RestrictsConfiguration : IRestrictsConfiguration
    {
        public bool ShowGlobalData(string installId)
        {
            return SvoAccessManager.Instance(installId)[0].BoolEntry("General.Data.ShowGlobalData");
        }
    }
}
