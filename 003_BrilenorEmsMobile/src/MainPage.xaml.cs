/*
 * Lets a logged-in worker identify a product card, load the work record the server holds for that
 * card, toggle its procedures in a list, and then submit or abandon it. A card number arrives from
 * the Bluetooth NFC reader, the camera scanner, the manual-input page, or a caller of OnBarcode.
 * ProductCardNo is the shared state read by the fetch, submit, abandon, image-tap and bundle-page
 * handlers. The Submit, Abandon and Modify buttons and the list are switched on and off by each
 * step. A loaded record opens Submit and Abandon, a submit opens only Modify, and an abandon
 * closes everything. First appearance sends an unlogged user to log in; otherwise it checks the
 * server connection in the background.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using Newtonsoft.Json;

using Galvorio.Hms.Hmsscankit;
using Galvorio.Hms.Ml.Scan;

using ZXing;

using Brilenor.Mobile.Device;
using Brilenor.Ems.Mobile.Droid;

namespace Brilenor.Ems.Mobile
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// ZXing scanner page built once in the constructor; its handlers hand a scanned text back
        /// through ProductCardNo and waitHandle.
        /// </summary>
        ZXing.Net.Mobile.Forms.ZXingScannerPage scanPage;

        private BleNfc BleNfc;
        private object lockObject = new object();
        /// <summary>
        /// Auto-reset handle that is signalled when scanPage disappears, so one Set releases one
        /// waiter and resets itself.
        /// </summary>
        EventWaitHandle waitHandle;

        private string ProductCardNo;
        private string BundleImageName;
        private string ProcessFileName;
        private bool IsLoaded;
        private int execCount;
        private bool isGet;

        public bool AllowTap;

        private string _LabelText = "正尝试连接服务…";
        /// <summary>
        /// Bound status text; every setter below raises OnPropertyChanged so the XAML bindings
        /// refresh, which works because BindingContext is this page.
        /// </summary>
        public string LabelText
        {
            get { return _LabelText; }
            set
            {
                _LabelText = value;
                OnPropertyChanged(nameof(LabelText));
            }
        }

        private string _LoginInfo = "";
        public string LoginInfo
        {
            get { return _LoginInfo; }
            set
            {
                _LoginInfo = value;
                OnPropertyChanged(nameof(LoginInfo));
            }
        }

        private string _SubmitText;
        public string SubmitText
        {
            get { return _SubmitText; }
            set
            {
                _SubmitText = value;
                OnPropertyChanged(nameof(SubmitText));
            }
        }

        private WorkRecord _EmployeeWorkRecord;
        public WorkRecord EmployeeWorkRecord
        {
            get { return _EmployeeWorkRecord; }
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged(nameof(EmployeeWorkRecord));
            }
        }

        string _Barcode;
        public string Barcode
        {
            get { return _Barcode; }
            set
            {
                _Barcode = value;
                OnPropertyChanged(nameof(Barcode));
            }
        }

        /// <summary>
        /// Setter mirrors the value into Global.IsPublicDevice, so Global and the bound switch
        /// always hold the same value.
        /// </summary>
        private bool _IsPublicDevice;
        public bool IsPublicDevice
        {
            get { return _IsPublicDevice; }
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged(nameof(IsPublicDevice));
            }
        }

        /// <summary>
        /// Mirrored into Global.IsRememberSelection, which GetMyWorkRecord reads to decide whether
        /// server-side procedure selections are kept.
        /// </summary>
        private bool _IsRememberSelection;
        public bool IsRememberSelection
        {
            get { return _IsRememberSelection; }
            set
            {
                _IsRememberSelection = value;
                Global.IsRememberSelection = value;
                OnPropertyChanged(nameof(IsRememberSelection));
            }
        }


        public MainPage()
        {

            InitializeComponent();

            BindingContext = this;

            // The action buttons stay disabled until GetMyWorkRecord has loaded a record.
            ModifyButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            SubmitButton.IsEnabled = false;

            BleNfc = BleNfc.CreateInstance();
            // ValidBleNo is filled later from Global.BleNo, once the page is set up after login.
            BleNfc.IsLimitedBleNo = true;

            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            ListView.ItemTapped += ListView_ItemTapped;
            // Appends the version name and code, e.g. name "1.2" and code 15 give " V1.2.15".
            Title += $" V{Global.AppVersion.GetVersionName()}.{Global.AppVersion.GetVersionCode()}";
            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            var options = new ZXing.Mobile.MobileBarcodeScanningOptions();
            options.DisableAutofocus = false;
            options.TryHarder = false;
            options.TryInverted = false;
            scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(options);
            scanPage.Disappearing += (sender2, e2) =>
            {
                scanPage.IsScanning = false;
                waitHandle.Set();
            };
            // OnScanResult can fire more than once for one scan; execCount lets only the first
            // non-empty text beep, pop the scanner and set ProductCardNo.
            scanPage.OnScanResult += (result) =>
            {
                if (result.Text == null || result.Text == "")
                    return;
                scanPage.IsScanning = false;
                if (execCount == 0)
                {
                    execCount = 1;
                    Global.PlayAudio("Beep");
                    // Popping a page must run on the UI thread, while scan results arrive off it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.Navigation.PopAsync();
                        ProductCardNo = result.Text;
                    });
                }
            };

            var tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += (s, e) =>
            {
                BundleImage_Tapped(BundleImageName, ProcessFileName);
            };
            // Tapping the product image opens ProcessPage with the names stored by the last
            // GetMyWorkRecord.
            BundleImage.GestureRecognizers.Add(tapRecognizer);

        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {

            // Appearing fires again each time a pushed page is popped. IsLoaded makes the setup
            // run only the first time the page appears logged in.
            if (IsLoaded)
                return;

            IsPublicDevice = Global.IsPublicDevice;
            IsRememberSelection = Global.IsRememberSelection;

            // Without a login, shared devices go to the login page and personal devices go to
            // settings. The rest of the setup runs when the page appears after the login.
            if (!Global.IsLogin)
            {
                Page page;
                if (Global.IsPublicDevice)
                    page = new LoginPage();
                else
                    page = new SettingPage();
                await Navigation.PushAsync(page);
                return;
            }
            IsLoaded = true;

            // Reached only when logged in, so Global.LoginInfo is current for the user who just
            // logged in.
            LoginInfo = Global.LoginInfo;

            if (Global.IsReverseOrientation)
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }

            LabelText = "正尝试连接服务…";
            Task.Run(() =>
            {
                String err = "";
                var isConnected = true;
                isConnected = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (isConnected)
                        LabelText = "已连接服务";
                    else
                    {
                        LabelText = "已断开服务";
                        DisplayAlert("错误", err, "关闭");
                    }
                });
            });

            BleNfc.ValidBleNo = Global.BleNo;
        }

        /// <summary>
        /// Fetches the card's work record, shows any server notice, and may open CreateBundlePage
        /// modally. It then updates the image and buttons and returns the record, or null when the
        /// request fails before deserializing. Requests are waited on with .Result inside this
        /// async method, so the calling thread waits for each response.
        /// </summary>
        private async Task<WorkRecord> GetMyWorkRecord(string cardNo)
        {
            WorkRecord wr = null;
            try
            {
                var client = new HttpClient();
                string url;
                // The comparison is strict: a service version of exactly 1.6 takes the plain
                // GetWorkRecord branch.
                if (Global.ServiceVersion > 1.6f)
                {
                    url = $"{Global.ServiceBaseAddress}GetWorkRecordZipped?employeeNo={Global.EmployeeNo}&cardNo={WebUtility.UrlEncode(cardNo)}&deviceId={Global.DeviceId}";
                    // The zipped endpoint returns a JSON string whose content is compressed text;
                    // it is unwrapped, decompressed and then deserialized as the record.
                    string zippedWorkRecord = JsonConvert.DeserializeObject<string>(client.GetStringAsync(url).Result);
                    string jsonString = ZipHelper.GZipDecompressString(zippedWorkRecord);
                    wr = JsonConvert.DeserializeObject<WorkRecord>(jsonString);
                }
                else
                {
                    // Unlike the zipped branch, cardNo is placed in the query without URL
                    // encoding.
                    url = $"{Global.ServiceBaseAddress}GetWorkRecord?employeeNo={Global.EmployeeNo}&cardNo={cardNo}&deviceId={Global.DeviceId}";
                    var wrresult = client.GetStringAsync(url).Result;
                    wr = JsonConvert.DeserializeObject<WorkRecord>(wrresult);
                }
                if (wr != null)
                {
                    // With remembering off, every procedure starts unselected; with it on, the
                    // selections sent by the server are kept.
                    if (!Global.IsRememberSelection)
                    {
                        foreach (var item in wr.Procedures)
                            item.Selected = false;
                    }                    
                    // A non-zero Value and a non-empty Message both raise the same unawaited
                    // notice, and the record is still used either way.
                    if (wr.Result.Value != 0)
                        DisplayAlert("注意", wr.Result.Message, "关闭");
                    else if (wr.Result.Message != "")
                        DisplayAlert("注意", wr.Result.Message, "关闭");
                    // Data, when present, is a JSON list of string arrays. It is passed with the
                    // record to CreateBundlePage, and the rest of the UI update waits for that
                    // modal to finish.
                    if (wr.Result.Data != null)
                    {
                        List<string[]> rs = JsonConvert.DeserializeObject<List<string[]>>(wr.Result.Data);
                        if (rs != null)
                        {
                            CreateBundlePage page = new CreateBundlePage();
                            page.WorkRecord = wr;
                            page.ColorAndSizeList = rs;
                            await Global.ShowModal(this, page);
                        }
                    }
                    // BundleImageName and ProcessFileName are only replaced when an image name
                    // comes back, so a tap later uses the last record that had one.
                    if (wr.ImageName != null && wr.ImageName != "")
                    {
                        BundleImageName = wr.ImageName;
                        ProcessFileName = wr.ProcessFileName;
                        BundleImage.Source = await Global.GetProductImage(this, wr.ImageName);
                        BundleImage.IsVisible = true;
                    }
                    else
                        BundleImage.IsVisible = false;
                    // ManOrder is overwritten only by a non-empty value; otherwise the previous
                    // Global.ManOrder stays.
                    if (wr.ManOrder != null && wr.ManOrder != "")
                        Global.ManOrder = wr.ManOrder;
                    // Loaded state: the record can be submitted or abandoned but not modified.
                    SubmitText = "";
                    SubmitButton.IsEnabled = true;
                    AbandonButton.IsEnabled = true;
                    ModifyButton.IsEnabled = false;
                    ListView.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

                // Any failure, including a network error, bad JSON or a null Result, gives one
                // generic alert. If it happens after deserializing, wr is still returned non-null.
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return wr;
        }

        /// <summary>
        /// Returns the product image from Cache when present; otherwise it downloads the image as
        /// base64 and caches it. The result is null on any failure or an empty Data.
        /// </summary>
        private async Task<ImageSource> GetImage(string imageName)
        {
            ImageSource imageSource = null;

            string imageStr = Cache.GetFile(BundleImageName);
            if (imageStr == null)
            {
                try
                {
                    var client = new HttpClient();
                    string url = $"{Global.ServiceBaseAddress}GetImage?employeeNo={Global.EmployeeNo}&cardNo={ProductCardNo}&deviceId={Global.DeviceId}&imageName={imageName}";
                    var json = client.GetStringAsync(url).Result;
                    var result = JsonConvert.DeserializeObject<Result>(json);
                    // A Value of 0 means success, and a Message with it is only a notice; any
                    // other Value shows the Message as an error.
                    if (result.Value == 0)
                    {
                        if (result.Message != null && result.Message != "")
                            await DisplayAlert("注意", result.Message, "关闭");
                        if (result.Data != string.Empty)
                        {
                            var imgStr = Convert.FromBase64String(result.Data);
                            // The factory makes a new MemoryStream over the same bytes on each
                            // call, so the image can be loaded again.
                            imageSource = ImageSource.FromStream(() => {
                                return new System.IO.MemoryStream(imgStr);
                            });
                            // The base64 text, not the decoded bytes, is cached, which is why the
                            // cache-hit branch decodes again.
                            Cache.AddFile(imageName, result.Data);
                        }
                    }
                    else
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                    }

                }
                catch (Exception ex)
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                var imgStr = Convert.FromBase64String(imageStr);
                imageSource = ImageSource.FromStream(() =>
                {
                    return new System.IO.MemoryStream(imgStr);
                });
            }
            return imageSource;
        }

        private async void BundleImage_Tapped(string imageName, string processFileName)
        {
            ProcessPage processPage = new ProcessPage();
            processPage.ProductCardNo = ProductCardNo;
            // The null-conditional leaves MONo null when no record is loaded.
            processPage.MONo = EmployeeWorkRecord?.ManOrder;
            processPage.ImageName = imageName;
            processPage.ProcessFileName = processFileName;
            await Navigation.PushAsync(processPage);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = e.Item as Procedure;
                // Tapping a row toggles its Procedure's Selected flag, which is serialized with
                // the record on submit.
                item.Selected = !item.Selected;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reopens a submitted record for editing: Submit and Abandon come back, and Modify is
        /// turned off until the next submit.
        /// </summary>
        private void ModifyButton_OnClicked(object sender, EventArgs e)
        {
            ModifyButton.IsEnabled = false;
            AbandonButton.IsEnabled = true;
            SubmitButton.IsEnabled = true;
            ListView.IsEnabled = true;
            SubmitText = "";
        }

        /// <summary>
        /// Posts the whole EmployeeWorkRecord, including Selected flags, to the server. On a Value
        /// of 0 it locks the list and leaves only Modify enabled.
        /// </summary>
        private void SubmitButton_OnClicked(object sender, EventArgs e)
        {
            // Returns only for an empty string, which abandon, scan, manual input and logout set.
            if (ProductCardNo == "")
                return;
            try
            {
                string wrstr = JsonConvert.SerializeObject(EmployeeWorkRecord);
                var client = new HttpClient();
                Dictionary<string, string> pars;
                string actionName;
                // Again strict: version 1.7 uses the plain SetWorkRecordPost form, and only later
                // versions send the compressed record.
                if (Global.ServiceVersion > 1.7f)
                {
                    pars = new Dictionary<string, string>
                    {
                        { "employeeNo", Global.EmployeeNo },
                        { "cardNo", ProductCardNo },
                        { "deviceId", Global.DeviceId.ToString() },
                        { "workRecordStringZipped", ZipHelper.GZipCompressString(wrstr) }
                    };
                    actionName = "SetWorkRecordPostZipped";
                }
                else
                {
                    pars = new Dictionary<string, string>
                    {
                        { "employeeNo", Global.EmployeeNo },
                        { "cardNo", ProductCardNo },
                        { "deviceId", Global.DeviceId.ToString() },
                        { "workRecordString", wrstr }
                    };
                    actionName = "SetWorkRecordPost";
                }
                // The body is the parameter dictionary as JSON, so the record travels as a JSON
                // string nested in JSON, compressed in the newer form.
                StringContent stringContent = new StringContent(JsonConvert.SerializeObject(pars));
                stringContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var result = client.PostAsync($"{Global.ServiceBaseAddress}{actionName}", stringContent).Result;
                // A non-success HTTP status and a thrown exception both end in the same generic
                // network alert.
                if (result.IsSuccessStatusCode)
                {
                    Result result1 = JsonConvert.DeserializeObject<Result>(result.Content.ReadAsStringAsync().Result);
                    if (result1.Value == 0)
                    {
                        SubmitText = "已成功提交。";
                        SubmitButton.IsEnabled = false;
                        AbandonButton.IsEnabled = false;
                        ModifyButton.IsEnabled = true;
                        ListView.IsEnabled = false;
                        if (result1.Message != null && result1.Message != "")
                            DisplayAlert("注意", result1.Message, "关闭");
                    }
                    else
                        DisplayAlert("错误", result1.Message, "关闭");
                }
                else
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }

            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Asks the server to release the card's record; on success it clears the record and card
        /// number and disables every action.
        /// </summary>
        private void AbandonButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "")
                return;
            try
            {
                var client = new HttpClient();
                var url = $"{Global.ServiceBaseAddress}AbandonWorkRecord?employeeNo={Global.EmployeeNo}&cardNo={WebUtility.UrlEncode(ProductCardNo)}&deviceId={Global.DeviceId}";
                string json = client.GetStringAsync(url).Result;
                Result result1 = JsonConvert.DeserializeObject<Result>(json);
                if (result1.Value == 0)
                {
                    EmployeeWorkRecord = new WorkRecord();
                    ProductCardNo = "";
                    SubmitText = "已解锁。";
                    SubmitButton.IsEnabled = false;
                    AbandonButton.IsEnabled = false;
                    ModifyButton.IsEnabled = false;
                    ListView.IsEnabled = false;
                    if (result1.Message != null && result1.Message != "")
                        DisplayAlert("注意", result1.Message, "关闭");
                }
                else
                    DisplayAlert("错误", result1.Message, "关闭");
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        private void ExitButton_OnClicked(object sender, EventArgs e)
        {
            // As the back key does: the menus push this page, but FreeRegPage shows it modally as the
            // root of a NavigationPage of its own, where PopAsync would do nothing.
            ((Page)Parent).SendBackButtonPressed();
        }

        /// <summary>
        /// Starts a card read after checking the connection and that no ZXing scan is active. It
        /// clears the previous card, record and buttons, then uses the BLE reader or the camera
        /// scanner.
        /// </summary>
        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }
            if (scanPage.IsScanning)
                return;
            ProductCardNo = "";
            EmployeeWorkRecord = new WorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;

            // Camera permission is only needed when the BLE reader is not in use.
            if (!Global.IsUsingBle)
            {
                if (await Global.CheckPermission_Camera(this) == false)
                    return;
            }
            if (Global.IsUsingBle)
            {
                ScannButton.IsEnabled = false;
                // The scan button stays disabled while the reader is awaited; an empty result
                // means the read failed.
                ProductCardNo = await BleNfc.Read();
                if (ProductCardNo != "")
                {
                    ListView.IsEnabled = false;
                    EmployeeWorkRecord = await GetMyWorkRecord(ProductCardNo);
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }

                ScannButton.IsEnabled = true;
            }
            else
            {
                // Resets the single-result guard used by scanPage's OnScanResult.
                execCount = 0;
                ScannButton.IsEnabled = false;


                // ScanUtil.StartScan opens the camera scanner on the current activity under
                // Constants.RequestCodeScanOne. The scanned value is not returned here, so this
                // method does not load a record on this path.
                ScanUtil.StartScan(Xamarin.Essentials.Platform.CurrentActivity, Constants.RequestCodeScanOne, new HmsScanAnalyzerOptions.Creator().Create());

                // The button is re-enabled after a one-second delay on a pool thread, which keeps
                // repeated taps from starting a second scan at once.
                await Task.Run(() =>
                {
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() => { ScannButton.IsEnabled = true; });
                });
            }
        }

        private async void SettingButton_OnClicked(object sender, EventArgs e)
        {
            BundlePage page = new BundlePage();
            // Passes the current card number, which may be empty or null when nothing has been
            // read.
            page.BundleCarNo = ProductCardNo;
            await Navigation.PushAsync(page);
        }

        private async void ManualInputButton_Clicked(object sender, EventArgs e)
        {
            ProductCardNo = "";
            SubmitText = "";
            EmployeeWorkRecord = new WorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;
            // This local handle hides the field; PushModalAsync returns once the page is shown, so
            // the wait lasts until the page disappears.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            ManualInputPage page = new ManualInputPage();
            page.Disappearing += (sender2, e2) =>
            {
                waitHandle.Set();
            };
            await Navigation.PushModalAsync(page);
            await Task.Run(() =>
            {
                return waitHandle.WaitOne();
            });
            // An empty number from ManualInputPage means nothing was entered, and the cleared
            // state is left as is.
            if (page.ProductCardNo == "")
                return;
            ProductCardNo = page.ProductCardNo;
            ProgressBar.Progress = 0.2;
            // The bar jumps to 0.2 and eases toward 0.98 over 2000 ms without being awaited, so it
            // moves while the record request runs.
            ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
            EmployeeWorkRecord = await GetMyWorkRecord(ProductCardNo);
        }

        private void LogoutButton_Clicked(object sender, EventArgs e)
        {
            EmployeeWorkRecord = new WorkRecord();
            ProductCardNo = "";
            SubmitText = "";
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            ListView.IsEnabled = false;
            // Logging out clears the reader, employee and card identity before showing the login
            // page, and IsLoaded, so the page is set up again for the next login.
            Global.BleNo = "";
            Global.EmployeeNo = "";
            Global.CardNo = "";
            Global.IsLogin = false;
            IsLoaded = false;
            // The push is not awaited; the login page's return makes Appearing run the full setup
            // again because IsLoaded is false.
            Navigation.PushAsync(new LoginPage());
        }

        /// <summary>
        /// Handles a barcode from outside the page. It beeps and starts the progress bar for any
        /// input, but loads a record only for a barcode of at least 8 characters.
        /// </summary>
        public async void OnBarcode(string barcode)
        {
            Global.PlayAudio("Beep");
            ProgressBar.Progress = 0.2;
            ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
            if (barcode != null && barcode.Length >= 8)
            {
                // Length is checked before trimming, so "  123456" passes the check and becomes
                // the 6-character card "123456".
                ProductCardNo = barcode.Trim();
                ProgressBar.Progress = 0.2;
                ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);           
                // GetMyWorkRecord awaits a modal page and the image load on the UI thread, so it is
                // awaited here too rather than waited on.
                EmployeeWorkRecord = await GetMyWorkRecord(ProductCardNo);
            }
        }

        private void RememberSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Copies the bound property into Global; the property setter already does this when
            // the binding updates it.
            Global.IsRememberSelection = IsRememberSelection;
        }
    }
}
