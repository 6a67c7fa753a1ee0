/*
 * Collects one or two employee authorizations by scanning employee cards and checking each card
 * with the service. AuthQty and EmpNo1 decide how many cards are needed and which card counts as
 * the first; IsAuthorized, set only by the accept button, and EmpNo2 carry the outcome. The scan
 * button pushes one shared ZXing scanner page and blocks a background task on an auto-reset handle
 * until that page disappears, then verifies the captured card number. The accept button is enabled
 * once the required authorizations are in, and the bindable text properties drive the labels.
 */
using System;
using ZXing.Mobile;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using System.Threading;
using Android.Media;
using System.Runtime.CompilerServices;

namespace Brilenor.Trm.Mobile
{
    public partial class AuthorizePage : ContentPage
    {
        /// <summary>
        /// Set true only by the accept button just before the page pops; cancel leaves it false.
        /// </summary>
        public bool IsAuthorized;

        private ZXingScannerPage scanPage;

        public bool IsShowingScannPage;

        private object lockObject = new object();

        /// <summary>
        /// Auto-reset handle set by the scanner page's Disappearing handler; because it resets
        /// itself, each later scan's wait blocks again.
        /// </summary>
        private EventWaitHandle waitHandle;

        /// <summary>
        /// Cleared before each scan, so an empty value after the wait means no card was read.
        /// </summary>
        private string ProductCardNo;

        /// <summary>
        /// Employee number the first card must match; when AuthQty is 2, any other verified card is
        /// taken as the second employee.
        /// </summary>
        public string EmpNo1;

        public string EmpNo2;

        /// <summary>
        /// Number of authorizations required; only 1 and 2 are handled, and any other value leaves
        /// scan results without effect.
        /// </summary>
        public int AuthQty;

        private bool isAuth1;

        private bool isAuth2;

        private bool IsLoaded = false;

        /// <summary>
        /// Reset to 0 before each scan; the scan handler acts only while it is 0, so repeated
        /// results in one session beep and pop only once.
        /// </summary>
        private int execCount;

        private bool isGet;

        public bool AllowTap;

        private string _LabelText = "正尝试连接服务…";

        private string _SubmitText;

        private AdminWorkRecord _EmployeeWorkRecord;

        private string _Barcode;

        private bool _IsPublicDevice;

        private string _TipsText = "";

        private string _VerificateText1 = "";

        private string _VerificateText2 = "";

        private string _GuideText = "";

