/*
 * Collects employee authorizations by reading an employee card, through either a BLE NFC reader or
 * the camera scanner. Each card is verified with the service and the returned employee number is
 * compared with EmpNo1. AuthQty picks the flow: with 1 the card must belong to EmpNo1; with 2, one
 * card must match EmpNo1 and another employee's card fills EmpNo2. The camera path pushes a shared
 * ZXingScannerPage and waits on an auto-reset handle that the scanner's Disappearing handler sets,
 * so the scan handler resumes only after the scanner closes. Accept sets IsAuthorized and pops the
 * page; Cancel pops and leaves it false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Brilenor.Ems.Mobile
{
    public partial class AuthorizePage : ContentPage
    {
        /// <summary>
        /// Set to true only by AcceptButton_Clicked, just before the page is popped.
        /// </summary>
        public bool IsAuthorized = false;
        private ZXingScannerPage scanPage;
        private Brilenor.Mobile.Device.BleNfc BleNfc;
        /// <summary>
        /// True while the scanner is shown. ScanButton_OnClicked returns at once while it is set,
        /// which prevents a second push of the same scanner page.
        /// </summary>
        public bool IsShowingScannPage = false;
        private Object lockObject = new Object();
        /// <summary>
        /// Auto-reset: each Set releases exactly one WaitOne and then closes again, so one scanner
        /// visit wakes one waiting scan.
        /// </summary>
        private System.Threading.EventWaitHandle waitHandle;
        /// <summary>
        /// Holds the card text from the last read. It is cleared before each read, so an empty
        /// value after the wait means the scanner closed without a result.
        /// </summary>
        private string ProductCardNo;
        /// <summary>
        /// EmpNo1 is the employee whose card must be read. EmpNo2 is filled with whichever other
        /// employee verifies in the two-person flow.
        /// </summary>
        public string EmpNo1;
        public string EmpNo2;
        /// <summary>
        /// Only the values 1 and 2 are handled; with any other value a successful verification
        /// changes nothing.
        /// </summary>
        public int AuthQty;
        bool isAuth1 = false;
        bool isAuth2 = false;
        private bool IsLoaded = false;
        /// <summary>
        /// Lets only one scan result through per push. The scanner can raise OnScanResult more than
        /// once before it stops, and only the first result while this is 0 beeps, pops the scanner
        /// and records the text.
        /// </summary>
        int execCount = 0;
        private bool isGet = false;
        public bool AllowTap = false;
        public AuthorizePage()
        {
            InitializeComponent();
            this.BindingContext = this;
            BleNfc = Brilenor.Mobile.Device.BleNfc.CreateInstance();
            BleNfc.IsLimitedBleNo = true;

            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;
            this.Title = this.Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();

            // Created unsignalled, so the first WaitOne blocks until the scanner page disappears.
            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();
            options.DisableAutofocus = false;
            options.TryHarder = false;
            options.TryInverted = false;
            scanPage = new ZXingScannerPage(options);
            // Runs whether the scanner closes after a scan or the user backs out, so the waiting
            // task always wakes. In the back-out case ProductCardNo stays empty.
            scanPage.Disappearing += (sender2, e2) =>
            {
                scanPage.IsScanning = false;
                IsShowingScannPage = false;
                waitHandle.Set();
            };
            scanPage.OnScanResult += (ZXing.Result result) =>
            {
                // Empty decodes are ignored and scanning continues.
                if (result.Text == null || result.Text == "")
                {
                    return;
                }
                scanPage.IsScanning = false;
                if (execCount == 0)
                {
                    execCount = 1;
                    Global.PlayAudio("Beep");
                    // Navigation runs on the main thread, as Xamarin.Forms requires.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        Navigation.PopAsync();
                        ProductCardNo = result.Text;
                    });
                }
            };
        }
        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            // This runs only once with a login. Coming back from the scanner page fires Appearing
            // again and must not reset the guide text or the Accept button.
            if (IsLoaded)
            {
                return;
            }

            // Accept starts disabled and is enabled only once the required cards are verified.
            AcceptButton.IsEnabled = false;

            // Assigning through the property also writes the value back to Global and raises the
            // change notification for bindings.
            IsPublicDevice = Global.IsPublicDevice;
            if (Global.IsLogin == false)
            {
                Page page;

                if (Global.IsPublicDevice == true)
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
            // Set only after the login check passes, so after a visit to the login or settings
            // page the full setup still runs when this page reappears.
            IsLoaded = true;


            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            // The reader is limited (IsLimitedBleNo) and given Global.BleNo as its ValidBleNo.
            BleNfc.ValidBleNo = Global.BleNo;

            GuideText = "请扫员工授权码进行授权……";

        }

      
        private void ModifyButton_OnClicked(object sender, EventArgs e)
        {
            SubmitText = "";
        }

        /// <summary>
        /// Steps in order: require a service connection, ignore the click while the scanner is
        /// showing, clear the previous card, and check camera permission on the camera path only.
        /// Then read the card by BLE or by scanner, verify it, and update the authorization state.
        /// </summary>
        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            CommonLoginResult commonLoginResult = null;
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }


            if (IsShowingScannPage)
            {
                return;
            }
            ProductCardNo = "";

            if (!Global.IsUsingBle)
            {
                bool canAccessCamera = true;
                
                try
                {
                    // If the permission query throws, canAccessCamera stays true and the scanner
                    // is tried anyway.
                    if (Android.App.Application.Context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                    {
                        canAccessCamera = false;
                    }
                }
                catch (Exception)
                {
                }
                if (!canAccessCamera)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库系统>访问相机。", "关闭");
                    return;
                }
            }

            if (Global.IsUsingBle)
            {
                // The button is disabled during the BLE read so it cannot start a second read, and
                // it is re-enabled whether or not the read succeeds.
                ScannButton.IsEnabled = false;
                ProductCardNo = await BleNfc.Read();
                if (ProductCardNo != "")
                {
                    commonLoginResult = await Verificate(ProductCardNo);
                }
                else
                {
                    await DisplayAlert("错误", "读卡失败，请重试。", "关闭");
                }
                ScannButton.IsEnabled = true;
            }
            else
            {
                // Reset so that the first result from this scanner visit is accepted.
                execCount = 0;
                IsShowingScannPage = true;
                scanPage.IsScanning = true;
                await Navigation.PushAsync(scanPage);
                // The blocking wait runs on a pool thread so the UI thread stays free to show the
                // scanner and run its Disappearing handler, which sets the handle.
                await Task.Run(() => {
                    return waitHandle.WaitOne();
                });
                if (ProductCardNo != "")
                {
                    commonLoginResult = await Verificate(ProductCardNo);
                    IsShowingScannPage = false;
                }
            }

            // A null result means the read failed, was cancelled or did not verify, and nothing
            // changes.
            if (commonLoginResult != null)
            {
                // With AuthQty 2, EmpNo1's card sets isAuth1 and any other verified employee
                // becomes EmpNo2. Reading EmpNo1's card twice only sets isAuth1 again, so Accept
                // needs one card from each person.
                if (AuthQty == 2)
                {
                    if (commonLoginResult.EmpNo == EmpNo1)
                    {
                        VerificateText1 = "转出员工" + commonLoginResult.EmpName + "  已授权。\r\n";
                        GuideText = "请读取转入员工的授权码……";
                        isAuth1 = true;
                    }
                    else
                    {
                        VerificateText2 = "转入员工" + commonLoginResult.EmpName + "  已授权。\r\n";
                        GuideText = "请读取转出员工的授权码……";
                        isAuth2 = true;
                        EmpNo2 = commonLoginResult.EmpNo;
                    }
                    if (isAuth1 && isAuth2)
                    {
                        AcceptButton.IsEnabled = true;
                        GuideText = "请按确定按钮完成操作……";
                    }

                }
                else if (AuthQty == 1)
                {
                    // With one required employee only EmpNo1's card counts; any other verified
                    // employee just gets a prompt to read the correct card.
                    if (commonLoginResult.EmpNo == EmpNo1)
                    {
                        VerificateText1 = "员工" + commonLoginResult.EmpName + "  已授权。\r\n";
                        AcceptButton.IsEnabled = true;
                        GuideText = "请按确定按钮完成操作……";
                    }
                    else
                    {
                        GuideText = "请读取正确的员工授权码……";
                    }
                }
            }
        }
        private string _LabelText = "正尝试连接服务…";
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
                OnPropertyChanged("SubmitText");
            }
        }


        private AdminWorkRecord _EmployeeWorkRecord;
        public AdminWorkRecord EmployeeWorkRecord
        {
            get
            {
                return _EmployeeWorkRecord;
            }
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged("EmployeeWorkRecord");
            }
        }


        private string _Barcode;
        public string Barcode
        {
            get
            {
                return _Barcode;
            }
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }


        private bool _IsPublicDevice;
        public bool IsPublicDevice
        {
            get
            {
                return _IsPublicDevice;
            }
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged("IsPublicDevice");
            }
        }

        /// <summary>
        /// Accepts barcodes of at least 8 characters and stores the trimmed text as the card
        /// number. With a work record loaded it clears SubmitText and sets IsShowingScannPage,
        /// which makes ScanButton_OnClicked return early until that flag is cleared.
        /// </summary>
        public void OnBarcode(string barcode)
        {
            if (barcode != null)
            {
                if (barcode.Length >= 8)
                {
                    ProductCardNo = barcode.Trim();
                    if (EmployeeWorkRecord != null)
                    {
                        SubmitText = "";
                        IsShowingScannPage = true;
                    }

                }
            }
        }

        private string _TipsText = "";
        public string TipsText
        {
            get
            {
                return _TipsText;
            }
            set
            {
                _TipsText = value;
                OnPropertyChanged("TipsText");
            }
        }

        private string _VerificateText1 = "";
        public string VerificateText1
        {
            get
            {
                return _VerificateText1;
            }
            set
            {
                _VerificateText1 = value;
                OnPropertyChanged("VerificateText1");
            }
        }

        private string _VerificateText2 = "";
        public string VerificateText2
        {
            get
            {
                return _VerificateText2;
            }
            set
            {
                _VerificateText2 = value;
                OnPropertyChanged("VerificateText2");
            }
        }

        #region 提示信息信息
        private string _GuideText = "";
        public string GuideText
        {
            get
            {
                return _GuideText;
            }
            set
            {
                _GuideText = value;
                OnPropertyChanged("GuideText");
            }
        }
        #endregion

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            IsAuthorized = true;
            Navigation.PopAsync();
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Sends only the card number and device id by GET, leaving the other credentials blank.
        /// The result is returned only when Value is 0 and its CompanyNo equals Global.CompanyNo. A
        /// service refusal, company mismatch or exception shows an alert and returns null. The
        /// alerts are not awaited, so the method returns without waiting for them to close.
        /// </summary>
        private async Task<CommonLoginResult> Verificate(string cardNo)
        {
            CommonLoginResult commonLoginResult = null;
            try
            {
                var client = new HttpClient();
                string queryString = Global.ServiceBaseAddress + "Verificate?employeeNo=&userName=&password=&cardNo=" + cardNo + "&companyNo=&deviceId=" + Global.DeviceId.ToString();
                string jsonString = await client.GetStringAsync(queryString);
                CommonLoginResult loginResult = JsonConvert.DeserializeObject<CommonLoginResult>(jsonString);
                if (loginResult.Result.Value == 0)
                {
                    // A non-empty message on success is shown as a notice, and the company check
                    // still follows.
                    if (loginResult.Result.Message != "")
                    {
                        DisplayAlert("注意", loginResult.Result.Message, "关闭");
                    }
                    if (Global.CompanyNo == loginResult.CompanyNo)
                    {
                        commonLoginResult = loginResult;
                    }
                    else
                    {
                        DisplayAlert("错误", "公司编号不匹配。", "关闭");
                    }
                }
                else
                {
                    DisplayAlert("验证失败", loginResult.Result.Message, "关闭");
                }
            }
            catch (Exception)
            {
                DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
            }
            return commonLoginResult;
        }
    }
}
