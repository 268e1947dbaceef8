// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerView, ZXing.Result), which no package registry serves here.
// Only the members the app calls. There is no camera here: a result reaches OnScanResult only through RaiseScanResult.
using Xamarin.Forms;

namespace ZXing
{
    /// <summary>
    /// A decoded barcode.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Result"/> class.
        /// </summary>
        public Result(string text)
        {
            Text = text;
        }

        /// <summary>
        /// The decoded text.
        /// </summary>
        public string Text { get; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Handler of a scanned barcode.
    /// </summary>
    public delegate void ScanResultDelegate(Result result);

    /// <summary>
    /// Camera view that scans barcodes while <see cref="IsScanning"/> is set.
    /// </summary>
    public class ZXingScannerView : View
    {
        /// <summary>
        /// Raised for each barcode read while scanning.
        /// </summary>
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// Whether the camera analyses frames.
        /// </summary>
        public bool IsScanning { get; set; }

        /// <summary>
        /// Whether the torch is on.
        /// </summary>
        public bool IsTorchOn { get; set; }

        /// <summary>
        /// Reports a read barcode to the handlers; ignored while not scanning.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            if (IsScanning)
                OnScanResult?.Invoke(result);
        }
    }
}
