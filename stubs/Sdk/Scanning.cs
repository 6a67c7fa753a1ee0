// Stand-ins for ZXing.Net.Mobile's Forms pages and the scan kit (Galvorio.Hms.Hmsscankit): a scan is
// answered by the code that the device console's `scan` command or a test hands to StandIn.Scanner.
using System;
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool DisableAutofocus { get; set; }
        public bool? TryHarder { get; set; }
        public bool? TryInverted { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(ZXing.Result result);
        public event ScanResultDelegate OnScanResult;
        public ZXingScannerPage(ZXing.Mobile.MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Title = "扫描";
        }
        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; } = true;
        /// <summary>
        /// This does nothing here, unlike ZXing, where it asks the camera to focus.
        /// </summary>
        public void AutoFocus() { }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            StandIn.Scanner.Pending = code =>
            {
                if (IsScanning && IsAnalyzing) OnScanResult?.Invoke(new ZXing.Result(code, null, null, ZXing.BarcodeFormat.QR_CODE));
            };
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsScanning = false;
        }
    }

    /// <summary>Draws a barcode; on the stand-in screen it shows the value it would draw.</summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), "");
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(ZXing.BarcodeFormat), typeof(ZXingBarcodeImageView), ZXing.BarcodeFormat.QR_CODE);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(ZXing.Common.EncodingOptions), typeof(ZXingBarcodeImageView), null);
        public ZXingBarcodeImageView() { BarcodeOptions = new ZXing.Common.EncodingOptions(); }
        public string BarcodeValue { get { return (string)GetValue(BarcodeValueProperty); } set { SetValue(BarcodeValueProperty, value); } }
        public ZXing.BarcodeFormat BarcodeFormat { get { return (ZXing.BarcodeFormat)GetValue(BarcodeFormatProperty); } set { SetValue(BarcodeFormatProperty, value); } }
        public ZXing.Common.EncodingOptions BarcodeOptions { get { return (ZXing.Common.EncodingOptions)GetValue(BarcodeOptionsProperty); } set { SetValue(BarcodeOptionsProperty, value); } }
    }
}

namespace Galvorio.Hms.Ml.Scan
{
    public class HmsScan : Java.Lang.Object, Android.OS.IParcelable
    {
        public HmsScan(string originalValue) { OriginalValue = originalValue; }
        public string OriginalValue { get; }
    }
    public class HmsScanAnalyzerOptions : Java.Lang.Object
    {
        public class Creator
        {
            public HmsScanAnalyzerOptions Create() { return new HmsScanAnalyzerOptions(); }
        }
    }
}

namespace Galvorio.Hms.Scan { public class ScanKit : Java.Lang.Object { } }

namespace Galvorio.Hms.Hmsscankit
{
    public static class ScanUtil
    {
        public const string Result = "SCAN_RESULT";
        public const int Success = 0;
        /// <summary>Opens the scan kit's camera view; the code comes back to the activity's OnActivityResult.</summary>
        public static int StartScan(Activity activity, int requestCode, Galvorio.Hms.Ml.Scan.HmsScanAnalyzerOptions options)
        {
            StandIn.Scanner.Pending = code =>
            {
                var data = new Intent("com.galvorio.hms.scan");
                data.PutExtra(Result, new Galvorio.Hms.Ml.Scan.HmsScan(code));
                activity.DeliverResult(requestCode, Android.App.Result.Ok, data);
            };
            return Success;
        }
    }
}
