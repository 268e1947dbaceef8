/*
 * Contract for processing a URL with its install, user and PC name.
 */
namespace CyroTix.DBLayer.Traditional.UrlForwarder
{
    public interface IUrlForwarder
    {
        void ProcessUrl(string installId, string userId, string pcName, string url);
    }
}