        public AuthorizePage()
        {
            InitializeComponent();

            BindingContext = this;
            Appearing += MainPage_Appearing;
            Disappearing += MainPage_Disappearing;

            Title = Title + " V" + Global.AppVersion.GetVersionName() +"."+ Global.AppVersion.GetVersionCode();

            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions
            {
                DisableAutofocus = false,
                TryHarder = false,
                TryInverted = false
            };
            // One scanner page is built here and reused for every scan, so its handlers are
            // attached only once.
            scanPage = new ZXingScannerPage(options);
            // Fires whether the page closes after a scan or by back: it stops the camera, clears
            // the flag and releases the waiting scan task.
            scanPage.Disappearing += (sender2, e2) =>
            {
                scanPage.IsScanning = false;
                IsShowingScannPage = false;
                waitHandle.Set();
            };
            // Empty results are ignored and scanning continues; the first real result stops
            // scanning, beeps, pops the page on the main thread and stores the card number.
            scanPage.OnScanResult += (result) =>
            {
                if (result.Text == null || result.Text == "")
                {
                    return;
                }
                scanPage.IsScanning = false;
                if (this.execCount == 0)
                {
                    this.execCount++;
                    Global.Beep();
                    Device.BeginInvokeOnMainThread(() =>
                    {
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
            // The flag is set after the login check, so the rest of this method runs on the first
            // appearance with a login.
            if (IsLoaded) //只加载一次
            {
                return;
            }
            AcceptButton.IsEnabled = false;

            // Goes through the property, whose setter also writes the value back to
            // Global.IsPublicDevice.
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
            IsLoaded = true;

            if (Global.IsReverseOrientation)
            {
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            }
            else
            {
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }

            GuideText = "请读取员工卡进行授权……";
        }

        private void ModifyButton_OnClicked(object sender, EventArgs e)
        {

            SubmitText = "";
        }

        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            CommonLoginResult result = null;
            // The card is verified online, so scanning is refused until the service is connected.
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

            // The camera path runs only when Bluetooth reading is off; with it on, result stays
            // null and the click changes nothing.
            if (!Global.IsUsingBle)
            {

                bool status = true;
                try
                {
                    Android.Content.Context context = Android.App.Application.Context;
                    // A permission check that throws leaves status true and is treated as granted.
                    if (context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                    {
                        status = false;
                    }
                }
                catch (Exception ex)
                {
                }
                if (!status)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库系统>访问相机。", "关闭");
                    return;
                }

                this.execCount = 0;
                IsShowingScannPage = true;
                scanPage.IsScanning = true;
                await Navigation.PushAsync(scanPage);
                // Waits off the main thread until the scanner page disappears, by scan or by back.
                await System.Threading.Tasks.Task.Run(() => waitHandle.WaitOne());
                // Empty here means the scanner was closed without a result, so no verification
                // call is made.
                if (ProductCardNo != "")
                {
                    result = Verificate(ProductCardNo);
                }
            }

            if (result != null)
            {
                // With two authorizations, a card matching EmpNo1 fills the first label and any
                // other verified card fills the second and records its number in EmpNo2. Example:
                // with EmpNo1 = E1, scanning E2 then E1 sets isAuth2, then isAuth1, and enables
                // accept.
                if (AuthQty == 2)
                {
                    if (result.EmpNo == this.EmpNo1)
                    {
                        VerificateText1 = "转出员工" + result.EmpName + "  已授权。\r\n";
                        GuideText = "请读取转入员工的授权码……";
                        isAuth1 = true;
                    }
                    else
                    {
                        VerificateText2 = "转入员工" + result.EmpName + "  已授权。\r\n";
                        GuideText = "请读取转出员工的授权码……";
                        isAuth2 = true;
                        this.EmpNo2 = result.EmpNo;
                    }

                    // Both flags are needed, in either order; scanning the same employee again
                    // only rewrites that employee's label.
                    if (isAuth1 && isAuth2)
                    {
                        AcceptButton.IsEnabled = true;
                        GuideText = "请按确定按钮完成操作……";
                    }
                }
                else if (AuthQty == 1)
                {
                    // With one authorization only the EmpNo1 card counts; any other verified card
                    // only changes the guide text.
                    if (result.EmpNo == this.EmpNo1)
                    {
                        VerificateText1 = "员工" + result.EmpName + "  已授权。\r\n";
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

        

        public string LabelText
        {
            get => _LabelText;
            set
            {
                _LabelText = value;
                OnPropertyChanged();
            }
        }


        public string SubmitText
        {
            get => _SubmitText;
            set
            {
                _SubmitText = value;
                OnPropertyChanged();
            }
        }


        public AdminWorkRecord EmployeeWorkRecord
        {
            get => _EmployeeWorkRecord;
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged();
            }
        }


        public string Barcode
        {
            get => _Barcode;
            set
            {
                _Barcode = value;
                OnPropertyChanged();
            }
        }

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

        /// <summary>
        /// Accepts a barcode from outside the camera flow; null or shorter than 8 characters is
        /// ignored. The length is checked before trimming, so surrounding spaces count toward the
        /// 8.
        /// </summary>
        public void OnBarcode(string barcode)
        {
            if(barcode != null && barcode.Length >= 8)
            {
                this.ProductCardNo = barcode.Trim();
                if (this.EmployeeWorkRecord != null)
                {
                    SubmitText = "";
                    IsShowingScannPage = true;
                }
            }
        }

        public string TipsText
        {
            get => _TipsText;
            set
            {
                _TipsText = value;
                OnPropertyChanged();
            }
        }

        public string VerificateText1
        {
            get => _VerificateText1;
            set
            {
                _VerificateText1 = value;
                OnPropertyChanged();
            }
        }

        public string VerificateText2
        {
            get => _VerificateText2;
            set
            {
                _VerificateText2 = value;
                OnPropertyChanged();
            }
        }


        public string GuideText
        {
            get => _GuideText;
            set
            {
                _GuideText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets IsAuthorized before popping; the cancel handler pops without setting it.
        /// </summary>
        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            this.IsAuthorized = true;
            this.Navigation.PopAsync();
        }

        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }

        /// <summary>
        /// Looks the card up with a blocking GET that fills only cardNo and deviceId in the query.
        /// It returns the response only when Value is 0 and the company number matches
        /// Global.CompanyNo. Every other outcome, including an exception, shows an alert and
        /// returns null.
        /// </summary>
        private CommonLoginResult Verificate(string cardNo)
        {
            CommonLoginResult result = null;

            try
            {
                HttpClient client = new HttpClient();
                string url = Global.ServiceBaseAddress + "Verificate?employeeNo=&userName=&password=&cardNo=" + cardNo + "&companyNo=&deviceId=" + Global.DeviceId;
                CommonLoginResult response = JsonConvert.DeserializeObject<CommonLoginResult>(client.GetStringAsync(url).Result);
                if (response.Result.Value == 0)
                {
                    if (response.Result.Message != "")
                        DisplayAlert("注意", response.Result.Message, "关闭");

                    if (Global.CompanyNo != response.CompanyNo)
                    {
                        DisplayAlert("错误", "公司编号不匹配。", "关闭");
                    }
                    else
                    {
                        result = response;
                    }
                }
                else
                {
                    DisplayAlert("验证失败", response.Result.Message, "关闭");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
            }
            
            return result;
        }


    }


}
