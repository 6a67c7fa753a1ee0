/*
 * Hosts a web page in a WebView and answers requests the page makes by navigating to special URLs.
 * WebView_Navigating cancels those navigations and replies through JavaScript. A scan request
 * opens a modal barcode scanner and calls ScanCall with the code or an empty string. An image
 * request takes each listed id from a cache or the server and calls WebViewLoadImage. URLs with
 * either payment prefix go to the system launcher. The hardware back button and the back image
 * share one rule: step back in web history, otherwise close the modal page.
 */
using Plugin.Permissions;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Runtime.CompilerServices;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeRegPage : ContentPage
    {
        /// <summary>
        /// Set by Page_Appearing after the first appearance, so later appearances leave the
        /// orientation and the loaded page alone.
        /// </summary>
        public bool IsLoaded = false;
        /// <summary>
        /// Address loaded on first appearance; the empty default leaves the WebView source
        /// untouched.
        /// </summary>
        public string Url = "";
        public FreeRegPage()
        {
            InitializeComponent();

            this.Appearing += this.Page_Appearing;
            WebView.Navigating += WebView_Navigating;

            // Tapping the back image acts like the hardware back button.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) =>
            {
                OnBack(s, e);
            };
            BackImg.GestureRecognizers.Add(tgr);
        }

        async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Stays true unless a barcode is read, so closing the scanner any other way sends an
            // empty result to the page.
            bool isCancel = true;
            string key = "xaml:scan";
            if (e.Url.IndexOf(key) != -1)
            {
                e.Cancel = true;
                // For xaml:scan:field the split gives xaml, scan and field, so func is field; for
                // plain xaml:scan it stays empty. func goes back to ScanCall so the page can tell
                // which request the result answers.
                var ss = e.Url.Split(':');
                var func = "";
                if (ss.Length > 2)
                {
                    func = ss[2];
                }

                StackLayout StackL = new StackLayout();
                StackL.HorizontalOptions = LayoutOptions.FillAndExpand;
                StackL.VerticalOptions = LayoutOptions.FillAndExpand;


                ZXing.Mobile.MobileBarcodeScanningOptions option = new ZXing.Mobile.MobileBarcodeScanningOptions();
                option.DisableAutofocus = false;
                option.TryHarder = false;
                option.TryInverted = false;

                ZXingScannerPage scanPage = new ZXingScannerPage(option);

                Button stopButton = new Button
                {
                    Text = "停止扫描条码",

                };
                stopButton.Command = new Command(async () =>
                {
                    scanPage.IsScanning = false;
                    await Navigation.PopModalAsync();
                });


                scanPage.OnScanResult += async (result) =>
                {
                    // Empty reads are ignored and scanning goes on.
                    if (result.Text == null || result.Text == "")
                    {
                        return;
                    }

                    scanPage.IsScanning = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Cleared before the pop so the Disappearing handler does not also send an
                        // empty result.
                        isCancel = false;
                        Global.Beep();
                        Navigation.PopModalAsync();

                        var js = $@"ScanCall('{EscapeJs(func)}','{EscapeJs(result.Text)}')";
                        WebView.Eval(js);
                    });
                };

                scanPage.Disappearing += async (obj, ee) =>
                {
                    if (isCancel)
                    {
                        var js = $@"ScanCall('{EscapeJs(func)}','')";
                        WebView.Eval(js);
                    }

                };

                // Scanning starts only after the scanner page is shown.
                await this.Navigation.PushModalAsync(scanPage);

                scanPage.IsScanning = true;
            }
            else if (e.Url.IndexOf("alipay") == 0 || e.Url.IndexOf("weixin") == 0)
            {
                // URLs starting with either prefix are handed to the system so the matching app
                // opens instead of the WebView.
                e.Cancel = true;

                try
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                }
                catch (Exception ex)
                {

                }

            }
            else if (e.Url.IndexOf("xaml:LoadImage") != -1)
            {
                e.Cancel = true;

                var idList = await WebView.EvaluateJavaScriptAsync("PassData()");

                // The page's PassData returns a comma-separated id list; "a,,b" gives a, an empty
                // entry that is skipped, and b.
                var strs = idList.Split(',');

                foreach (var id in strs)
                {
                    if (id != "")
                    {

                        // The cache is looked up and filled by id.
                        var localimg = Cache.GetFile(id);
                        if (localimg != null)
                        {
                            // The cache holds bare base64, so the data URL prefix is added on each
                            // read.
                            localimg = $@"data:image/png;base64,{localimg}";
                        }
                        else
                        {
                            try
                            {
                                var http = new HttpClient();
                                var url = Global.WebAppAddress + "Home/GetObject?id=" + id;
                                // Any failure of the download leaves localimg null and the page
                                // receives an empty string.
                                Byte[] bytes = await http.GetByteArrayAsync(url);
                                if (bytes != null)
                                {
                                    var base64 = Convert.ToBase64String(bytes);
                                    localimg = $@"data:image/png;base64,{base64}";
                                    // Only the base64 text is cached, matching the read path
                                    // above.
                                    Cache.AddFile(id, base64);
                                }
                                else
                                {
                                    await DisplayAlert("错误", $@"无法获取服务器保存的图片文件。", "关闭");
                                }
                            }
                            catch
                            {

                            }
                        }


                        // Every non-empty id gets a callback, and an id with no image sends an
                        // empty string.
                        var js = $@"WebViewLoadImage('{EscapeJs(id)}','{EscapeJs(localimg ?? "")}')";

                        WebView.Eval(js);
                    }
                }


            }
        }
        /// <summary>
        /// Escapes a value for a single-quoted JavaScript string: a'b becomes a\'b, a line break
        /// becomes \n, and &lt; and &gt; become \x3c and \x3e so markup in the value can't end the
        /// script. Backslashes are escaped first so the ones added later are not doubled.
        /// </summary>
        private static string EscapeJs(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029").Replace("<", "\\x3c").Replace(">", "\\x3e");
        }
        private void Page_Appearing(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                // Orientation handling is set up once, on first appearance.
                DependencyService.Get<IOrientationHandler>().AutoOrientation();

                //如果传入指定网址，则直接跳转到指定网址
                if (this.Url != "")
                    WebView.Source = new UrlWebViewSource { Url = this.Url };


                this.IsLoaded = true;
            }
        }
        protected override bool OnBackButtonPressed()
        {


            if (WebView.CanGoBack)
            {
                WebView.GoBack();
            }
            else
            {
                Navigation.PopModalAsync();

            }

            // Returning true marks the press as handled, so the system never runs its own back
            // action.
            return true;
        }
        void OnBack(object sender, EventArgs e)
        {
            if (WebView.CanGoBack)
            {
                WebView.GoBack();
            }
            else
            {
                Navigation.PopModalAsync();

            }
        }

    }
}
