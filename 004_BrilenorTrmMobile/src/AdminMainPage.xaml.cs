/*
 * Drives an administrator screen for one product card at a time. The card number comes from the
 * camera scanner, a Bluetooth NFC reader, a manual input page or keyed and scanned text, and each
 * path ends in GetMyWorkRecord, which fetches the card's work record and fills the bound list of
 * procedures. The transfer, quantity adjustment, unlock and delete handlers then send that record
 * back to the service. Transfer and delete also check the admin credentials with VerificateAdmin
 * and wait for an authorization page. Pushed pages are awaited by blocking a worker task on an
 * EventWaitHandle that the page's Disappearing handler sets. The page is its own binding context,
 * so each property setter raises OnPropertyChanged for the XAML.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using System.Threading;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Plugin.CurrentActivity;

namespace Brilenor.Trm.Mobile
{
    public partial class AdminMainPage : ContentPage
    {
        /// <summary>
        /// Built once in the constructor and pushed again on every camera scan, so its Disappearing
        /// and OnScanResult handlers are attached only once.
        /// </summary>
        ZXingScannerPage scanPage;
        /// <summary>
        /// True while the camera scanner is on screen. ScanButton_OnClicked uses it to refuse a
        /// second push, and MainPage_Appearing checks it before testing the connection.
        /// </summary>
        private bool IsShowingScannPage = false;
        private readonly object lockObject;
        /// <summary>
        /// Auto-reset handle shared with the scanner page: its Disappearing handler sets it and
        /// ScanButton_OnClicked waits on it from a worker task. Auto-reset means each signal
        /// releases exactly one wait and the handle then closes again.
        /// </summary>
        private EventWaitHandle waitHandle;
        /// <summary>
        /// Card number of the record on screen. The action handlers treat an empty string as no
        /// card loaded and return early.
        /// </summary>
        private string ProductCardNo;
        private string _ViewPasswordImageSrc = "eye_gray.png";
        /// <summary>
        /// Icon for the show-password toggle. The tap handler built in the constructor switches it
        /// together with AdminPasswordInput.IsPassword.
        /// </summary>
        public string ViewPasswordImageSrc
        {
            get
            {
                return _ViewPasswordImageSrc;
            }
            set
            {
                _ViewPasswordImageSrc = value;
                OnPropertyChanged("ViewPasswordImageSrc");
            }
        }
   

        /// <summary>
        /// Set only once a login exists, and it is never cleared afterwards.
        /// </summary>
        private bool IsLoaded = false;
        /// <summary>
        /// Lets only the first decoded result of a camera session through. ScanButton_OnClicked
        /// resets it to 0 before each push, and the scan handler sets it to 1, so frames still in
        /// flight after that are ignored.
        /// </summary>
        private int execCount = 0;
        bool isGet = false;
        public bool AllowTap = false;
        /// <summary>
        /// Connection status text. MainPage_Appearing replaces it with the connected or
        /// disconnected text once the check finishes.
        /// </summary>
        private string _LabelText = "正尝试连接服务…";
        private string _LoginInfo = "";
        private string _SubmitText;
        private string _AllSelectedButtonImageSrc = "Image_Unchecked.png";
        private AdminWorkRecord _EmployeeWorkRecord;
        private string _Barcode;
        private string _NewBundleQty = "";//新扎数量
        private string _UserName = "";
        private string _Password;

        private bool _IsPublicDevice;
        /// <summary>
        /// State of the select-all button. It flips on each click whatever the individual Selected
        /// flags are, and row taps never change it.
        /// </summary>
        private bool IsAllSelected = false;
        /// <summary>
        /// Time of the previous text change in the barcode entry. BarcodeInput_TextChanged measures
        /// against it to tell a scanner gun's fast burst from typing.
        /// </summary>
        DateTime KeyPressTime = DateTime.Now;
        /// <summary>
        /// Characters collected in the current fast burst. OnBarcode uses this instead of the entry
        /// text when it is at least as long, and BarcodeInput_Unfocused uses its length.
        /// </summary>
        string AutoInputString = "";
        Entry CurEntry = null;
        /// <summary>
        /// Entry text saved when the barcode entry gains focus, so BarcodeInput_Unfocused can put
        /// it back.
        /// </summary>
        string SelectedEntryText = "";
        private bool IsSomeOneFocused;
        /// <summary>
        /// BundleNo and ManOder are copied from the last successful record fetch.
        /// SettingButton_OnClicked needs both of them non-empty.
        /// </summary>
        private string BundleNo = "";
        private string ManOder = "";
        /// <summary>
        /// Makes the page its own binding context and keeps the four action buttons off until a
        /// card is loaded. It also builds the camera scanner page and its handlers once, so later
        /// scans reuse them.
        /// </summary>
        public AdminMainPage()
        {
            lockObject = new object();
            InitializeComponent();
            BindingContext = this;
            ModifyButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            SubmitButton.IsEnabled = false;
            DelRecButton.IsEnabled = false;
            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            ListView.ItemTapped += ListView_ItemTapped;
            // Appends " V", the version name, a dot and the version code. For example, name "1.2"
            // and code 5 add " V1.2.5".
            Title = Title + " V" + Global.AppVersion.GetVersionName()+"."+Global.AppVersion.GetVersionCode();
            // Starts unsignalled, so the first wait in ScanButton_OnClicked blocks until the
            // scanner page disappears.
            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            // Autofocus stays on. TryHarder and TryInverted are off, so the decoder skips the
            // slower extra pass and does not look for light-on-dark codes.
            ZXing.Mobile.MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions
            {
                DisableAutofocus = false,
                TryHarder = false,
                TryInverted = false
            };
            scanPage = new ZXingScannerPage(options);
            // Runs however the scanner leaves the screen, whether by the back key or by the pop in
            // OnScanResult. Scanning is stopped and the flag cleared before the waiting click is
            // released.
            scanPage.Disappearing += new EventHandler((object sender2, EventArgs e2) =>
            {
                scanPage.IsScanning = false;
                IsShowingScannPage = false;
                waitHandle.Set();
            });
            scanPage.OnScanResult += (result) =>
            {
                // Empty decodes are ignored and scanning goes on.
                if (result.Text == null || result.Text == "")
                {
                    return;
                }

                // Stops decoding at once. Frames already being processed can still reach this
                // handler, and execCount filters those out.
                scanPage.IsScanning = false;
                if (execCount == 0)
                {
                    execCount = 1;
                    Global.Beep();
                    // Popping has to run on the main thread, and ProductCardNo is set there as
                    // well. ScanButton_OnClicked reads it after the pop's Disappearing releases
                    // its wait.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();
                        ProductCardNo = result.Text;
                    });
                }
            };
            // Tapping the eye icon flips password masking. Masked text shows eye_gray.png and
            // visible text shows eye_color.png.
            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                AdminPasswordInput.IsPassword = !AdminPasswordInput.IsPassword;
                ViewPasswordImageSrc = AdminPasswordInput.IsPassword ? "eye_gray.png" : "eye_color.png";
            };
            ViewPasswordImage.GestureRecognizers.Add(gestureRecognizer);

           
        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Appearing fires again each time a pushed page (scanner, authorize, progress) returns.
        /// IsLoaded limits this setup to the first appearance with a login.
        /// </summary>
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                return;
            }
            // Goes through the bound property, whose setter writes the value back to
            // Global.IsPublicDevice.
            IsPublicDevice = Global.IsPublicDevice;
            if (!Global.IsLogin)
            {
                Page p;
                // Without a login, a public device opens LoginPage and any other device opens
                // SettingPage. IsLoaded stays false here, so this setup runs again when that page
                // returns.
                if (Global.IsPublicDevice)
                {
                    p = new LoginPage();
                }
                else
                {
                    p = new SettingPage();
                }

                await Navigation.PushAsync(p);
                return;
            }
            IsLoaded = true;

            LoginInfo = Global.LoginInfo;
            // The Password setter writes back to Global.AdminPassword, so this only shows the
            // remembered value in the entry.
            Password = Global.AdminPassword;

            // The page is locked to portrait, upside down when Global.IsReverseOrientation is set.
            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            LabelText = "正尝试连接服务…";
            // The connection check runs on a worker thread so the page can show at once. Its
            // result is applied on the main thread, because label text and alerts must change
            // there.
            Task.Run(() =>
            {
                string err = "";
                bool b = true;
                // While the scanner is showing, the check is skipped and b stays true, so the
                // label reads as connected.
                if (!IsShowingScannPage)
                {
                    b = Global.CheckConnection(out err, Global.ServerAddress, Global.ServerPort, Global.CompanyNo);
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (b)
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
            });
        }
        /// <summary>
        /// Fetches the card's admin work record with a blocking GET. It returns null if the request
        /// or JSON parsing throws, after showing a network alert. A nonzero Result.Value shows the
        /// server message as an error but still returns the record. On zero it copies the bundle
        /// quantity, order and bundle number into page fields and keeps a non-empty order in
        /// Global.ManOrder. Callers assign the result to EmployeeWorkRecord.
        /// </summary>
        private AdminWorkRecord GetMyWorkRecord(string cardNo)
        {
            AdminWorkRecord record = null;
            try
            {
                HttpClient httpClient = new HttpClient();
                // Only the card number is URL-encoded. The employee number and device id are
                // appended as they are.
                string url = Global.ServiceBaseAddress + "GetAdminWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + System.Net.WebUtility.UrlEncode(cardNo) + "&deviceId=" + Global.DeviceId.ToString(); ;
                string contentStr = httpClient.GetStringAsync(url).Result;
                record = JsonConvert.DeserializeObject<AdminWorkRecord>(contentStr);

                if (record != null)
                {
                    if (record.Result.Value != 0)
                    {
                        DisplayAlert("错误", record.Result.Message, "关闭");
                    }
                    else
                    {
                        NewBundleQty = record.BundleQty;
                        ManOder = record.ManOrder;
                        BundleNo = record.BundleNo;

                        if (record.ManOrder != null && record.ManOrder != "")
                        {
                            Global.ManOrder = record.ManOrder;
                        }
                        // A successful answer can still carry a notice, which is shown as a
                        // warning.
                        if (record.Result.Message != "")
                        {
                            DisplayAlert("注意", record.Result.Message, "关闭");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return record;
        }
        /// <summary>
        /// A tap toggles the procedure's Selected flag instead of selecting the row. SelectedItem
        /// is reset to null so the same row can be tapped again. An item that is not an
        /// AdminProcedure throws inside the try and is ignored.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                AdminProcedure t = e.Item as AdminProcedure;
                t.Selected = !t.Selected;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Transfers the selected procedures of one employee. It checks the selection, verifies the
        /// admin and caps the quantity. It then waits for AuthorizePage to supply the second
        /// employee, posts to TransWorkRecordPost and refetches the record on success.
        /// </summary>
        private async void ModifyButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "" || this.EmployeeWorkRecord == null || this.EmployeeWorkRecord.Procedures == null)
            {
                return;
            }
            AdminWorkRecord wr = this.EmployeeWorkRecord;
            
            bool b = true;
            string empNo1 = null;
            string empNo1_name = "";
            string procedureName = "";

            // Starts at int.MaxValue so that the first selected quantity always replaces it.
            int minQty = int.MaxValue;
            int qty;

            // Only selected procedures count. b becomes false as soon as two of them differ in
            // EmpNo; for example, EmpNo values A, A, B give false. empNo1 and its name end as
            // those of the last selected row.
            foreach (AdminProcedure w in wr.Procedures)
            {
                if (!w.Selected)
                {
                    continue;
                }
               
                if (empNo1 != null && empNo1 != w.EmpNo)
                {
                    b = false;
                }

                // If the text is not an integer, TryParse sets qty to 0, which then becomes the
                // minimum.
                int.TryParse(w.Qty,out qty);
                if(minQty> qty)
                {
                    minQty = qty;
                }

                empNo1 = w.EmpNo;
                empNo1_name = w.EmpName;

                // Each selected procedure name is indented on its own line for the authorization
                // page's tips text.
                procedureName += "     " + w.ProcedureName + "\r\n";
            }
            // Still null means no procedure was selected.
            if (empNo1 == null)
            {
                await DisplayAlert("错误", "请选择工序", "关闭");
                return;
            }

            if (!b)
            {
                await DisplayAlert("错误", "只能选择同一个人的工序", "关闭");
                return;
            }

            // VerificateAdmin shows its own alert on failure, so this only stops.
            if (!VerificateAdmin(UserName, Password))
            {
                return;
            }
            // The transfer quantity is capped at the smallest selected step quantity. For example,
            // a bundle quantity of "30" with a minimum of 25 sends 25. Text that is not an integer
            // is sent as it is, and the server refuses it.
            if (int.TryParse(NewBundleQty, out qty) && qty > minQty)
            {
                NewBundleQty = minQty.ToString();
            }
            Brilenor.Ems.Mobile.AuthorizePage page = new Brilenor.Ems.Mobile.AuthorizePage();
            page.EmployeeWorkRecord = this.EmployeeWorkRecord;
            page.EmpNo1 = empNo1;
            page.AuthQty = 2;
            page.TipsText = "当前操作：过数\r\n转出员工:" + empNo1_name + "\r\n转出数量："+ NewBundleQty+ "\r\n转出工序：\r\n" + procedureName;
            // This local handle hides the field of the same name, so only the authorization page
            // can release this wait.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            page.Disappearing += new EventHandler((object sender2, EventArgs e2) =>
            {
                // The authorization page also disappears when it opens its own scanner. The signal
                // is held back then, so the wait ends only when that page really closes.
                if (!page.IsShowingScannPage)
                {
                    waitHandle.Set();
                }
            });
            await Navigation.PushAsync(page);
            // The wait blocks a worker task, not the UI thread, so the authorization page stays
            // usable.
            await Task.Run(() => waitHandle.WaitOne());
            if (!page.IsAuthorized)
            {
                return;
            }
            string contentStr;

            try
            {
                // The whole record, with its Selected flags, is serialized to a string and sent
                // inside the JSON body.
                string json = JsonConvert.SerializeObject(wr);
                HttpClient httpClient = new HttpClient();
                contentStr = "";
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("employeeNo", Global.EmployeeNo);
                // employeeNo1 is the source employee found in the selection. employeeNo2 is the
                // one chosen on the authorization page.
                param.Add("employeeNo1", page.EmpNo1);
                param.Add("employeeNo2", page.EmpNo2);
                param.Add("qty", NewBundleQty);
                param.Add("deviceId", Global.DeviceId.ToString());
                param.Add("workRecordString", json);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(param));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "TransWorkRecordPost", hc);
                if (response.IsSuccessStatusCode)
                {
                    contentStr = await response.Content.ReadAsStringAsync();
                    Result result = JsonConvert.DeserializeObject<Result>(contentStr);
                    if (result.Value == 0)
                    {
                        // On success the buttons and list stay off until the next card load. The
                        // refetch afterwards shows the server's updated state.
                        SubmitText = "过数成功。";
                        SubmitButton.IsEnabled = false;
                        AbandonButton.IsEnabled = false;
                        ModifyButton.IsEnabled = false;
                        DelRecButton.IsEnabled = false;
                        ListView.IsEnabled = false;

                        await DisplayAlert("成功", "过数成功。", "关闭");
                        if (result.Message != null && result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        if (ProductCardNo != "")
                        {
                            this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                        }
                    }
                    else
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }
        
        /// <summary>
        /// Posts the current record, the typed admin credentials and NewBundleQty to
        /// AjustWorkRecordQtyPost, blocking on the response. This path does not call
        /// VerificateAdmin or show the authorization page; the credentials travel in the body
        /// instead.
        /// </summary>
        private void SubmitButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "")
            {
                return;
            }

            try
            {
                //把整个记录传到服务端，校对数量并调整
                string json = JsonConvert.SerializeObject(this.EmployeeWorkRecord);

                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("employeeNo", Global.EmployeeNo);
                param.Add("cardNo", ProductCardNo);
                param.Add("deviceId", Global.DeviceId.ToString());
                param.Add("userName", UserName);
                param.Add("password", Password);
                param.Add("newBundleQty", NewBundleQty);
                param.Add("workRecordString", json);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(param));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = httpClient.PostAsync(Global.ServiceBaseAddress + "AjustWorkRecordQtyPost", hc).Result;

                if (response.IsSuccessStatusCode)
                {
                    string contentStr = response.Content.ReadAsStringAsync().Result;
                    Result result = JsonConvert.DeserializeObject<Result>(contentStr);
                    // The alerts are not awaited, so the refetch starts without waiting for them
                    // to be closed.
                    if (result.Value == 0)
                    {
                        SubmitButton.IsEnabled = false;
                        AbandonButton.IsEnabled = false;
                        ModifyButton.IsEnabled = false;
                        DelRecButton.IsEnabled = false;
                        ListView.IsEnabled = false;

                        DisplayAlert("成功", "已更改扎数量。", "关闭");
                        if (result.Message != null && result.Message != "")
                        {
                            DisplayAlert("注意", result.Message, "关闭");
                        }
                        if (ProductCardNo != "")
                        {
                            this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                        }
                    }
                    else
                    {
                        DisplayAlert("错误", result.Message, "关闭");
                    }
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
        /// Asks the service to unlock the card with a blocking GET. On success the page drops the
        /// record and card number, so a new card must be loaded before any other action.
        /// </summary>
        private void AbandonButton_OnClicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "")
            {
                return;
            }

            try
            {
                HttpClient httpClient = new HttpClient();
                string url = Global.ServiceBaseAddress + "AbandonWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + ProductCardNo + "&deviceId=" + Global.DeviceId.ToString(); ;
                string contentStr = httpClient.GetStringAsync(url).Result;
                Result result = JsonConvert.DeserializeObject<Result>(contentStr);
                if (result.Value == 0)
                {
                    this.EmployeeWorkRecord = new AdminWorkRecord();
                    ProductCardNo = "";
                    SubmitButton.IsEnabled = false;
                    AbandonButton.IsEnabled = false;
                    ModifyButton.IsEnabled = false;
                    DelRecButton.IsEnabled = false;
                    ListView.IsEnabled = false;

                    DisplayAlert("成功", "已解锁。", "关闭");
                    if (result.Message != null && result.Message != "")
                    {
                        DisplayAlert("注意", result.Message, "关闭");
                    }
                }
                else
                {
                    DisplayAlert("错误", result.Message, "关闭");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }
        
        private void ExitButton_OnClicked(object sender, EventArgs e)
        {
            // As the back key does: the menus push this page, but EMS's FreeRegPage shows it modally
            // as the root of a NavigationPage of its own, where PopAsync would do nothing.
            ((Page)Parent).SendBackButtonPressed();
        }

        /// <summary>
        /// Loads a card with the BLE NFC reader or the camera. The page is cleared first. The
        /// camera path checks the permission, pushes the shared scanner page and waits for it to
        /// close, while the reader path awaits one read. A read card goes through GetMyWorkRecord
        /// and turns the actions back on.
        /// </summary>
        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }
            // A second tap while the scanner is up does nothing.
            if (IsShowingScannPage)
            {
                return;
            }
            // Cleared before reading, so a cancelled scan leaves no card number and nothing is
            // loaded.
            ProductCardNo = "";
            this.EmployeeWorkRecord = new AdminWorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            DelRecButton.IsEnabled = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;

            if (!Global.IsUsingBle)
            {
                bool b = true;
                try
                {
                    // Only the camera path needs this permission. If the check throws, b stays
                    // true and the scan goes ahead.
                    if (Android.App.Application.Context.CheckCallingOrSelfPermission(Manifest.Permission.Camera) //摄像头权限
                        != Android.Content.PM.Permission.Granted)
                    {
                        b = false;
                    }
                }
                catch (Exception ex)
                {
                }
                if (!b)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库系统>访问相机。", "关闭");
                    return;
                }
            }

            // The scan button is off during the read so a second read cannot start. Afterwards the
            // actions come back on even when the read failed, and their handlers then return early
            // on the empty card number.
            if (Global.IsUsingBle)
            {
                ScannButton.IsEnabled = false;
                ProductCardNo = await Brilenor.Mobile.Device.BleNfc.CreateInstance().Read();
                if (ProductCardNo != "")
                {
                    ListView.IsEnabled = false;
                    this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }

                SubmitText = "";

                SubmitButton.IsEnabled = true;
                AbandonButton.IsEnabled = true;
                ModifyButton.IsEnabled = true;
                DelRecButton.IsEnabled = true;
                ListView.IsEnabled = true;
                ScannButton.IsEnabled = true;
            }
            else
            {
                // Resetting execCount lets the next decoded result through. IsScanning must be
                // true before the push so that decoding starts as soon as the page shows.
                execCount = 0;
                IsShowingScannPage = true;
                scanPage.IsScanning = true;
                await Navigation.PushAsync(scanPage);
                // Released by the scanner page's Disappearing handler, whether a code was read or
                // the user backed out.
                await Task.Run(() => waitHandle.WaitOne());

                // Progress jumps to 0.2 and, without being awaited, animates toward 0.98 over 2000
                // ms with cubic easing while the record is fetched.
                ProgressBar.Progress = 0.2;
                ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
                // Only a read card turns the actions on. After a cancelled scan they stay off, and
                // the Disappearing handler has already cleared IsShowingScannPage.
                if (ProductCardNo != "")
                {
                    this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                    SubmitText = "";

                    SubmitButton.IsEnabled = true;
                    AbandonButton.IsEnabled = true;
                    ModifyButton.IsEnabled = true;
                    DelRecButton.IsEnabled = true;
                    ListView.IsEnabled = true;
                    IsShowingScannPage = false;
                }
            }

        }

        #region 其他界面

        /// <summary>
        /// Opens BundleProgressPage for the bundle and order taken from the last successful fetch.
        /// Before any card is loaded both are empty, so an alert is shown instead.
        /// </summary>
        private async void SettingButton_OnClicked(object sender, EventArgs e)
        {
            if (BundleNo != "" && ManOder != "")
            {
                BundleProgressPage page = new BundleProgressPage();
                page.BundleNo = BundleNo;
                page.ManOrder = ManOder;
                await Navigation.PushAsync(page);
            }
            else
            {
                await DisplayAlert("错误", "请先扫码获取产品信息。", "关闭");
            }
        }

        public string LabelText
        {
            get { return _LabelText; }
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        public string LoginInfo
        {
            get { return _LoginInfo; }
            set
            {
                _LoginInfo = value;
                OnPropertyChanged("LoginInfo");
            }
        }

        public string SubmitText
        {
            get { return _SubmitText; }
            set
            {
                _SubmitText = value;
                OnPropertyChanged("SubmitText");
            }
        }

        public string AllSelectedButtonImageSrc
        {
            get { return _AllSelectedButtonImageSrc; }
            set
            {
                _AllSelectedButtonImageSrc = value;
                OnPropertyChanged("AllSelectedButtonImageSrc");
            }
        }
        /// <summary>
        /// Its Procedures fill the list. Handlers assign an empty AdminWorkRecord to clear the
        /// view, and after a failed fetch GetMyWorkRecord can leave it null.
        /// </summary>
        public AdminWorkRecord EmployeeWorkRecord
        {
            get { return _EmployeeWorkRecord; }
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged("EmployeeWorkRecord");
            }
        }

        /// <summary>
        /// Clears the page and shows ManualInputPage modally, waiting for it to close. An empty
        /// card number from that page stops here with the actions still off. Otherwise the record
        /// is fetched and the actions are turned on.
        /// </summary>
        private async void ManualInputButton_Clicked(object sender, EventArgs e)
        {
            ProductCardNo = "";
            SubmitText = "";
            this.EmployeeWorkRecord = new AdminWorkRecord();
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            DelRecButton.IsEnabled = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;

            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            ManualInputPage page = new ManualInputPage();
            page.Disappearing += new EventHandler((object sender2, EventArgs e2) =>
            {
                waitHandle.Set();
            });
            await Navigation.PushModalAsync(page);
            await Task.Run(() => waitHandle.WaitOne());

            if (page.ProductCardNo == "")
            {
                return;
            }
            ProductCardNo = page.ProductCardNo;

            ProgressBar.Progress = 0.2;
            ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
            this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);

            SubmitButton.IsEnabled = true;
            AbandonButton.IsEnabled = true;
            ModifyButton.IsEnabled = true;
            DelRecButton.IsEnabled = true;
            ListView.IsEnabled = true;
            IsShowingScannPage = false;
        }
        public string Barcode
        {
            get { return _Barcode; }
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }
        /// <summary>
        /// Bundle quantity as bound text. GetMyWorkRecord fills it, the transfer may lower it to
        /// the smallest selected quantity, and the adjust action sends it.
        /// </summary>
        public string NewBundleQty
        {
            get { return _NewBundleQty; }
            set
            {
                _NewBundleQty = value;
                OnPropertyChanged("NewBundleQty");
            }
        }
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }
       
        /// <summary>
        /// The setter also stores the value in Global.AdminPassword, where MainPage_Appearing reads
        /// it back.
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                Global.AdminPassword = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Clears the page and the global login fields, then pushes LoginPage. IsLoaded stays true,
        /// so MainPage_Appearing returns at once when the user comes back.
        /// </summary>
        private void LogoutButton_Clicked(object sender, EventArgs e)
        {
            this.EmployeeWorkRecord = new AdminWorkRecord();
            ProductCardNo = "";
            SubmitText = "";
            SubmitButton.IsEnabled = false;
            AbandonButton.IsEnabled = false;
            ModifyButton.IsEnabled = false;
            DelRecButton.IsEnabled = false;
            ListView.IsEnabled = false;

            Global.BleNo = "";
            Global.EmployeeNo = "";
            Global.CardNo = "";
            Global.IsLogin = false;

            Navigation.PushAsync(new LoginPage());
        }

        /// <summary>
        /// The setter also writes Global.IsPublicDevice, which decides in MainPage_Appearing
        /// whether a missing login opens LoginPage or SettingPage.
        /// </summary>
        public bool IsPublicDevice
        {
            get { return _IsPublicDevice; }
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged("IsPublicDevice");
            }
        }

        /// <summary>
        /// Deletes the selected work records of one employee. It makes the same selection and admin
        /// checks as the transfer, with no quantity. It then opens AuthorizePage with AuthQty 1,
        /// posts to DelWorkRecordPost, and on success turns the actions off and refetches.
        /// </summary>
        private async void DelRecButton_Clicked(object sender, EventArgs e)
        {
            if (ProductCardNo == "" || this.EmployeeWorkRecord == null || this.EmployeeWorkRecord.Procedures == null)
            {
                return;
            }
            AdminWorkRecord wr = this.EmployeeWorkRecord;

            bool b = true;
            string empNo1 = null;
            string empNo1_name = "";
            string procedureName = "";

            foreach (AdminProcedure w in wr.Procedures)
            {
                if (!w.Selected)
                {
                    continue;
                }
                
                if (empNo1 != null && empNo1 != w.EmpNo)
                {
                    b = false;
                }

                empNo1 = w.EmpNo;
                empNo1_name = w.EmpName;

                procedureName += "     " + w.ProcedureName + "\r\n";
            }
            if (empNo1 == null)
            {
                await DisplayAlert("错误", "请选择工序", "关闭");
                return;
            }

            if (!b)
            {
                await DisplayAlert("错误", "只能选择同一个人的工序", "关闭");
                return;
            }

            if (!VerificateAdmin(UserName, Password))
            {
                return;
            }
            Brilenor.Ems.Mobile.AuthorizePage page = new Brilenor.Ems.Mobile.AuthorizePage();
            page.EmployeeWorkRecord = this.EmployeeWorkRecord;
            page.EmpNo1 = empNo1;
            page.AuthQty = 1;
          
            page.TipsText = "当前操作：删除工作记录\r\n登记员工:" + empNo1_name + "\r\n删除工序：\r\n" + procedureName;
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            page.Disappearing += new EventHandler((object sender2, EventArgs e2) =>
            {
                if (!page.IsShowingScannPage)
                {
                    waitHandle.Set();
                }
            });
            await Navigation.PushAsync(page);
            await Task.Run(() => waitHandle.WaitOne());
            if (!page.IsAuthorized)
            {
                return;
            }
            string contentStr;

            try
            {
                string json = JsonConvert.SerializeObject(wr);
                HttpClient httpClient = new HttpClient();
                contentStr = "";
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("employeeNo", Global.EmployeeNo);
                param.Add("deviceId", Global.DeviceId.ToString());
                // Only the serialized record is posted. The procedures to delete are marked only
                // by their Selected flags inside it.
                param.Add("workRecordString", json);
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(param));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "DelWorkRecordPost", hc);
                if (response.IsSuccessStatusCode)
                {
                    contentStr = await response.Content.ReadAsStringAsync();
                    Result result = JsonConvert.DeserializeObject<Result>(contentStr);
                    if (result.Value == 0)
                    {
                        SubmitText = "删除记录成功。";
                        SubmitButton.IsEnabled = false;
                        AbandonButton.IsEnabled = false;
                        ModifyButton.IsEnabled = false;
                        DelRecButton.IsEnabled = false;
                        ListView.IsEnabled = false;

                        await DisplayAlert("成功", "删除记录成功。", "关闭");
                        if (result.Message != null && result.Message != "")
                        {
                            await DisplayAlert("注意", result.Message, "关闭");
                        }
                        if (ProductCardNo != "")
                        {
                            this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                        }
                    }
                    else
                    {
                        await DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }


        /// <summary>
        /// Flips IsAllSelected and sets every procedure's Selected to match, overwriting individual
        /// taps. For example, with two of five rows ticked and IsAllSelected false, one click ticks
        /// all five and the next clears all five.
        /// </summary>
        private void AllSelectedButton_Clicked(object sender, System.EventArgs e)
        {
            if (this.EmployeeWorkRecord == null || this.EmployeeWorkRecord.Procedures == null)
            {
                return;
            }
            IsAllSelected = !IsAllSelected;
            AllSelectedButtonImageSrc = IsAllSelected ? "Image_Checked.png" : "Image_Unchecked.png";
            if (IsAllSelected)
            {
                foreach (AdminProcedure w in this.EmployeeWorkRecord.Procedures)
                {
                    w.Selected = true;
                }
            }
            else
            {
                foreach (AdminProcedure w in this.EmployeeWorkRecord.Procedures)
                {
                    w.Selected = false;
                }
            }
        }

        /// <summary>
        /// Builds AutoInputString by timing. Each inserted character starts a new burst if more
        /// than Global.AutoKeyPressSpan milliseconds have passed since the previous change;
        /// otherwise it is appended. Any shortening or same-length change clears the burst.
        /// </summary>
        private void BarcodeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            
            if (e.NewTextValue == null)
            {
                return;
            }

            DateTime KeyPressTimeNow = DateTime.Now;
            TimeSpan ts = KeyPressTimeNow - KeyPressTime;
            KeyPressTime = KeyPressTimeNow;

            // The entry had no text before, so the burst starts from the first character.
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

            if (e.NewTextValue.Length > e.OldTextValue.Length)//输入
            {
                // Finds the first index where old and new text differ. If the old text is a prefix
                // of the new one, the loop stops at the old length, which is the appended
                // character. For example, "AB" to "AXB" gives index 1, so "X" is taken.
                int diffBegin = 0;

                for (diffBegin = 0; diffBegin < e.OldTextValue.Length; diffBegin++)
                {
                    if (e.NewTextValue[diffBegin] != e.OldTextValue[diffBegin])
                    {
                        break;
                    }
                }

                if (ts.TotalMilliseconds > Global.AutoKeyPressSpan)//与上一次按键间隔时间超过扫描枪发射时间，则清空
                {
                    AutoInputString = e.NewTextValue[diffBegin].ToString();
                }
                else
                {
                    AutoInputString += e.NewTextValue[diffBegin].ToString();
                }
            }
            else
            {
                // A deletion or same-length replacement clears the burst.
                AutoInputString = "";
            }
        }
        
        /// <summary>
        /// 检查输入框内容，如果足够长，则查询条形码是否有效
        /// </summary>
        private void CheckBarcode()
        {
            // The length is measured before trimming, so surrounding spaces count toward the
            // eight. Shorter input is left in Barcode and nothing is fetched.
            if (Barcode.Length >= 8)
            {
                ProgressBar.Progress = 0.2;
                ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
                ProductCardNo = Barcode.Trim();
                this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                SubmitText = "";
                SubmitButton.IsEnabled = true;
                AbandonButton.IsEnabled = true;
                ModifyButton.IsEnabled = true;
                DelRecButton.IsEnabled = true;
                ListView.IsEnabled = true;
                IsShowingScannPage = false;
                // Clearing Barcode empties the bound entry, ready for the next scan.
                Barcode = "";
            }
        }
        /// <summary>
        /// Focusing saves the entry text and clears the entry, so a new scan starts from empty.
        /// </summary>
        private void BarcodeInput_Focused(object sender, FocusEventArgs e )
        {
            IsSomeOneFocused = true;
            Entry o = sender as Entry;
            SelectedEntryText = o.Text;
            o.Text = "";
            CurEntry = sender as Entry;
        }

        private void BarcodeInput_Unfocused(object sender, FocusEventArgs e)
        {
            IsSomeOneFocused = false;
            Entry o = sender as Entry;

            // The saved text is restored when the entry was left empty or a burst of at least five
            // characters was collected. For example, a ten-character gun scan puts the old text
            // back on unfocus.
            if (AutoInputString.Length >=5 || o.Text=="")
            {
                o.Text = SelectedEntryText;
            }
            CurEntry = null;
        }

        /// <summary>
        /// Chooses which text becomes the card number and hands it to CheckBarcode. For example, a
        /// burst "ABC12345" and barcode "ABC12345" have equal length, so the burst is used and then
        /// cleared.
        /// </summary>
        public void OnBarcode(string barcode)
        {
            if (AutoInputString.Length < barcode.Length)//人工键入多
            {
                Barcode = barcode.Trim();
            }
            else//扫描枪扫入多
            {
                Barcode = AutoInputString;
                AutoInputString = "";
            }
            CheckBarcode();
        }
        /// <summary>
        /// Checks the admin credentials with a blocking GET to Verificate, sending an empty cardNo.
        /// It returns true only when the service accepts them and reports EmpType "3". A rejection,
        /// another type or a network error each show an alert and return false.
        /// </summary>
        private bool VerificateAdmin(string userName,string password)
        {
            bool b = false;
            try
            {
                HttpClient httpClient = new HttpClient();
                string url = Global.ServiceBaseAddress + "Verificate?employeeNo=" + Global.EmployeeNo 
                    + "&userName=" + System.Net.WebUtility.UrlEncode(userName)
                    + "&password=" + System.Net.WebUtility.UrlEncode(password) 
                    + "&cardNo="
                    + "&companyNo=" + Global.CompanyNo 
                    + "&deviceId=" + Global.DeviceId.ToString(); 

                string contentStr = httpClient.GetStringAsync(url).Result;
                CommonLoginResult r = JsonConvert.DeserializeObject<CommonLoginResult>(contentStr);
                if (r.Result.Value != 0)
                {
                    DisplayAlert("错误", r.Result.Message, "关闭");
                }
                else
                {
                    // An accepted login can still carry a notice, which is shown before the type
                    // check.
                    if (r.Result.Message != "")
                    {
                        DisplayAlert("注意", r.Result.Message, "关闭");
                    }

                    if (r.EmpType != "3")
                    {
                        DisplayAlert("错误", "不是组长，不能执行操作。", "关闭");
                        b = false;
                    }
                    else
                    {
                        b = true;
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return b;
        }

        private async Task EditBundleInfo()
        {
            try
            {
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
                ManualInputPage page = new ManualInputPage();
                page.Disappearing += new EventHandler((object sender2, EventArgs e2) =>
                {
                    waitHandle.Set();
                });
                await Navigation.PushModalAsync(page);
                await Task.Run(() => waitHandle.WaitOne());
                if (page.MONo == "" || page.BundleNo == "")
                {
                    return;
                }

                //获取记录
                HttpClient httpClient = new HttpClient();
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("employeeNo", Global.EmployeeNo);
                param.Add("cardNo", page.ProductCardNo);
                param.Add("deviceId", Global.DeviceId.ToString());
                HttpContent hc = new StringContent(JsonConvert.SerializeObject(param));
                hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = await httpClient.PostAsync(Global.ServiceBaseAddress + "GetBundleInfo", hc);
                if (response.IsSuccessStatusCode)
                {
                    string contentStr = await response.Content.ReadAsStringAsync();
                    WorkRecord wr = JsonConvert.DeserializeObject<WorkRecord>(contentStr);
                    if (wr != null && wr.Result.Value == 0)
                    {

                        if (wr.Result.Data == null)
                        {
                            return;
                        }
                        List<string[]> listCS = JsonConvert.DeserializeObject<List<string[]>>(wr.Result.Data);
                        if (listCS == null)
                        {
                            return;
                        }
                        CreateBundlePage cbPage = new CreateBundlePage();
                        cbPage.WorkRecord = wr;
                        cbPage.ColorAndSizeList = listCS;
                        await Global.ShowModal(this, cbPage);

                        string json = JsonConvert.SerializeObject(wr);
                        Dictionary<string, string> param2 = new Dictionary<string, string>();
                        param2.Add("employeeNo", Global.EmployeeNo);
                        param2.Add("cardNo", ProductCardNo);
                        param2.Add("deviceId", Global.DeviceId.ToString());
                        param2.Add("workRecordString", json);

                        hc = new StringContent(JsonConvert.SerializeObject(param2));
                        hc.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                        response = await httpClient.PostAsync(Global.ServiceBaseAddress + "SetBundleInfo", hc);
                        if (response.IsSuccessStatusCode)
                        {
                            contentStr = await response.Content.ReadAsStringAsync();
                            Result result = JsonConvert.DeserializeObject<Result>(contentStr);
                            if (result.Value == 0)
                            {

                                this.EmployeeWorkRecord = GetMyWorkRecord(ProductCardNo);
                                SubmitButton.IsEnabled = true;
                                AbandonButton.IsEnabled = true;
                                ModifyButton.IsEnabled = true;
                                DelRecButton.IsEnabled = true;
                                ListView.IsEnabled = true;
                                IsShowingScannPage = false;
                            }
                            else
                            {
                                DisplayAlert("错误", result.Message, "关闭");
                            }
                        }
                        else
                        {
                            DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                        }
                    }
                    else
                    {
                        await DisplayAlert("错误", wr.Result.Message, "关闭");
                    }

                }
                else
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
        }
        #endregion 其他界面
    }
}
