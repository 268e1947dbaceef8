/*
 * Declares a callback that receives a QR scan result string.
 */
namespace CyroTix.Mobile.UI.Pages
{
    public delegate void QrScanResultDelegate(string result);
}
