/*
 * Declares copying a text string to the clipboard.
 */
namespace CyroTix.Mobile.Interface.Service
{
    public interface IClipboardService
    {
        void CopyToClipboard(string text);
    }
}
