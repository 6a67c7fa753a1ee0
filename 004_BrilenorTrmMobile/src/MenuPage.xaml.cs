/*
 * Builds the main menu: a grid of tiles that open native pages or web pages, plus an embedded
 * WebView whose page calls back into the app. The constructor wires every tile and event handler,
 * then disables all tiles except settings and logout. Each Appearing sends users who are not
 * logged in to login or settings. For logged-in users it re-runs that reset, derives an employee
 * type and a rights list in Global, and re-enables only the tiles named in that list. Refresh
 * loads the web menu into the WebView, and WebView_Navigating answers the page's "xaml:"
 * pseudo-URLs by opening pages, reporting public-device mode or supplying images.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Brilenor.Trm.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public string Url = "";
        /// <summary>
        /// Cleared when Appearing finds no login and when the web page asks for LoginPage.
        /// </summary>
        private bool IsLoaded = false;
        private string _LoginInfo = "";
        /// <summary>
        /// Because BindingContext is this page, OnPropertyChanged (with the caller's member name)
        /// lets the XAML bindings refresh when this value changes.
        /// </summary>
        public string LoginInfo
        {
            get { return _LoginInfo; }
            set { _LoginInfo = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Shown until Appearing clears it for a logged-in user, or Refresh replaces it with the
        /// connection status.
        /// </summary>
        private string _LabelText = "正尝试连接服务…";
        public string LabelText
        {
            get { return _LabelText; }
            set { _LabelText = value; OnPropertyChanged(); }
        }
        private bool _IsPublicDevice = false;
        /// <summary>
        /// The setter writes through to Global.IsPublicDevice so other pages see the same mode.
        /// Appearing copies the Global value back here on every show.
        /// </summary>
        public bool IsPublicDevice
        {
            get { return _IsPublicDevice; }
            set
            {
                _IsPublicDevice = value;
                Global.IsPublicDevice = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// A field initializer, so it captures Global.IsPublicDevice when the page is constructed,
        /// before the constructor body runs.
        /// </summary>
        private bool IsPublicDeviceOld = Global.IsPublicDevice;
        /// <summary>
        /// 获取用户权限列表
        /// </summary>
        /// <returns></returns>
        private async Task<List<Dictionary<string,string>>> GetUserRights()
        {
            // Services older than 1.5 get null, while every other failure path returns an empty
            // list, so callers must handle both.
            if (Global.ServiceVersion < 1.5)
                return null;
            List<Dictionary<string, string>> _MenuItems = new List<Dictionary<string, string>>();
            try
            {
                System.Net.Http.HttpClient _HttpClient = new System.Net.Http.HttpClient();
                // Employee number and device id are concatenated into the query string as they
                // are, without URL encoding.
                string url = Global.ServiceBaseAddress + "GetUserRights?employeeNo=" + Global.EmployeeNo +"&deviceId=" + Global.DeviceId;
                // .Result blocks until the body arrives, so this async method finishes its network
                // work synchronously. The body is a JSON Result envelope.
                Result _Result = JsonConvert.DeserializeObject<Result>(_HttpClient.GetStringAsync(url).Result);
                if (_Result != null)
                {
                    // A non-zero Value is treated as a server error: the alert is not awaited and
                    // the list stays empty.
                    if (_Result.Value != 0)
                        App.Current.MainPage.DisplayAlert("错误", _Result.Message, "关闭");
                    else
                    {
                        // A zero Value with a non-empty Message still shows that message, then
                        // continues to parse the data.
                        if (_Result.Message != "")
                            App.Current.MainPage.DisplayAlert("注意", _Result.Message, "关闭");
                        // Data is itself a JSON string, so the payload is deserialized a second
                        // time into the list of string dictionaries.
                        _MenuItems = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(_Result.Data);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network errors, parse errors and a null Data all end here: a generic alert, and
                // the empty list is returned.
                App.Current.MainPage.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
            }
            return _MenuItems;
        }
        private int _MenuColWidth = 100;
        public int MenuColWidth
        {
            get { return _MenuColWidth; }
            set { _MenuColWidth = value; OnPropertyChanged(); }
        }
        public MenuPage()
        {
            InitializeComponent();
            // Makes the page its own binding source for LabelText, LoginInfo, IsPublicDevice and
            // MenuColWidth.
            BindingContext = this;
            this.Appearing += MenuPage_Appearing;
            this.Disappearing += MenuPage_Disappearing;
            // Navigating is where the web page's "xaml:" callbacks are intercepted.
            WebView.Navigating += WebView_Navigating;
            WebView.Navigated += WebView_Navigated;
            // The sync events may be raised off the UI thread, so the label updates are posted to
            // the main thread. A Count of 3 becomes "3" followed by the unsent-photo text.
            Records.SyncPhotoEvent += ( object sender, SyncEventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    PhotoCountLabel.Text = e.Count + "张图片未上传";
                });
            };
            Records.SyncRecordEvent += ( object sender, SyncEventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecordCountLabel.Text = e.Count + "条记录未上传";
                });
            };
            // Each error shows a yellow banner, then a background task clears it after 10 seconds.
            // The timers are independent: with errors at 0 s and 6 s, the first timer clears the
            // second message at 10 s, after only 4 s on screen.
            Global.ErrorEvent += ( object sender, ErrorEventArgs e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessageLabel.Text = Global.RegularErrorMsg(e.Msg);
                    MessageLabel.BackgroundColor = Color.Yellow;
                });
                //10秒后清空
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(10000);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageLabel.Text = "";
                        MessageLabel.BackgroundColor = Color.White;
                    });
                });
            };

            Notes.Load();
            // Appends " V", the version name, a dot and the version code to the XAML title; for
            // example, name "2.1" and code 5 give " V2.1.5".
            Title = Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();

            // One variable is reused, but each tile gets a fresh recognizer instance, so each
            // handler is attached to exactly one tile.
            TapGestureRecognizer _TGR;
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s,EventArgs e) {
                // The tile disables itself before pushing, so a second quick tap cannot push a
                // duplicate page. Appearing re-enables it on return if the rights list names it.
                menu_MainPage.IsEnabled = false;
                Navigation.PushAsync(new MainPage());
            };
            menu_MainPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_QCMainPage.IsEnabled = false;
                Navigation.PushAsync(new QCMainPage());
            };
            menu_QCMainPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_AdminMainPage.IsEnabled = false;
                // This tile opens ProRegPage. The web callback named "AdminMainPage" instead opens
                // AdminMainPage.
                Navigation.PushAsync(new ProRegPage());
            };
            menu_AdminMainPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_WorkRecordPage.IsEnabled = false;
                // Web tiles follow one pattern: take the user token from Global, build
                // Home/SubmitDataSet with an args name, and show it modally in a FreeRegPage.
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNet_WorkRecord";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_WorkRecordPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_AssignProceduresPage.IsEnabled = false;
                Navigation.PushAsync(new AssignProceduresPage());
            };
            menu_AssignProceduresPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_AuthorizeCodePage.IsEnabled = false;
                Navigation.PushAsync(new AuthorizeCodePage());
            };
            menu_AuthorizeCodePage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_SettingPage.IsEnabled = false;
                Navigation.PushAsync(new SettingPage());
            };
            menu_SettingPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                // Unlike the other tiles, About is not disabled when tapped.
                Navigation.PushModalAsync(new AboutPage());
            };
            menu_AboutPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_LogoutPage.IsEnabled = false;
                // Clears the identity fields and IsLogin before pushing LoginPage, so the next
                // Appearing of this page takes the not-logged-in branch.
                Global.BleNo = "";
                Global.EmployeeNo = "";
                Global.CardNo = "";
                Global.EmployeeType = "";
                Global.IsLogin = false;
                Navigation.PushAsync(new LoginPage());
            };
            menu_LogoutPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_ProgressPage.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNetReportList";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_ProgressPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_SendToPackingPage.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                // Opens a fixed address instead of one built from Global.WebAppAddress, and the
                // token fetched above is not added to it.
                var url = "https://portal.example:63333/";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_SendToPackingPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_FreeRegPage.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNetFunctionList";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_FreeRegPage.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_Purchase.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNet_Purchase";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_Purchase.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_Sale.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNet_Sale";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_Sale.GestureRecognizers.Add(_TGR);
            _TGR = new TapGestureRecognizer();
            _TGR.Tapped += delegate (object s, EventArgs e) {
                menu_Storage.IsEnabled = false;
                var guid = Global.GetUserToken(this);
                var url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=MobileNet_Warehouse";
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = url;
                Navigation.PushModalAsync(_Page);
            };
            menu_Storage.GestureRecognizers.Add(_TGR);
            //暂时关闭按钮
            foreach (StackLayout sl in MenuGrid.Children)
            {
                sl.IsEnabled = false;
                sl.Opacity = 0.2;
            }
            // Looks up the tile by its XAML x:Name. The null check tolerates a layout without that
            // tile.
            StackLayout _StackLayout = MenuGrid.FindByName<StackLayout>("menu_SettingPage");
            if (_StackLayout != null)
            {
                _StackLayout.IsEnabled = true;
                _StackLayout.Opacity = 1;
            }
            _StackLayout = MenuGrid.FindByName<StackLayout>("menu_LogoutPage");
            if (_StackLayout != null)
            {
                _StackLayout.IsEnabled = true;
                _StackLayout.Opacity = 1;
            }
        }
        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
        private void MenuPage_Disappearing(object sender, EventArgs e)
        {
        }
        private async void MenuPage_Appearing(object sender, EventArgs e)
        {
            // Pulls the shared mode into the bound property. The setter writes the same value back
            // to Global and refreshes bindings.
            this.IsPublicDevice = Global.IsPublicDevice;
            // Without a login, a public device is sent to LoginPage and any other device to
            // SettingPage. The return skips all menu setup.
            if (Global.IsLogin == false)
            {
                IsLoaded = false;
                if (Global.IsPublicDevice == true)
                    await Navigation.PushAsync(new LoginPage());
                else
                    await Navigation.PushAsync(new SettingPage());
                return;
            }
            this.LoginInfo = Global.LoginInfo;
            // Public devices are locked to portrait (reversed when the flag is set); other devices
            // follow the sensor.
            if (Global.IsPublicDevice)
            {
                if (Global.IsReverseOrientation)
                    DependencyService.Get<IOrientationHandler>().ForcePortraitReverse();
                else
                    DependencyService.Get<IOrientationHandler>().ForcePortrait();
            }
            else
                DependencyService.Get<IOrientationHandler>().AutoOrientation();
            LabelText = "";
            string _err = "";
            //暂时关闭按钮
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (StackLayout sl in MenuGrid.Children)
                {
                    sl.IsEnabled = false;
                    sl.Opacity = 0.2;
                }
                StackLayout _StackLayout = MenuGrid.FindByName<StackLayout>("menu_SettingPage");
                if (_StackLayout != null)
                {
                    _StackLayout.IsEnabled = true;
                    _StackLayout.Opacity = 1;
                }
                _StackLayout = MenuGrid.FindByName<StackLayout>("menu_LogoutPage");
                if (_StackLayout != null)
                {
                    _StackLayout.IsEnabled = true;
                    _StackLayout.Opacity = 1;
                }
            });
            // This block is posted to the main thread from a pool thread after the reset block was
            // posted, so the enabling below runs after the reset.
            Task.Run(() =>
            {
                var _Success = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    //暂时开放按钮
                    if (_Success)
                    {
                        // Admins become type "3" and everyone else type "1". Two specific
                        // employee/company pairs then override this: one to "2" (also making the
                        // QC tile visible), the other to "4".
                        Global.EmployeeType = Global.IsAdmin ? "3" : "1";

                        if (Global.EmployeeNo == "13800000000" && Global.CompanyNo == "1363")
                        {
                            menu_QCMainPage.IsVisible = true;
                            Global.EmployeeType = "2";
                        }
                        else if (Global.EmployeeNo == "01234567890" && Global.CompanyNo == "123")
                            Global.EmployeeType = "4";

                        // Rebuilt on every Appearing as a list holding one dictionary. Each key is
                        // a tile-name suffix and each value is a display label.
                        Global.RightList = null;
                        if (Global.RightList == null )
                        {
                            Global.RightList = new List<Dictionary<string,string>>();
                            Dictionary<string, string> _MenuList = new Dictionary<string, string>();
                            Global.RightList.Add(_MenuList);
                            // Type "1" grants 7 entries, "2" grants 10 (the only type with
                            // QCMainPage), and "3" and "4" grant 9 each, differing in MainPage's
                            // label. Any other type adds nothing, leaving only settings and logout
                            // enabled. No type lists AuthorizeCodePage, Purchase, Sale or Storage.
                            switch (Global.EmployeeType)
                            {
                                case "1":
                                    _MenuList.Add("MainPage", "自助登记");
                                    _MenuList.Add("AssignProceduresPage", "站点设置");
                                    _MenuList.Add("WorkRecordPage", "个人运载记录");
                                    _MenuList.Add("SettingPage", "软件设置");
                                    _MenuList.Add("SendToPackingPage", "工程信息网");
                                    _MenuList.Add("AboutPage", "关于...");
                                    _MenuList.Add("FreeRegPage", "其他功能");
                                    break;
                                case "2":
                                    _MenuList.Add("MainPage", "自助登记");
                                    _MenuList.Add("AdminMainPage", "专人登记");
                                    _MenuList.Add("AssignProceduresPage", "站点设置");
                                    _MenuList.Add("WorkRecordPage", "个人运载记录");
                                    _MenuList.Add("ProgressPage", "报表查询");
                                    _MenuList.Add("SettingPage", "软件设置");
                                    _MenuList.Add("SendToPackingPage", "工程信息网");
                                    _MenuList.Add("AboutPage", "关于...");
                                    _MenuList.Add("FreeRegPage", "其他功能");
                                    _MenuList.Add("QCMainPage", "工厂设置");
                                    break;
                                case "3":
                                    _MenuList.Add("MainPage", "自助登记");
                                    _MenuList.Add("AdminMainPage", "专人登记");
                                    _MenuList.Add("AssignProceduresPage", "站点设置");
                                    _MenuList.Add("WorkRecordPage", "个人运载记录");
                                    _MenuList.Add("ProgressPage", "报表查询");
                                    _MenuList.Add("SettingPage", "软件设置");
                                    _MenuList.Add("SendToPackingPage", "工程信息网");
                                    _MenuList.Add("AboutPage", "关于...");
                                    _MenuList.Add("FreeRegPage", "其他功能");
                                    break;
                                case "4":
                                    _MenuList.Add("MainPage", "普通工序登记");
                                    _MenuList.Add("AdminMainPage", "专人登记");
                                    _MenuList.Add("AssignProceduresPage", "站点设置");
                                    _MenuList.Add("WorkRecordPage", "个人运载记录");
                                    _MenuList.Add("ProgressPage", "报表查询");
                                    _MenuList.Add("SettingPage", "软件设置");
                                    _MenuList.Add("SendToPackingPage", "工程信息网");
                                    _MenuList.Add("AboutPage", "关于...");
                                    _MenuList.Add("FreeRegPage", "其他功能");
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Each key maps to a tile named "menu_" plus the key; for example,
                        // "AboutPage" becomes menu_AboutPage. Keys without a matching tile are
                        // skipped by the null check.
                        if (Global.RightList.Count > 0)
                        {
                            foreach (string _MenuKey in Global.RightList[0].Keys)
                            {
                                StackLayout _StackLayout = MenuGrid.FindByName<StackLayout>("menu_" + _MenuKey);
                                if (_StackLayout != null)
                                {
                                    _StackLayout.IsEnabled = true;
                                    _StackLayout.Opacity = 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        LabelText = "已断开服务";
                        DisplayAlert("错误", _err, "关闭");
                    }
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                });
            });
        }
        /// <summary>
        /// 初始页Webview header回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Before login, every navigation passes through untouched.
            if (Global.IsLogin == false)
                return;
            string url = e.Url;
            // Callbacks contain "xaml:<command>:<argument>". Splitting on ':' makes the argument
            // the third piece; for example, "xaml:SubmitDataSet:MobileNet_Sale" gives p[2] =
            // "MobileNet_Sale".
            if (url.IndexOf("xaml:SubmitDataSet") != -1)
            {
                // Cancelling stops the WebView from trying to load the pseudo-URL. With fewer than
                // three pieces, nothing opens.
                e.Cancel = true;
                string[] p =  url.Split(':');
                string action = "";
                if (p.Length > 2)
                {
                    action = p[2];
                    var guid = Global.GetUserToken(this);
                    FreeRegPage _Page = new FreeRegPage();
                    _Page.Url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + guid + "&args=" + action;
                    Navigation.PushModalAsync(_Page);
                }
            }
            else if (url.IndexOf("xaml:About") != -1)
            {
                // About and FindManOrder take no argument; only the user token goes into the
                // target URL.
                e.Cancel = true;
                string[] p = url.Split(':');
                var guid = Global.GetUserToken(this);
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = Global.WebAppAddress + "Home/About?userid=" + guid;
                Navigation.PushModalAsync(_Page);
            }
            else if (url.IndexOf("xaml:FindManOrder") != -1)
            {
                e.Cancel = true;
                string[] p = url.Split(':');
                var guid = Global.GetUserToken(this);
                FreeRegPage _Page = new FreeRegPage();
                _Page.Url = Global.WebAppAddress + "Home/FindManOrder?userid=" + guid;
                Navigation.PushModalAsync(_Page);
            }
            else if (url.IndexOf("xaml:Page") != -1)
            {
                // Maps a page name to a native page. An unknown name is still cancelled but opens
                // nothing.
                e.Cancel = true;
                string[] p = url.Split(':');
                string page = "";

                if (p.Length > 2)
                {
                    page = p[2];
                    switch (page)
                    {
                        case "MainPage":
                            Navigation.PushAsync(new MainPage());
                            break;
                        case "QCMainPage":
                            Navigation.PushAsync(new QCMainPage());
                            break;
                        case "AdminMainPage":
                            Navigation.PushAsync(new AdminMainPage());
                            break;
                        case "WorkRecordPage":
                            Navigation.PushAsync(new WorkRecordPage());
                            break;
                        case "AssignProceduresPage":
                            Navigation.PushAsync(new AssignProceduresPage());
                            break;
                        case "AuthorizeCodePage":
                            Navigation.PushAsync(new AuthorizeCodePage());
                            break;
                        case "SettingPage":
                            Navigation.PushAsync(new SettingPage());
                            break;
                        case "LoginPage":
                            // Same identity reset as the logout tile, plus clearing IsLoaded.
                            Global.BleNo = "";
                            Global.EmployeeNo = "";
                            Global.CardNo = "";
                            Global.EmployeeType = "";
                            Global.IsLogin = false;
                            IsLoaded = false;
                            Navigation.PushAsync(new LoginPage());
                            break;
                    }
                }
            }
            else if (url.IndexOf("xaml:CheckPublicDevice") != -1)
            {
                e.Cancel = true;
                // bool.ToString gives "True" or "False", so ToLower turns it into a JavaScript
                // literal; for example, ShowPublicDevice(true).
                string result = "ShowPublicDevice(" + IsPublicDevice.ToString().ToLower() + ")";
                WebView.Eval(result);
            }
            else if (url.IndexOf("xaml:LoadImage") != -1)
            {
                // Cancel has to be set here, before the first await, because the WebView reads the
                // event args once the handler returns control at that await.
                e.Cancel = true;
                // The page returns its image ids as one comma-separated string. Empty pieces, for
                // example from a trailing comma, are skipped below.
                string _Ids = await WebView.EvaluateJavaScriptAsync("PassData()");
                string[] _Guids = _Ids.Split(',');
                string result;
                foreach (string guid in _Guids)
                {
                    if (guid != "")
                    {
                        // A cache hit supplies the base64 text directly. A miss downloads the
                        // bytes from Home/GetObject and stores the raw base64 (without the
                        // data-URI prefix) under the same id.
                        string _Base64 = Cache.GetFile(guid);
                        if (_Base64 != null)
                        {
                            // Every image is labelled image/png in the data URI, whatever the
                            // bytes actually are.
                            _Base64 = "data:image/png;base64," + _Base64;
                        }
                        else
                        {
                            try
                            {
                                System.Net.Http.HttpClient _HttpClient = new System.Net.Http.HttpClient();
                                string _Url = Global.WebAppAddress + "Home/GetObject?id=" + guid;
                                // A failed request throws, and the empty catch swallows it.
                                // _Base64 then stays null, and concatenating null yields "", so
                                // the page receives WebViewLoadImage('id','').
                                Byte[] data = await _HttpClient.GetByteArrayAsync(_Url);
                                if (data != null)
                                {
                                    string img = Convert.ToBase64String(data);
                                    _Base64 = "data:image/png;base64," + img;
                                    // Kept under the id that was requested, which the lookup above
                                    // reads.
                                    Cache.AddFile(guid, img);
                                }
                                else
                                    await DisplayAlert("错误", "无法获取服务器保存的图片文件。", "关闭");
                            }
                            catch
                            {
                            }
                        }
                        // The id and the data URI are inserted inside single quotes in the script
                        // text.
                        result = "WebViewLoadImage('" + guid + "','" + _Base64 + "')";
                        WebView.Eval(result);
                    }
                }
                // Once all images are sent, the public-device state is pushed to the page again,
                // as in the CheckPublicDevice case.
                result = "ShowPublicDevice(" + IsPublicDevice.ToString().ToLower() + ")";
                WebView.Eval(result);
            }
        }

        private void Setting_Clicked(object sender, EventArgs e)
        {
            // Toolbar shortcut to the same page as the settings tile, but without disabling any
            // tile.
            Navigation.PushAsync(new SettingPage());
        }
        private void About_Clicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new AboutPage());
        }

        private void Refresh_Clicked(object sender, EventArgs e)
        {
            // Filled through the out parameter on the pool thread and read only after the
            // main-thread post, which is queued after CheckConnection returns.
            string _err = "";
            Task.Run(() =>
            {
                var _Success = true;
                // Runs the connection check off the UI thread using the server address, port and
                // company number held in Global.
                _Success = Global.CheckConnection(out _err,Global.ServerAddress,Global.ServerPort, Global.CompanyNo);
                Device.BeginInvokeOnMainThread(() =>
                {
                if (_Success)
                    {
                        LabelText = "已连接服务";
                        // A fresh random Guid is sent as userid here, not the token from
                        // Global.GetUserToken used by the tiles.
                        Guid guid = Guid.NewGuid();
                        string url = Global.WebAppAddress + "Home/MenuPage?userid=" + guid + "&args=MobileNetMenuPage";
                        // Loading the web menu is what produces the "xaml:" callbacks handled in
                        // WebView_Navigating.
                        WebView.Source = new UrlWebViewSource
                        {
                            Url = url
                        };
                    }
                else
                    {
                        // On failure, the label shows the disconnected text and the alert shows
                        // the error text returned by CheckConnection.
                        LabelText = "已断开服务";
                        DisplayAlert("错误", _err, "关闭");
                    }
                });
                Device.BeginInvokeOnMainThread(() =>
                {
                });
            });
        }
    }
}
