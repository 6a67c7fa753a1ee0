/*
 * Drives the settings and sign-in page for both the TRM app and the EMS app that reuses it.
 * Bindable properties use this page as their own binding context, and many setters enable or
 * disable named controls, so they run only after InitializeComponent. Several setters and save
 * handlers also write through to Global. Sign-in goes through CommonLogin: typed credentials, a
 * camera-scanned card or a card number already held, and on success the root page is replaced by a
 * menu page. Camera scanning hands the result back to the waiting click handler through an
 * auto-reset wait handle.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.Util;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Permissions;
using Brilenor.Mobile.Device;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

using Permission = Android.Content.PM.Permission;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;
using Result = Brilenor.Ems.Mobile.Result;

namespace Brilenor.Trm.Mobile
{
    public partial class SettingPage : ContentPage
    {
        /// <summary>
        /// One scanner page is built in the constructor and reused for every scan, so its event
        /// handlers are attached only once.
        /// </summary>
        ZXingScannerPage scanPage;
        bool IsShowingScannPage;

        /// <summary>
        /// Card number from the last camera scan, or "" when there is none; both scan paths send it
        /// to CommonLogin as the card.
        /// </summary>
        string EmpCardNo = "";

        /// <summary>
        /// Lets only the first non-empty result of a scan act. ScanButton_Clicked resets it to 0
        /// before each push, and the result handler sets it to 1.
        /// </summary>
        int ExecCount;

        /// <summary>
        /// Auto-reset handle. The scanner page's Disappearing sets it, and it releases the one
        /// background WaitOne in ScanButton_Clicked.
        /// </summary>
        EventWaitHandle waitHandle;

        StackLayout CallElement;

        /// <summary>
        /// Set once the first full Appearing pass has run. Later appearances, such as returning
        /// from the scanner, skip the permission check and the orientation setup.
        /// </summary>
        bool IsDisplay;


        public SettingPage()
        {
            // Backing fields are set straight, before InitializeComponent, so bindings first read
            // "" instead of null and no change events fire yet.
            _LabelText = "";
            _EmployeeNo = "";
            _CarNo = "";
            _CompanyNo = "";
            _Password = "";
            _ViewPasswordImageSrc = "eye_gray.png";
            InitializeComponent();
            BindingContext = this;
            Disappearing += SettingPage_Disappearing;
            if (Global.IsLogin)
            {
                Status = 1;
            }
            else
            {
                Status = 0;
            }

            BleFrame.IsVisible = false;

            ServerAddress = Global.ServerAddress;
            ServerPort = Global.ServerPort;
            UpdateServerAddress = Global.UpdateServerAddress;
            UpdateServerPort = Global.UpdateServerPort;
            WebAppAddress = Global.WebAppAddress;
            CameraIp = Global.CameraIp;
            EmployeeNo = Global.EmployeeNo;
            CompanyNo = Global.CompanyNo;
            CarNo = Global.CarNo;
            IsUsingBle = Global.IsUsingBle;
            // Starts in read-only mode: the address and port inputs and the save button are off,
            // and only the modify button is on.
            CanModifyServerInfo = false;
            IsPublicDevice = Global.IsPublicDevice;
            IsReverseOrientation = Global.IsReverseOrientation;
            IsQC = Global.IsQC;
            QCPrinterAddress = Global.QCPrinterAddress;

            Appearing += SettingPage_Appearing;

            // Appends the version, for example name "1.2" and code 34 give " V1.2.34".
            Title += " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString();

            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            ZXing.Mobile.MobileBarcodeScanningOptions mo = new ZXing.Mobile.MobileBarcodeScanningOptions();
            mo.DisableAutofocus = false;
            mo.TryHarder = false;
            mo.TryInverted = false;
            scanPage = new ZXingScannerPage(mo);

            // Any way of leaving the scanner, whether by a result or by the back button, stops
            // scanning and wakes the waiting click handler.
            scanPage.Disappearing += (sender2, e2) =>
            {
                scanPage.IsScanning = false;
                waitHandle.Set();
            };

            scanPage.OnScanResult += (result) =>
            {
                // Empty reads are ignored, and scanning continues until a real code arrives.
                if (result.Text == null || result.Text == "")
                {
                    return;
                }
                scanPage.IsScanning = false;
                if (ExecCount == 0)
                {
                    ExecCount = 1;
                    Global.Beep();
                    // Popping must run on the UI thread. The card number is stored in the same
                    // callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();
                        EmpCardNo = result.Text;
                    });
                }
            };

        }

        /// <summary>
        /// Whenever the page leaves the screen, re-enables CallElement if one has been set.
        /// </summary>
        private void SettingPage_Disappearing(object sender, EventArgs e)
        {
            if (CallElement != null)
            {
                CallElement.IsEnabled = true;
            }
        }

        private async void SettingPage_Appearing(object sender, EventArgs e)
        {
            // Until the policy is accepted, each appearance pushes the policy page and returns
            // before IsDisplay is set, so the rest runs on the first appearance after acceptance.
            if (!Global.IsAcceptedPrivacyPolicy)
            {
                var p = new PrivacyPolicyPage();
                await Navigation.PushAsync(p);
                return;
            }
            if (IsDisplay)
            {
                return;
            }
            IsDisplay = true;
            await Global.CheckPermission(this);
            
            LoginInfo = Global.LoginInfo;
            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            // The login hint is skipped on public devices and while a scan is in progress.
            if (!Global.IsLogin && !Global.IsPublicDevice)
            {
                if (!IsShowingScannPage)
                {
                    await DisplayAlert("您好", "请先登录，请向管理员索取公司编号、工号和密码用于登录。", "关闭");
                }
            }
        }

        /// <summary>
        /// Saves the update server for both this app's Global and the EMS Global. Nothing is
        /// checked before saving.
        /// </summary>
        private void SaveUpdateServerInfoButton_OnClicked(object sender, EventArgs e)
        {
            Global.UpdateServerAddress = UpdateServerAddress;
            Global.UpdateServerPort = UpdateServerPort;
            // EMS's update check reads its own Global, which keeps what it read before.
            Brilenor.Ems.Mobile.Global.UpdateServerAddress = UpdateServerAddress;
            Brilenor.Ems.Mobile.Global.UpdateServerPort = UpdateServerPort;
            DisplayAlert("保存成功", "", "关闭");
        }

        /// <summary>
        /// Static, so the count runs across page instances. The 10th tap shows the hidden update
        /// panel and resets to 0, so the 20th tap shows it again.
        /// </summary>
        static int ClickCount;
        private void EnableUpdateServerPanelButton_OnClicked(object sender, EventArgs e)
        {
            ClickCount++;
            if (ClickCount == 10)
            {
                ClickCount = 0;
                UpdatePanel.IsVisible = true;
            }
        }

        bool _CanModifyServerInfo;
        /// <summary>
        /// Toggles edit mode. The inputs and the save button follow the value, and the modify
        /// button takes the opposite value.
        /// </summary>
        public bool CanModifyServerInfo
        {
            get => _CanModifyServerInfo;
            set
            {
                _CanModifyServerInfo = value;
                ServerAddressInput.IsEnabled = value;
                ServerPortInput.IsEnabled = value;
                ModifyServerInfoButton.IsEnabled = !value;
                SaveServerInfoButton.IsEnabled = value;
            }
        }
        private void ModifyServerInfoButton_OnClicked(object sender, EventArgs e)
        {
            SaveInfo = "";
            CanModifyServerInfo = true;
        }

        /// <summary>
        /// Checks the entered address and port against the saved Global.CompanyNo, not the company
        /// field. The check runs on the UI thread, and the values are stored only if it succeeds.
        /// </summary>
        private void SaveServerInfoButton_OnClicked(object sender, EventArgs e)
        {
            string error;
            bool ret = Global.CheckConnection(out error, ServerAddress, ServerPort, Global.CompanyNo);
            if (ret)
            {
                Global.ServerAddress = ServerAddress;
                Global.ServerPort = ServerPort;
                SaveInfo = "保存成功";
                CanModifyServerInfo = false;
            }
            else
            {
                SaveInfo = "保存失败";
                DisplayAlert("保存失败", error, "关闭");
            }
        }

        /// <summary>
        /// Runs the same check against the typed company number on a pool thread. The button stays
        /// off until the result is shown, so checks cannot overlap.
        /// </summary>
        private void ConnectServerButton_OnClicked(object sender, EventArgs e)
        {
            ConnectServerButton.IsEnabled = false;
            Task.Run(() =>
            {
                string error;
                bool ret = Global.CheckConnection(out error, ServerAddress, ServerPort, CompanyNo);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (ret)
                    {
                        SaveInfo = "连接成功";
                        LabelText = "已连接服务";
                    }
                    else
                    {
                        SaveInfo = "连接失败";
                        LabelText = "已断开服务";
                        DisplayAlert("连接失败", error, "关闭");
                    }

                    ConnectServerButton.IsEnabled = true;
                });
            });
        }

        private int _Status;
        /// <summary>
        /// 0 means logged out and 1 means logged in. Any other value is stored but leaves every
        /// control as it was.
        /// </summary>
        public int Status
        {
            get => _Status;
            set
            {
                _Status = value;
                switch (_Status)
                {
                    case 0:
                        ScanButton.IsEnabled = true;
                        ChangeButton.IsEnabled = false;
                        LoginButton.IsEnabled = true;
                        QCLoginButton.IsEnabled = true;
                        AdminLoginButton.IsEnabled = true;
                        EmployeeNoInput.IsEnabled = true;
                        CardNoInput.IsEnabled = true;
                        CompanyNoInput.IsEnabled = true;
                        CarNoInput.IsEnabled = true;
                        // Logging out also turns off BLE, and through its setter Global's BLE flag
                        // and the check button.
                        IsUsingBle = false;
                        BleSwitch.IsEnabled = false;
                        break;
                    case 1:
                        ScanButton.IsEnabled = false;
                        ChangeButton.IsEnabled = true;
                        LoginButton.IsEnabled = false;
                        QCLoginButton.IsEnabled = false;
                        AdminLoginButton.IsEnabled = false;
                        EmployeeNoInput.IsEnabled = false;
                        CardNoInput.IsEnabled = false;
                        CompanyNoInput.IsEnabled = false;
                        CarNoInput.IsEnabled = false;
                        BleSwitch.IsEnabled = true;
                        break;
                }
            }
        }

        private string _SaveInfo;
        public string SaveInfo
        {
            get => _SaveInfo;
            set
            {
                _SaveInfo = value;
                OnPropertyChanged();
            }
        }

        private string _LabelText;
        public string LabelText
        {
            get => _LabelText;
            set
            {
                _LabelText = value;
                OnPropertyChanged();
            }
        }

        private string _LoginInfo;
        public string LoginInfo
        {
            get => _LoginInfo;
            set
            {
                _LoginInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clears the page fields and the login state in Global, then the user token. Any exception
        /// is swallowed, so a failure part-way leaves the later steps undone.
        /// </summary>
        private void Logout()
        {
            try
            {
                Status = 0;
                EmployeeNo = "";
                Password = "";
                // Raises two change notifications; the label ends on the logged-out message.
                LoginInfo = "";
                LoginInfo = "已退出登录";
                BleInfo = "";
                IsUsingBle = false;
                IsQC = false;
                Global.BleNo = "";
                Global.EmployeeNo = "";
                Global.CardNo = "";
                Global.LoginInfo = "";
                Global.IsLogin = false;
                Global.IsAdmin = false;
                Global.RightList = null;
                CardNoInput.IsPassword = false;
                Global.ClearUserToken();
            }
            catch (Exception)
            {
            }
        }

        private void ChangeButton_OnClicked(object sender, EventArgs e)
        {
            Logout();
        }

        private void LoginButton_OnClicked(object sender, EventArgs e)
        {
            // Only the normal sign-in trims its inputs and sends the card number, with login type
            // "0". Admin ("1") and QC ("2") send raw values and no card.
            CommonLogin(EmployeeNo.Trim(), Password.Trim(), CarNo.Trim(), "0");
        }

        private string _EmployeeNo;
        public string EmployeeNo
        {
            get => _EmployeeNo;
            set
            {
                _EmployeeNo = value;
                OnPropertyChanged();
            }
        }

        private string _CarNo;
        public string CarNo
        {
            get => _CarNo;
            set
            {
                _CarNo = value;
                OnPropertyChanged();
            }
        }

        private string _CompanyNo;
        public string CompanyNo
        {
            // Null is read as "", so CommonLogin can call Trim without a null check.
            get => _CompanyNo ?? "";
            set
            {
                _CompanyNo = value;
                OnPropertyChanged();
            }
        }

        private string _Password;
        public string Password
        {
            get => _Password;
            set
            {
                _Password = value;
                OnPropertyChanged();
            }
        }

        private string _CameraIp;
        public string CameraIp
        {
            get => _CameraIp;
            set
            {
                _CameraIp = value;
                OnPropertyChanged();
            }
        }

        private string _ServerAddress;
        public string ServerAddress
        {
            get => _ServerAddress;
            set
            {
                _ServerAddress = value;
                OnPropertyChanged();
            }
        }

        private string _ServerPort;
        public string ServerPort
        {
            get => _ServerPort;
            set
            {
                _ServerPort = value;
                OnPropertyChanged();
            }
        }

        private string _QCPrinterAddress; 
        public string QCPrinterAddress
        {
            get => _QCPrinterAddress;
            set
            {
                _QCPrinterAddress = value;
                OnPropertyChanged();
            }
        }

        private string _PackageMd5;
        public string PackageMd5
        {
            get => _PackageMd5;
            set
            {
                _PackageMd5 = value;
                OnPropertyChanged();
            }
        }

        private string _SaveUpdateInfo;
        public string SaveUpdateInfo
        {
            get => _SaveUpdateInfo;
            set
            {
                _SaveUpdateInfo = value;
                OnPropertyChanged();
            }
        }

        private string _UpdateServerAddress;
        public string UpdateServerAddress
        {
            get => _UpdateServerAddress;
            set
            {
                _UpdateServerAddress = value;
                OnPropertyChanged();
            }
        }
        private string _WebAppAddress;
        public string WebAppAddress
        {
            get => _WebAppAddress;
            set
            {
                _WebAppAddress = value;
                OnPropertyChanged();
            }
        }

        private string _UpdateServerPort;

        private bool _IsUsingBle;

        public string UpdateServerPort
        {
            get => _UpdateServerPort;
            set
            {
                _UpdateServerPort = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The switch takes effect at once. Global is written and the check button follows, with no
        /// save step.
        /// </summary>
        public bool IsUsingBle
        {
            get => _IsUsingBle;
            set
            {
                _IsUsingBle = value;
                Global.IsUsingBle = value;
                CheckBleButton.IsEnabled = value;
                OnPropertyChanged();

            }
        }

        private bool _IsPublicDevice;
        /// <summary>
        /// Written to Global at once. PublicDeviceSwitch_Toggled reacts to the new value.
        /// </summary>
        public bool IsPublicDevice
        {
            get => _IsPublicDevice;
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged();
            }
        }

        private bool _IsQC;
        public bool IsQC
        {
            get => _IsQC;
            set
            {
                _IsQC = value;
                Global.IsQC = value;
                OnPropertyChanged();
            }
        }

        
        private bool _IsReverseOrientation;
        public bool IsReverseOrientation
        {
            get => _IsReverseOrientation;
            set
            {
                _IsReverseOrientation = value;
                Global.IsReverseOrientation = value;
                OnPropertyChanged();
            }
        }

        private string _BleInfo;
        public string BleInfo
        {
            get => _BleInfo;
            set
            {
                _BleInfo = value;
                OnPropertyChanged();
            }
        }

        bool IsSanningForDevice = false;
        /// <summary>
        /// Shows a searching message, then after 20 seconds reports failure only if Global.BleNo is
        /// still "" and the search flag is still set. The delay continuation runs off the UI
        /// thread, so the UI changes are marshalled back.
        /// </summary>
        private void BindingBle(string employeeNo, Guid deviceId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                IsSanningForDevice = true;
                BleInfo = "正在查找蓝牙设备……";
            });
           
            Task.Delay(20000).ContinueWith(p =>
            {
                if ((Global.BleNo == "" )&& IsSanningForDevice)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        BleInfo = "查找蓝牙设备失败，请重试。";
                        IsSanningForDevice = false;

                    });
                }

            });

        }

        private void BleNfc_FindDeviceToRegisterEvent(object sender, ReadCardEventArgs e)
        {
        
        }



        /// <summary>
        /// Asks the current process to close its main window and then releases the process handle.
        /// </summary>
        private void ExitButton_OnClicked(object sender, EventArgs e)
        {
            Process.GetCurrentProcess().CloseMainWindow();
            Process.GetCurrentProcess().Close();

        }

        string _ViewPasswordImageSrc;

        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
          
        }

        private async void CheckBleButton_Clicked(object sender, EventArgs e)
        {

        }

        private void SupportButton_Clicked(object sender, EventArgs e)
        {
        }
        private void CheckUpdateButton_Clicked(object sender, EventArgs e)
        {
            // EMS opens this page too: there the check is EMS's own (program code 012).
            if (Xamarin.Forms.Application.Current is Brilenor.Ems.Mobile.App)
            {
                Brilenor.Ems.Mobile.UpdateApp.CheckForUpdate();
            }
            else
            {
                UpdateApp.CheckForUpdate();
            }
        }

        /// <summary>
        /// QC sign-in sends login type "2" with no card number.
        /// </summary>
        private void QCLoginButton_Clicked(object sender, EventArgs e)
        {
            CommonLogin(EmployeeNo, Password, "", "2");
        }

        /// <summary>
        /// On a public device the login panel is hidden and any session is logged out. Turning the
        /// switch off also resets reverse orientation, which writes Global.
        /// </summary>
        private void PublicDeviceSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            LoginPanel.IsVisible = !IsPublicDevice;
            if (IsPublicDevice)
            {
                Logout();
            }
            else
            {
                IsReverseOrientation = false;
            }
        }

        private void ReverseOrientationSwitch_Toggled(object sender, ToggledEventArgs e)
        {
        }

        private void AdminLoginButton_Clicked(object sender, EventArgs e)
        {
            CommonLogin(EmployeeNo, Password, "", "1");
        }

     
        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            
            // Scanning needs a live service connection first. A second tap while the scanner is
            // open does nothing.
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }
            if (IsShowingScannPage)
            {
                return;
            }

            // The camera permission is checked only for camera scanning. If the permission query
            // throws, Ok stays true and scanning goes ahead.
            if (!Global.IsUsingBle)
            {
                bool Ok = true;
                try
                {
                    var a = Android.App.Application.Context.CheckCallingOrSelfPermission("android.permission.CAMERA");
                    if (a != Permission.Granted)
                    {
                        Ok = false;
                    }
                }
                catch (Exception ex)
                {
                }
                if (!Ok)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库工票>访问相机。", "关闭");
                    return;
                }
            }


            if (Global.IsUsingBle)
            {
                // In BLE mode no camera is used, and whatever EmpCardNo holds now is sent.
                ScanButton.IsEnabled = false;
                if (EmpCardNo != "")
                {
                    CommonLogin("", "", EmpCardNo,"");
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }
            }
            else
            {
                // Resets the single-result guard, marks the scan as running and starts the reused
                // scanner before showing it.
                ExecCount = 0;
                IsShowingScannPage = true;
                scanPage.IsScanning = true;
                await Navigation.PushAsync(scanPage);
                
                // Blocks a pool thread, not the UI thread, until the scanner's Disappearing sets
                // the handle.
                await Task.Run<bool>(() =>
                    {
                        return waitHandle.WaitOne();
                    }
                );

                IsShowingScannPage = false;
                if (EmpCardNo != "")
                {
                    // A back-out leaves EmpCardNo as it was, so login runs only when it holds a
                    // number.
                    await CommonLogin("", "", EmpCardNo,"");
                }

            }

            

        }

        /// <summary>
        /// Stores the trimmed company number in Global before authenticating, so it is kept even
        /// when login fails. If the failure gives no message, a default is shown.
        /// </summary>
        private async Task CommonLogin(string employeeNo, string password, string cardNo,string loginType)
        {
            Global.CompanyNo = CompanyNo.Trim();
            
            string err = "";
            if (!Stations.GetRemoteStations(out err, Global.CompanyNo, employeeNo, password, cardNo, loginType))
            {
                if (err == "")
                {
                    err = "身份认证失败";
                }
                await DisplayAlert("错误", err, "关闭");
            }
            else
            {
                Page menu = new MenuPage();
                // EMS opens this page too: there the menu is EMS's own, and EMS's Global takes the
                // login this page made.
                if (Xamarin.Forms.Application.Current is Brilenor.Ems.Mobile.App)
                {
                    Brilenor.Ems.Mobile.Global.CompanyNo = Global.CompanyNo;
                    Brilenor.Ems.Mobile.Global.EmployeeNo = Global.EmployeeNo;
                    Brilenor.Ems.Mobile.Global.IsLogin = true;
                    Brilenor.Ems.Mobile.Global._WebAppAddress = "";
                    menu = new Brilenor.Ems.Mobile.MenuPage();
                }
                // Makes the menu the only page. For example, the stack [Settings] becomes [Menu,
                // Settings] after the insert, and [Menu] after PopToRootAsync.
                Navigation.InsertPageBefore(menu, Navigation.NavigationStack[0]);
                await Navigation.PopToRootAsync();
            }
        }

        private void ClearPrinterButton_Clicked(object sender, EventArgs e)
        {
            QCPrinterAddress = "";
        }

        /// <summary>
        /// An empty field while a printer is saved clears the saved printer. If both are empty, the
        /// user is asked for a name.
        /// </summary>
        private async void SetPrinterButton_Clicked(object sender, EventArgs e)
        {
            if (QCPrinterAddress == "" && Global.QCPrinterAddress != "")
            {
                Global.QCPrinterAddress = QCPrinterAddress;
                await DisplayAlert("提示", "已清除打印机设置。", "关闭");
                return;
            }
            if (QCPrinterAddress == "" && Global.QCPrinterAddress == "")
            {
                await DisplayAlert("提示", "请填写打印机名称或地址。", "关闭");
                return;
            }
            var t = QCPrinterAddress.Split(new char[]{'.'});
            // With no local printer, the address is registered on the server. A Value of 0 means
            // success: any message it carries is shown first, and then Global is updated. Other
            // values show the server's message.
            if (!Global.IsUsingLocalPrinter)
            {
                try
                {
                    HttpClient _HttpClient = new HttpClient();
                    var url = Global.ServiceBaseAddress + "SetQCPrinterAddress?employeeNo=" + Global.EmployeeNo +
                              "&deviceId=" + Global.DeviceId.ToString() + "&printerAddress=" + QCPrinterAddress;
                    // Blocks on the request. Network and JSON errors both land in the catch, which
                    // shows a generic network alert.
                    string jsonString = _HttpClient.GetStringAsync(url).Result;
                    Result value = JsonConvert.DeserializeObject<Result>(jsonString);
                    if (value.Value == 0)
                    {
                        if (value.Message != null && value.Message != "")
                        {
                            await DisplayAlert("注意", value.Message, "关闭");
                        }
                        Global.QCPrinterAddress = QCPrinterAddress;
                        await DisplayAlert("成功", "保存打印机成功。", "关闭");
                    }
                    else
                    {
                        await DisplayAlert("错误", value.Message, "关闭");
                    }
                }
                catch (Exception e2)
                {
                    await DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
                }
            }
            else
            {
                // For a local printer, Global is updated only after a test print succeeds.
                var res = await TestPrinter(QCPrinterAddress);

                if (res)
                {
                    Global.QCPrinterAddress = QCPrinterAddress;
                    await DisplayAlert("成功", "设置打印机成功", "关闭");
                }
            }
        }

        /// <summary>
        /// Prints a short test slip with the login info and the printer name, encoded with code
        /// page 936. The result is true on success; otherwise the exception message is shown and
        /// the result is false.
        /// </summary>
        private async Task<bool> TestPrinter(string printerName)
        {
            try
            {
                var data = System.Text.Encoding.GetEncoding(936).GetBytes(Global.LoginInfo + "\n打印机：" + printerName + "\n连接成功！\n" + (char)0x1d + "VB" + (char)1);
                // A name with four dot-separated parts, such as a.b.c.d, goes to GPPrinter. Any
                // other name is taken as a Bluetooth printer.
                if (printerName.Split('.').Length == 4)
                    await GPPrinter.Print(printerName, data);
                else
                {
                    var printer = BTPrinter.CreateInstance();
                    printer.SetCurrentPrinter(printerName);
                    await printer.Write(data);
                }
                return true;
            }
            catch (Exception e2)
            {
                await DisplayAlert("错误", e2.Message, "关闭");
                return false;
            }
        }

        private void SaveWebAppAddressButton_Clicked(object sender, EventArgs e)
        {
                Global.WebAppAddress = WebAppAddress;
                // EMS's Global keeps what it read before; EMS reads it, and so do the About and
                // privacy pages TRM shows from EMS.
                Brilenor.Ems.Mobile.Global.WebAppAddress = WebAppAddress;
                DisplayAlert("保存成功", "", "关闭");
        }

        /// <summary>
        /// Saves only to this app's Global, without validation.
        /// </summary>
        private void SaveCameraIpButton_Clicked(object sender, EventArgs e)
        {
            Global.CameraIp = CameraIp;
            DisplayAlert("保存成功", "", "关闭");
        }

        /// <summary>
        /// Image source for the password visibility icon. It starts as "eye_gray.png" from the
        /// constructor.
        /// </summary>
        public string ViewPasswordImageSrc
        {
            get => _ViewPasswordImageSrc;
            set
            {
                _ViewPasswordImageSrc = value;
                OnPropertyChanged();
            }
        }
    }
}
