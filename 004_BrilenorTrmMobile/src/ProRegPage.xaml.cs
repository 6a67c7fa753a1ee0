/*
 * Builds the page that records a trip for a car number: the user picks a car and quantity, takes a
 * required first photo and an optional second one, and submits them with a station id to
 * Records.AddRecord. A station comes either from the station camera reported by TsfCamera, held in
 * CurCamId, or from the nearest station found in each GPS fix. Appearing loads AllPositions and
 * subscribes TsfGps_PositionChange, and Disappearing unsubscribes it, so fixes are handled only
 * while the page shows. The photo handlers set CurrentStationId, the image bytes and memo fields
 * that SubmitButton_Clicked checks and then clears. Handlers that may run off the UI thread pass
 * label and button changes through Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Collections.ObjectModel;
using ZXing;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Plugin.CurrentActivity;
using Result = Brilenor.Ems.Mobile.Result;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProRegPage : ContentPage, INotifyPropertyChanged
    {
        private StackLayout CallElement;
        /// <summary>
        /// Built once in the constructor and reused, so its event handlers are attached only once.
        /// </summary>
        private ZXingScannerPage scanPage;
        /// <summary>
        /// Auto-reset: each Set releases one waiting thread and then closes again by itself.
        /// </summary>
        private EventWaitHandle waitHandle;
        /// <summary>
        /// Filled from the scanned barcode text and sent as cardNo in GetImage and to ProcessPage,
        /// so scanning must come first.
        /// </summary>
        private string ProductCardNo;
        private string BundleImageName;
        private string ProcessFileName;
        /// <summary>
        /// Keys have the form "id_type", for example "12_0"; TsfGps_PositionChange splits them to
        /// get the station id and point type.
        /// </summary>
        private Dictionary<string, Position> AllPositions;
        /// <summary>
        /// Set once the first full setup in Appearing has run, so the permission prompt and the
        /// login redirect happen only once.
        /// </summary>
        private bool IsLoaded;
        /// <summary>
        /// Becomes 1 on the first accepted scan; later scan callbacks then neither beep nor pop the
        /// page.
        /// </summary>
        private int execCount;
        private bool isGet;
        public bool AllowTap;
        /// <summary>
        /// Empty while no known station camera is connected; the phone-photo handlers then fall
        /// back to the GPS nearest station.
        /// </summary>
        private string CurCamId = "";

        private Object lockObject = new Object();
        public ProRegPage()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this page's properties, whose setters raise
            // PropertyChanged.
            BindingContext = this;
            this.Appearing += MainPage_Appearing;
            this.Disappearing += MainPage_Disappearing;

            // Init runs here, before Appearing calls StartListening.
            TsfGps.Init();
            CountOfTodayLabel.Text = "车号：" + Global.CarNo + "，今天共运送  " + Records.CountOfToday.ToString() + "  车";

            Records.CountChangedEvent += (sender, e) =>
            {
            };

            // The sync events may be raised off the UI thread, so label updates are posted to the
            // main thread.
            Records.SyncPhotoEvent += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(()=>{
                    PhotoCountLabel.Text = e.Count.ToString() + "张图片未上传";
                });
            };

            Records.SyncRecordEvent += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(()=>{
                    RecordCountLabel.Text = e.Count.ToString() + "条记录未上传";
                });
            };

            // On resume or screen-on the camera is marked disconnected so it will be connected
            // again, and GPS listening is restarted.
            Global.OnAppResum += (sender, e) =>
            {
                TsfCamera.IsConnected = false;
                TsfGps.StartListening();
            };

            Global.OnScreenOn += (sender, e) =>
            {
                TsfCamera.IsConnected = false;
                TsfGps.StartListening();
            };

            Global.ErrorEvent += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(()=> {
                    MessageLabel.Text = Global.RegularErrorMsg(e.Msg);
                    MessageLabel.BackgroundColor = Color.Yellow;
                });

                // Each error starts its own 10-second timer. An error at t=0 followed by another
                // at t=8 s has its banner cleared at t=10 s, two seconds after the second message
                // appeared.
                Task.Run(() =>{
                    Thread.Sleep(10000);
                    Device.BeginInvokeOnMainThread(()=> {
                        MessageLabel.Text = "";
                        MessageLabel.BackgroundColor = Color.White;
                    });
                });

            };

            TsfCamera.ConnectedEvent += TsfCamera_ConnectedEvent;
            TsfCamera.DisconnectedEvent += TsfCamera_DisconnectedEvent;

            // For version name "1.2" and code 15 this gives " V1.2.15", which is appended to the
            // title and also written into each photo memo.
            AppVersion = " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode().ToString();

            this.Title = this.Title + AppVersion;

            waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);


            ZXing.Mobile.MobileBarcodeScanningOptions options = new ZXing.Mobile.MobileBarcodeScanningOptions();
            options.DisableAutofocus = false;
            options.TryHarder = false;
            options.TryInverted = false;
            
	      scanPage = new ZXingScannerPage(options);

            // Runs however the scanner page is left, whether by a scan or by going back, so a
            // thread waiting on waitHandle is always released.
            scanPage.Disappearing += (sender2, e2) =>
            {
                scanPage.IsScanning = false;

                waitHandle.Set();
            };

            // An empty result is ignored and scanning stays on, so the scanner keeps looking for a
            // readable code.
            scanPage.OnScanResult += (result) =>
            {
                if (result.Text == null || result.Text == "")
                {
                    return;
                }

                scanPage.IsScanning = false;

                if (execCount == 0)
                {
                    execCount = 1;

                    Global.Beep();

                    // PopAsync and the ProductCardNo assignment are both run on the main thread.
                    Device.BeginInvokeOnMainThread(()=> {
                        Navigation.PopAsync();

                        ProductCardNo = result.Text;
                    });
                }

            };


        }


        /// <summary>
        /// Removing the handler pairs with the += in Appearing. Without it each return to the page
        /// would add one more subscription, and every fix would be handled several times.
        /// </summary>
        private void MainPage_Disappearing(object sender, EventArgs e)
        {
            DeviceDisplay.KeepScreenOn = false;

            TsfGps.StopListening();
            TsfGps.PositionChange -= TsfGps_PositionChange;

            if (CallElement != null)
            {
                CallElement.IsEnabled = true;
            }

        }


        /// <summary>
        /// The GPS check and prompt happen only on the first appearance. GPS subscription,
        /// keep-screen-on and the station reload happen on every appearance where location is
        /// available.
        /// </summary>
        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            if (!IsLoaded)
            {
                await Global.CheckPermission_Gps(this);

                if (!TsfGps.IsLocationAvailable)
                {
                    await DisplayAlert("错误", "GPS位置功能没有打开，请打开GPS位置功能并授权使用。", "关闭");
                    PositionTipsLabel.Text = "GPS位置功能未开或无权使用。";
                    PositionTipsLabel.BackgroundColor = Color.Red;
                }
            }


            // When location is unavailable nothing below runs, so the page has no GPS subscription
            // and the phone camera button is not re-enabled.
            if (TsfGps.IsLocationAvailable)
            {
                DeviceDisplay.KeepScreenOn = true;

                TsfGps.PositionChange += TsfGps_PositionChange;

                TsfGps.StartListening();

                // A new connection is requested every time the page appears.
                TsfCamera.IsConnected = false; //要求重新连接，因为退出页面程序时可能摄像头已断开

                PhoneCameraButton.BackgroundColor = Color.YellowGreen;
                PhoneCameraButton.IsEnabled = true;

                // Stations are reloaded on each appearance, so station data refreshed elsewhere is
                // used here.
                AllPositions = Stations.GetAllPositions();

                // Returning before IsLoaded is set means setup is tried again on the next
                // appearance, once stations have been calibrated.
                if(AllPositions.Count == 0)
                {
                    await DisplayAlert("错误", "站点位置未标定，请刷新站点资料或通知管理人员标定站点。", "关闭");

                    return;
                }

                if (IsLoaded)
                {
                    return;
                }

                // Set before the login check, so the steps below run on at most one appearance.
                // When a login or settings page is pushed, the return skips LoginInfo and
                // orientation for that appearance.
                IsLoaded = true;

                IsRememberSelection = Global.IsRememberSelection;

                if (!Global.IsLogin)
                {
                    Page loginPage;

                    // Public devices get LoginPage, and other devices get SettingPage.
                    if (Global.IsPublicDevice)
                    {
                        loginPage = new LoginPage();
                    }
                    else
                    {
                        loginPage = new SettingPage();
                    }

                    await Navigation.PushAsync(loginPage);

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
            }
        }


        /// <summary>
        /// Looks in Cache under imageName first and decodes the cached base64 text. On a miss it
        /// asks the service, which answers with JSON where Value 0 means success and Data holds
        /// base64 image bytes. The service text is cached as it arrives. An error reply, empty Data
        /// or a network exception gives null, and the failure cases show an alert.
        /// </summary>
        private async Task<ImageSource> GetImage(string imageName)
        {
            ImageSource imageSource = null;
            string imgStr = Cache.GetFile(imageName);

            if (imgStr == null)
            {
                try
                {
                    HttpClient hp = new HttpClient();
                    // The query includes ProductCardNo, so that field should already be filled by
                    // a scan.
                    string addr = Global.ServiceBaseAddress + "GetImage?employeeNo=" + Global.EmployeeNo + "&cardNo=" + ProductCardNo + "&deviceId=" + Global.DeviceId.ToString() + "&imageName=" + imageName;

                    var str = hp.GetStringAsync(addr).Result;

                    Result res = JsonConvert.DeserializeObject<Result>(str);


                    if (res.Value == 0)
                    {
                        if (res.Message != null && res.Message != "")
                        {
                            await DisplayAlert("注意", res.Message, "关闭");
                        }

                        // Empty Data still counts as success, but it gives no image and nothing is
                        // cached.
                        if (res.Data != System.String.Empty)
                        {
                            var imgBuf = Convert.FromBase64String(res.Data);
                            // The factory creates a new MemoryStream over the same buffer each
                            // time, so the image can be loaded more than once.
                            imageSource = ImageSource.FromStream(() => { return new MemoryStream(imgBuf); });

                            // The base64 string itself is cached, which matches the decode step on
                            // a cache hit.
                            Cache.AddFile(imageName, res.Data);
                        }

                        return imageSource;
                    }
                    else
                    {
                        await DisplayAlert("错误", res.Message, "关闭");

                        return null;
                    }

             

                }
                catch (Exception)
                {
                    await DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                var imgBuf = Convert.FromBase64String(imgStr);
                imageSource = ImageSource.FromStream(() => { return new MemoryStream(imgBuf); });
            }

            return imageSource;
        }



        /// <summary>
        /// Opens ProcessPage for the scanned card. EmployeeWorkRecord must be non-null here,
        /// because its ManOrder is read.
        /// </summary>
        private async void BundleImage_Tapped(string imageName, string processFileName)
        {
            ProcessPage page = new ProcessPage();

            page.ProductCardNo = ProductCardNo;
            page.MONo = EmployeeWorkRecord.ManOrder;
            page.ImageName = imageName;
            page.ProcessFileName = processFileName;

            await Navigation.PushAsync(page);
        }



        /// <summary>
        /// Toggles the tapped Procedure and clears SelectedItem, so the row shows no lasting
        /// highlight and tapping it again toggles it again. If the item is not a Procedure, the
        /// cast throws and the tap is ignored.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                Procedure p = (Procedure)e.Item;
                p.Selected = !p.Selected;

                var view = sender as ListView;
                view.SelectedItem = null;
            }
            catch (Exception)
            {   
            }
        }

        private string AppVersion = "";

        /// <summary>
        /// The bound properties below each store the value and then raise PropertyChanged under
        /// their own name, so the XAML refreshes.
        /// </summary>
        private string _LabelText = "";
        public string LabelText
        {
            get { return _LabelText; }
            set
            {              
                _LabelText = value;
                OnPropertyChanged("LabelText");
            }
        }

        private string _LoginInfo = "";
        public string LoginInfo
        {
            get { return _LoginInfo; }
            set
            {
                _LoginInfo = value;
                OnPropertyChanged("LoginInfo");
            }
        }

        private string _SubmitText = "";
        public string SubmitText
        {
            get { return _SubmitText; }
            set
            {
                _SubmitText = value;
                OnPropertyChanged("SubmitText");
            }
        }


        private ObservableCollection<KeyValuePair<string, string>> _LocationInfo = new ObservableCollection<KeyValuePair<string, string>>();
        public ObservableCollection<KeyValuePair<string, string>> LocationInfo
        {
            get { return _LocationInfo; }
            set
            {
                _LocationInfo = value;
                OnPropertyChanged("LocationInfo");
            }
        }


        private WorkRecord _EmployeeWorkRecord ;
        public WorkRecord EmployeeWorkRecord
        {
            get { return _EmployeeWorkRecord; }
            set
            {
                _EmployeeWorkRecord = value;
                OnPropertyChanged("EmployeeWorkRecord");
            }
        }

        private string _Barcode ;
        public string Barcode
        {
            get { return _Barcode; }
            set
            {
                _Barcode = value;
                OnPropertyChanged("Barcode");
            }
        }

        private bool _IsRememberSelection;
        /// <summary>
        /// Also writes the value through to Global, so the choice outlives this page instance.
        /// </summary>
        public bool IsRememberSelection
        {
            get { return _IsRememberSelection; }
            set
            {
                _IsRememberSelection = value;
                Global.IsRememberSelection = value;
                OnPropertyChanged("IsRememberSelection");
            }
        }


        /// <summary>
        /// Zero until a photo handler fixes a station. Each photo overwrites it, and submit reads
        /// it.
        /// </summary>
        private int CurrentStationId = 0;

       private Position _CurrentStationPos = null;


        private Guid PassingId = Guid.Empty; //当前经过ID



        private int AllowMinRegInterval = 180; //允许重复登记最小间隔，单位秒

        /// <summary>
        /// Keyed by station id and holds one timestamp per auxiliary station, read and written only
        /// through GetAssTimeStamp and SetAssTimeStamp.
        /// </summary>
        private Dictionary<int, DateTimeOffset> AssTimeStamp = new Dictionary<int, DateTimeOffset>(); //存储辅助站点的时间戳
        /// <summary>
        /// The last GPS fix that was accepted. It is used to skip repeated fixes and as the time
        /// source in CurrentTimeStamp.
        /// </summary>
        private Position RecentGpsPosition = null;

        /// <summary>
        /// -1 until the first fix arrives. The phone-photo handlers refuse to run while this is not
        /// positive and no station camera is connected.
        /// </summary>
        private int NearestStationId = -1;
        /// <summary>
        /// Distance in metres to NearestStationId. It stays double.MaxValue until the first fix,
        /// and that value would then appear in photo memos.
        /// </summary>
        private double DistanceToNearestStation = double.MaxValue;


        private int NearestAllowPhoneCamRegStationId = -1;
        private Position NearestAllowPhoneCamRegStationPos = null;


        private Position CurrentStationPos
        {
            get { return _CurrentStationPos; }
            set
            { 
                _CurrentStationPos = value;
             
            }
        }


        private DateTimeOffset _LastStationTimeStamp = DateTimeOffset.MinValue;
        /// <summary>
        /// On the first read the getter loads the value saved in UserPreferences, because the
        /// backing field still holds MinValue. The setter saves on a background task, so the UI
        /// thread is not blocked. The value is written with ToString and read back with Parse, so
        /// both use the current culture.
        /// </summary>
        private DateTimeOffset LastStationTimeStamp
        {
            get 
            {
                if(_LastStationTimeStamp == DateTimeOffset.MinValue)
                {
                    string dtStr = App.UserPreferences.GetString("LastStationTimeStamp");

                    if(!string.IsNullOrEmpty(dtStr) )
                    {
                        _LastStationTimeStamp = DateTimeOffset.Parse(dtStr);
                    }
                }

                return _LastStationTimeStamp; 
            }
            set {
                _LastStationTimeStamp = value;

                Task.Run(() => {
                    App.UserPreferences.SetString("LastStationTimeStamp", _LastStationTimeStamp.ToString());
                });
                
            }
        }


        /// <summary>
        /// A missing id leaves dt at default(DateTimeOffset), which equals DateTimeOffset.MinValue,
        /// so callers get MinValue for an unseen station.
        /// </summary>
        private DateTimeOffset GetAssTimeStamp(int stationId)
        {
            DateTimeOffset dt = DateTimeOffset.MinValue;
            AssTimeStamp.TryGetValue(stationId, out dt);

            return dt;
        }

        /// <summary>
        /// Removing first makes TryAdd act as an overwrite, so the newest timestamp for a station
        /// replaces the old one.
        /// </summary>
        private void SetAssTimeStamp(int stationId,DateTimeOffset timeStamp)
        {
            if(AssTimeStamp.ContainsKey(stationId))
            {
                AssTimeStamp.Remove(stationId);
            }

            AssTimeStamp.TryAdd(stationId, timeStamp);
        }

        /// <summary>
        /// Turns each new fix into a nearest station. It finds the distance in metres to every
        /// calibrated position, takes the smallest, and stores its id and distance for the photo
        /// handlers and memos. The labels are then updated on the main thread.
        /// </summary>
        private void TsfGps_PositionChange(object sender, PositionEventArgs e)
        {
            try
            {
                Position location = e.Position;

                // A fix equal to the last one in latitude, longitude and timestamp is a repeat of
                // the same event and is skipped.
                if (RecentGpsPosition != null && location.Latitude == RecentGpsPosition.Latitude && location.Longitude == RecentGpsPosition.Longitude && location.Timestamp == RecentGpsPosition.Timestamp)
                {
                    return;
                }

                RecentGpsPosition = location;

                // The fix's own time is passed to Records as the credible time, in place of the
                // device clock.
                Records.CredibleTime = location.Timestamp.LocalDateTime;

                Dictionary<string,double> dicDis = new Dictionary<string, double>();

                foreach (KeyValuePair<string, Position> kv in AllPositions)
                {
                    // The distance comes back in kilometres, so it is multiplied by 1000 to get
                    // metres; 1.2345 km becomes 1234.5 m.
                    double dis = 1000*Location.CalculateDistance(kv.Value.Latitude, kv.Value.Longitude, location.Latitude, location.Longitude, DistanceUnits.Kilometers);

                    dicDis.Add(kv.Key, dis);
                }

                // The stations are sorted by distance and the first one is the nearest. If
                // AllPositions is empty, Appearing has said so and the fix is dropped.
                var arr = dicDis.OrderBy(s=>s.Value).ToArray();
                if (arr.Length == 0)
                {
                    return;
                }

                var k = arr[0].Key;
                var v = arr[0].Value;

   
                // "12_0" gives id 12 and type 0. A key in another form makes int.Parse throw, and
                // the catch below shows it in an alert.
                var arrKey = k.Split(new char[] { '_' });
                int id = int.Parse(arrKey[0]);
                int type = int.Parse(arrKey[1]);
           
                NearestStationId = id;
                DistanceToNearestStation = v;

                string name = Stations.GetStationName(id);

                // Values above 1000 m are shown in kilometres with one decimal: 1234.5 gives "1.2"
                // km, while 1000 and 850 are shown as metres, "1000.0" and "850.0".
                string distanceStr = v > 1000 ? (v / 1000).ToString("0.0") + "  千米" : v.ToString("0.0") + "  米";


                Device.BeginInvokeOnMainThread(() =>
                {
                    PositionTipsLabel.Text = "最近站点：" + name +  (type == 0 ? "（登记点）" : "（辅助点）");
                    DistanceTipsLabel.Text = "距离：" + distanceStr;
                    TimeLabel.Text = "时间：" + location.Timestamp.LocalDateTime.ToString();  
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("信息", ex.Message + "\r\n" + ex.StackTrace, "关闭");
                });
            }
        }

        /// <summary>
        /// Prefers the time of the last GPS fix over the device clock. Before any fix it falls back
        /// to DateTimeOffset.Now.
        /// </summary>
        private DateTimeOffset CurrentTimeStamp
        {
            get {
                if(RecentGpsPosition != null)
                {
                    return RecentGpsPosition.Timestamp;
                }

                return DateTimeOffset.Now;
            }
        }


        /// <summary>
        /// An empty CameraId enables the snap button with no station. An id that maps to no station
        /// returns early, leaving CurCamId and the buttons as they were. A known id is stored in
        /// CurCamId and its station name is shown.
        /// </summary>
        private void TsfCamera_ConnectedEvent(object sender, ConnectedEventArgs e)
        {
            try
            {
                IsCamConnecting = true;


                if (string.IsNullOrEmpty(e.CameraId))
                {
                    CurCamId = "";
                    Device.BeginInvokeOnMainThread(() => {
                        FireCameraButton.BackgroundColor = Color.Orange;
                        FireCameraButton.IsEnabled = true;
                    });

                    return;

                }

                int id = Stations.GetStationIdFromStdCamId(e.CameraId);

                if (id == -1)
                {
                    return;
                }

                string name = Stations.GetStationName(id);

                CurCamId = e.CameraId;

                Device.BeginInvokeOnMainThread(() =>
                {                  
                    PositionTipsLabel.Text = "当前站点：" + name + "(登记点，摄像头)";
                   
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("信息", ex.Message + "\r\n" + ex.StackTrace, "关闭");
                });
            }
        }

        /// <summary>
        /// ImageBytes and RecordMemo come from the first photo and are required by submit.
        /// ImageBytes2 and RecordMemo2 come from the optional second photo. All four are cleared
        /// after a submit.
        /// </summary>
        byte[] ImageBytes = null;
        byte[] ImageBytes2 = null;
        string RecordMemo = "";
        string RecordMemo2 = "";
        /// <summary>
        /// The button is disabled while Snap runs on a worker thread. On success the image is shown
        /// on the main thread, while the bytes, station, timestamp and memo fields are written from
        /// the worker thread and later read by submit on the UI thread.
        /// </summary>
        private void FireCameraButton_OnClicked(object sender, EventArgs e)
        {
            FireCameraButton.BackgroundColor = Color.LightGray;
            FireCameraButton.IsEnabled = false;


            Task.Run(() =>
            {
                bool isSuc = false;
                ImageSource imgSource = null;
                string cameraId;
                string ver;
                string ssid;
                string msg;
                byte[] imgBuffer;


                // A snap counts as successful only when Snap returns true and also gives an image
                // source.
                if (TsfCamera.Snap(out imgSource, out imgBuffer, out cameraId, out ver, out ssid, out msg))
                {
                    if (imgSource != null)
                    {
                        isSuc = true;
                    }
                }


                if (isSuc)
                {
                    Device.BeginInvokeOnMainThread(() => {
                        CameraImage.Source = imgSource;
                        FireCameraButton.BackgroundColor = Color.Orange;
                        FireCameraButton.IsEnabled = true;
                    });

                    ImageBytes = imgBuffer;
                    // The station comes from CurCamId, so it reflects the camera that was
                    // connected when the snap finished.
                    CurrentStationId = Stations.GetStationIdFromStdCamId(CurCamId);
                    CurrentStationPos = Stations.GetStationPosition(CurrentStationId);

                    LastStationTimeStamp = CurrentTimeStamp;

                    // The memo records the app version, where the photo came from, the station
                    // name, the local time and the distance to the nearest GPS station in metres
                    // with one decimal.
                    RecordMemo = "App:" + AppVersion + ",取摄像头照片。" + Stations.GetStationName(CurrentStationId) + "," + LastStationTimeStamp.LocalDateTime.ToString() + ",距离：" + DistanceToNearestStation.ToString("0.0") + "米";
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => {
                        FireCameraButton.BackgroundColor = Color.Orange;
                        FireCameraButton.IsEnabled = true;
                    });
                    return;
                }

            });



        }


        /// <summary>
        /// Clearing CurCamId makes the phone-photo handlers fall back to the GPS nearest station,
        /// and the snap button stays disabled until a camera connects again.
        /// </summary>
        private void TsfCamera_DisconnectedEvent(object sender, EventArgs e)
        {
            try
            {
                IsCamConnecting = false;
                CurCamId = "";

                Device.BeginInvokeOnMainThread(() =>
                {
                    FireCameraButton.IsEnabled = false;
                    FireCameraButton.BackgroundColor = Color.LightGray;


                });
            }
            catch(Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("信息", ex.Message + "\r\n" + ex.StackTrace, "关闭");
                });
            }

        }

  
        private bool IsCamConnecting = false;

        /// <summary>
        /// Load capacity of the car chosen from the list. It is the upper limit for CurQty in
        /// PlusButton_Clicked and stays 0 until a car is chosen.
        /// </summary>
        private decimal PayLoad = 0;


        /// <summary>
        /// Needs camera permission, and either a connected station camera or a GPS nearest station.
        /// The photo is read into memory as ImageBytes, and the station is chosen with the camera
        /// taking priority over GPS. The timestamp and memo are then set for submit.
        /// </summary>
        private async void PhoneCameraButton_OnClicked(object sender, EventArgs e)
        {
            if (!await Global.CheckPermission(this)) return;

            if(string.IsNullOrEmpty(CurCamId) && NearestStationId <= 0)
            {
                await DisplayAlert("错误", "无法确定当前站点，请检查GPS位置信息是否可用", "OK");
                return;
            }


            try
            {
                PhoneCameraButton.IsEnabled = false;
                PhoneCameraButton.BackgroundColor = Color.LightGray;
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Sample",
                    Name = "test.jpg",
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 92
                });



                if (file != null)
                {
                    Stream photoStream = file.GetStream();

                    // The buffer is sized to the whole stream, so the photo is held in memory as
                    // one array for the record.
                    byte[] myBinary = new Byte[photoStream.Length];
                    photoStream.Read(myBinary, 0, myBinary.Length);

                    if (myBinary.Length == 0)
                    {
                        await DisplayAlert("错误", "没有取到照片，请重新操作。", "关闭");
                    }
                    else
                    {
                        ImageBytes = myBinary;

                        // A connected station camera takes priority, and only without one does the
                        // GPS nearest station apply.
                        CurrentStationId = string.IsNullOrEmpty(CurCamId) ? NearestStationId : Stations.GetStationIdFromStdCamId(CurCamId);
                        CurrentStationPos = Stations.GetStationPosition(CurrentStationId);

                        LastStationTimeStamp = CurrentTimeStamp;

                        RecordMemo = "App:" + AppVersion + ",手机拍照。" + Stations.GetStationName(CurrentStationId) + "," + LastStationTimeStamp.LocalDateTime.ToString() + ",距离：" + DistanceToNearestStation.ToString("0.0") + "米";
                    }
                    photoStream.Close();

                    // The factory reopens the file each time the image loads, since the first
                    // stream was closed just above.
                    CameraImage.Source = ImageSource.FromStream(() => { return file.GetStream(); });
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", ex.Message + "\r\n" + ex.StackTrace, "关闭");
            }


            // Reached after a photo, after a cancel (file is null) or after a caught exception, so
            // the button is usable again in those cases.
            PhoneCameraButton.BackgroundColor = Color.YellowGreen;
            PhoneCameraButton.IsEnabled = true;

        }



        /// <summary>
        /// Works like PhoneCameraButton_OnClicked but fills ImageBytes2 and RecordMemo2. It also
        /// overwrites CurrentStationId and LastStationTimeStamp, so the station and time of the
        /// later photo are the ones submitted.
        /// </summary>
        private async void PhoneCameraButton2_OnClicked(object sender, EventArgs e)
        {
            if (!await Global.CheckPermission(this)) return;


            if (string.IsNullOrEmpty(CurCamId) && NearestStationId <= 0)
            {
                await DisplayAlert("错误", "无法确定当前站点，请检查GPS位置信息是否可用", "OK");
                return;
            }


            try
            {
                PhoneCameraButton2.IsEnabled = false;
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Sample",
                    Name = "test2.jpg",
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 92
                });



                if (file != null)
                {
                    Stream photoStream = file.GetStream();

                    byte[] myBinary = new Byte[photoStream.Length];
                    photoStream.Read(myBinary, 0, myBinary.Length);

                    if (myBinary.Length == 0)
                    {
                        await DisplayAlert("错误", "没有取到照片，请重新操作。", "关闭");
                    }
                    else
                    {
                        ImageBytes2 = myBinary;

                        CurrentStationId = string.IsNullOrEmpty(CurCamId) ? NearestStationId : Stations.GetStationIdFromStdCamId(CurCamId);
                        CurrentStationPos = Stations.GetStationPosition(CurrentStationId);

                        LastStationTimeStamp = CurrentTimeStamp;

                        RecordMemo2 = "两张照片。";
                    }

                    photoStream.Close();

                    CameraImage2.Source = ImageSource.FromStream(() => { return file.GetStream(); });
                }

           
            }
            catch (Exception ex)
            {
                await DisplayAlert("错误", ex.Message + "\r\n" + ex.StackTrace, "关闭");
            }


            PhoneCameraButton2.IsEnabled = true;
        }



        private ObservableCollection<string> _CarNoList = new ObservableCollection<string>();
        public ObservableCollection<string> CarNoList
        {
            get { return _CarNoList; }
            set
            {
                _CarNoList = value;
                OnPropertyChanged("CarNoList");
            }
        }

        /// <summary>
        /// Hides the suggestion list and copies the chosen car into the input. Setting the input
        /// text fires CarNoInput_TextChanged again. The quantity starts at the car's full load
        /// rounded to one decimal, so 12.34 becomes 12.3 and 12.35 becomes 12.4.
        /// </summary>
        private void CarNoListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CarNoListView.IsVisible = false;

            string carNo = e.Item.ToString();
            CarNoInput.Text = carNo;

            PayLoad = CarNos.GetCarPayLoad(carNo);

            CurQty = PayLoad;
            CurQty = Convert.ToDecimal(CurQty.ToString("0.0"));
        }

        /// <summary>
        /// The bound collection is emptied and refilled in place rather than replaced, so the
        /// ListView stays attached to the same instance.
        /// </summary>
        private void CarNoInput_TextChanged(object sender, EventArgs e)
        {
            CarNoList.Clear();

            string[] matches = CarNos.GetMatchCarNos(CarNoInput.Text).ToArray();
            foreach (string item in matches)
            {
                CarNoList.Add(item);
            }

        }

        /// <summary>
        /// Focusing the input shows the suggestion list again after a pick has hidden it.
        /// </summary>
        private void CarNoInput_Focused(object sender, EventArgs e) 
        {
            if(!CarNoListView.IsVisible)
            {
                CarNoListView.IsVisible = true;
            }
      
        }

    
        /// <summary>
        /// Checks, in order, for a known car, a first photo and a fixed station, and stops at the
        /// first failure with an alert. The record time is CurrentTimeStamp at submit, not the time
        /// the photo was taken. After saving, photos, memos and input are cleared, but
        /// CurrentStationId and the quantity are kept.
        /// </summary>
        private void SubmitButton_Clicked(object sender, EventArgs e)
        {
            Global.CheckPermission_Camera(this);

            string carNo = CarNoInput.Text;
            Guid carId = CarNos.GetCarId(carNo);


            if (carId == Guid.Empty)
            {
                DisplayAlert("错误", "车号不正确。", "关闭");
                return;
            }
            

            if (ImageBytes == null)
            {
                DisplayAlert("错误", "缺少照片，请先拍照。", "关闭");
                return;
            }

            // Zero means no photo has fixed a station yet, since CurrentStationId starts at 0; -1
            // is a camera that belongs to no station.
            if (CurrentStationId <= 0)
            {
                DisplayAlert("错误", "无法确定当前站点。", "关闭");
                return;
            }

            // The two memos are joined with "。"; when no second photo was taken, RecordMemo2 is
            // empty and only the first memo with that separator is stored.
            Records.AddRecord(Guid.NewGuid(), CurrentStationId, CurrentTimeStamp.LocalDateTime, ImageBytes, RecordMemo + "。" + RecordMemo2, true, carId, Guid.Empty, CurQty, ImageBytes2);

            // The count shown afterwards is for the submitted car, not Global.CarNo as in the
            // constructor.
            int countOfToday = Records.GetCountOfToday(carId);
            CountOfTodayLabel.Text = "车号：" + carNo + "，今天共运送  " + countOfToday.ToString() + "  车";
            CountOfTodayLabel.TextColor = Color.Red;

            SubmitText = "已成功提交。";
            // The success text and red count colour are reset after 3 seconds, on the main thread.
            Task.Run(() => {
                Thread.Sleep(3000);

                Device.BeginInvokeOnMainThread(() => {
                    SubmitText = "";

                    CountOfTodayLabel.TextColor = Color.Black;
                });
            });

            ImageBytes = null;
            ImageBytes2 = null;
            RecordMemo = "";
            RecordMemo2 = "";

            CarNoInput.Text = "";
            CameraImage.Source = null;
            CameraImage2.Source = null;
        }

        /// <summary>
        /// Fetches the car list from the service using the user token and company id. On failure
        /// the service message is passed through Global.RegularErrorMsg before it is shown.
        /// </summary>
        private void RefreshCarListButton_Clicked(object sender, EventArgs e)
        {
            string msg;

            if (CarNos.GetRemoteCarNos(out msg, Global.UserToken, Global.CompanyId))
            {
                DisplayAlert("成功", "更新车号完成。", "关闭");
            }
            else
            {
                DisplayAlert("错误", Global.RegularErrorMsg(msg), "关闭");
            }


        }

        private decimal _CurQty;
        public decimal CurQty
        {
            get { return _CurQty; }
            set
            {
                _CurQty = value;
                OnPropertyChanged("CurQty");
            }
        }

        /// <summary>
        /// Adds 0.5 and caps the result at PayLoad. With PayLoad 12.3 and CurQty 12.0 the result is
        /// 12.5, capped to 12.3. Before a car is chosen PayLoad is 0, so the result is 0.
        /// </summary>
        private void PlusButton_Clicked(object sender, EventArgs e)
        {
            CurQty = CurQty + 0.5M;
            CurQty = Math.Min(PayLoad, CurQty);
            CurQty = Convert.ToDecimal(CurQty.ToString("0.0"));
        }

        /// <summary>
        /// Takes 0.5 off and never goes below 0, so 0.3 becomes -0.2 and is then clamped to 0.
        /// Formatting to "0.0" keeps one decimal place.
        /// </summary>
        private void MinusButton_Clicked(object sender, EventArgs e)
        {
            CurQty = CurQty - 0.5M;
            CurQty = Math.Max(0, CurQty);
            CurQty = Convert.ToDecimal(CurQty.ToString("0.0"));
        }
    }
}
