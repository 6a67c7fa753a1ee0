/*
 * Runs a Xamarin.Forms page on which a vehicle logs its passings of stations. GPS fixes are
 * matched against stored station positions, and a passing can be registered in three ways: near a
 * registration point soon after an auxiliary point, when a station camera connects, or when the
 * user triggers a camera photo. Registration sets shared state (IsRegSuccess, CurrentStationId,
 * PassingId, LastStationTimeStamp), which the GPS handler, both camera event handlers and both
 * camera buttons read and change. Records.AddRecord creates a passing under a new PassingId, and
 * Records.UpdateImage later attaches a photo under that same id, so a record must be added before
 * its image. MainPage_Appearing subscribes the GPS and camera handlers and MainPage_Disappearing
 * removes them and ends any registration. The page also fetches a work record for a scanned
 * product card number from a web service and lets the user submit, abandon or modify it.
 */
namespace Brilenor.Trm.Mobile {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Android;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Plugin.Geolocator.Abstractions;
    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using Brilenor.Trm.Mobile;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ZXing.Mobile;
    using ZXing.Net.Mobile.Forms;
    using Result = Brilenor.Ems.Mobile.Result;

    public partial class MainPage : ContentPage {
        
        private object lockObject = new object();
        /// <summary>
        /// Re-enabled every time the page disappears, if it has been set.
        /// </summary>
        private StackLayout CallElement;
        /// <summary>
        /// Built once in the constructor and reused for every scan; ScanButton_OnClicked returns
        /// early while its IsScanning flag is still true.
        /// </summary>
        private ZXingScannerPage scanPage;
        /// <summary>
        /// Auto-reset handle that the scanner page's Disappearing handler sets, so each close of
        /// the scanner releases at most one waiting thread.
        /// </summary>
        private EventWaitHandle waitHandle;
        /// <summary>
        /// The product card the current work record belongs to. Scan, abandon and logout set it to
        /// "", and Submit and Abandon do nothing while it equals "".
        /// </summary>
        private string ProductCardNo;
        /// <summary>
        /// Image and process file names of the loaded work record, kept so the image tap handler
        /// can pass them to ProcessPage.
        /// </summary>
        private string BundleImageName;
        private string ProcessFileName;
        /// <summary>
        /// Keys are "stationId_passingType" strings that the GPS handler splits on '_'; for example
        /// "12_1" is read as station 12 with passing type 1 (an auxiliary point), and "12_0" as the
        /// registration point of station 12.
        /// </summary>
        private Dictionary<string, Position> AllPositions;
        /// <summary>
        /// Set once the first-time setup in MainPage_Appearing has completed, so later appearances
        /// skip the login check and orientation setup.
        /// </summary>
        private bool IsLoaded;
        /// <summary>
        /// Only a scan result that arrives while this is 0 is accepted; the result handler then
        /// sets it to 1 and later results are ignored.
        /// </summary>
        private int execCount;
        private bool isGet;
        public bool AllowTap;
        private string AppVersion = "";
        private string _LabelText = "";
        private string _LoginInfo = "";
        private string _SubmitText;
        private ObservableCollection<KeyValuePair<string, string>> _LocationInfo = new ObservableCollection<KeyValuePair<string, string>>();
        private WorkRecord _EmployeeWorkRecord;
        private string _Barcode;
        private bool _IsPublicDevice;
        private bool _IsRememberSelection;
        /// <summary>
        /// True while the vehicle counts as registered at CurrentStationId. The GPS handler clears
        /// it once the vehicle is more than 50 m from that station and no camera is connecting, and
        /// a camera disconnect or page disappearance also clears it.
        /// </summary>
        private bool IsRegSuccess;
        private int CurrentStationId;
        /// <summary>
        /// Id of the most recent passing record; the camera and phone photo paths pass it to
        /// Records.UpdateImage to attach a picture to that record.
        /// </summary>
        private Guid PassingId;
        /// <summary>
        /// Minimum time in seconds between two registrations, compared against CurrentTimeStamp
        /// minus LastStationTimeStamp; 180 means three minutes.
        /// </summary>
        private int AllowMinRegInterval = 180;
        /// <summary>
        /// Last fix accepted by the GPS handler. Its Timestamp becomes CurrentTimeStamp, and its
        /// Speed feeds the speed text written into record memos.
        /// </summary>
        private Position RecentGpsPosition;
        /// <summary>
        /// Nearest station id and distance in metres from the last accepted fix; the phone photo
        /// path registers at NearestStationId, and the camera paths put the distance in their
        /// memos.
        /// </summary>
        private int NearestStationId;
        private double DistanceToNearestStation;
        /// <summary>
        /// Per station, the GPS time at which the vehicle was last within 30 m of that station's
        /// auxiliary point. Registering at the station's registration point requires such a time
        /// within the previous 180 s.
        /// </summary>
        private Dictionary<int, DateTimeOffset> AssTimeStamp = new Dictionary<int, DateTimeOffset>();
        /// <summary>
        /// Set when a fix lands 30–100 m from a station that allows phone-camera registration; the
        /// position stored is the vehicle's own fix at that moment, not the station's.
        /// </summary>
        private int NearestAllowPhoneCamRegStationId = -1;
        private Position NearestAllowPhoneCamRegStationPos;
        private Position _CurrentStationPos;
        /// <summary>
        /// MinValue marks "not yet loaded"; the LastStationTimeStamp getter then reads the value
        /// from user preferences.
        /// </summary>
        private DateTimeOffset _LastStationTimeStamp = DateTimeOffset.MinValue;
        /// <summary>
        /// True from a camera connect event until the disconnect event; while it is true the GPS
        /// handler neither ends a registration nor disables the phone camera button.
        /// </summary>
        private bool IsCamConnecting;
        /// <summary>
        /// Id of the connected station camera, or "" when none is known. The GPS handler uses it to
        /// choose the station while a camera is connected.
        /// </summary>
        private string CurCamId = "";
        
