/*
 * Drives one quality-check session: a product card number is obtained, its QC work record is
 * fetched from the service and edited, then it is submitted, printed, abandoned or reloaded for
 * modification. The card number comes from a BLE NFC read, from a camera scan delivered through
 * OnBarcode, from fast keyboard-style input tracked by BarcodeInput_TextChanged, or from
 * ManualInputPage. Every input path resets the buttons, then loads the record through
 * GetMyWorkRecord, which enables the buttons again. ProductCardNo, IsForModify and QCWorkRecord
 * are shared by all requests, and the submit button's caption selects between submitting and
 * reprinting. When Global.ServiceVersion is above 1.7, requests and responses go through
 * gzip-compressed endpoints.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brilenor.Mobile.Device;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    public partial class QCMainPage : ContentPage
    {
        /// <summary>
        /// Bluetooth printer created in the constructor; SetCurrentPrinter is called with
        /// Global.QCPrinterAddress before every print.
        /// </summary>
        private BTPrinter Printer;
        private BleNfc BleNfc;

        /// <summary>
        /// True while the camera scanner is open; blocks repeated scan taps and the connection
        /// check, and is cleared by OnBarcode, the one-second task after StartScan, the connection
        /// callback and a manual load.
        /// </summary>
        private bool IsShowingScannPage;
        /// <summary>
        /// True only after ModifyButton reloaded the last submission with Value 0; it is sent with
        /// submit, print and abandon requests, and every reset clears it.
        /// </summary>
        private bool IsForModify;

        /// <summary>
        /// Card number of the loaded record; the reset paths set it to an empty string, and submit
        /// and abandon return early on that.
        /// </summary>
        private string ProductCardNo;
        /// <summary>
        /// Raw code handed from OnBarcode to CheckBarcode, which clears it after a lookup.
        /// </summary>
        private string Barcode;

        /// <summary>
        /// Makes the Appearing setup run only once for the life of the page.
        /// </summary>
        private bool IsLoaded;

        private int execCount;

        /// <summary>
        /// Connection status text bound in the page, updated from the background connection check.
        /// </summary>
        private string _LabelText;
        public string LabelText
        {
            get
            {
                return _LabelText;
            }
            set
            {
                _LabelText = value;
                this.OnPropertyChanged("LabelText");
            }
        }

        private string _LoginInfo;
        public string LoginInfo
        {
            get
            {
                return _LoginInfo;
            }
            set
            {
                _LoginInfo = value;
                this.OnPropertyChanged("LoginInfo");
            }
        }

        /// <summary>
        /// Status line under the buttons, set to messages for submitted, printed or unlocked states
        /// and cleared on each new load.
        /// </summary>
        private string _SubmitText;
        public string SubmitText
        {
            get
            {
                return _SubmitText;
            }
            set
            {
                _SubmitText = value;
                this.OnPropertyChanged("SubmitText");
            }
        }

        /// <summary>
        /// Record bound to the list; resets replace it with an empty instance, and submit and print
        /// serialise it as JSON.
        /// </summary>
        private QCWorkRecord _QCWorkRecord;
        public QCWorkRecord QCWorkRecord
        {
            get
            {
                return _QCWorkRecord;
            }
            set
            {
                _QCWorkRecord = value;
                this.OnPropertyChanged("QCWorkRecord");
            }
        }

        /// <summary>
        /// Procedure last tapped in the list; DefectsQtyInput_TextChanged writes the typed quantity
        /// into it.
        /// </summary>
        private QCProcedure CurQCProcedure;
        private QCProcedure LastQCProcedure;

        /// <summary>
        /// Backing field of IsPublicDevice; its setter keeps Global.IsPublicDevice and
        /// IsNotPublicDevice in step.
        /// </summary>
        private bool _IsPublicDevice;

        public bool _IsNotPublicDevice;

        /// <summary>
        /// Time of the previous text change in an input; the gap to the next change decides whether
        /// a character belongs to a fast typed run.
        /// </summary>
        private DateTime KeyPressTime;
        /// <summary>
        /// Characters that arrived with gaps no longer than Global.AutoKeyPressSpan, the run
        /// OnBarcode may prefer over the code it is given.
        /// </summary>
        private string AutoInputString;
        /// <summary>
        /// Entry focused on Android 9 or later; OnScroll unfocuses it.
        /// </summary>
        private Entry CurEntry;
        /// <summary>
        /// Text an entry held when it got focus, put back on unfocus by BarcodeInput_Unfocused.
        /// </summary>
        private string SelectedEntryText;
        private bool IsSomeOneFocused;

        public QCMainPage()
        {
            Barcode = "";
            _LabelText = "正尝试连接服务…";
            _LoginInfo = "";
            KeyPressTime = DateTime.Now;
            AutoInputString = "";
            SelectedEntryText = "";

            // Must run before the button accesses below, since those named controls only exist
            // after the XAML is loaded.
            InitializeComponent();
            // The page is its own binding context, so the properties raising OnPropertyChanged
            // here drive the bound controls.
            this.BindingContext = this;
            // Action buttons stay disabled until GetMyWorkRecord returns a record.
            ModifyButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            SubmitButton.IsEnabled = false;
            AttachButton.IsEnabled = false;

            BleNfc = BleNfc.CreateInstance();
            // Restricts the reader to the device number given in ValidBleNo, which
            // MainPage_Appearing sets from Global.BleNo.
            BleNfc.IsLimitedBleNo = true;
            Printer = BTPrinter.CreateInstance();
            Appearing += MainPage_Appearing;
            Disappearing += QCMainPage_Disappearing;

            Title = this.Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();
        }

        private void QCMainPage_Disappearing(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// One-time setup on first appearance: without a login it pushes LoginPage on public
        /// devices and SettingPage otherwise, then stops; with a login it fixes the orientation and
        /// checks the service connection off the UI thread.
        /// </summary>
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                return;
            }

            IsLoaded = true;
            // The setter also writes back to Global.IsPublicDevice and updates IsNotPublicDevice
            // for bindings.
            IsPublicDevice = Global.IsPublicDevice;
            if (!Global.IsLogin)
            {
                Page page;
                if (Global.IsPublicDevice)
                {
                    page = new LoginPage();
                }
                else
                {
                    page = new SettingPage();
                }
                await Navigation.PushAsync(page);
                return;
            }
            LoginInfo = Global.LoginInfo;
            

            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }

            LabelText = "正尝试连接服务…";
            // Not awaited; the check runs on a pool thread so the page stays responsive, and its
            // result is posted back to the main thread because LabelText drives bound UI.
            Task.Run(() =>
                {
                    string err = "";
                    bool isConnected = true;
                    // While the scanner activity is open the check is skipped and isConnected stays
                    // true, so returning from a scan reports a connection without a new check.
                    if (!IsShowingScannPage)
                    {
                        isConnected = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (isConnected)
                        {
                            LabelText = "已连接服务";
                            IsShowingScannPage = false;
                        }
                        else
                        {
                            LabelText = "已断开服务";
                            DisplayAlert("错误", err, "关闭");
                        }
                    });
                }
            );

            BleNfc.ValidBleNo = Global.BleNo;
        }

        /// <summary>
        /// Fetches the record for a card and waits for the HTTP reply with .Result; it returns null
        /// when the request or parsing throws, showing an alert instead.
        /// </summary>
        private QCWorkRecord GetMyWorkRecord(string cardNo, bool isForModify)
        {
            QCWorkRecord r = null;

            try {
                var client = new HttpClient();

                string url;

                // Service versions above 1.7 use the zipped endpoint, whose reply is a JSON string
                // holding gzip-compressed JSON: it is deserialised to a string, decompressed, then
                // deserialised to the record.
                if (Global.ServiceVersion > 1.7f)
                {
                    // Only the card number is URL-encoded; the other query values are appended as
                    // they are.
                    url = Global.ServiceBaseAddress + "QCGetWorkRecordZipped?employeeNo=" + Global.EmployeeNo + "&cardNo=" + System.Net.WebUtility.UrlEncode(cardNo) + "&deviceId=" + Global.DeviceId + "&isForModify=" + isForModify;
                    r = JsonConvert.DeserializeObject<QCWorkRecord>(ZipHelper.GZipDecompressString(JsonConvert.DeserializeObject<string>(client.GetStringAsync(url).Result)));
                }
                else
                {
                    url = Global.ServiceBaseAddress + "QCGetWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + System.Net.WebUtility.UrlEncode(cardNo) + "&deviceId=" + Global.DeviceId + "&isForModify=" + isForModify;
                    r = JsonConvert.DeserializeObject<QCWorkRecord>(client.GetStringAsync(url).Result);
                }

                // Any non-null record enables the buttons, whatever Result.Value is;
                // ModifyButton_OnClicked checks Value itself before entering modify mode.
                if (r != null)
                {
                    if (r.Result.Value != 0)
                    {
                        DisplayAlert("注意", r.Result.Message, "关闭");
                    }
                    else
                    {
                        // A zero result can still carry an informational message, which is shown
                        // the same way.
                        if (r.Result.Message != "")
                        {
                            DisplayAlert("注意", r.Result.Message, "关闭");
                        }
                    }

                    // Global.ManOrder is only replaced by a non-empty value, so an empty one keeps
                    // the previous order.
                    if (r.ManOrder != null && r.ManOrder != "")
                    {
                        Global.ManOrder = r.ManOrder;
                    }

                    // Non-empty Result.Data is taken as the attachment text bound to AttachText.
                    if (r.Result.Data != null && r.Result.Data.Length > 0)
                    {
                        AttachText = r.Result.Data;
                    }

                    SubmitText = "";
                    SubmitButton.Text = "提交";
                    SubmitButton.IsEnabled = true;
                    AbandonButton.IsEnabled = true;
                    AttachButton.IsEnabled = true;
                    // Reloading for modification is only offered when the service reports an
                    // earlier submission.
                    ModifyButton.IsEnabled = r.isExistsHistory;
                    ListView.IsEnabled = true;
                }
            }
            catch (Exception)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }

            return r;
        }

        /// <summary>
        /// After confirmation it reloads the last submitted record for the current card with
        /// isForModify true, replacing whatever was entered.
        /// </summary>
        private async void ModifyButton_OnClicked(object sender, EventArgs e)
        {
            var isConfirmed = await DisplayAlert("您是想取回最近一次提交的的数据，进行修改吗？", "继续进行会丢失您刚才所录入的数据。", "确定", "取消");
            if (isConfirmed)
            {
                if (ProductCardNo != "")
                {
                    QCWorkRecord = GetMyWorkRecord(ProductCardNo, true);
                    if (QCWorkRecord != null && QCWorkRecord.Result.Value == 0)
                    {
                        IsForModify = true;
                    }
                }
            }
        }

        /// <summary>
        /// The caption picks the mode: after a successful submit it holds the reprint caption, so a
        /// second tap reprints instead of submitting again.
        /// </summary>
        private async void SubmitButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "")
            {
                return;
            }

            if (SubmitButton.Text == "重打印")
            {
                // Reprinting needs a printer address; a local printer goes through PrintBT,
                // otherwise the service prints through QCPrintPost, which has no zipped form.
                if (Global.QCPrinterAddress == "")
                {
                    DisplayAlert("注意", "打印机地址为空，请设置打印机地址。", "关闭");
                    return;
                }

                if (Global.IsUsingLocalPrinter)
                {
                    PrintBT();
                    return;
                }
                try
                {
                    // The record is serialised to a JSON string and then nested as a string value
                    // in the JSON body, so the service receives it escaped.
                    var json = JsonConvert.SerializeObject(QCWorkRecord);
                    var client = new HttpClient();
                    var obj = new Dictionary<string, string>();
                    obj.Add("employeeNo", Global.EmployeeNo);
                    obj.Add("cardNo", ProductCardNo);
                    obj.Add("deviceId", Global.DeviceId.ToString());
                    obj.Add("isForModify", IsForModify.ToString());
                    obj.Add("workRecordString", json);

                    var stringContent = new StringContent(JsonConvert.SerializeObject(obj));
                    stringContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    var post = client.PostAsync(Global.ServiceBaseAddress + "QCPrintPost", stringContent).Result;
                    if (post.IsSuccessStatusCode)
                    {
                        Result r = JsonConvert.DeserializeObject<Result>(post.Content.ReadAsStringAsync().Result);
                        if (r.Value == 0)
                        {
                            SubmitText = "已打印。";
                            if (r.Message != null && r.Message != "")
                            {
                                DisplayAlert("注意", r.Message, "关闭");
                            }
                        }
                        else
                        {
                            DisplayAlert("注意", r.Message, "关闭");
                        }
                    }
                    else
                    {
                        DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    }
                }
                catch (Exception)
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                try
                {
                    var json = JsonConvert.SerializeObject(QCWorkRecord);
                    var client = new HttpClient();
                    var obj = new Dictionary<string, string>();
                    string url;
                    // Same fields in both branches; only the record field name, its gzip
                    // compression and the endpoint differ by service version.
                    if (Global.ServiceVersion > 1.7f)
                    {
                        //zip json string
                        obj.Add("employeeNo", Global.EmployeeNo);
                        obj.Add("cardNo", ProductCardNo);
                        obj.Add("deviceId", Global.DeviceId.ToString());
                        obj.Add("isForModify", IsForModify.ToString());
                        obj.Add("workRecordStringZipped", ZipHelper.GZipCompressString(json));
                        url = "QCSetWorkRecordPostZipped";
                    }
                    else
                    {
                        obj.Add("employeeNo", Global.EmployeeNo);
                        obj.Add("cardNo", ProductCardNo);
                        obj.Add("deviceId", Global.DeviceId.ToString());
                        obj.Add("isForModify", IsForModify.ToString());
                        obj.Add("workRecordString", json);
                        url = "QCSetWorkRecordPost";
                    }

                    var stringContent = new StringContent(JsonConvert.SerializeObject(obj));
                    stringContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                    var post = client.PostAsync(Global.ServiceBaseAddress + url, stringContent).Result;

                    if (post.IsSuccessStatusCode)
                    {
                        Result r = JsonConvert.DeserializeObject<Result>(post.Content.ReadAsStringAsync().Result);
                        // Success locks the record: reprint caption, abandon off, modify on, list
                        // disabled.
                        if (r.Value == 0)
                        {
                            SubmitText = "已成功提交。";
                            SubmitButton.Text = "重打印";
                            AbandonButton.IsEnabled = false;
                            ModifyButton.IsEnabled = true;
                            ListView.IsEnabled = false;
                            if (r.Message != null && r.Message != "")
                            {
                                DisplayAlert("注意", r.Message, "关闭");
                            }
                            // Local printing happens only when the reply carries Data, which is
                            // decoded from base64 into raw printer bytes.
                            if (Global.IsUsingLocalPrinter && r.Data != null && r.Data != "")
                            {
                                Printer.SetCurrentPrinter(Global.QCPrinterAddress);
                                byte[] b = Convert.FromBase64String(r.Data);

                                try
                                {
                                    // An address with four dot-separated parts, as in an IPv4
                                    // address, goes to GPPrinter over the network; any other
                                    // address is written through the Bluetooth printer.
                                    if (Global.QCPrinterAddress.Split('.').Length==4)
                                    {
                                        await GPPrinter.Print(Global.QCPrinterAddress, b);
                                    }
                                    else
                                    {
                                        await Printer.Write(b);
                                       
                                    }
                                    SubmitText = "已打印。";
                                }
                                catch (Exception ex)
                                {
                                    DisplayAlert("错误", ex.Message, "关闭");
                                }
                            }
                        }
                        else
                        {
                            DisplayAlert("注意", r.Message, "关闭");
                        }
                    }
                    else
                    {
                        DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    }
                }
                catch (Exception)
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
        }

        /// <summary>
        /// Asks the service to render the record into print bytes, then sends them to the
        /// configured printer; async void, so all failures are caught and shown here.
        /// </summary>
        private async void PrintBT()
        {
            try
            {
                var json = JsonConvert.SerializeObject(QCWorkRecord);
                var client = new HttpClient();
                string jsonString = "";
                
                var obj = new Dictionary<string, string>();
                string url;
                if (Global.ServiceVersion > 1.7f)
                {
                    //zip json string
                    obj.Add("employeeNo", Global.EmployeeNo);
                    obj.Add("cardNo", ProductCardNo);
                    obj.Add("deviceId", Global.DeviceId.ToString());
                    obj.Add("isForModify", IsForModify.ToString());
                    obj.Add("workRecordStringZipped", ZipHelper.GZipCompressString(json));
                    url = "QCPrintBTPostZipped";
                }
                else
                {
                    obj.Add("employeeNo", Global.EmployeeNo);
                    obj.Add("cardNo", ProductCardNo);
                    obj.Add("deviceId", Global.DeviceId.ToString());
                    obj.Add("isForModify", IsForModify.ToString());
                    obj.Add("workRecordString", json);
                    url = "QCPrintBTPost";
                }


                var stringContent = new StringContent(JsonConvert.SerializeObject(obj));
                stringContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                var post = client.PostAsync(Global.ServiceBaseAddress + url, stringContent).Result;

                if (post.IsSuccessStatusCode)
                {
                    jsonString = post.Content.ReadAsStringAsync().Result;
                    Result r = JsonConvert.DeserializeObject<Result>(jsonString);
                    if (r.Value == 0)
                    {
                        Printer.SetCurrentPrinter(Global.QCPrinterAddress);
                        // A null or non-base64 Data throws here and reaches the outer catch, which
                        // shows the generic network message.
                        byte[] b = Convert.FromBase64String(r.Data);
                        try
                        {
                            if (Global.QCPrinterAddress.Split('.').Length == 4)
                            {
                               await GPPrinter.Print(Global.QCPrinterAddress, b);
                            }
                            else
                            {
                               await Printer.Write(b);
                            }
                            SubmitText = "已打印。";
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("错误", ex.Message, "关闭");
                        }

                        // The service message is shown after the print attempt, whether it
                        // succeeded or not.
                        if (r.Message != null && r.Message != "")
                        {
                            await DisplayAlert("注意", r.Message, "关闭");
                        }
                    }
                    else
                    {
                        await DisplayAlert("注意", r.Message, "关闭");
                    }
                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }

        /// <summary>
        /// Releases the record on the service for the current card; on success the page returns to
        /// the empty state, as after a scan reset.
        /// </summary>
        private void AbandonButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "")
            {
                return;
            }
            try
            {
                var client = new HttpClient();
                var url = Global.ServiceBaseAddress + "QCAbandonWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + ProductCardNo + "&deviceId=" + Global.DeviceId + "&isForModify=" + IsForModify;
                var r = JsonConvert.DeserializeObject<Result>(client.GetStringAsync(url).Result);
                if (r.Value == 0)
                {
                    QCWorkRecord = new QCWorkRecord();
                    ProductCardNo = "";
                    SubmitText = "已解锁。";
                    SubmitButton.IsEnabled = false;
                    AbandonButton.IsEnabled = false;
                    ModifyButton.IsEnabled = false;
                    AttachButton.IsEnabled = false;
                    IsForModify = false;
                    ListView.IsEnabled = false;
                    if (r.Message != null && r.Message != "")
                    {
                        DisplayAlert("注意", r.Message, "关闭");
                    }
                }
                else
                {
                    DisplayAlert("错误", r.Message, "关闭");
                }
            }
            catch (Exception)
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
        /// Starts a new load: it needs a connected service, and the camera permission is only
        /// checked when BLE is not used.
        /// </summary>
        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }

            if (IsShowingScannPage)
            {
                return;
            }
            SubmitText = "";
            if (!Global.IsUsingBle)
            {
                bool hasPermission = await Global.CheckPermission_Camera(this);
                if (!hasPermission)
                {
                    return;
                }
            }

            // Clears the previous record and disables the actions before a new card is read, so
            // nothing can be submitted against a stale record.
            ProductCardNo = "";
            QCWorkRecord = new QCWorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            AttachButton.IsEnabled = false;
            IsForModify = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;


            if (Global.IsUsingBle)
            {
                ScannButton.IsEnabled = false;
                // An empty result is treated as a failed read; the scan button stays disabled
                // during the read to prevent overlapping reads.
                ProductCardNo = await BleNfc.Read();
                if (ProductCardNo != "")
                {
                    ProgressBar.Progress = 0.2;
                    
                    // Not awaited; animates from 0.2 to 0.98 over 2000 ms with CubicOut while the
                    // record loads.
                    ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
                    QCWorkRecord = GetMyWorkRecord(ProductCardNo, false);
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }

                ScannButton.IsEnabled = true;
            }
            else
            {
                execCount = 0;

                // Set before the scanner opens so repeated taps return early; the task below
                // clears it again after about one second.
                IsShowingScannPage = true;
                ScannButton.IsEnabled = false;
                Galvorio.Hms.Hmsscankit.ScanUtil.StartScan(Xamarin.Essentials.Platform.CurrentActivity, Brilenor.Ems.Mobile.Droid.Constants.RequestCodeScanOne, new Galvorio.Hms.Ml.Scan.HmsScanAnalyzerOptions.Creator().Create());
                await Task.Run(() =>
                {
                    //sleep one second so that the value of isShowingScannPage is stable
                    Task.Delay(1000).Wait();
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        ScannButton.IsEnabled = true;
                        IsShowingScannPage = false;
                    });
                });
            }
        }

        private async void SettingButton_OnClicked(object sender, EventArgs e)
        {
            // Passes the current card number, which may be empty, to BundlePage.
            BundlePage bundlePage = new BundlePage();
            bundlePage.BundleCarNo = this.ProductCardNo;
            await Navigation.PushAsync(bundlePage);
        }

        /// <summary>
        /// On public devices the tap is ignored and the selection cleared, so defect quantities
        /// cannot be entered there.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (IsPublicDevice)
            {
                (sender as ListView).SelectedItem = null;
                return;
            }
            var m = e.Item as QCProcedure;

            // The tapped procedure becomes the target of DefectsQtyInput; the input is cleared and
            // focused to take the new quantity.
            LastQCProcedure = CurQCProcedure;
            CurQCProcedure = m;
            DefectsQtyInput.Text = "";
            DefectsQtyInput.Focus();
        }

        /// <summary>
        /// Resets the page, shows ManualInputPage modally and waits for it to disappear before
        /// reading the number it holds; an empty number is taken as cancelled.
        /// </summary>
        private async void ManualInputButton_Clicked(object sender, EventArgs e)
        {
            SubmitText = "";
            ProductCardNo = "";
            QCWorkRecord = new QCWorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            AttachButton.IsEnabled = false;
            IsForModify = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;


            var waitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

            ManualInputPage manualInputPage = new ManualInputPage();
            // The Disappearing event releases the wait, so closing the modal page in any way
            // resumes this method.
            manualInputPage.Disappearing += (sender2, e2) => { waitHandle.Set(); };

            await Navigation.PushModalAsync(manualInputPage);

            // WaitOne blocks a pool thread rather than the UI thread, which must stay free to run
            // the modal page; the await resumes here once it is set.
            await Task.Run(()
                => { return waitHandle.WaitOne(); });

            if (manualInputPage.ProductCardNo == "")
            {
                return;
            }
            ProgressBar.Progress = 0.2;
            ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
            ProductCardNo = manualInputPage.ProductCardNo;

            QCWorkRecord = GetMyWorkRecord(ProductCardNo, false);
            if (QCWorkRecord != null)
            {
                IsShowingScannPage = false;
            }
        }

        /// <summary>
        /// Clears the record and the login values in Global, then pushes LoginPage without awaiting
        /// it.
        /// </summary>
        private void LogoutButton_Clicked(object sender, EventArgs e)
        {

            QCWorkRecord = new QCWorkRecord();
            ProductCardNo = "";
            SubmitText = "";
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            AttachButton.IsEnabled = false;
            IsForModify = false;
            ListView.IsEnabled = false;
            Global.BleNo = "";
            Global.EmployeeNo = "";
            Global.CardNo = "";
            Global.IsLogin = false;
            Navigation.PushAsync(new LoginPage());

        }

        /// <summary>
        /// Writing this also updates Global and IsNotPublicDevice, so bindings needing the inverse
        /// value follow along.
        /// </summary>
        public bool IsPublicDevice
        {
            get => _IsPublicDevice;
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                IsNotPublicDevice = !value;
                this.OnPropertyChanged("IsPublicDevice");
            }
        }

        public bool IsNotPublicDevice
        {
            get => _IsNotPublicDevice;
            set
            {
                _IsNotPublicDevice = value;
                this.OnPropertyChanged("IsNotPublicDevice");
            }
        }

        /// <summary>
        /// Tracks the run of quickly typed characters: each added character extends AutoInputString
        /// if it came within Global.AutoKeyPressSpan ms of the previous change, otherwise it starts
        /// a new run; deletions clear it.
        /// </summary>
        private void BarcodeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == null)
            {
                return;
            }

            var dateNow = DateTime.Now;
            //calc timespan
            var timeSpan = dateNow - KeyPressTime;
            KeyPressTime = dateNow;


            // First change on an entry: the run starts from the new text's first character only.
            if (e.OldTextValue == null)
            {
                if (e.NewTextValue.Length > 0)
                {
                    AutoInputString = e.NewTextValue[0].ToString();
                }
                else
                {
                    AutoInputString = "";
                }
                return;
            }

            // Only one added character is taken per change: for "AB" to "ABC" the loop ends with i
            // 2 and takes 'C'; for "AC" to "ABC" it stops at i 1 and takes 'B'.
            if (e.NewTextValue.Length > e.OldTextValue.Length)
            {
                int i = 0;
                //find the first different 
                for (i = 0; i < e.OldTextValue.Length; i++)
                {
                    if (e.NewTextValue[i] != e.OldTextValue[i])
                    {
                        break;
                    }
                }
                // Example with AutoKeyPressSpan 50: characters 10 ms apart build "A1", "A12" and
                // so on; a 300 ms pause restarts the run from the new character.
                if (timeSpan.TotalMilliseconds > Global.AutoKeyPressSpan)
                {
                    AutoInputString = e.NewTextValue[i].ToString();
                }
                else
                {
                    AutoInputString += e.NewTextValue[i].ToString();
                }
            }
            else
            {
                AutoInputString = "";
            }
        }

        /// <summary>
        /// Looks up a card only when Barcode has at least 8 characters; a shorter code is kept in
        /// Barcode and no lookup is made.
        /// </summary>
        private void CheckBarcode()
        {
            if (Barcode.Length >= 8)
            {
                ProgressBar.Progress = 0.2;

                ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
                ProductCardNo = Barcode.Trim();
                QCWorkRecord = GetMyWorkRecord(ProductCardNo, false);
                Barcode = "";
            }
        }

        /// <summary>
        /// On Android 9 or later the entry is emptied on focus and its text saved, so input lands
        /// in an empty field.
        /// </summary>
        private void BarcodeInput_Focused(object sender, FocusEventArgs e)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
            {
                IsSomeOneFocused = true;
                var entry = (sender as Entry);
                SelectedEntryText = entry.Text;
                entry.Text = "";
                CurEntry = sender as Entry;
            }
        }

        private void BarcodeInput_Unfocused(object sender, FocusEventArgs e)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.P)
            {
                IsSomeOneFocused = false;
                var entry = (sender as Entry);
                // Text of 5 or more characters, or empty text, is replaced by the saved value; 1
                // to 4 characters stay, so short manual edits are kept while longer input in the
                // field is dropped.
                if (entry.Text.Length >= 5 || entry.Text == "")
                {
                    entry.Text = SelectedEntryText;
                }
                CurEntry = null;
            }
        }

        /// <summary>
        /// Receives a decoded code, beeps and picks the longer source: with barcode "1234" and
        /// AutoInputString "12345678", the typed run is used and then cleared.
        /// </summary>
        public void OnBarcode(string barcode)
        {
            Global.PlayAudio("Beep");
            IsShowingScannPage = false;
            if (AutoInputString.Length < barcode.Length)
            {
                Barcode = barcode.Trim();
            }
            else
            {
                Barcode = this.AutoInputString;
                AutoInputString = "";
            }
            CheckBarcode();
        }

        /// <summary>
        /// Writes the quantity only while this input is focused and a procedure is selected: "12"
        /// sets 12, empty text sets 0, and "1a" leaves it unchanged.
        /// </summary>
        private void DefectsQtyInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CurQCProcedure != null && DefectsQtyInput.IsFocused)
            {
                int i = 0;
                if (int.TryParse(e.NewTextValue, out i))
                {
                    CurQCProcedure.DefectsQty = i;
                }
                else if (e.NewTextValue == "")
                {
                    CurQCProcedure.DefectsQty = 0;
                }
            }
            // Also fed to the typed-run tracker, so fast input into this field counts toward
            // AutoInputString.
            BarcodeInput_TextChanged(sender, e);
        }

        private void DefectsQtyInput_Unfocused(object sender, FocusEventArgs e)
        {
            // Restores this field the same way as BarcodeInput_Unfocused.
            BarcodeInput_Unfocused(sender, e);
        }


        /// <summary>
        /// Unfocusing the current entry on scroll triggers its Unfocused handler and its text
        /// restore.
        /// </summary>
        internal void OnScroll()
        {
            if (CurEntry != null && CurEntry.IsFocused)
            {
                CurEntry.Unfocus();
            }
        }

        /// <summary>
        /// Shows AttachPage for the current card and waits, as ManualInputButton_Clicked does, for
        /// it to disappear; the text is only taken when the page reports IsAccepted.
        /// </summary>
        private async void AttachButton_Clicked(object sender, EventArgs e)
        {
            if (ProductCardNo == null || ProductCardNo == "")
            {
                return;
            }
            var waitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

            AttachPage attachPage = new AttachPage();
            attachPage.ProductCardNo = this.ProductCardNo;
            attachPage.Disappearing += (sender2, e2) => { waitHandle.Set(); };

            await Navigation.PushModalAsync(attachPage);

            await Task.Run(()
                => { return waitHandle.WaitOne(); });

            if (attachPage.IsAccepted)
            {
                AttachText = attachPage.AttachTex;
            }
        }


        /// <summary>
        /// Attachment text bound to the page; GetMyWorkRecord also sets it from Result.Data.
        /// </summary>
        private string _AttachText;
        public string AttachText
        {
            get
            {
                return _AttachText;
            }
            set
            {
                _AttachText = value;
                this.OnPropertyChanged("AttachText");
            }
        }
    }
}
