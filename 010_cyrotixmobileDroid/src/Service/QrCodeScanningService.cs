/*
 * Opens the ZXing camera scanner with localized guidance text above and below the frame. It
 * returns the decoded text, or an empty string when the scan yields no result.
 */
using CyroTix.Mobile.Interface.Service;
using CyroTix.MultiLang;
using System;
using System.Threading.Tasks;
using ZXing;
using ZXing.Mobile;

namespace cyrotix.mobile.Droid.Service
{
  public class QrCodeScanningService : IQrCodeScanningService
  {
    public async Task<string> ScanAsync()
    {
      var scanner = new MobileBarcodeScanner { TopText = LangHelper.T("8833#Strichcode innerhalb des Rahmens anpassen"), BottomText = LangHelper.T("8834#Strichcode im Rahmen halten") };
      var result = await scanner.Scan();

      return result == null ? string.Empty : result.Text;
    }
  }
}