        public MainPage() {
            this.InitializeComponent();
            // The page is its own binding source, so XAML bindings reach LabelText, LoginInfo,
            // SubmitText and the other properties, whose setters raise OnPropertyChanged.
            this.BindingContext = this;
            // The three work record buttons stay disabled until GetMyWorkRecord loads a record.
            this.ModifyButton.IsEnabled = false;
            this.AbandonButton.IsEnabled = false;
            this.SubmitButton.IsEnabled = false;
            this.Appearing += new EventHandler(this.MainPage_Appearing);
            this.Disappearing += new EventHandler(this.MainPage_Disappearing);
            this.ListView.ItemTapped += new EventHandler<ItemTappedEventArgs>(this.ListView_ItemTapped);
            // GPS is initialised here, and MainPage_Appearing later subscribes to it and starts
            // listening.
            TsfGps.Init();
            this.CountOfTodayLabel.Text = "车号：" + Global.CarNo + "，今天共运送  " + Records.CountOfToday + "  车";
            // The Records events update their labels through BeginInvokeOnMainThread, so the
            // controls are changed on the UI thread whatever thread raises the event.
            Records.CountChangedEvent += delegate (object sender, SyncEventArgs e) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.CountOfTodayLabel.Text = "车号：" + Global.CarNo + "，今天共运送  " + e.Count + "  车";
                });
            };
            Records.SyncPhotoEvent += delegate (object sender, SyncEventArgs e) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.PhotoCountLabel.Text = e.Count + "张图片未上传";
                });
            };
            Records.SyncRecordEvent += delegate (object sender, SyncEventArgs e) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.RecordCountLabel.Text = e.Count + "条记录未上传";
                });
            };
            // After a resume or screen-on the camera is marked disconnected and GPS listening is
            // restarted, so the connection state is found again from fresh events.
            Global.OnAppResum += delegate (object sender, EventArgs e) {
                TsfCamera.IsConnected = false;
                TsfGps.StartListening();
            };
            Global.OnScreenOn += delegate (object sender, EventArgs e) {
                TsfCamera.IsConnected = false;
                TsfGps.StartListening();
            };
            // Each error shows in yellow and starts its own 10 s timer that blanks the label. A
            // message arriving 8 s after another is therefore blanked by the first timer about 2 s
            // later.
            Global.ErrorEvent += delegate (object sender, ErrorEventArgs e) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.MessageLabel.Text = e.Msg;
                    this.MessageLabel.BackgroundColor = Color.Yellow;
                });
                Task.Run(new Action(delegate () {
                    Thread.Sleep(10000);
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.MessageLabel.Text = "";
                        this.MessageLabel.BackgroundColor = Color.White;
                    });
                }));
            };
            // Builds the title suffix from the version name and code; for example name "2.1" with
            // code 35 gives " V2.1.35". The same text is put into every registration memo.
            this.AppVersion = " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString();
            this.Title += this.AppVersion;
            this.waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions {
                DisableAutofocus = false,
                TryHarder = false,
                TryInverted = false
            };
            this.scanPage = new ZXingScannerPage(options);
            // Closing the scanner by any route stops scanning and sets the wait handle, whether or
            // not a code was read.
            this.scanPage.Disappearing += delegate (object sender_2, EventArgs e_2) {
                this.scanPage.IsScanning = false;
                this.waitHandle.Set();
            };
            // An empty result returns before IsScanning is cleared, so the scanner keeps scanning.
            this.scanPage.OnScanResult += delegate (ZXing.Result result) {
                if (result.Text == null || result.Text == "") {
                    return;
                }
                this.scanPage.IsScanning = false;
                if (this.execCount == 0) {
                    this.execCount = 1;
                    Global.Beep();
                    // Popping the scanner and storing the card number both run on the UI thread,
                    // because the scan callback may come from the scanner's own thread.
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.Navigation.PopAsync();
                        this.ProductCardNo = result.Text;
                    });
                }
            };
            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer();
            // The tap reads the two name fields when the tap happens, so it always opens the image
            // of the most recently loaded record.
            tapRecognizer.Tapped += delegate (object s, EventArgs e) {
                this.BundleImage_Tapped(this.BundleImageName, this.ProcessFileName);
            };
            this.BundleImage.GestureRecognizers.Add(tapRecognizer);
        }

        /// <summary>
        /// Undoes what MainPage_Appearing set up. MainPage_Appearing subscribes the GPS and camera
        /// handlers again on every appearance, so removing them here keeps each handler attached
        /// only once.
        /// </summary>
        private void MainPage_Disappearing(object sender, EventArgs e) {
            DeviceDisplay.KeepScreenOn = false;
            TsfGps.StopListening();
            TsfGps.PositionChange -= new TsfGps.EventHandle(this.TsfGps_PositionChange);
            TsfCamera.ConnectedEvent -= new TsfCamera.ConnectedHandle(this.TsfCamera_ConnectedEvent);
            TsfCamera.DisconnectedEvent -= new TsfCamera.DisconnectedHandle(this.TsfCamera_DisconnectedEvent);
            // Leaving the page ends any registration and forgets the camera id, so the next
            // appearance starts from the GPS checks again.
            this.IsRegSuccess = false;
            this.CurCamId = "";
            if (this.CallElement != null) {
                this.CallElement.IsEnabled = true;
            }
        }

        /// <summary>
        /// Connects GPS and the camera handlers each time the page appears. Without station
        /// positions it alerts and stops before the one-time setup.
        /// </summary>
        private async void MainPage_Appearing(object sender, EventArgs e) {
            if (!this.IsLoaded) {
                Global.CheckPermission_Gps(this);
                // Shown on each appearance while GPS is off, until the setup below has run.
                if (!TsfGps.IsLocationAvailable) {
                    await this.DisplayAlert("错误", "GPS位置功能没有打开，请打开GPS位置功能并授权使用。", "关闭");
                    this.PositionTipsLabel.Text = "GPS位置功能未开或无权使用。";
                    this.PositionTipsLabel.BackgroundColor = Color.Red;
                }
            }
            // The handlers are attached on every appearance with GPS on, including repeat
            // appearances, and MainPage_Disappearing detaches them.
            if (TsfGps.IsLocationAvailable) {
                TsfGps.PositionChange += new TsfGps.EventHandle(this.TsfGps_PositionChange);
                this.PositionTipsLabel.BackgroundColor = Color.White;
                DeviceDisplay.KeepScreenOn = true;
                TsfGps.StartListening();
                TsfCamera.ConnectedEvent += new TsfCamera.ConnectedHandle(this.TsfCamera_ConnectedEvent);
                TsfCamera.DisconnectedEvent += new TsfCamera.DisconnectedHandle(this.TsfCamera_DisconnectedEvent);
                // Station positions are reloaded on every appearance, so refreshed station data is
                // used from the next appearance on.
                this.AllPositions = Stations.GetAllPositions();
                // Returning here leaves IsLoaded false, so the one-time setup below is tried again
                // on the next appearance.
                if (this.AllPositions.Count == 0) {
                    await this.DisplayAlert("错误", "站点位置未标定，请刷新站点资料或通知管理人员标定站点。", "关闭");
                    return;
                }
                if (this.IsLoaded) {
                    return;
                }
                this.IsLoaded = true;
                // Assigning through the properties also writes the values back to Global, and
                // notifies the bound switches.
                this.IsPublicDevice = Global.IsPublicDevice;
                this.IsRememberSelection = Global.IsRememberSelection;
                // Without a login, a public device is sent to LoginPage and any other device to
                // SettingPage.
                if (!Global.IsLogin) {
                    Page loginPage;
                    if (Global.IsPublicDevice) {
                        loginPage = new LoginPage();
                    }
                    else {
                        loginPage = new SettingPage();
                    }
                    await this.Navigation.PushAsync(loginPage);
                }
                else {
                    this.LoginInfo = Global.LoginInfo;
                    if (Global.IsReverseOrientation) {
                        DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
                    }
                    else {
                        DependencyService.Get<IOrientationHandler>().ForcePortrait();
                    }
                    // Marks the camera disconnected so a later connect event starts from a known
                    // state.
                    TsfCamera.IsConnected = false;
                }
            }
        }

        /// <summary>
        /// Fetches the work record for a product card from the service. On success it shows any
        /// server message, opens the bundle creation page if the record carries colour/size data,
        /// loads the product image and unlocks Submit and Abandon. It returns null when the request
        /// or parsing fails before a record is read.
        /// </summary>
        private async Task<WorkRecord> GetMyWorkRecord(string cardNo) {
            WorkRecord workRecord = null;
            try {
                HttpClient client = new HttpClient();
                string uriString;
                // A service version above 1.6 uses the zipped endpoint: for example 1.7 is zipped,
                // while 1.6 (1.6f > 1.6f is false) uses the plain one.
                if (Global.ServiceVersion > 1.6f) {
                    uriString = Global.ServiceBaseAddress + "GetWorkRecordZipped?employeeNo=" + Global.EmployeeNo + "&cardNo=" + WebUtility.UrlEncode(cardNo) + "&deviceId=" + Global.DeviceId.ToString();
                    // The zipped reply is a JSON string whose content is gzip-compressed JSON, so
                    // it is deserialized to a string, decompressed, and then deserialized again
                    // into a WorkRecord.
                    string retVal = ZipHelper.GZipDecompressString(Newtonsoft.Json.JsonConvert.DeserializeObject<string>(client.GetStringAsync(uriString).Result));
                    workRecord = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkRecord>(retVal);
                }
                else {
                    uriString = Global.ServiceBaseAddress + "GetWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + cardNo + "&deviceId=" + Global.DeviceId.ToString();
                    string retVal = client.GetStringAsync(uriString).Result;
                    workRecord = Newtonsoft.Json.JsonConvert.DeserializeObject<WorkRecord>(retVal);
                }
                if (workRecord != null) {
                    // Unless selections are remembered, every procedure starts unselected, so the
                    // user picks them again for this card.
                    if (!Global.IsRememberSelection) {
                        foreach (Procedure p in workRecord.Procedures) {
                            p.Selected = false;
                        }
                    }
                    // A non-zero result or a non-empty message is shown. These alerts are not
                    // awaited, so loading continues while they are open.
                    if (workRecord.Result.Value != 0) {
                        this.DisplayAlert("注意", workRecord.Result.Message, "关闭");
                    }
                    else if (workRecord.Result.Message != "") {
                        this.DisplayAlert("注意", workRecord.Result.Message, "关闭");
                    }
                    // Data, when present, is a JSON list of string arrays, passed as
                    // ColorAndSizeList to CreateBundlePage. The modal is awaited, so the image
                    // loads only after it closes.
                    if (workRecord.Result.Data != null) {
                        List<string[]> data = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string[]>>(workRecord.Result.Data);
                        if (data != null) {
                            CreateBundlePage createBundle = new CreateBundlePage();
                            createBundle.WorkRecord = workRecord;
                            createBundle.ColorAndSizeList = data;
                            await Global.ShowModal(this, createBundle);
                        }
                    }
                    // A record without an image name hides the image, so a picture from a previous
                    // card is not left on screen.
                    if (workRecord.ImageName != null && workRecord.ImageName != "") {
                        this.BundleImageName = workRecord.ImageName;
                        this.ProcessFileName = workRecord.ProcessFileName;
                        this.BundleImage.Source = await Global.GetProductImage(this, workRecord.ImageName);
                        this.BundleImage.IsVisible = true;
                    }
                    else {
                        this.BundleImage.IsVisible = false;
                    }
                    if (workRecord.ManOrder != null && workRecord.ManOrder != "") {
                        Global.ManOrder = workRecord.ManOrder;
                    }
                    // A freshly loaded record is editable: Submit, Abandon and the list are on,
                    // and Modify is off until a submit succeeds.
                    this.SubmitText = "";
                    this.SubmitButton.IsEnabled = true;
                    this.AbandonButton.IsEnabled = true;
                    this.ModifyButton.IsEnabled = false;
                    this.ListView.IsEnabled = true;
                }
            }
            catch (Exception) {
                // Any failure is reported as a network problem, including a bad reply or
                // decompression error. workRecord keeps whatever was assigned before the
                // exception.
                this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return workRecord;
        }

        /// <summary>
        /// Looks up the cache and stores the result under imageName.
        /// </summary>
        private async Task<ImageSource> GetImage(string imageName) {
            ImageSource imageSource = null;
            // The cache stores the image as a base64 string keyed by image name, the same form in
            // which the service returns it.
            string base64 = Cache.GetFile(imageName);
            if (base64 == null) {
                try {
                    HttpClient client = new HttpClient();
                    string uriString = Global.ServiceBaseAddress + "GetImage?employeeNo=" + Global.EmployeeNo + "&cardNo=" + this.ProductCardNo + "&deviceId=" + Global.DeviceId.ToString() + "&imageName=" + imageName;
                    string retVal = client.GetStringAsync(uriString).Result;
                    Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(retVal);
                    if (result.Value == 0) {
                        if (result.Message != null && result.Message != "") {
                            await this.DisplayAlert("注意", result.Message, "关闭");
                        }
                        // An empty Data field gives a null image source, and nothing is cached, so
                        // the next call asks the service again.
                        if (result.Data != string.Empty) {
                            byte[] imageBytes = Convert.FromBase64String(result.Data);
                            // The factory creates a new MemoryStream over the same bytes on each
                            // call, so the image source can be loaded more than once.
                            imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
                            Cache.AddFile(imageName, result.Data);
                        }
                    }
                    else {
                        // A non-zero result value means failure; the server message is shown and
                        // null is returned.
                        await this.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception) {
                    await this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else {
                byte[] imageBytes = Convert.FromBase64String(base64);
                imageSource = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            }
            return imageSource;
        }

        private async void BundleImage_Tapped(string imageName, string processFileName) {
            ProcessPage processPage = new ProcessPage();
            processPage.ProductCardNo = this.ProductCardNo;
            // Reads ManOrder from the bound work record, which GetMyWorkRecord set for the card
            // whose image was tapped.
            processPage.MONo = this.EmployeeWorkRecord.ManOrder;
            processPage.ImageName = imageName;
            processPage.ProcessFileName = processFileName;
            await this.Navigation.PushAsync(processPage);
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {
            try {
                Procedure tappedItem = e.Item as Procedure;
                // Tapping toggles the procedure's selection. Clearing SelectedItem removes the row
                // highlight so the same row can be tapped again, and an item that is not a
                // Procedure is silently ignored through the empty catch.
                tappedItem.Selected = !tappedItem.Selected;
                (sender as ListView).SelectedItem = null;
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Reopens a submitted record for editing; the next Submit sends the whole record again.
        /// </summary>
        private void ModifyButton_OnClicked(object sender, EventArgs e) {
            this.ModifyButton.IsEnabled = false;
            this.AbandonButton.IsEnabled = true;
            this.SubmitButton.IsEnabled = true;
            this.ListView.IsEnabled = true;
            this.SubmitText = "";
        }

        private void SubmitButton_OnClicked(object sender, EventArgs e) {
            if (this.ProductCardNo != "") {
                try {
                    // The whole record is sent, including each procedure's Selected flag, which is
                    // how the user's choices reach the service.
                    string requestContent = Newtonsoft.Json.JsonConvert.SerializeObject(this.EmployeeWorkRecord);
                    HttpClient client = new HttpClient();
                    Dictionary<string, string> values;
                    string methodName;
                    // A service version above 1.7 gets the record gzip-compressed in a field named
                    // workRecordStringZipped (for example 1.8 does, 1.7 does not); both forms are
                    // sent as one JSON object.
                    if (Global.ServiceVersion > 1.7f) {
                        values = new Dictionary<string, string> {
                            { 
                                "employeeNo",
                                Global.EmployeeNo
                            },
                            { 
                                "cardNo",
                                this.ProductCardNo
                            },
                            { 
                                "deviceId",
                                Global.DeviceId.ToString()
                            },
                            { 
                                "workRecordStringZipped",
                                ZipHelper.GZipCompressString(requestContent)
                            }
                        };
                        methodName = "SetWorkRecordPostZipped";
                    }
                    else {
                        values = new Dictionary<string, string> {
                            { 
                                "employeeNo",
                                Global.EmployeeNo
                            },
                            { 
                                "cardNo",
                                this.ProductCardNo
                            },
                            { 
                                "deviceId",
                                Global.DeviceId.ToString()
                            },
                            { 
                                "workRecordString",
                                requestContent
                            }
                        };
                        methodName = "SetWorkRecordPost";
                    }
                    StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(values));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    // The POST blocks on .Result, so the UI thread waits for the reply.
                    HttpResponseMessage response = client.PostAsync(Global.ServiceBaseAddress + methodName, content).Result;
                    if (response.IsSuccessStatusCode) {
                        Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(response.Content.ReadAsStringAsync().Result);
                        // A zero result locks the list and enables only Modify, so the submitted
                        // record can be changed only after an explicit Modify.
                        if (result.Value == 0) {
                            this.SubmitText = "已成功提交。";
                            this.SubmitButton.IsEnabled = false;
                            this.AbandonButton.IsEnabled = false;
                            this.ModifyButton.IsEnabled = true;
                            this.ListView.IsEnabled = false;
                            if (result.Message != null && result.Message != "") {
                                this.DisplayAlert("注意", result.Message, "关闭");
                            }
                        }
                        else {
                            this.DisplayAlert("错误", result.Message, "关闭");
                        }
                    }
                    else {
                        this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                    }
                }
                catch (Exception) {
                    this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
        }

        private void AbandonButton_OnClicked(object sender, EventArgs e) {
            if (this.ProductCardNo != "") {
                try {
                    HttpClient client = new HttpClient();
                    // Asks the service to release the card; the card number is URL-encoded, so
                    // characters such as '&' cannot break the query.
                    string uriString = Global.ServiceBaseAddress + "AbandonWorkRecord?employeeNo=" + Global.EmployeeNo + "&cardNo=" + WebUtility.UrlEncode(this.ProductCardNo) + "&deviceId=" + Global.DeviceId.ToString();
                    Result result = Newtonsoft.Json.JsonConvert.DeserializeObject<Result>(client.GetStringAsync(uriString).Result);
                    if (result.Value == 0) {
                        // After a successful release the local record and card are cleared, so
                        // Submit and Abandon fall through their "" check until a new card is
                        // scanned.
                        this.EmployeeWorkRecord = new WorkRecord();
                        this.ProductCardNo = "";
                        this.SubmitText = "已解锁。";
                        this.SubmitButton.IsEnabled = false;
                        this.AbandonButton.IsEnabled = false;
                        this.ModifyButton.IsEnabled = false;
                        this.ListView.IsEnabled = false;
                        if (result.Message != null && result.Message != "") {
                            this.DisplayAlert("注意", result.Message, "关闭");
                        }
                    }
                    else {
                        this.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception) {
                    this.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
        }

        private void ExitButton_OnClicked(object sender, EventArgs e) {
            Navigation.PopAsync();
        }

        private async void ScanButton_OnClicked(object sender, EventArgs e) {
            // Scanning needs a service connection, because a scanned card is looked up at once.
            if (!Global.IsConnected) {
                await this.DisplayAlert("警告", "请等待连接服务后，再进行扫描。", "关闭");
                return;
            }
            // A second tap while the scanner is still scanning is ignored.
            if (this.scanPage.IsScanning) {
                return;
            }
            // Clears the previous card and record and locks all buttons, so nothing from the old
            // card can be submitted or abandoned.
            this.ProductCardNo = "";
            this.EmployeeWorkRecord = new WorkRecord();
            this.SubmitButton.IsEnabled = false;
            this.AbandonButton.IsEnabled = false;
            this.ModifyButton.IsEnabled = false;
            this.ListView.IsEnabled = false;
            this.ProgressBar.Progress = 0.0;
            // The camera permission is checked only when Global.IsUsingBle is false.
            if (!Global.IsUsingBle) {
                bool canAccessCamera = true;
                try {
                    // If the permission query itself throws, the exception is ignored and access
                    // counts as granted.
                    if (Android.App.Application.Context.CheckCallingOrSelfPermission(Manifest.Permission.Camera) != Permission.Granted) {
                        canAccessCamera = false;
                    }
                }
                catch (Exception) {
                }
                if (!canAccessCamera) {
                    await this.DisplayAlert("没有访问相机的权限", "请到手机设置里面授权<示例应用>访问相机。", "关闭");
                    return;
                }
            }
        }

        private async void SettingButton_OnClicked(object sender, EventArgs e) {
            BundlePage bundlePage = new BundlePage();
            bundlePage.BundleCarNo = this.ProductCardNo;
            await this.Navigation.PushAsync(bundlePage);
        }

        /// <summary>
        /// Each bindable property below raises OnPropertyChanged with its own name, so XAML
        /// controls bound to it refresh.
        /// </summary>
        public string LabelText {
            get {
                return this._LabelText;
            }
            set {
                this._LabelText = value;
                this.OnPropertyChanged("LabelText");
            }
        }

        public string LoginInfo {
            get {
                return this._LoginInfo;
            }
            set {
                this._LoginInfo = value;
                this.OnPropertyChanged("LoginInfo");
            }
        }

        public string SubmitText {
            get {
                return this._SubmitText;
            }
            set {
                this._SubmitText = value;
                this.OnPropertyChanged("SubmitText");
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> LocationInfo {
            get {
                return this._LocationInfo;
            }
            set {
                this._LocationInfo = value;
                this.OnPropertyChanged("LocationInfo");
            }
        }

        public WorkRecord EmployeeWorkRecord {
            get {
                return this._EmployeeWorkRecord;
            }
            set {
                this._EmployeeWorkRecord = value;
                this.OnPropertyChanged("EmployeeWorkRecord");
            }
        }

        private async void ManualInputButton_Clicked(object sender, EventArgs e) {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                await this.DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }
            // Takes a photo with default options and shows it in BundleImage, after an alert with
            // the file path. The stream factory reopens the file on each load.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            if (file != null) {
                await this.DisplayAlert("File Location", file.Path, "OK");
                this.BundleImage.Source = ImageSource.FromStream(() => file.GetStream());
            }
        }

        public string Barcode {
            get {
                return this._Barcode;
            }
            set {
                this._Barcode = value;
                this.OnPropertyChanged("Barcode");
            }
        }

        private void LogoutButton_Clicked(object sender, EventArgs e) {
            this.EmployeeWorkRecord = new WorkRecord();
            this.ProductCardNo = "";
            this.SubmitText = "";
            this.SubmitButton.IsEnabled = false;
            this.AbandonButton.IsEnabled = false;
            this.ModifyButton.IsEnabled = false;
            this.ListView.IsEnabled = false;
            Global.BleNo = "";
            Global.EmployeeNo = "";
            Global.CardNo = "";
            Global.IsLogin = false;
            this.Navigation.PushAsync(new LoginPage());
        }

        public bool IsPublicDevice {
            get {
                return this._IsPublicDevice;
            }
            set {
                this._IsPublicDevice = value;
                // The setter also writes Global.IsPublicDevice, so the page value and the global
                // setting stay the same.
                Global.IsPublicDevice = value;
                this.OnPropertyChanged("IsPublicDevice");
            }
        }

        public bool IsRememberSelection {
            get {
                return this._IsRememberSelection;
            }
            set {
                this._IsRememberSelection = value;
                // Like IsPublicDevice, mirrors the value into Global so GetMyWorkRecord sees the
                // current choice.
                Global.IsRememberSelection = value;
                this.OnPropertyChanged("IsRememberSelection");
            }
        }

        /// <summary>
        /// Accepts a barcode of at least 8 characters. The length is checked before trimming, so
        /// "1234567 " passes and becomes the 7-character card "1234567".
        /// </summary>
        public async void OnBarcode(string barcode) {
            if (barcode != null && barcode.Length >= 8) {
                this.ProductCardNo = barcode.Trim();
                this.ProgressBar.Progress = 0.2;
                // The progress animation to 0.98 over 2000 ms is not awaited, so it runs while the
                // work record is fetched.
                this.ProgressBar.ProgressTo(0.98, 2000, Easing.CubicOut);
                this.EmployeeWorkRecord = await this.GetMyWorkRecord(this.ProductCardNo);
            }
        }

        private void RememberSwitch_Toggled(object sender, ToggledEventArgs e) {
            // Copies the bound switch value into Global, which GetMyWorkRecord reads when deciding
            // whether to clear selections.
            Global.IsRememberSelection = this.IsRememberSelection;
        }

        private Position CurrentStationPos {
            get {
                return this._CurrentStationPos;
            }
            set {
                this._CurrentStationPos = value;
            }
        }

        /// <summary>
        /// The last registration time persists across restarts. When no value is stored it stays
        /// MinValue, so CurrentTimeStamp minus it is huge and every interval check passes.
        /// </summary>
        private DateTimeOffset LastStationTimeStamp {
            get {
                if (this._LastStationTimeStamp == DateTimeOffset.MinValue) {
                    string temp = App.UserPreferences.GetString("LastStationTimeStamp");
                    if (!string.IsNullOrEmpty(temp)) {
                        this._LastStationTimeStamp = DateTimeOffset.Parse(temp);
                    }
                }
                return this._LastStationTimeStamp;
            }
            set {
                this._LastStationTimeStamp = value;
                // The preference is written on a background task, so the setter returns without
                // waiting for storage.
                Task.Run(delegate () {
                    App.UserPreferences.SetString("LastStationTimeStamp", this._LastStationTimeStamp.ToString());
                });
            }
        }

        /// <summary>
        /// A station never seen at its auxiliary point returns MinValue (the default TryGetValue
        /// leaves), so the 180 s test against it fails.
        /// </summary>
        private DateTimeOffset GetAssTimeStamp(int stationId) {
            DateTimeOffset temp = DateTimeOffset.MinValue;
            this.AssTimeStamp.TryGetValue(stationId, out temp);
            return temp;
        }

        /// <summary>
        /// Removing and then adding replaces any earlier time, so each station keeps only its
        /// latest auxiliary time.
        /// </summary>
        private void SetAssTimeStamp(int stationId, DateTimeOffset timeStamp) {
            if (this.AssTimeStamp.ContainsKey(stationId)) {
                this.AssTimeStamp.Remove(stationId);
            }
            this.AssTimeStamp.TryAdd(stationId, timeStamp);
        }

        /// <summary>
        /// Processes each GPS fix. It picks the relevant station (the registered one, the connected
        /// camera's, or the nearest stored position), shows its name and distance, and then decides
        /// whether to register a passing, record an auxiliary passing, enable the phone camera, or
        /// end a registration.
        /// </summary>
        private void TsfGps_PositionChange(object sender, PositionEventArgs e) {
            try {
                // Fixes less accurate than 20 m are ignored; for example an accuracy of 25 m drops
                // the fix and leaves all state unchanged.
                if (e.Position.Accuracy > 20.0) {
                    return;
                }
                Position location = e.Position;
                // A fix equal to the last one in latitude, longitude and timestamp is a repeat and
                // is dropped.
                if ((this.RecentGpsPosition != null) && ((location.Latitude == this.RecentGpsPosition.Latitude) && ((location.Longitude == this.RecentGpsPosition.Longitude) && (location.Timestamp == this.RecentGpsPosition.Timestamp)))) {
                    return;
                }
                this.RecentGpsPosition = location;
                // GPS time of the fix is handed to Records as the credible time.
                Records.CredibleTime = location.Timestamp.LocalDateTime;
                double distanceInMeters = 0.0;
                int stationId = 0;
                int passingType = 0;
                // While registered, distance is measured to the registered station, so the check
                // further down can end the registration once the vehicle moves away.
                if (this.IsRegSuccess) {
                    stationId = this.CurrentStationId;
                    passingType = 0;
                    if (this.CurrentStationPos != null) {
                        distanceInMeters = 1000.0 * Xamarin.Essentials.Location.CalculateDistance(this.CurrentStationPos.Latitude, this.CurrentStationPos.Longitude, location.Latitude, location.Longitude, DistanceUnits.Kilometers);
                    }
                    else {
                        distanceInMeters = 0.0;
                    }
                }
                else {
                    // A connected camera with more than 180 s since the last registration fixes
                    // the station from the camera id instead of searching positions.
                    if (TsfCamera.IsConnected && ((this.CurrentTimeStamp - this.LastStationTimeStamp).TotalSeconds > this.AllowMinRegInterval)) {
                        stationId = Stations.GetStationIdFromStdCamId(this.CurCamId);
                        Position position = Stations.GetStationPosition(stationId);
                        passingType = 0;
                        if (position != null) {
                            distanceInMeters = 1000.0 * Xamarin.Essentials.Location.CalculateDistance(position.Latitude, position.Longitude, location.Latitude, location.Longitude, DistanceUnits.Kilometers);
                        }
                        else {
                            distanceInMeters = 0.0;
                        }
                    }
                    else {
                        // Otherwise every stored position is measured and the nearest wins. For
                        // example, with "3_0" at 120 m and "5_1" at 25 m, station 5 is chosen with
                        // passing type 1, an auxiliary point.
                        Dictionary<string, double> distances = new Dictionary<string, double>();
                        foreach (KeyValuePair<string, Position> keyPositionPair in this.AllPositions) {
                            double dist = 1000.0 * Xamarin.Essentials.Location.CalculateDistance(keyPositionPair.Value.Latitude, keyPositionPair.Value.Longitude, location.Latitude, location.Longitude, DistanceUnits.Kilometers);
                            distances.Add(keyPositionPair.Key, dist);
                        }
                        KeyValuePair<string, double>[] array = (from s in distances orderby s.Value select s).ToArray<KeyValuePair<string, double>>();
                        // Without any station position (MainPage_Appearing has said so) there is
                        // no nearest station, and the fix is dropped.
                        if (array.Length == 0) {
                            return;
                        }
                        string key = array[0].Key;
                        distanceInMeters = array[0].Value;
                        string[] items = key.Split(new char[] { '_' });
                        // A key without a numeric id and type before and after '_' throws here,
                        // and the catch below shows the exception.
                        stationId = int.Parse(items[0]);
                        passingType = int.Parse(items[1]);
                    }
                }
                this.NearestStationId = stationId;
                this.DistanceToNearestStation = distanceInMeters;
                string stationName = Stations.GetStationName(stationId);
                // Distances over 1000 m are shown in km with one decimal: 1534.2 m gives "1.5
                // 千米", while exactly 1000 m gives "1000.0  米".
                string distanceText = (distanceInMeters > 1000.0) ? ((distanceInMeters / 1000.0).ToString("0.0") + "  千米") : (distanceInMeters.ToString("0.0") + "  米");
                Device.BeginInvokeOnMainThread(delegate () {
                    this.PositionTipsLabel.Text = "最近站点：" + stationName + ((passingType == 0) ? "（登记点）" : "（辅助点）");
                    this.DistanceTipsLabel.Text = "距离：" + distanceText;
                    this.TimeLabel.Text = "时间：" + location.Timestamp.LocalDateTime.ToString();
                });
                // Both interval checks compare GPS time (CurrentTimeStamp) with the stored last
                // registration time. A gap of exactly AllowMinRegInterval (180 s) is allowed here,
                // but the camera path above needs strictly more.
                if (!this.IsRegSuccess && (this.CurrentTimeStamp - this.LastStationTimeStamp).TotalSeconds >= this.AllowMinRegInterval) {
                    // Within 30 m, a registration point registers only if its station's auxiliary
                    // point was passed less than 180 s earlier. For example, auxiliary point at
                    // 10:00:00 and registration point at 10:02:30 is 150 s and registers, while
                    // 10:03:10 is 190 s and does not.
                    if (distanceInMeters < 30.0) {
                        if (passingType == 0 && (location.Timestamp - this.GetAssTimeStamp(stationId)).TotalSeconds < 180.0) {
                            if (!this.IsRegSuccess) {
                                this.IsRegSuccess = true;
                                Device.BeginInvokeOnMainThread(delegate () {
                                    this.SuccessLabel.Text = "登记成功，" + stationName + "," + location.Timestamp.LocalDateTime.ToString();
                                    this.SuccessTipsBox.BackgroundColor = Color.LightGreen;
                                    this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                                    this.PhoneCameraButton.IsEnabled = true;
                                });
                                // Every state change of a registration happens together here: the
                                // persisted time, station position and id. The new PassingId is
                                // then created for the record.
                                this.LastStationTimeStamp = this.CurrentTimeStamp;
                                this.CurrentStationPos = Stations.GetStationPosition(stationId);
                                this.CurrentStationId = stationId;
                                // Converts metres per second to km/h: a speed of 10 gives 36.0.
                                double gpsSpeedKpH = (location.Speed * 3600.0) / 1000.0;
                                this.PassingId = Guid.NewGuid();
                                // The record is created without an image; a later photo attaches
                                // to it through PassingId.
                                Records.AddRecord(this.PassingId, this.CurrentStationId, location.Timestamp.LocalDateTime, null, "App:" + this.AppVersion + ",GPS登记，" + this.DistanceTipsLabel.Text + "，时速（千米）：" + gpsSpeedKpH.ToString("0.0"), false);
                                Global.Alarm("dong");
                            }
                        }
                        else {
                            // Reaching an auxiliary point stores its time, which a registration
                            // point of the same station id checks within 180 s.
                            if (passingType == 1) {
                                this.SetAssTimeStamp(stationId, location.Timestamp);
                            }
                            // Without a registration, a station that allows phone-camera
                            // registration enables that button so the user can register with a
                            // photo.
                            if (Stations.StationAllowPhoneCamReg(stationId)) {
                                Device.BeginInvokeOnMainThread(delegate () {
                                    this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                                    this.PhoneCameraButton.IsEnabled = true;
                                });
                            }
                        }
                    }
                    else if (distanceInMeters < 100.0 && Stations.StationAllowPhoneCamReg(stationId)) {
                        this.NearestAllowPhoneCamRegStationId = stationId;
                        this.NearestAllowPhoneCamRegStationPos = location;
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                            this.PhoneCameraButton.IsEnabled = true;
                        });
                    }
                }
                // A registration ends once the vehicle is more than 50 m from the registered
                // station, unless a camera is connecting. Between 30 and 50 m it stays, so small
                // GPS jitter near the station does not end it.
                if (this.IsRegSuccess && ((distanceInMeters > 50.0) && (!this.IsCamConnecting))) {
                    this.IsRegSuccess = false;
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.SuccessLabel.Text = "";
                        this.SuccessTipsBox.BackgroundColor = Color.Transparent;
                        this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                        this.PhoneCameraButton.IsEnabled = false;
                    });
                }
                if (!this.IsRegSuccess && !this.IsCamConnecting && this.NearestAllowPhoneCamRegStationPos != null) {
                    Xamarin.Essentials.Location.CalculateDistance(this.NearestAllowPhoneCamRegStationPos.Latitude, this.NearestAllowPhoneCamRegStationPos.Longitude, location.Latitude, location.Longitude, DistanceUnits.Kilometers);
                    // Without a registration, the phone camera button is switched off again once
                    // the chosen station is over 100 m away.
                    if (distanceInMeters > 100.0) {
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                            this.PhoneCameraButton.IsEnabled = false;
                        });
                    }
                }
            }
            catch (Exception exception) {
                // Any exception while handling a fix is shown with its stack trace, and the fix is
                // otherwise ignored.
                Device.BeginInvokeOnMainThread(delegate () {
                    this.DisplayAlert("信息", exception.Message + "\r\n" + exception.StackTrace, "关闭");
                });
            }
        }

        /// <summary>
        /// Uses the GPS time of the last accepted fix, falling back to the device clock only before
        /// any fix, so interval checks follow GPS time.
        /// </summary>
        private DateTimeOffset CurrentTimeStamp {
            get {
                if (this.RecentGpsPosition != null) {
                    return this.RecentGpsPosition.Timestamp;
                }
                return DateTimeOffset.Now;
            }
        }

        /// <summary>
        /// Handles a camera connection. An id-less camera only enables the manual fire button. A
        /// camera mapped to a station may register a passing there under the interval and auxiliary
        /// checks, and once registered it snaps a photo and attaches it to the passing.
        /// </summary>
        private void TsfCamera_ConnectedEvent(object sender, ConnectedEventArgs e) {
            try {
                // Stays true until the disconnect event, so the GPS handler does not end the
                // registration while the camera is in use.
                this.IsCamConnecting = true;
                if (string.IsNullOrEmpty(e.CameraId)) {
                    this.CurCamId = "";
                    // The manual fire button is offered only when more than 180 s have passed
                    // since the last registration.
                    if ((this.CurrentTimeStamp - this.LastStationTimeStamp).TotalSeconds > this.AllowMinRegInterval) {
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.FireCameraButton.BackgroundColor = Color.Orange;
                            this.FireCameraButton.IsEnabled = true;
                        });
                    }
                }
                else {
                    int stationId = Stations.GetStationIdFromStdCamId(e.CameraId);
                    // A camera id that maps to no station (-1) disables the fire button and is
                    // ignored.
                    if (stationId == -1) {
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.FireCameraButton.BackgroundColor = Color.LightGray;
                            this.FireCameraButton.IsEnabled = false;
                        });
                        return;
                    }
                    string stationName = Stations.GetStationName(stationId);
                    this.CurCamId = e.CameraId;
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                        this.PhoneCameraButton.IsEnabled = false;
                        this.PositionTipsLabel.Text = "当前站点：" + stationName + "(登记点，摄像头)";
                    });
                    string memo = "";
                    // Registration is tried when not registered, or when registered at another
                    // station, so a camera at a new station can start a new passing.
                    if (!this.IsRegSuccess || (stationId != this.CurrentStationId)) {
                        // Within 180 s of the last registration nothing is registered; exactly 180
                        // s goes on to the auxiliary check.
                        if ((this.CurrentTimeStamp - this.LastStationTimeStamp).TotalSeconds < this.AllowMinRegInterval) {
                            Device.BeginInvokeOnMainThread(delegate () {
                                this.FireCameraButton.BackgroundColor = Color.LightGray;
                                this.FireCameraButton.IsEnabled = false;
                            });
                        }
                        else if ((this.CurrentTimeStamp - this.GetAssTimeStamp(stationId)).TotalSeconds < 180.0) {
                            this.IsRegSuccess = true;
                            this.LastStationTimeStamp = this.CurrentTimeStamp;
                            this.CurrentStationPos = Stations.GetStationPosition(stationId);
                            this.CurrentStationId = stationId;
                            string speedInfo = "";
                            double motorSpeed = 0.0;
                            if (this.RecentGpsPosition != null) {
                                motorSpeed = (this.RecentGpsPosition.Speed * 3600.0) / 1000.0;
                            }
                            speedInfo = "距离：" + this.DistanceToNearestStation.ToString() + "，时速：" + motorSpeed.ToString("0.0");
                            memo = "App:" + this.AppVersion + "。已经过辅助点，摄像头自动登记。" + speedInfo;
                            Device.BeginInvokeOnMainThread(delegate () {
                                this.SuccessLabel.Text = "连接摄像头自动登记，" + Stations.GetStationName(this.CurrentStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString();
                                this.SuccessTipsBox.BackgroundColor = Color.LightGreen;
                            });
                            this.PassingId = Guid.NewGuid();
                            Records.AddRecord(this.PassingId, stationId, this.CurrentTimeStamp.LocalDateTime, null, memo, false);
                        }
                    }
                    // Runs both after a new registration and when already registered at this
                    // station, so each connect at a registered station takes a photo.
                    if (this.IsRegSuccess) {
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.LabelText = "自动取摄像头照片...";
                        });
                        bool success = false;
                        ImageSource imgSource = null;
                        byte[] imgBytes = null;
                        string unused = "";
                        // Success needs both a true return and an image source; the bytes go to
                        // UpdateImage for the current PassingId.
                        if (TsfCamera.Snap(out imgSource, out imgBytes, out unused, out unused, out unused, out unused) && (imgSource != null)) {
                            success = true;
                        }
                        if (success) {
                            memo = "摄像头自动拍照";
                            Records.UpdateImage(this.PassingId, imgBytes, memo, true);
                            Device.BeginInvokeOnMainThread(delegate () {
                                this.CameraImage.Source = imgSource;
                                this.SuccessLabel.Text = "摄像头自动拍照，" + Stations.GetStationName(this.CurrentStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString();
                                this.SuccessTipsBox.BackgroundColor = Color.Green;
                                this.FireCameraButton.BackgroundColor = Color.LightGray;
                                this.FireCameraButton.IsEnabled = false;
                                this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                                this.PhoneCameraButton.IsEnabled = false;
                            });
                            Global.Alarm("ok");
                        }
                        else {
                            Device.BeginInvokeOnMainThread(delegate () {
                                this.FireCameraButton.BackgroundColor = Color.Orange;
                                this.FireCameraButton.IsEnabled = true;
                                this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                                this.PhoneCameraButton.IsEnabled = true;
                            });
                            Global.Alarm("dong");
                        }
                    }
                }
            }
            catch (Exception exception) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.DisplayAlert("信息", exception.Message + "\r\n" + exception.StackTrace, "关闭");
                });
            }
        }

        /// <summary>
        /// Manually fires the station camera. When already registered it only adds a photo.
        /// Otherwise it takes the camera id (asking TsfCamera if none is known) and registers at
        /// that camera's station without the distance, interval or auxiliary checks, then snaps on
        /// a background task.
        /// </summary>
        private async void FireCameraButton_OnClicked(object sender, EventArgs e) {
            if (!await Global.CheckPermission(this)) {
                return;
            }
            string memo = "摄像头";
            // Both buttons are disabled while the attempt runs, so a second tap cannot start
            // another one.
            this.FireCameraButton.BackgroundColor = Color.LightGray;
            this.FireCameraButton.IsEnabled = false;

            this.PhoneCameraButton.BackgroundColor = Color.LightGray;
            this.PhoneCameraButton.IsEnabled = false;
            if (this.IsRegSuccess) {
                memo = "手工触发摄像头补充照片。";
            }
            else {
                if (this.CurCamId == "") {
                    this.CurCamId = TsfCamera.GetId();
                    // Without a camera id the buttons are re-enabled (the phone one only if the
                    // nearest station allows it) and nothing is registered.
                    if (this.CurCamId == "") {
                        Device.BeginInvokeOnMainThread(delegate () {
                            this.FireCameraButton.BackgroundColor = Color.Orange;
                            this.FireCameraButton.IsEnabled = true;
                            if (Stations.StationAllowPhoneCamReg(this.NearestStationId)) {
                                this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                                this.PhoneCameraButton.IsEnabled = true;
                            }
                        });
                        return;
                    }
                }
                if (this.CurCamId != "") {
                    // The registration state is set before the snap, so the photo below attaches
                    // to the record created here.
                    this.IsRegSuccess = true;
                    this.CurrentStationId = Stations.GetStationIdFromStdCamId(this.CurCamId);
                    this.CurrentStationPos = Stations.GetStationPosition(this.CurrentStationId);
                    this.LastStationTimeStamp = this.CurrentTimeStamp;
                    string speedInfo = "";
                    double motorSpeed = 0.0;
                    if (this.RecentGpsPosition != null) {
                        motorSpeed = (this.RecentGpsPosition.Speed * 3600.0) / 1000.0;
                    }
                    speedInfo = "距离：" + this.DistanceToNearestStation.ToString("0.0") + "米，时速：" + motorSpeed.ToString("0.0");
                    memo = "App:" + this.AppVersion + ",手工触发摄像头拍照登记," + speedInfo;
                    this.PassingId = Guid.NewGuid();
                    Records.AddRecord(this.PassingId, this.CurrentStationId, this.CurrentTimeStamp.LocalDateTime, null, memo, false);
                    // The clicked handler runs on the UI thread, so these labels are set directly,
                    // while the task below goes through BeginInvokeOnMainThread.
                    this.SuccessLabel.Text = "手工触发摄像头拍照登记，" + Stations.GetStationName(this.CurrentStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString() + "," + speedInfo;
                    this.SuccessTipsBox.BackgroundColor = Color.LightGreen;
                }
            }
            // The snap runs off the UI thread. memo is captured by the lambda, and its
            // reassignment inside only changes the text sent with the image.
            Task.Run(delegate () {
                bool success = false;
                ImageSource imgSource = null;
                byte[] imgBytes = null;
                string unused = "";
                if (TsfCamera.Snap(out imgSource, out imgBytes, out unused, out unused, out unused, out unused) && (imgSource != null)) {
                    success = true;
                }
                if (success) {
                    memo = "自动取照片。";
                    Records.UpdateImage(this.PassingId, imgBytes, memo, true);
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.CameraImage.Source = imgSource;
                        this.SuccessLabel.Text = "自动取照片完成登记，" + Stations.GetStationName(this.CurrentStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString();
                        this.SuccessTipsBox.BackgroundColor = Color.Green;
                        this.FireCameraButton.BackgroundColor = Color.LightGray;
                        this.FireCameraButton.IsEnabled = false;
                        this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                        this.PhoneCameraButton.IsEnabled = false;
                    });
                    Global.Alarm("ok");
                }
                else {
                    Device.BeginInvokeOnMainThread(delegate () {
                        this.FireCameraButton.BackgroundColor = Color.Orange;
                        this.FireCameraButton.IsEnabled = true;
                        this.PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                        this.PhoneCameraButton.IsEnabled = true;
                    });
                    Global.Alarm("dong");
                }
            });
        }

        /// <summary>
        /// On disconnect, any active registration ends, so the next passing needs the full checks
        /// again. CurCamId is cleared first so that the GPS handler's camera path stops using the
        /// old id.
        /// </summary>
        private void TsfCamera_DisconnectedEvent(object sender, EventArgs e) {
            this.CurCamId = "";
            try {
                this.IsCamConnecting = false;
                Device.BeginInvokeOnMainThread(delegate () {
                    if (this.IsRegSuccess) {
                        this.SuccessLabel.Text = "";
                        this.SuccessTipsBox.BackgroundColor = Color.Transparent;
                    }
                    this.IsRegSuccess = false;
                    this.FireCameraButton.IsEnabled = false;
                    this.FireCameraButton.BackgroundColor = Color.LightGray;
                });
            }
            catch (Exception exception) {
                Device.BeginInvokeOnMainThread(delegate () {
                    this.DisplayAlert("信息", exception.Message + "\r\n" + exception.StackTrace, "关闭");
                });
            }
        }

        /// <summary>
        /// Takes a phone photo. When registered, it attaches the photo to the current passing.
        /// Otherwise it creates a new passing at NearestStationId with the photo included and
        /// enters the registered state. The GPS handler enables this button near stations that
        /// allow it, and the camera paths enable it after a failed snap.
        /// </summary>
        private async void PhoneCameraButton_OnClicked(object sender, EventArgs e) {
            if (await Global.CheckPermission(this)) {
                try {
                    // Disabled first so a second tap cannot start another photo while the camera
                    // is open.
                    this.PhoneCameraButton.IsEnabled = false;
                    this.PhoneCameraButton.BackgroundColor = Color.LightGray;
                    await CrossMedia.Current.Initialize();
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
                        await this.DisplayAlert("No Camera", ":( No camera available.", "OK");
                    }
                    else {
                        IMedia current = CrossMedia.Current;
                        StoreCameraMediaOptions options = new StoreCameraMediaOptions {
                            Directory = "Sample",
                            Name = "test.jpg",
                            PhotoSize = PhotoSize.Small,
                            CompressionQuality = 92
                        };
                        MediaFile file = await current.TakePhotoAsync(options);
                        if (file != null) {
                            this.MessageLabel.Text = "正在处理照片……";
                            this.MessageLabel.BackgroundColor = Color.Yellow;
                            // The first stream is read into bytes for storage and closed; the
                            // displayed image opens the file again through its own factory.
                            Stream stream = file.GetStream();
                            byte[] imgBytes = new byte[stream.Length];
                            stream.Read(imgBytes, 0, imgBytes.Length);
                            if (imgBytes.Length == 0) {
                                await this.DisplayAlert("错误", "没有取到照片，请重新操作。", "关闭");
                            }
                            stream.Close();
                            this.CameraImage.Source = ImageSource.FromStream(() => file.GetStream());
                            // An existing passing gets the photo as an update under PassingId, and
                            // no new record is made.
                            if (this.IsRegSuccess) {
                                string memo = "手机补照片";
                                Records.UpdateImage(this.PassingId, imgBytes, memo, true);
                                this.SuccessLabel.Text = "手机补照片，" + Stations.GetStationName(this.CurrentStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString();
                                this.SuccessTipsBox.BackgroundColor = Color.Green;
                                this.FireCameraButton.IsEnabled = false;
                                this.FireCameraButton.BackgroundColor = Color.LightGray;
                                Task.Run(delegate () {
                                    Global.Alarm("ok");
                                });
                            }
                            else {
                                string speedInfo = "";
                                double motorSpeed = 0.0;
                                if (this.RecentGpsPosition != null) {
                                    motorSpeed = (this.RecentGpsPosition.Speed * 3600.0) / 1000.0;
                                }
                                speedInfo = "距离：" + this.DistanceToNearestStation.ToString() + "，时速：" + motorSpeed.ToString("0.0");
                                string memo = "App:" + this.AppVersion + ",手机拍照登记。" + speedInfo;
                                this.PassingId = Guid.NewGuid();
                                // Unlike the GPS and camera paths, this record is created with the
                                // image already attached.
                                Records.AddRecord(this.PassingId, this.NearestStationId, this.CurrentTimeStamp.LocalDateTime, imgBytes, memo, true);
                                // Entering the registered state after the record is added means
                                // later photos and the GPS distance check refer to this passing
                                // and station.
                                this.IsRegSuccess = true;
                                this.LastStationTimeStamp = this.CurrentTimeStamp;
                                this.CurrentStationPos = Stations.GetStationPosition(this.NearestStationId);
                                this.CurrentStationId = this.NearestStationId;
                                this.SuccessLabel.Text = "手机拍照登记，" + Stations.GetStationName(this.NearestStationId) + "," + this.CurrentTimeStamp.LocalDateTime.ToString() + "," + speedInfo;
                                this.SuccessTipsBox.BackgroundColor = Color.Green;
                                Task.Run(delegate () {
                                    Global.Alarm("ok");
                                });
                            }
                            this.MessageLabel.Text = "";
                        }
                    }
                }
                catch (Exception exception) {
                    // Any failure while taking or storing the photo is shown with its stack trace;
                    // the button stays disabled until something enables it again.
                    await this.DisplayAlert("错误", exception.Message + "\r\n" + exception.StackTrace, "关闭");
                }
            }
        }
    }
}
