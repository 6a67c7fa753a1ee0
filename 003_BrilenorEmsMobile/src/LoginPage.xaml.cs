/*
 * Login screen where a worker signs in by typed employee and card numbers, by a barcode, or by a
 * card read over BLE NFC. The login button, barcode handling and card reads all end in
 * CommonLogin, which queries the service, copies the returned employee data into Global and pops
 * the page on success. A barcode comes either as fast keystrokes into an entry, spotted by timing
 * in BarcodeInput_TextChanged and handed over on unfocus, or through the public OnBarcode; both
 * pass through CheckBarcode. The page is its own binding context, so each property setter raises
 * OnPropertyChanged to refresh the XAML. Appearing checks the connection on a background thread,
 * and the printer buttons save a QC printer address either on the server or after a local test
 * print.
 */
using System;
using ZXing.Mobile;
using System.Threading.Tasks;
using System.Threading;
using Galvorio.Hms.Hmsscankit;
using Xamarin.Essentials;
using Brilenor.Mobile.Device;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using ZXing.Net.Mobile.Forms;
using Galvorio.Hms.Ml.Scan;
using Android;
using Android.OS;
using Android.Content.PM;
using Brilenor.Ems.Mobile.Droid;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Pending barcode for CheckBarcode; cleared only after a login has been started with it.
        /// </summary>
        private string Barcode = "";
        private BTPrinter Printer;
        private BleNfc BleNfc;
        private ZXingScannerPage scanPage;
        /// <summary>
        /// Set while a camera scan is starting; blocks a second scan and skips the connection check
        /// in LoginPage_Appearing.
        /// </summary>
        private bool IsShowingScannPage;
        private string EmpCardNo="";
        /// <summary>
        /// Lets only the first ZXing result be handled; reset to 0 before each camera scan.
        /// </summary>
        private int ExecCount;
        /// <summary>
        /// Auto-reset, so each Set releases at most one waiting thread.
        /// </summary>
        EventWaitHandle waitHandle;

        private string _LabelText="正尝试连接服务…";

        private string _EmployeeNo;
        private string _CardNo;
        private bool _IsQC;
        DateTime KeyPressTime = DateTime.Now;
        /// <summary>
        /// Characters gathered from inserts that arrived within Global.AutoKeyPressSpan of each
        /// other, taken as scanner input once it reaches 8 characters.
        /// </summary>
        string AutoInputString = "";
        /// <summary>
        /// Entry text saved on focus, put back on unfocus if the entry is left empty.
        /// </summary>
        string SelectedEntryText = "";
        Entry CurEntry;
        bool IsSomeOneFocused;
        private string _LoginInfo;
        private string _QCPrinterAddress;
        private string _CompanyNo = "";
        public LoginPage()
        {
            InitializeComponent();

            // The page binds to itself, so XAML bindings read the properties declared below.
            BindingContext = this;

            QCPrinterAddress = Global.QCPrinterAddress;

            Printer = BTPrinter.CreateInstance();
            BleNfc = BleNfc.CreateInstance();

            // Appends name and code, e.g. name "1.2" and code 15 give " V1.2.15".
            this.Title += " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();
            this.Appearing += LoginPage_Appearing;
            this.Disappearing += LoginPage_Disappearing;

            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);


            var scanOption = new MobileBarcodeScanningOptions
            {
                DisableAutofocus = false,
                TryHarder = false,
                TryInverted = false

            };


            scanPage = new ZXingScannerPage(scanOption);
            // Leaving the scanner page stops scanning and releases one waiter on waitHandle.
            scanPage.Disappearing += delegate (object sender2, EventArgs e2)
            {
                scanPage.IsScanning = false;
                waitHandle.Set();
            };

            scanPage.OnScanResult += (result) =>
            {
                // Empty results are ignored and scanning continues.
                if(result.Text==null||result.Text=="")
                {
                    return;
                }

                scanPage.IsScanning = false;

                // Results can arrive more than once; only the first pops the page and stores the
                // card number.
                if (ExecCount == 0)
                {
                    ExecCount = 1;

                    Global.PlayAudio("Beep");

                    // Navigation must run on the main thread, as the scan callback may come from
                    // elsewhere.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();

                        this.EmpCardNo = result.Text;
                    });
                    
                }
            };
        }

        private void LoginPage_Disappearing(object sender, EventArgs e)
        {

        }

        private void LoginPage_Appearing(object sender, EventArgs e)
        {
            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }

            IsQC = Global.IsQC;
            CompanyNo = Global.CompanyNo;

            LabelText = "正尝试连接服务…";

            // The connection check runs off the UI thread; its outcome is posted back to the main
            // thread to update the label.
            Task.Run(()=>
            {
                string err = "";
                // Starts true, so while a scan page is showing the label reads connected without a
                // check.
                bool IsConnected = true;

                if(!IsShowingScannPage)
                {
                    IsConnected = Global.CheckConnection(out err,Global.ServerAddress,Global.ServerPort,Global.CompanyNo);
                }


                Device.BeginInvokeOnMainThread(() =>
                {

                    if (IsConnected)
                    {
                        LabelText = "已连接服务";
                    }
                    else
                    {
                        LabelText = "已断开服务";

                        DisplayAlert("错误", err, "关闭");
                    }

                });


            });
        }

        private void QCSwitch_Toggled(object sender, ToggledEventArgs e)
        {
        }

        public string LabelText
        {
            get
            {
                return _LabelText;
            }

            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");

            }
        }

        public string EmployeeNo
        {
            get
            {
                return _EmployeeNo;
            }

            set
            {
                _EmployeeNo = value;
                OnPropertyChanged("EmployeeNo");
            }
        }
        public string CardNo
        {
            get
            {
                return _CardNo;
            }

            set
            {
                _CardNo = value;
                OnPropertyChanged("CardNo");
            }
        }
        public bool IsQC
        {
            get
            {
                return _IsQC;
            }

            set
            {
                // Also copied into Global.IsQC, so every assignment, including the one from a
                // login result, changes app-wide state.
                _IsQC = value;
                Global.IsQC = value;
                OnPropertyChanged("IsQC");
            }
        }

        private async void SettingButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SettingPage());
        }

      

        private void BarcodeInput_Focused(object sender, FocusEventArgs e)
        {
            // The focus and unfocus barcode handling only runs on Android API level 28 or later.
            if ((int)(Build.VERSION.SdkInt) >= 28)
            {
                IsSomeOneFocused = true;
                Entry entry = sender as Entry;
                SelectedEntryText = entry.Text;
                // Cleared so a scanner's keystrokes arrive into an empty entry.
                entry.Text = "";
                CurEntry = entry;
            }
        }


        private void BarcodeInput_Unfocused(object sender, FocusEventArgs e)
        {
            if ((int)(Build.VERSION.SdkInt) >= 28)
            {
                IsSomeOneFocused = false;
                Entry entry = sender as Entry;
                // An 8-character or longer run is a barcode; it is removed from the entry text so
                // it does not stay as typed input.
                if (AutoInputString.Length >= 8)
                {
                    Barcode = AutoInputString;

                    AutoInputString = "";

                    if (entry.Text != null)
                    {
                        entry.Text = entry.Text.Replace(Barcode, "");
                    }

                }

                // If nothing remains, the text from before focus is restored.
                if (entry.Text == "")
                {
                    entry.Text = SelectedEntryText;
                }
                CurEntry = null;


                // Barcode may also still hold a value from an earlier call that was too short
                // after trimming.
                if (Barcode.Length >= 8)
                {
                    CheckBarcode();
                }
            }
        }
        private void BarcodeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == null)
            {
                return;
            }

            // The gap since the previous change decides if this character belongs to the same
            // burst.
            DateTime curPressTime = DateTime.Now;
            TimeSpan span = curPressTime - KeyPressTime;
            KeyPressTime = curPressTime;
            // First change from null: the burst starts from the first character only.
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

            if (e.NewTextValue.Length > e.OldTextValue.Length)
            {
                // Finds the first position where old and new text differ; if the old text is a
                // prefix, i ends at its length, still inside the longer new text.
                int i = 0;

                for (i = 0; i < e.OldTextValue.Length; i++)
                {
                    if (e.NewTextValue[i] != e.OldTextValue[i])
                    {
                        break;
                    }
                }
                // E.g. with a span of 50 ms, characters 20 ms apart append, while a 300 ms pause
                // starts a new run with this character. Only one character per change is taken
                // even if several were inserted.
                if (span.TotalMilliseconds > Global.AutoKeyPressSpan)
                {
                    AutoInputString = e.NewTextValue[i].ToString();
                }
                else
                {
                    AutoInputString += e.NewTextValue[i].ToString();
                }


                return;
            }
            // Deletions and same-length edits end the burst.
            AutoInputString = "";
        }

        private void CheckBarcode()
        {
            // Trimmed first, so surrounding whitespace does not count toward the 8-character
            // minimum.
            Barcode = Barcode.Trim();

            if (Barcode.Length >= 8)
            {
                // The barcode is sent as the card number; the call is not awaited, so Barcode is
                // cleared as soon as CommonLogin reaches its first await.
                CommonLogin("", "", Barcode, "");

                Barcode = "";
            }
        }



        public string LoginInfo
        {
            get
            {
                return _LoginInfo;
            }

            set
            {
                _LoginInfo = value;
                OnPropertyChanged("LoginInfo");
            }
        }

        private void LoginButton_OnClicked(object sender, EventArgs e)
        {
            // The card-number entry goes in the password argument of CommonLogin, and card number
            // and login type are sent empty.
            CommonLogin(EmployeeNo, CardNo, "", "");
        }

        private void Login(string url)
        {
            LoginInfo = "";

            try
            {
                HttpClient client = new HttpClient();

                // Blocks the calling thread until the response arrives.
                var responsebody = client.GetStringAsync(url).Result;

                LoginResult ret = new LoginResult();

                ret = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResult>(responsebody);
                if (ret.Result.Value == 0)
                {
                    if (ret.Result.Message != "")
                    {
                        DisplayAlert("注意", ret.Result.Message, "关闭");
                    }

                    if (ret.CompanyNo == null || ret.CompanyNo == "")
                    {
                        Global.CompanyNo = "";
                    }
                    else
                    {
                        Global.CompanyNo = ret.CompanyNo;
                    }
                     
                    LoginInfo = ret.Result.Message;
                    Global.BleNo = ret.BleNo ?? "";

                    // These entry values are then replaced by the server's employee and card
                    // numbers below.
                    Global.EmployeeNo = EmployeeNo;
                    Global.CardNo = CardNo;

                    Global.IsLogin = true;

                    Global.EmployeeNo = ret.EmployeeNo;
                    Global.CardNo = ret.CardNo;


                    Navigation.PopAsync();

                }
                else
                {
                    DisplayAlert("登录失败", ret.Result.Message, "关闭");

                    LoginInfo = "登录失败";
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "访问服务失败，请检查网络连通性。", "关闭");
            }
        }

        public void OnBarcode(string barcode)
        {
            Global.PlayAudio("Beep");
            IsShowingScannPage = false;

            // The longer of the two candidates wins: e.g. barcode "ABC12345" with an empty
            // AutoInputString is used as is, while a longer typed run is used instead and then
            // reset.
            if (AutoInputString.Length < barcode.Length)
            {
                Barcode = barcode;
            }
            else
            {
                Barcode = AutoInputString;
                AutoInputString = "";
            }

            CheckBarcode();
        }

        private void ClearPrinterButton_Clicked(object sender, EventArgs e)
        {
            QCPrinterAddress = "";
        }

        private async void SetPrinterButton_Clicked(object sender, EventArgs e)
        {
            if (QCPrinterAddress == "")
            {
                Global.QCPrinterAddress = QCPrinterAddress;

                await DisplayAlert("提示", "已清除打印机设置。", "关闭");

                return;
            }

            // items is not read later in this method.
            string[] items = QCPrinterAddress.Split(new char[] { '.' });

            if (!Global.IsUsingLocalPrinter)
            {
                try
                {
                    HttpClient client = new HttpClient();


                    // Each value is URL-escaped, with null replaced by an empty string.
                    string url = Global.ServiceBaseAddress + "SetQCPrinterAddress?employeeNo=" + Uri.EscapeDataString(Global.EmployeeNo ?? "") + "&deviceId=" + Uri.EscapeDataString(Global.DeviceId.ToString()) + "&printerAddress=" + Uri.EscapeDataString(QCPrinterAddress ?? "");

                    // .Result blocks the UI thread until the server replies.
                    var responsebody = client.GetStringAsync(url).Result;

                    Result ret = new Result();

                    ret = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(responsebody);
                    if (ret.Value == 0)
                    {
                        if (ret.Message != null && ret.Message != "")
                        {
                            await DisplayAlert("注意", ret.Message, "关闭");
                        }

                        // The address is stored globally only after the server accepts it.
                        Global.QCPrinterAddress = QCPrinterAddress;

                        await DisplayAlert("成功", "设置打印机成功", "关闭");
                    }
                    else
                    {
                        await DisplayAlert("错误", ret.Message, "关闭");
                    }
                }
                catch (Exception ex)
                {

                    await DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
                }                
            }
            else
            {
                string printer = QCPrinterAddress;

                // In local mode the address is saved only if a test print succeeds.
                bool r = await TestPrinter(printer);

                if(r)
                {
                    Global.QCPrinterAddress = QCPrinterAddress;

                    await DisplayAlert("成功", "设置打印机成功", "关闭");
                }

            }

        }

        private async Task<bool> TestPrinter(string printerName)
        {
            try
            {
                Printer.SetCurrentPrinter(printerName);

                // The test slip shows the login info and printer name, and control bytes are added
                // after the text.
                var msg = Global.LoginInfo + "\n打印机：" + printerName + "\n连接成功！\n" + (char)0x1d + "VB" + (char)1;



                // Code page 936 (GBK) so the Chinese text reaches the printer as multibyte
                // characters.
                var data = System.Text.Encoding.GetEncoding(936).GetBytes(msg);


                if (QCPrinterAddress.Split(new char[] { '.' }).Length == 4)
                {
                    await GPPrinter.Print(QCPrinterAddress, data);
                }
                else
                {
                    await Printer.Write(data);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure in selecting, encoding or writing shows its message and returns
                // false.
                await DisplayAlert("错误", ex.Message, "关闭");
                return false;
            }
        }

        public string QCPrinterAddress
        {
            get
            {
                return _QCPrinterAddress;
            }

            set
            {
                _QCPrinterAddress = value;
                OnPropertyChanged("QCPrinterAddress");
            }
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            // Scanning needs Global.IsConnected; the label shown on appearing does not set it
            // here.
            if(!Global.IsConnected)
            {
                await DisplayAlert("警告","请等待连接服务后，再进行扫描。","关闭");
                return;
            }


            if (IsShowingScannPage)
            {
                return;
            }

            if(!Global.IsUsingBle)
            {
                //判断扫描权限
                bool isCameraPermissionGranted = true;
                try
                {
                    // A failed check is swallowed and the scan goes ahead as if permission were
                    // granted.
                    if (global::Android.App.Application.Context.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                    {
                        isCameraPermissionGranted = false;
                    }
                }
                catch (Exception ex)
                {
                }
                if (!isCameraPermissionGranted)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库工票>访问相机。", "关闭");

                    return;
                }
            }

            if (Global.IsUsingBle)
            {
                // Disabled while BleNfc.Read is awaited so a second read cannot start; an empty
                // string means the read failed.
                ScanButton.IsEnabled = false;
                EmpCardNo = await BleNfc.Read();

                if(EmpCardNo!="")
                {
                    CommonLogin("", "", EmpCardNo, "");
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }

                ScanButton.IsEnabled = true;
            }
            else
            {
                ExecCount = 0;

                IsShowingScannPage = true;

                ScanButton.IsEnabled = false;

                // Starts the scan activity with Constants.RequestCodeScanOne as the request code.
                ScanUtil.StartScan(Xamarin.Essentials.Platform.CurrentActivity, Constants.RequestCodeScanOne, new HmsScanAnalyzerOptions.Creator().Create());



                // After about one second the button is re-enabled and the flag cleared, whether or
                // not a result has arrived.
                await System.Threading.Tasks.Task.Run(() =>
                {

                    System.Threading.Tasks.Task.Delay(1000).Wait();


                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ScanButton.IsEnabled = true;
                        IsShowingScannPage = false;
                    });

                });
            }
        }

        public string CompanyNo
        {
            get
            {
                // Never returns null, so Uri.EscapeDataString in CommonLogin never gets a null
                // company number.
                if (_CompanyNo == null)
                {
                    return "";
                }
                return _CompanyNo;
            }

            set
            {
                _CompanyNo = value;
                OnPropertyChanged("CompanyNo");
            }
        }
        /// <summary>
        /// Global.CompanyNo is set from the entry before the request and may then be replaced by
        /// the server's company number. The HTTP response is awaited, so the UI thread stays free
        /// meanwhile. Callers do not await the returned task.
        /// </summary>
        private async Task CommonLogin(string employeeNo, string password, string cardNo, string loginType)
        {
            LoginInfo = "";

            Global.CompanyNo = CompanyNo;

            try
            {
                HttpClient client = new HttpClient();

                var url =
                    Global.ServiceBaseAddress +
                    "CommonLogin?employeeNo=" + Uri.EscapeDataString(employeeNo ?? "") + "&userName=" + "&password=" + Uri.EscapeDataString(password ?? "") +
                    "&cardNo=" + Uri.EscapeDataString(cardNo ?? "") + "&loginType=" + Uri.EscapeDataString(loginType ?? "") + "&companyNo="+Uri.EscapeDataString(CompanyNo)+"&deviceId="+Uri.EscapeDataString(Global.DeviceId.ToString());

                var responsebody = await client.GetStringAsync(url);

                CommonLoginResult ret = new CommonLoginResult();

                ret = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonLoginResult>(responsebody);
                if (ret.Result.Value == 0)
                {
                    if (ret.Result.Message !="")
                    {
                        await DisplayAlert("注意",ret.Result.Message, "关闭");
                    }

                    // An empty company number from the server marks the demo edition.
                    if(ret.CompanyNo == null || ret.CompanyNo == "")
                    {
                        Global.IsDemoEdition = true;
                        Global.CompanyNo = "";
                    }
                    else
                    {
                        Global.CompanyNo = ret.CompanyNo;
                    }

                    LoginInfo = ret.EmpName + "," + ret.Workgroup;

                    Global.LoginInfo = ret.EmpName + "," + ret.Workgroup;

                    Global.BleNo = ret.BleNo ?? "";

                    Global.EmployeeNo = ret.EmpNo;


                    Global.IsLogin = true;

                    // Employee type "2" makes the user QC (through the IsQC setter, also
                    // Global.IsQC) and "3" makes them admin.
                    IsQC = ret.EmpType == "2";

                    Global.IsAdmin = ret.EmpType == "3";

                    Global.Workgroup = ret.Workgroup;

                    Global.EmployeeType = ret.EmpType;

                    // Popping returns to the page that pushed this login page.
                    await Navigation.PopAsync();

                }
                else
                {
                    // The server's message explains the failure, and the status label reads
                    // failed.
                    await DisplayAlert("登录失败", ret.Result.Message, "关闭");

                    LoginInfo = "登录失败";
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
            }
        }
    }
}
