/*
 * Delegate type for zip events, used by IZipperService.FileAddedToZip.
 */
namespace CyroTix.Toolkit.Util
{
    public delegate void ZipperEventHandler(object sender, ZipperEventArgs e);
}
