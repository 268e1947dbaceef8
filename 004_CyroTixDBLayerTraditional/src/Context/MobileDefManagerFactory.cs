/*
 * Builds a new MobileDefManager for the install on each call, passing true for preload.
 */
using CyroTix.DefLib.Access;

namespace CyroTix.DBLayer.Traditional.Context
{
    public class MobileDefManagerFactory : IDefManagerFactory
    {
        public IDefManager Create(string installId)
        {
            return new MobileDefManager(installId, true);
        }
    }
}
