/*
 * Lets a user assign two cameras and two GPS points, a standard point and an assistant point, to
 * one station and save them. Setting ItemModel loads the station's stored values from the
 * Trm_Station table into bindable properties, and the snap and binding buttons move a snapped
 * camera ID into one of the two slots. A locating run collects three fixes with accuracy of 5 or
 * better, keeps the one closest to the other two and turns the GPS label green. Only a green
 * label's text can be stored as a point. Save writes the page properties through
 * Stations.SetStationCapParam and closes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationSettingPage : ContentPage
    {
        
        public ItemModel _ItemModel;
        string _StdCamId = ""; //登记
        string _AssCamId = ""; //登记辅助
        /// <summary>
        /// Holds the ID from the last successful snap; empty means nothing to bind.
        /// </summary>
        string _CameraId = ""; //当前拍照
        string _StdGpsStr = "";
        string _AssGpsStr = "";
        bool _AllowPhoneCamReg = false;
        /// <summary>
        /// Gates TsfGps_PositionChange: events are ignored unless a run started by
        /// GetGpsButton_Clicked is in progress.
        /// </summary>
        bool IsGetLocRunning = false;  //开闭定位程序
        /// <summary>
        /// Set only when a run finishes; SetAssGpsButton_Clicked checks it against 50 metres.
        /// </summary>
        double Distance = 0.0; //登记点和辅助点的距离
        /// <summary>
        /// Null until the first run starts, which is safe because position events are ignored
        /// before then.
        /// </summary>
        Position[] Positions;//记录当前位置
        int MaxPosCount = 3;//最多记录3个位置
        int SavedPosCount = 0; //已保存的位置数
        CancellationTokenSource cts;

        public StationSettingPage()
        {
            InitializeComponent();
            BindingContext = this;

            Title = Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();

            //当进入和退出页面的时候，事件才起作用，调试的时候不调试此页面，就可以了
            this.Appearing += StationSettingPage_Appearing;
            this.Disappearing += StationSettingPage_Disappearing;

            TsfGps.Init();
            // These handlers restart listening after resume or screen-on, but any fixes that
            // arrive are only used while IsGetLocRunning is true.
            Global.OnAppResum += (object sender, EventArgs e) =>
            {
                TsfGps.StartListening();
            };
            Global.OnScreenOn += (object sender, EventArgs e) =>
            {
                TsfGps.StartListening();
            };
        }

        public ItemModel ItemModel
        {
            get { return _ItemModel; }
            set
            {

                _ItemModel = value;

                OnPropertyChanged("ItemModel");

                // First() throws if no row has this StationId, so the station must exist in the
                // data set before the model is assigned.
                DataRow drStation = Stations.StationsDataSet.Tables["Trm_Station"].Select("StationId=" + ItemModel.StationId).First();
                StdCamId = drStation["StandardCamID"].ToString();
                AssCamId = drStation["AssistantCamID"].ToString();
                StdGpsStr = drStation["StandardGpsStr"].ToString();
                AssGpsStr = drStation["AssistantGpsStr"].ToString();
                // A null database value counts as not allowed.
                AllowPhoneCamReg = drStation["AllowPhoneCamReg"] == DBNull.Value ? false : (Convert.ToBoolean(drStation["AllowPhoneCamReg"]));

            }
        }

        public string StdCamId
        {
            get { return _StdCamId; }
            set
            {
                _StdCamId = value;
                //should notice caller this property was changed
                OnPropertyChanged("StdCamId");
            }
        }
        public string AssCamId
        {
            get { return _AssCamId; }
            set
            {
                _AssCamId = value;
                //should notice caller this property was changed
                OnPropertyChanged("AssCamId");
            }
        }
        public string CameraId
        {
            get { return _CameraId; }
            set
            {
                _CameraId = value;
                //should notice caller this property was changed
                OnPropertyChanged("CameraId");
            }
        }

        public string StdGpsStr
        {
            get { return _StdGpsStr; }
            set
            {
                _StdGpsStr = value;
                //should notice caller this property was changed
                OnPropertyChanged("StdGpsStr");
            }
        }
        public string AssGpsStr
        {
            get { return _AssGpsStr; }
            set
            {
                _AssGpsStr = value;
                //should notice caller this property was changed
                OnPropertyChanged("AssGpsStr");
            }
        }

        public bool AllowPhoneCamReg
        {
            get { return _AllowPhoneCamReg; }
            set
            {
                _AllowPhoneCamReg = value;
                //should notice caller this property was changed
                OnPropertyChanged("AllowPhoneCamReg");
            }
        }


        private void SnapButton_Clicked(object sender, EventArgs e)
        {
            
            // Cleared first so a failed or imageless snap leaves no camera ID to bind.
            CameraId = "";
            ImageSource imageSource;
            byte[] imageBytes;
            string snapCamId;
            string snapInfo1;
            string snapInfo2;
            string snapInfo3;
            bool bRes = TsfCamera.Snap(out imageSource, out imageBytes, out snapCamId, out snapInfo1, out snapInfo2, out snapInfo3);
            if (bRes) {
                if (imageSource != null)
                {
                    CameraId = snapCamId;
                    CameraImage.Source = imageSource;
                }
            }
        }

        private void BindingButton_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(CameraId))
            {
                return;
            }

            // A camera may occupy only one slot, so binding it as standard removes it from the
            // assistant slot.
            if (CameraId == AssCamId)
            {
                ItemModel.AssCamId = "";
                AssCamId = "";
            }

            // The model gets only the first 8 characters while the page property keeps the full ID
            // that Save writes.
            ItemModel.StdCamId = CameraId.Substring(0,8) ?? "";
            StdCamId = CameraId;
        }

        private void BindingAssButton_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(CameraId))
            {
                return; //如果没有抓拍，绑定退出
            }

            // Mirror of BindingButton_Clicked: a camera already in the standard slot is removed
            // from it.
            if (CameraId == StdCamId)
            {
                ItemModel.StdCamId = "";
                StdCamId = "";
            }

            ItemModel.AssCamId = CameraId.Substring(0, 8) ?? "";
            AssCamId = CameraId;
        }

        private void ClearStdGpsButton_Clicked(object sender, EventArgs e)
        {
            StdGpsStr = "";
            // The model only gets a display marker; the real coordinates stay in the page
            // properties that Save uses.
            ItemModel.StdGpsStr = "";
        }

        private void AllowPhoneCamRegSwitch_Toggled(object sender, EventArgs e)
        {
            ItemModel.AllowPhoneCamReg = AllowPhoneCamReg;
        }

        private void ClearAssGpsButton_Clicked(object sender, EventArgs e)
        {
            AssGpsStr = "";
            ItemModel.AssGpsStr = "";
        }
        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            // Saves the page properties, not ItemModel. StationId must parse as an integer.
            Stations.SetStationCapParam(int.Parse(ItemModel.StationId), StdCamId, AssCamId, StdGpsStr, AssGpsStr,AllowPhoneCamReg);
            Navigation.PopModalAsync();

        }
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // Leaves the page without saving, but changes already written to ItemModel by the
            // other handlers are kept.
            Navigation.PopModalAsync();
        }

        private void SetStdGpsButton_Clicked(object sender, EventArgs e)
        {
            // Green is set only when a run completes, so the label then holds the chosen fix in
            // the Latitude:..,Longitude:..,Accuracy:.. format that CalcDistanceToStdGps parses
            // later.
            if (GpsStrLabel.BackgroundColor == Color.Green)
            {
                StdGpsStr = GpsStrLabel.Text;
                ItemModel.StdGpsStr = "已标定";
            }
        }

        private void SetAssGpsButton_Clicked(object sender, EventArgs e)
        {
            // Distance is 0 when no standard point is stored or no run has finished, so the
            // assistant point can only be set after the standard point, from a fix at least 50
            // metres away.
            if (Distance < 50)
            {
                DisplayAlert("错误", "辅助点位置应该在登记点前面50米之外。", "关闭");
                return;
            }
            if (GpsStrLabel.BackgroundColor == Color.Green)
            {
                AssGpsStr = GpsStrLabel.Text;
                ItemModel.AssGpsStr = "已标定";
            }
        }

        private async void GetGpsButton_Clicked(object sender, EventArgs e)
        {
            if (IsGetLocRunning)
            {
                return; //如果定位程序已经在运行，退出
            }
            GpsStrLabel.Text =  "正在搜寻卫星信号……";
            GpsStrLabel.BackgroundColor = Color.Yellow;
            // Each run starts with an empty buffer, so fixes from an earlier or cancelled run are
            // never mixed in.
            Positions = new Position[MaxPosCount];
            SavedPosCount = 0;


            GpsStrLabel.BackgroundColor = Color.Yellow;
            // Set before listening starts so the first position event is accepted.
            IsGetLocRunning = true;
            await TsfGps.StartListening();
        }

        private void StationSettingPage_Disappearing(object sender, EventArgs e)
        {
            DeviceDisplay.KeepScreenOn = false;
            TsfGps.StopListening();
            // Unsubscribed here and subscribed again in Appearing, so the handler is attached once
            // per visible period.
            TsfGps.PositionChange -= TsfGps_PositionChange;
        }

        private void StationSettingPage_Appearing(object sender, EventArgs e)
        {
            // Added on each appearance, as Disappearing removes it.
            TsfGps.PositionChange += TsfGps_PositionChange;
            Global.CheckPermission(this);

            bool isAvailable = TsfGps.IsLocationAvailable;   // true or false
            if (!isAvailable)
            {
                DisplayAlert("错误", "GPS位置功能没有打开，请打开GPS位置功能。", "关闭");
            }
            DeviceDisplay.KeepScreenOn = true;
        }

        private void CancelGpsButton_Clicked(object sender, EventArgs e)
        {
            // Leaving green stops the set buttons from storing the label text.
            GpsStrLabel.BackgroundColor = Color.White;
            TsfGps.StopListening();
            IsGetLocRunning = false;
        }

        private void TsfGps_PositionChange(object sender, PositionEventArgs e)
        {
            if (!IsGetLocRunning)
            {
                return;
            }

            double reliableAccuracy = 5; //可信的精度，假定位置比这个大，就需要重新获取定位
            Position pos = e.Position;
            // The live distance is shown for every fix, even ones too inaccurate to keep.
            double distance = CalcDistanceToStdGps(pos);
            Device.InvokeOnMainThreadAsync(() => {
                GpsStrLabel.Text = String.Format("Latitude:{0},Longitude:{1},Accuracy:{2}",pos.Latitude,pos.Longitude,pos.Accuracy);
                DistanceLabel.Text = "距离登记点  " + distance.ToString("0.0") + "  米";
            });
            // Only fixes with accuracy of 5 or better are stored; worse ones just update the
            // labels.
            if (pos.Accuracy <= reliableAccuracy)
            {
                if (SavedPosCount < MaxPosCount)
                {
                    Positions[SavedPosCount] = pos;
                    SavedPosCount++;
                    // With three fixes, each gets the sum of its distances in metres to the other
                    // two, and the one with the smallest sum wins. Example: AB=2, AC=4, BC=3 gives
                    // A=6, B=5, C=7, so B is chosen and one outlying fix cannot become the result.
                    if (SavedPosCount == MaxPosCount)
                    {
                        //排序
                        //计算每个位置点到其他点的总距离，找出总距离最小的那个点
                        double[] TotalDistances = new double[MaxPosCount];
                        for (int i = 0; i < MaxPosCount; i++)
                        {
                            Position pos1 = Positions[i];
                            for (int j = 0; j < MaxPosCount; j++)
                            {
                                if (j != i)
                                {
                                    Position pos2 = Positions[j];
                                    double subdistance = 1000 * Location.CalculateDistance(pos1.Latitude, pos1.Longitude, pos2.Latitude, pos2.Longitude, DistanceUnits.Kilometers);
                                    TotalDistances[i] += subdistance;
                                }
                            }
                        }
                        //获取总距离数列从小到大下标
                        Dictionary<int, double> saveValue = new Dictionary<int, double>();
                        for (int i = 0; i < MaxPosCount; i++)
                        {
                            saveValue.Add(i, TotalDistances[i]);
                        }
                        // OrderBy is stable, so a tie goes to the lower index, the earlier fix.
                        int index_of_order = saveValue.OrderBy(s => s.Value).ToArray()[0].Key;
                        Position reliablePos = Positions[index_of_order];
                        distance = CalcDistanceToStdGps(reliablePos);
                        Device.InvokeOnMainThreadAsync(() => {
                            GpsStrLabel.Text = String.Format("Latitude:{0},Longitude:{1},Accuracy:{2}", reliablePos.Latitude, reliablePos.Longitude, reliablePos.Accuracy);
                            DistanceLabel.Text = "距离登记点  " + distance.ToString("0.0") + "  米";
                            GpsStrLabel.BackgroundColor = Color.Green;
                        });
                        // Recorded for SetAssGpsButton_Clicked. The run then stops, so later
                        // events are ignored until the next run.
                        Distance = distance;
                        TsfGps.StopListening();
                        IsGetLocRunning = false;
                    }
                }
            }

        }

        /// <summary>
        /// Returns the distance in metres from the stored standard point to pos, or 0.0 when no
        /// point is stored or the string lacks the expected parts.
        /// </summary>
        private double CalcDistanceToStdGps(Position pos)
        {
            double distance = 0.0;
            
            if (string.IsNullOrEmpty(StdGpsStr))
            {
                return 0.0;
            }
            // Example: "Latitude:30.5,Longitude:114.3,Accuracy:3" splits into "Latitude:30.5" and
            // "Longitude:114.3", then each is split on ':' to give 30.5 and 114.3. The Accuracy
            // part is ignored.
            string[] pair = StdGpsStr.Split(',');
            if (pair.Length < 2)
            {
                return 0.0;
            }
            string[] part1 = pair[0].Split(':');
            if (part1.Length < 2)
            {
                return 0.0;
            }
            double lat1 = double.Parse(part1[1]);

            string[] part2 = pair[1].Split(':');
            if (part2.Length < 2)
            {
                return 0.0;
            }
            double lon1 = double.Parse(part2[1]);
            distance = 1000 * Location.CalculateDistance(lat1, lon1, pos.Latitude, pos.Longitude, DistanceUnits.Kilometers);
            return distance;
        }
        /// <summary>
        /// Requests one high-accuracy fix with a 10 second timeout and returns null if any
        /// exception occurs. The token source is kept in cts so OnDisappearing can cancel a pending
        /// request.
        /// </summary>
        private async Task<Location> GetCurrentLocation()
        {
            Location location = null;
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10));
                cts = new CancellationTokenSource();
                location = await Geolocation.GetLocationAsync(request, cts.Token);

                if (location != null)
                    System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
            }
            catch (PermissionException)
            {
                // Handle permission exception
            }
            catch (Exception)
            {
                // Unable to get location
            }

            return location;
        }

        protected override void OnDisappearing()
        {
            // Cancels a location request still in progress when the page goes away.
            if (cts != null && !cts.IsCancellationRequested)
                cts.Cancel();
            base.OnDisappearing();
        }
    }
}
