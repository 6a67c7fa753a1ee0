/*
 * Lets a user link an employee with a ManOder by reading cards, then loads the procedure
 * assignment for that pair from the web service and posts it back. It also lists stations and
 * offers station download and publishing. A card number arrives from the camera scanner, a BLE
 * reader, hardware barcode input through OnBarcode, or the query button, and all of these lead to
 * DealCardNo. DealCardNo calls GetCardInfo: a type "1" reply sets EmpNo and a type "2" reply sets
 * ManOder. Once both are set, GetManOrderProcedures fills EmployeeWorkRecord and enables the list
 * and SubmitButton, whose handler posts the record. A Global.ServiceVersion above 1.7 switches
 * every call to the Zipped endpoints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xamarin.Forms;
using ZXing;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using System.Linq;


namespace Brilenor.Trm.Mobile
{
    public partial class AssignProceduresPage : ContentPage
    {

        /// <summary>
        /// Stops ScanButton_OnClicked from pushing the scanner page again while it is shown. It is
        /// set just before the push and cleared when the scanner page disappears or a card has been
        /// handled.
        /// </summary>
        private bool IsShowingScannPage = false;
        object lockObject = new object();
        /// <summary>
        /// Auto-reset, so each Set from the scanner page's Disappearing handler releases exactly
        /// one WaitOne in ScanButton_OnClicked and then closes again.
        /// </summary>
        EventWaitHandle waitHandle; //用于等待执行结果
        /// <summary>
        /// The last card number read. An empty string means nothing was read, which makes both the
        /// scan flow and SubmitButton_OnClicked do nothing.
        /// </summary>
        String ProductCardNo;
        /// <summary>
        /// Filled only from a type "1" card reply. GetManOrderProcedures is called only once both
        /// EmpNo and ManOder are non-empty.
        /// </summary>
        String EmpNo;
        /// <summary>
        /// Seeded from Global.ManOrder in the constructor and written back in DealCardNo, so a new
        /// page instance starts with the last ManOder read.
        /// </summary>
        string ManOder;
        /// <summary>
        /// Created once in the constructor and reused for every camera scan, so its handlers are
        /// attached only once.
        /// </summary>
        ZXing.Net.Mobile.Forms.ZXingScannerPage scanPage;
        /// <summary>
        /// UpdateDisplay clears and refills this same collection rather than assigning a new one,
        /// so the bound list stays attached to one instance.
        /// </summary>
        public ObservableCollection<ItemModel> StationList
        {
            get => _StationList;
            set
            {
                _StationList = value;
                OnPropertyChanged("StationList");
            }
        }

        ObservableCollection<ItemModel> _StationList = new ObservableCollection<ItemModel>();
        bool IsLoaded = false;
        String CardType = "";
        /// <summary>
        /// Reset to 0 before each camera scan. The first accepted result sets it to 1, so later
        /// result callbacks from the same session are ignored.
        /// </summary>
        int execCount;
        bool isGet;
        public bool AllowTap = false;


        public AssignProceduresPage()
        {

            // Both strings start empty because the BarcodeInput handlers read
            // AutoInputString.Length and restore SelectedEntryText; the field declarations leave
            // them null.
            AutoInputString = "";
            SelectedEntryText = "";

            InitializeComponent();
            // XAML bindings resolve against this page's own properties, which is why every
            // bindable setter below raises OnPropertyChanged.
            BindingContext = this;
            EmpNo = "";
            ManOder = "";
            // Stays disabled until DealCardNo has loaded procedures or CheckBarcode has accepted a
            // barcode.
            SubmitButton.IsEnabled = false;

            Appearing += MainPage_Appearing;
            Disappearing += MainPage_Disappearing;
            ListView.ItemTapped += ListView_ItemTapped;

            //站点资料更新事件
            Stations.SyncEvent += Stations_SyncEvent;
            Stations.ModifyEvent += Stations_ModifyEvent;

            // Shows the error on a yellow label, then a background task sleeps 10 seconds and
            // clears it on the main thread. Each error starts its own timer, and whichever timer
            // ends first clears the label.
            Global.ErrorEvent += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessageLabel.Text = Global.RegularErrorMsg(e.Msg);
                    MessageLabel.BackgroundColor = Color.Yellow;
                });
                Task.Run(() =>
                {
                    Thread.Sleep(10000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageLabel.Text = "";
                        MessageLabel.BackgroundColor = Color.White;
                    });
                });
            };


            LabelText = "";
            // Appends the version to the page title, for example " V" + name + "." + code from
            // Global.AppVersion.
            Title += " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();
            EmpTipsText = "请获取员工信息……";
            // Uses the tip text saved in Global when it is non-empty, so it matches the ManOder
            // restored on the next line.
            ManOrderTipsText = Global.ManOrderTipsText == ""? "请获取制单信息……":Global.ManOrderTipsText;
            ManOder = Global.ManOrder;

            //创建辅助对象
            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);


            //自定义扫描页面
            var options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                DisableAutofocus = false,
                TryHarder = false,
                TryInverted = false,
            };
            // The scanner runs with autofocus on and with TryHarder and TryInverted off.
            scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(options);
            // Fires both when the user backs out and after the success handler calls PopAsync.
            // That makes it the one place that stops scanning and releases the waiting
            // ScanButton_OnClicked.
            scanPage.Disappearing += (sender2, e2) =>
            {
                //用户取消扫描
                scanPage.IsScanning = false;
                IsShowingScannPage = false;
                waitHandle.Set();
            };
            //扫描成功事件
            scanPage.OnScanResult += (result) =>
            {
                // An empty decode is ignored and scanning continues.
                if (result.Text == null || result.Text == "")
                {
                    return;
                }
                scanPage.IsScanning = false;
                // Only the first result of a session is accepted. It beeps, pops the scanner page
                // and stores the text on the main thread.
                if (execCount == 0)
                {
                    execCount = 1;
                    Global.Beep();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();
                        ProductCardNo = result.Text;
                    });
                }
            };




        }


        /// <summary>
        /// Rebuilds the station list and shows the pending-upload count. Publishing is enabled only
        /// when that count is zero; for example, with CountForSync at 3 the label shows 3 and the
        /// button is disabled.
        /// </summary>
        private void Stations_ModifyEvent(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateDisplay(); 
                StationsLabel.Text = "还有  " + Stations.CountForSync.ToString() + "  条站点资料未上传。";
                // Yellow marks local station changes that have not been uploaded yet.
                StationsLabel.BackgroundColor = Stations.IsModified ? Color.Yellow : Color.White;
                if (Stations.CountForSync > 0)
                {
                    PublishStationInfoButton.IsEnabled = false;
                }
                else
                {
                    PublishStationInfoButton.IsEnabled = true;
                }
            });
        }


        /// <summary>
        /// Works like Stations_ModifyEvent but takes the count from the event arguments and does
        /// not rebuild the list.
        /// </summary>
        private void Stations_SyncEvent(object sender, SyncEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                StationsLabel.Text = "还有  " + e.Count.ToString() + "  条站点资料未上传。";
                StationsLabel.BackgroundColor = Stations.IsModified ? Color.Yellow : Color.White;
                if (e.Count > 0)
                {
                    PublishStationInfoButton.IsEnabled = false;
                }
                else
                {
                    PublishStationInfoButton.IsEnabled = true;
                }

            });
        }

        private void MainPage_Disappearing(object sender, EventArgs e)
        {
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            // The appearing work runs once per page instance, on the first appearance with a login.
            // Returning from the login or settings page after a login runs it.
            if (IsLoaded)
                return;
            // The IsPublicDevice setter also writes back to Global.IsPublicDevice.
            IsPublicDevice = Global.IsPublicDevice;
            if (!Global.IsLogin)
            {
                // Public devices get the login page and others get the settings page. IsLoaded
                // stays false, so the next appearance checks again.
                Page p;
                if (Global.IsPublicDevice)
                    p = new LoginPage();
                else
                    p = new SettingPage();
                await Navigation.PushAsync(p);
                return;
            }
            // Set only after the login check passes, so the orientation, admin panel and station
            // setup below run once.
            IsLoaded = true;
            LoginInfo = Global.LoginInfo;
            //竖屏模式
            if (Global.IsReverseOrientation)
                DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
            else
                DependencyService.Get<IOrientationHandler>().ForcePortrait();
            //如果是管理员，显示发布站点资料模块
            PublishStationInfoPanel.IsVisible = Global.IsAdmin;

            // With uploads pending, publishing is blocked and the count is shown. Otherwise the
            // label shows the publish time of the StationInfo note, formatted as yyyy-MM-dd
            // HH:mm:ss.
            var unuploadCount = Stations.CountForSync;
            if (unuploadCount > 0)
            {
                PublishStationInfoButton.IsEnabled = false;
                StationsLabel.Text = "还有  " + unuploadCount.ToString() + "  条站点资料未上传。";
            }
            else
            {
                PublishStationInfoButton.IsEnabled = true;
                // DataTable.Select with a filter expression; only the first matching row is read.
                // With no match, the label keeps its current text.
                var rows = Notes.NotesDataSet.Tables["Notes"].Select("NoteKey='StationInfo'");
                if (rows.Length > 0)
                {
                    DateTime publishTime = Convert.ToDateTime(rows[0]["PublishTime"]);
                    StationsLabel.Text = "站点资料版本：" + publishTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            StationsLabel.BackgroundColor = Stations.IsModified ? Color.Yellow : Color.White;
            UpdateDisplay();
        }

        /// <summary>
        /// Rebuilds StationList from the Trm_Station table of Stations.StationsDataSet, one
        /// ItemModel per row.
        /// </summary>
        void UpdateDisplay()
        {
            DataSet stationsData = Stations.StationsDataSet;
            // EMS, which opens this page to assign procedures, never downloads stations.
            if (stationsData == null)
                return;
            // Without the AllowPhoneCamReg column an alert asks for a refresh, but the list is
            // still built from the rows.
            if (!stationsData.Tables["Trm_Station"].Columns.Contains("AllowPhoneCamReg"))
            {
                DisplayAlert("错误", "站点资料格式已过时，请联网刷新站点资料。", "关闭");
            }
            StationList.Clear();
            foreach (DataRow row in stationsData.Tables["Trm_Station"].Rows)
            {
                // Camera ids are cut to their first 8 characters and an empty id stays empty. Each
                // GPS string is shown only as a fixed marker when present.
                string p = row["StandardCamId"].ToString();
                p = string.IsNullOrEmpty(p)?"": p.Substring(0, 8);
                string a = row["AssistantCamId"].ToString();
                a = string.IsNullOrEmpty(a)?"":a.Substring(0, 8);
                string std = row["StandardGpsStr"].ToString();
                std = string.IsNullOrEmpty(std)?"":"已标定";
                string ass = row["AssistantGpsStr"].ToString();
                ass = string.IsNullOrEmpty(ass)?"":"已标定";
                
                StationList.Add(new ItemModel() {StationId = row["StationId"].ToString(), StationName = row["StationName"].ToString(), StdCamId = p, AssCamId = a , StdGpsStr  = std, AssGpsStr = ass});
            }
        }


        /// <summary>
        /// Sends a blocking GET with the login employee, device, URL-encoded ManOder and EmpNo. It
        /// returns the parsed record whether or not Result.Value is zero, and returns null only
        /// when the request or parsing throws.
        /// </summary>
        AdminWorkRecord GetManOrderProcedures()
        {
            AdminWorkRecord r = null;
            try
            {
                // 发送到webservice
                var httpClient = new HttpClient();
		String sendUrl;
		// A float comparison: a ServiceVersion of 1.8 uses the Zipped endpoint, while 1.7 itself
		// uses the plain one.
		if(Global.ServiceVersion > (float) 1.7)
            	    sendUrl = Global.ServiceBaseAddress + "GetManOrderProceduresZipped?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&manOrder=" + WebUtility.UrlEncode(ManOder) + "&empNo=" + EmpNo;
		else
            	    sendUrl = Global.ServiceBaseAddress + "GetManOrderProcedures?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&manOrder=" + WebUtility.UrlEncode(ManOder) + "&empNo=" + EmpNo;
                string result = httpClient.GetStringAsync(sendUrl).Result;

                // 读取返回Json并显示
		if(Global.ServiceVersion > (float) 1.7)
                    r = JsonConvert.DeserializeObject<AdminWorkRecord>(ZipHelper.GZipDecompressString(JsonConvert.DeserializeObject<string>(result)));
		else
                    r = JsonConvert.DeserializeObject<AdminWorkRecord>(result);
                // A nonzero Result.Value is a service error and its message is shown. On zero, any
                // message is shown as a notice.
                if (r.Result.Value != 0)
                {
                    DisplayAlert("错误", r.Result.Message, "关闭");
                }
                else
                {
                    if (r.Result.Message != "")
                        DisplayAlert("注意", r.Result.Message, "关闭");
                    // NewBundleQty is updated only on a successful reply.
                    NewBundleQty = r.BundleQty;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }

            return r;
        }

        /// <summary>
        /// Unlike GetManOrderProcedures, it returns null on a service error as well as on an
        /// exception, so DealCardNo does nothing in either case.
        /// </summary>
        CommonResult GetCardInfo(string cardNo)
        {
            CommonResult r = null;
            try
            {
                // 发送到webservice
                var httpClient = new HttpClient();
                string sendUrl = Global.ServiceBaseAddress + "GetCardInfo?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&cardNo=" + WebUtility.UrlEncode(cardNo);
                string result = httpClient.GetStringAsync(sendUrl).Result;

                // 读取返回Json并显示
                r = JsonConvert.DeserializeObject<CommonResult>(result);
                if (r.Result.Value != 0)
                {
                    DisplayAlert("错误", r.Result.Message, "关闭");
                    return null;
                }
                else {
                    if (r.Result.Message != "")
                        DisplayAlert("注意", r.Result.Message, "关闭");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                return null;
            }
            return r;
        }



        /// <summary>
        /// Only admins can open a station. The tapped ItemModel is handed to a modal
        /// StationSettingPage, and any exception is ignored.
        /// </summary>
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!Global.IsAdmin)
                return;
            try
            {
                ItemModel model = e.Item as ItemModel;

                StationSettingPage modelsPage = new StationSettingPage();
                modelsPage.ItemModel = model;
                await Navigation.PushModalAsync(modelsPage);
            }
            catch (Exception ex)
            {
            }
        }

       
        


        /// <summary>
        /// Serializes EmployeeWorkRecord to JSON and places it with the identity fields in a
        /// dictionary. It posts that dictionary as a JSON body to the plain or Zipped endpoint and,
        /// on success, replaces EmployeeWorkRecord with the record the service returns.
        /// </summary>
        private void SubmitButton_OnClicked(object sender, EventArgs e)
        {

            // Nothing has been read since the last scan or logout, so there is nothing to submit.
            if (ProductCardNo == "")
                return;

            try
            {

                // 序列化成Json
                string postDataString = JsonConvert.SerializeObject(this.EmployeeWorkRecord);

                // 发送到webservice
                var httpClient = new HttpClient();

		Dictionary<string, string> postData;
		string uri;
		// The zipped variant compresses the record string and sends it under
		// workRecordStringZipped. The plain variant sends it unchanged as workRecordString.
		if(Global.ServiceVersion > (float) 1.7) {
		    postData = new Dictionary<string, string>
		    {
			{"employeeNo", Global.EmployeeNo},
			{"deviceId", Global.DeviceId.ToString()},
			{"manOrder", ManOder},
			{"empNo", EmpNo},
			{"workRecordStringZipped", ZipHelper.GZipCompressString(postDataString)}
		    };
		    uri = "AssignProceduresPostZipped";
		}
		else {
		    postData = new Dictionary<string, string>
		    {
			{"employeeNo", Global.EmployeeNo},
			{"deviceId", Global.DeviceId.ToString()},
			{"manOrder", ManOder},
			{"empNo", EmpNo},
			{"workRecordString", postDataString}
		    };
		    uri = "AssignProceduresPost";
		}
                // The record is already a JSON string, so the body nests JSON inside JSON.
                var content = new StringContent(JsonConvert.SerializeObject(postData));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // httpClient发送POST并确认返回成功
                HttpResponseMessage httpResponseMessage = httpClient.PostAsync(Global.ServiceBaseAddress + uri, content).Result;
                // A non-success HTTP status gets the same network alert as an exception.
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    AdminWorkRecord r;
                     if(Global.ServiceVersion > (float) 1.7)
                        r = JsonConvert.DeserializeObject<AdminWorkRecord>(ZipHelper.GZipDecompressString(JsonConvert.DeserializeObject<string>(httpResponseMessage.Content.ReadAsStringAsync().Result)));
                    else
                        r = JsonConvert.DeserializeObject<AdminWorkRecord>(httpResponseMessage.Content.ReadAsStringAsync().Result);

                    if (r.Result.Value != 0)
                    {
                        DisplayAlert("错误", r.Result.Message, "关闭");
                        return;
                    }
                    else
                    {
                        if (r.Result.Message != "")
                            DisplayAlert("注意", r.Result.Message, "关闭");
                        // The page now shows the record as returned by the service after
                        // assignment.
                        this.EmployeeWorkRecord = r;
                        SubmitText = "已成功分配工序";
                        DisplayAlert("注意", "已成功分配工序。", "关闭");
                    }
                }
                else
                {
                    DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    return;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                return;
            }
        }

        private void ExitButton_OnClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Needs a live service connection. It resets the read state, then reads a card through the
        /// camera scanner or the BLE reader and passes any non-empty result to DealCardNo.
        /// </summary>
        private async void ScanButton_OnClicked(object sender, EventArgs e)
        {
            if (!Global.IsConnected)
            {
                await DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }


            // Ignores the click while the scanner page is already up.
            if (IsShowingScannPage)
                return;

            // Cleared before reading, so a cancelled scan leaves it empty and the final check
            // skips processing.
            ProductCardNo = "";
            this.EmployeeWorkRecord = new AdminWorkRecord();
            SubmitButton.IsEnabled = false;
            ListView.IsEnabled = false;
            ProgressBar.Progress = 0;
            if (!Global.IsUsingBle)
            {
                //检查相机权限
                bool haveCamPermission = true;
                try
                {
                    // If the permission check throws, the exception is ignored and the camera is
                    // treated as permitted.
                    if (global::Android.App.Application.Context.CheckCallingOrSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                    {
                        haveCamPermission = false;
                    }
                }
                catch (Exception)
                {
                }
                if (!haveCamPermission)
                {
                    await DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<聚宝库系统>访问相机。", "关闭");
                    return;
                }

                // Arms the first-result guard and marks the scanner as shown before pushing the
                // page.
                execCount = 0;
                IsShowingScannPage = true;
                scanPage.IsScanning = true;
                await Navigation.PushAsync(scanPage);
                // Waits on a worker thread until the scanner page disappears and sets the
                // auto-reset handle.
                await Task.Run(() => waitHandle.WaitOne());
            }
            else
            {
                // On the BLE path, the card number comes from the reader with no scanner page
                // involved.
                ProductCardNo = await Brilenor.Mobile.Device.BleNfc.CreateInstance().Read();
            }


            if (ProductCardNo != "")
            {
                DealCardNo(ProductCardNo);
                if (IsShowingScannPage)
                    IsShowingScannPage = false;
            }
        }

        /// <summary>
        /// Each property in this block stores its backing field and raises OnPropertyChanged with
        /// its own name; IsPublicDevice also writes to Global.
        /// </summary>
        public string LabelText
        {
            get => _LabelText;
            set
            {
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        public string LoginInfo
        {
            get => _LoginInfo;
            set
            {
                _LoginInfo = value;
                OnPropertyChanged("LoginInfo");
            }
        }

        public string SubmitText
        {
            get => _SubmitText;
            set
            {
                _SubmitText = value;
                OnPropertyChanged("SubmitText");
            }
        }
        public string CardNo
        {
            get => _CardNo;
            set
            {
                _CardNo = value;
                OnPropertyChanged("CardNo");
            }
        }
        public string ManOrderTipsText
        {
            get => _ManOrderTipsText;
            set
            {
                _ManOrderTipsText = value;
                OnPropertyChanged("ManOrderTipsText");
            }
        }

        public string EmpTipsText
        {
            get => _EmpTipsText;
            set
            {
                _EmpTipsText = value;
                OnPropertyChanged("EmpTipsText");
            }
        }
        public string AllSelectedButtonImageSrc
        {
            get => _AllSelectedButtonImageSrc;
            set
            {
                _AllSelectedButtonImageSrc = value;
                OnPropertyChanged("AllSelectedButtonImageSrc");
            }
        }
        /// <summary>
        /// Always replaced as a whole object: a fresh empty AdminWorkRecord on scan or logout, or a
        /// service reply.
        /// </summary>
        public AdminWorkRecord EmployeeWorkRecord
        {
            get => _EmployeeWorkRecord;
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged("EmployeeWorkRecord");
            }
        }


        public string Barcode
        {
            get => _Barcode;
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }


        public string NewBundleQty
        {
            get => _NewBundleQty;
            set
            {
                _NewBundleQty = value;
                OnPropertyChanged("NewBundleQty");
            }
        }

        /// <summary>
        /// The initial status text shown before a connection is made.
        /// </summary>
        private string _LabelText = "正尝试连接服务…";
        private string _LoginInfo = "";
        private string _SubmitText;
        private string _CardNo = "";
        private string _ManOrderTipsText;
        private string _EmpTipsText;
        private string _AllSelectedButtonImageSrc = "Image_Unchecked.png";
        private AdminWorkRecord _EmployeeWorkRecord;
        private string _Barcode;
        private string _NewBundleQty = "";

        public string UserName
        {
            get => _UserName;
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }
        public string Password
        {
            get => _Password;
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }
        }



        private string _UserName = "";
        private string _Password = "";

        /// <summary>
        /// Clears the local read state and the login data in Global, marks Global.IsLogin false and
        /// pushes the login page.
        /// </summary>
        private void LogoutButton_Clicked(object sender, EventArgs e)
        {
            this.EmployeeWorkRecord = new AdminWorkRecord();
            ProductCardNo = "";
            SubmitText = "";
            SubmitButton.IsEnabled = false;
            ListView.IsEnabled = false;
            Global.BleNo = "";
            Global.EmployeeNo = "";
            Global.CardNo = "";
            Global.IsLogin = false;
            Navigation.PushAsync(new LoginPage());
        }


        private bool _IsPublicDevice;

        /// <summary>
        /// Writes the value through to Global.IsPublicDevice, which MainPage_Appearing uses to
        /// choose between the login and settings pages.
        /// </summary>
        public bool IsPublicDevice
        {
            get => _IsPublicDevice;
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged("IsPublicDevice");
            }
        }



        /// <summary>
        /// The time of the previous text change, used to tell fast scanner keystrokes from typing.
        /// </summary>
        DateTime KeyPressTime = DateTime.Now;
        /// <summary>
        /// Holds the run of characters entered in quick succession. OnBarcode prefers this run over
        /// its argument when the run is at least as long.
        /// </summary>
        String AutoInputString;

        Entry CurEntry;
        String SelectedEntryText;
        bool IsSomeOneFocused = false;
        /// <summary>
        /// Measures the gap since the last change. When text grows, it finds the inserted character
        /// and starts a new run if the gap exceeds Global.AutoKeyPressSpan milliseconds, otherwise
        /// appends to the current run; shrinking text clears the run.
        /// </summary>
        private void BarcodeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == null)
                return;
            DateTime now = DateTime.Now;
            TimeSpan ts = now - KeyPressTime;
            KeyPressTime = now;
            // First change after a reset: the run is seeded with the first character, if any.
            if (e.OldTextValue == null)
            {
                if (e.NewTextValue.Length > 0)
                    AutoInputString = e.NewTextValue[0].ToString();
                else
                    AutoInputString = "";
                return;
            }
            if (e.NewTextValue.Length > e.OldTextValue.Length)
            {
                int curIndex = 0;
                // Finds the first index where old and new text differ. For example, "AB" to "AXB"
                // stops at 1 and takes 'X'; "AB" to "ABC" ends at 2 and takes 'C'.
                for (curIndex = 0; curIndex < e.OldTextValue.Length; curIndex++)
                {
                    if (e.NewTextValue[curIndex] != e.OldTextValue[curIndex])
                        break;
                }
                if (ts.TotalMilliseconds > Global.AutoKeyPressSpan)
                    AutoInputString = e.NewTextValue[curIndex].ToString();
                else
                    AutoInputString += e.NewTextValue[curIndex].ToString();
            }
            else {
                AutoInputString= "";
            }
        }


        /// <summary>
        /// Barcodes shorter than 8 characters are ignored and Barcode is left as is. Otherwise it
        /// animates the progress bar from 0.2 to 0.98 over 2000 ms, processes the trimmed code and
        /// enables the list and SubmitButton.
        /// </summary>
        private void CheckBarcode()
        {
            if (Barcode.Length >= 8)
            {
                ProgressBar.Progress = 0.2;
                uint progressMsec = 2000;
                ProgressBar.ProgressTo(0.98, progressMsec, Easing.CubicOut);
                ProductCardNo = Barcode.Trim();
                DealCardNo(ProductCardNo);
                SubmitText = "";
                SubmitButton.IsEnabled = true;
                ListView.IsEnabled = true;
                IsShowingScannPage = false;
                // Clears Barcode so the next OnBarcode starts fresh.
                Barcode = "";
            }
        }

        /// <summary>
        /// Saves the entry's text and empties the field, so new input lands in an empty box.
        /// </summary>
        private void BarcodeInput_Focused(object sender, FocusEventArgs e)
        {
            IsSomeOneFocused = true;
            Xamarin.Forms.Entry entry = sender as Entry;
            SelectedEntryText = entry.Text;
	    entry.Text = "";
            CurEntry = sender as Entry;
        }

        /// <summary>
        /// Puts the saved text back when the last run looks like scanner input (5 or more
        /// characters) or the field was left empty.
        /// </summary>
        private void BarcodeInput_Unfocused(object sender, FocusEventArgs e)
        {
            IsSomeOneFocused = false;
            Xamarin.Forms.Entry entry = sender as Entry;
            if (AutoInputString.Length >= 5 || entry.Text == "")
                entry.Text = SelectedEntryText;
            CurEntry = null;
        }

        /// <summary>
        /// A short keystroke run yields to the passed barcode. For example, a 4-character run
        /// against "12345678" uses the trimmed barcode; otherwise the run is used and then cleared.
        /// </summary>
        public void OnBarcode(string barcode)
        {
            if (AutoInputString.Length < barcode.Length)
            {
                Barcode = barcode.Trim();
            }
            else
            {
                Barcode = AutoInputString;
                AutoInputString = "";
            }
            CheckBarcode();
        }




        /// <summary>
        /// 验证管理员
        /// </summary>
        /// <returns></returns>
        bool VerificateAdmin(string userName, string password)
        {
            // Sends a blocking GET with URL-encoded credentials and an empty cardNo, and returns
            // true only when Result.Value is zero. Failures show an alert and return false.
            bool result = false;
            try
            {
                // 发送到webservice
                var httpClient = new HttpClient();
                string sendUrl = Global.ServiceBaseAddress + "Verificate?employeeNo=" + WebUtility.UrlEncode(Global.EmployeeNo) + "&userName=" + WebUtility.UrlEncode(userName) + "&password=" + WebUtility.UrlEncode(password) + "&cardNo=" + "&companyNo=" + WebUtility.UrlEncode(Global.CompanyNo) + "&deviceId=" + Global.DeviceId.ToString();
                string strResult = httpClient.GetStringAsync(sendUrl).Result;

                // 读取返回Json并显示
                CommonLoginResult r;
                r = JsonConvert.DeserializeObject<CommonLoginResult>(strResult);
                if (r.Result.Value != 0)
                {
                    DisplayAlert("错误", r.Result.Message, "关闭");
                }
                else
                {
                    if (r.Result.Message != "")
                        DisplayAlert("注意", r.Result.Message, "关闭");
                    result = true;
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return result;
        }
        CommonLoginResult Verificate(string cardNo)
        {
            // Checks a card through the same Verificate endpoint. It returns the result only on
            // success with a CompanyNo equal to Global.CompanyNo; a mismatch returns null without
            // an alert.
            CommonLoginResult r = null;
            try
            {
                // 发送到webservice
                var httpClient = new HttpClient();
                string sendUrl = Global.ServiceBaseAddress + "Verificate?employeeNo=&userName=&password=&cardNo=" + WebUtility.UrlEncode(cardNo) + "&companyNo=&deviceId=" + Global.DeviceId.ToString();
                string strResult = httpClient.GetStringAsync(sendUrl).Result;

                // 读取返回Json并显示
                r = JsonConvert.DeserializeObject<CommonLoginResult>(strResult);

                if (r.Result.Value == 0)
                {
                    if (r.Result.Message != "")
                        DisplayAlert("注意", r.Result.Message, "关闭");
                    if (Global.CompanyNo == r.CompanyNo)
                        return r;
                }
                else
                {
                    DisplayAlert("验证失败", r.Result.Message, "关闭");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("错误", "访问服务异常，请检查网络连通性。", "关闭");
            }
            return null;
        }

        private void QueryButton_Clicked(object sender, EventArgs e) {
            // An empty CardNo falls back to Global.EmployeeNo, and CardNo is updated so the bound
            // field shows it.
            if (CardNo == "")
            CardNo = Global.EmployeeNo;
            DealCardNo(CardNo);
        }

        void DealCardNo(string cardNo)
        {
            // Looks up the card. Field1 "1" is an employee and "2" is a ManOder; any other value
            // stops here. Procedures are fetched only once both EmpNo and ManOder are set, so an
            // employee card read after a ManOder was restored from Global fetches them at once.
            SubmitText = "";
            CommonResult r = GetCardInfo(cardNo);
            if (r != null) {
                switch (r.Field1) {
                    case "1":
                        EmpTipsText = "工号：" + r.Field2 + ",  姓名：" + r.Field3 + ",  小组：" + r.Field4;
                        EmpNo = r.Field2;
                        break;
                    case "2":
                        ManOrderTipsText = "制单：" + r.Field2 + ",  款号：" + r.Field3 + ",  系列：" + r.Field4;
                        ManOder = r.Field2;
                        // Stored in Global so a new page instance restores both the ManOder and
                        // its tip text.
                        Global.ManOrder = ManOder;
                        Global.ManOrderTipsText = ManOrderTipsText;
                        break;
                    default:
                        return;
                }
                if (ManOder != "" && EmpNo != "") {
                    var result = GetManOrderProcedures();
                    // A null result leaves the previous record and the enabled state as they were.
                    if(result != null) {
                    this.EmployeeWorkRecord = result;
                    ListView.IsEnabled = true;
                    SubmitButton.IsEnabled = true;
                    }
                }
            }
        }

        private void CopyButton_Clicked(object sender, EventArgs e) {
            Guid userToken = Global.GetUserToken(this);
            string manOderHex = "0x" + Global.ToHex(ManOder);
            string url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userToken.ToString() + "&args=MobileNet_GetManOrderProcedures_Copy;@manOrder," + manOderHex;
            FreeRegPage regPage = new FreeRegPage();
            regPage.Url = url;
            Navigation.PushModalAsync(regPage);
        }

        private void GetStationListButton_Clicked(object sender, EventArgs e)
        {
            // Downloading is refused while local station changes are still waiting to be uploaded.
            if (Stations.IsModified)
            {
                DisplayAlert("提示", "已更改的站点资料未上传，请等待上传完成再操作。", "关闭");
                return;
            }
            string result;
            // Passes "1" or "0" for admin, and on success rebuilds the list from the downloaded
            // data.
            if (Stations.GetRemoteStations(out result, Global.CompanyNo, Global.EmployeeNo, Global.Password, Global.CarNo, Global.IsAdmin? "1":"0"))
            {
                DisplayAlert("成功", "下载站点资料已完成。", "关闭");
                UpdateDisplay();
                return;
            }
            else
            {
                DisplayAlert("错误", result, "关闭");
                return;
            }
        }

        private void PublishStationInfoButton_Clicked(object sender, EventArgs e)
        {
            string result;
            // Publishes the StationInfo note, the same NoteKey whose PublishTime
            // MainPage_Appearing shows as the station version.
            if (Notes.PublishNote(out result, Global.UserToken, Global.CompanyId, "StationInfo"))
            {
                DisplayAlert("成功", "成功发布通知。", "关闭");
                return;
            }
            else
            {
                DisplayAlert("错误", result, "关闭");
                return;
            }
        }
    }
}
