namespace Brilenor.Ems.Mobile.Droid
{
    public static class Constants
    {
        /// <summary>
        /// The request code of a scan-kit scan; the result comes back to MainActivity.OnActivityResult.
        /// It differs from the WebView file chooser's request code 1.
        /// </summary>
        public const int RequestCodeScanOne = 0x02;
    }
}
