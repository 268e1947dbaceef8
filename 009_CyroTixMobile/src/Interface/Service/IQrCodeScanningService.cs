/*
 * Declares an asynchronous QR code scan that yields its result as a string.
 */
using System.Threading.Tasks;

namespace CyroTix.Mobile.Interface.Service
{
    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
