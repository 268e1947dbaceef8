/*
 * Shared string constants for web packages: two icon names, and folder names including one rooted
 * virtual path for web pages.
 */
namespace CyroTix.Server.VfmApi.Lib.Web
{
    public static class WebFiles
    {
        public const string WebFoldersImageName = "folder";

        public const string NewWebFileIconName = "document_new";
        public const string VirtualWebPagesFolder = "/Wave/WebPages";
        public const string WebFilesFolder = "asp";
        public const string PackagesFolder = "Packages";
    }
}
