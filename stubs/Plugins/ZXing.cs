// Stand-in for the ZXing.Net.Mobile.Forms package: the scanner page has no camera; the code it reads
// is handed to it by the device's side (the host's `scan TEXT` command or a test) through RaiseScanResult.
using Xamarin.Forms;

namespace ZXing
{
    public class Result
    {
        public string Text { get; set; }
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(ZXing.Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        public ZXingScannerPage()
        {
            Title = "Scan";
        }

        public void RaiseScanResult(string text)
        {
            if (IsScanning)
                OnScanResult?.Invoke(new ZXing.Result { Text = text });
        }
    }
}
