/*
 * Holds the mobile app's shared static state and helpers in one class. Settings and session values
 * sit in private fields that cache App.UserPreferences. Most getters load from storage while the
 * field still holds its empty marker, and most setters write to memory and storage together.
 * GetBaseAddr turns the server settings into service URLs, which CheckConnection and the image and
 * process-file downloads use; CheckConnection also fills IsConnected and ServiceVersion, which
 * IsUsingLocalPrinter reads. The rest are UI helpers that turn column-described tables into
 * ListView headers and rows, plus permission prompts, hashing, hex conversion, sound playback, and
 * static events raised through the Triger methods.
 */
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.SimpleAudioPlayer;
using Brilenor.Trm.Mobile;
using Brilenor.Trm.Mobile.Droid;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using Result = Brilenor.Ems.Mobile.Result;

namespace Brilenor.Trm.Mobile
{
    /// <summary>
    /// Static, so every field here is process-wide and shared by every page that reads or writes
    /// it.
    /// </summary>
    public static class Global
    {
        public delegate void ErrorHandle(object sender, ErrorEventArgs e);
        public delegate void AppResumHandle(object sender, EventArgs e);
        public delegate void ScreenOnHandle(object sender, EventArgs e);

        /// <summary>
        /// Raised through TrigerErrorEvent, including from the UserToken getter when no token can
        /// be obtained; every handler receives a null sender.
        /// </summary>
        public static event ErrorHandle ErrorEvent;
        public static event AppResumHandle OnAppResum;
        public static event ScreenOnHandle OnScreenOn;

        #region _event
        /// <summary>
        /// Raises OnAppResum with a null sender and empty EventArgs; when no handler is attached
        /// the null check makes the call a no-op, so it may be called before any page subscribes.
        /// </summary>
        public static void TrigerAppResumEvent()
        {
            if (OnAppResum != null)
            {
                OnAppResum(null, new EventArgs());
            }
        }

        /// <summary>
        /// Same pattern as TrigerAppResumEvent, for OnScreenOn.
        /// </summary>
        public static void TrigerScreenOnEvent()
        {
            if (OnScreenOn != null)
            {
                OnScreenOn(null, new EventArgs());
            }
        }

        /// <summary>
        /// Passes msg to every ErrorEvent handler inside an ErrorEventArgs; with no subscribers the
        /// message is dropped.
        /// </summary>
        public static void TrigerErrorEvent(string msg)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(null, new ErrorEventArgs(msg));
            }
        }
        #endregion
        #region 模态窗口
        /// <summary>
        /// Lets a caller await until the modal page goes away. The page's Disappearing handler
        /// signals the wait handle, and the blocking wait runs on a pool thread through Task.Run,
        /// which leaves the UI thread free to show and later close the modal. Code after an await
        /// of this method therefore runs only after Disappearing has fired.
        /// </summary>
        public static async Task ShowModal(Page parentPage, Page modalPage)
        {
            // Starts unsignalled, so WaitOne blocks until the first Set from the Disappearing
            // handler.
            var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            modalPage.Disappearing += (sender2, e2) => { waitHandle.Set(); };
            await parentPage.Navigation.PushModalAsync(modalPage);
            await Task.Run(() => waitHandle.WaitOne());
        }
        #endregion
        #region 页面
        private static MainPage _MainPage = null;
        /// <summary>
        ///  ERP的主页面，不允许销毁
        /// </summary>
        public static MainPage MainPage
        {
            // Created on first access and then reused for the life of the process, so the page and
            // whatever state it holds survive navigation away from it; QCMainPage and
            // AdminMainPage below work the same way.
            get
            {
                if (_MainPage == null)
                    _MainPage = new MainPage();
                return _MainPage;
            }
        }

        private static QCMainPage _QCMainPage = null;
        /// <summary>
        ///  上料端的主页面，不允许销毁
        /// </summary>
        public static QCMainPage QCMainPage
        {
            get
            {
                if (_QCMainPage == null)
                    _QCMainPage = new QCMainPage();
                return _QCMainPage;
            }
        }

        private static AdminMainPage _AdminMainPage = null;
        /// <summary>
        ///  ERP的管理端主页面，不允许销毁
        /// </summary>
        public static AdminMainPage AdminMainPage
        {
            get
            {
                if (_AdminMainPage == null)
                    _AdminMainPage = new AdminMainPage();
                return _AdminMainPage;
            }
        }
        #endregion
        //用于判断是否扫码枪扫描产生的字符，如果扫码枪扫描，则可以忽略键盘弹出，自动读取扫码的数据
        public static int AutoKeyPressSpan = 35;// 扫描枪扫描一个字符用时
        #region 全局会话
        /// <summary>
        /// For the string, Guid and decimal fields below, "", Guid.Empty or 0 mean not loaded yet,
        /// and the matching property fills them from App.UserPreferences on first read.
        /// </summary>
        private static string _ServerAddress = "";
        private static string _ServerPort = "";
        /// <summary>
        /// Held only in memory: it stays 0 until a successful CheckConnection stores the server's
        /// reported version.
        /// </summary>
        private static float _ServiceVersion = 0;
        private static Guid _DeviceId = Guid.Empty;
        private static string _CompanyNo = "";
        private static string _Password = "";
        private static string _AdminPassword = "";
        
        private static string _EmployeeNo = "";
        private static string _EmployeeName = "";
        private static string _Workgroup = "";
        private static string _EmployeeType = "";
        private static string _LoginInfo = "";
        private static string _CardNo = "";
        private static string _CarNo = "";
        private static string _CarId = "";
        private static decimal _PayLoad = 0;
        private static Guid _DriverId = Guid.Empty;
        private static string _CompanyId = "";

        private static string _CameraIp = "";
        /// <summary>
        /// Public, so code can assign it directly and bypass the WebAppAddress setter, which is the
        /// only path that also saves it.
        /// </summary>
        public static string _WebAppAddress = "";

        private static bool _IsAcceptedPrivacyPolicy = false;
        private static bool _IsLogin = false;
        private static bool IsTesting = false;
        private static string _PackageMd5 = "";
        private static string _UpdateServerAddress = "";
        private static string _UpdateServerPort = "";
        /// <summary>
        /// Starts true to match the IsDemoEdition getter, which reports true when nothing is
        /// stored.
        /// </summary>
        private static bool _IsDemoEdition = true;
        private static bool _IsUsingBle = false;
        private static bool _IsPublicDevice = false;
        private static bool _IsRememberSelection = false;
        private static bool _IsReverseOrientation = false;
        private static string _BleNo = "";
        private static string _ManOrder = "";
        
        private static string _QCPrinterAddress = "";

        private static bool _IsQC = false;
        private static bool _IsAdmin = false;

        /// <summary>
        /// Starts null; any reader must handle null until some code assigns the list.
        /// </summary>
        public static List<Dictionary<string, string>> RightList = null;
        /// <summary>
        /// CheckConnection resets this to false at the start of each call and sets it true only
        /// when the server answers with Value 0.
        /// </summary>
        public static bool IsConnected = false;
        private static string _UpdateServiceBaseAddress = "";

        private static string _ManOrderTipsText = "";
        #endregion

        #region 配置信息

        public static string ServerAddress
        {
            // Lazy load: while the field is "" storage is read on every access, so a saved empty
            // address costs a storage read each time; a null from storage is folded into "".
            get
            {
                if (_ServerAddress == "")
                {
                    _ServerAddress = App.UserPreferences.GetString("ServerAddress") ?? "";
                }
                return _ServerAddress;
            }
            // Writes memory and storage together. ServiceBaseAddress is recomputed on each access
            // and sees the new value at once; WebAppAddress does not once it has cached a value.
            set
            {
                _ServerAddress = value;
                App.UserPreferences.SetString("ServerAddress", _ServerAddress);
            }
        }
        public static string ServerPort
        {
            get
            {
                if (_ServerPort == "")
                {
                    _ServerPort = App.UserPreferences.GetString("ServerPort") ?? "";
                }
                return _ServerPort;
            }
            set
            {
                _ServerPort = value;
                App.UserPreferences.SetString("ServerPort", _ServerPort);
            }
        }

        /// <summary>
        /// Memory only, with no storage behind it; CheckConnection sets it from the server reply
        /// and IsUsingLocalPrinter reads it.
        /// </summary>
        public static float ServiceVersion
        {
            get
            {
                return _ServiceVersion;
            }
            set
            {
                _ServiceVersion = value;
            }
        }
        /// <summary>
        /// Read-only identifier for this installation. It is loaded from storage, or created once
        /// and saved when storage has none, so later runs send the same deviceId in service URLs.
        /// </summary>
        public static Guid DeviceId
        {
            get
            {
                if (_DeviceId == Guid.Empty)
                {
                    // TryParse leaves Guid.Empty for null or malformed text, which falls through
                    // to the generate-and-save branch below.
                    Guid.TryParse(App.UserPreferences.GetString("DeviceId"), out _DeviceId);
                    if (_DeviceId == Guid.Empty)
                    {
                        _DeviceId = Guid.NewGuid();
                        App.UserPreferences.SetString("DeviceId", _DeviceId.ToString());
                    }
                }
                return _DeviceId;
            }
        }
        public static bool IsAcceptedPrivacyPolicy
        {
            // Reads storage on every access instead of trusting the field. Anything bool.TryParse
            // rejects, including nothing stored, yields false; "True" and "False" parse in any
            // letter case.
            get
            {
                bool.TryParse(App.UserPreferences.GetString("IsAcceptedPrivacyPolicy"), out _IsAcceptedPrivacyPolicy);
                return _IsAcceptedPrivacyPolicy;
            }
            set
            {
                _IsAcceptedPrivacyPolicy = value;
                App.UserPreferences.SetString("IsAcceptedPrivacyPolicy", _IsAcceptedPrivacyPolicy.ToString());
            }
        }
        public static bool IsLogin
        {
            get
            {
                // Same every-read storage lookup as IsAcceptedPrivacyPolicy: a missing or
                // unparseable value reads as not logged in.
                bool.TryParse(App.UserPreferences.GetString("IsLogin"), out _IsLogin);
                return _IsLogin;
            }
            set
            {
                _IsLogin = value;
                App.UserPreferences.SetString("IsLogin", _IsLogin.ToString());
            }
        }
        public static string CompanyNo
        {
            get
            {
                // A null from storage is kept in the field; since null is not "", storage is not
                // consulted again for this field until a setter runs.
                if (_CompanyNo == "")
                {
                    _CompanyNo = App.UserPreferences.GetString("CompanyNo");
                }
                // The ?? hides a stored null from callers, so this getter always returns a string.
                return _CompanyNo ?? "";
            }
            set
            {
                _CompanyNo = value == null ? "" : value;
                App.UserPreferences.SetString("CompanyNo", _CompanyNo);
            }
        }
        /// <summary>
        /// Unlike CompanyNo there is no ?? on return, so this getter can return null when nothing
        /// is stored; AdminPassword, EmployeeName, Workgroup, EmployeeType, LoginInfo and
        /// PackageMd5 behave the same way.
        /// </summary>
        public static string Password
        {
            get
            {
                if (_Password == "")
                {
                    _Password = App.UserPreferences.GetString("Password");
                }
                return _Password;
            }
            // The setter turns null into "" before saving, so right after a set the field is never
            // null; this holds for every string setter that uses the same conditional.
            set
            {
                _Password = value == null ? "" : value;
                App.UserPreferences.SetString("Password", _Password);
            }
        }
        public static string AdminPassword
        {
            get
            {
                if (_AdminPassword == "")
                {
                    _AdminPassword = App.UserPreferences.GetString("AdminPassword");
                }
                return _AdminPassword;
            }
            set
            {
                _AdminPassword = value == null ? "" : value;
                App.UserPreferences.SetString("AdminPassword", _AdminPassword);
            }
        }
        public static string EmployeeNo
        {
            get
            {
                if (_EmployeeNo == "")
                {
                    _EmployeeNo = App.UserPreferences.GetString("EmployeeNo");
                }
                return _EmployeeNo ?? "";
            }
            set
            {
                _EmployeeNo = value == null ? "" : value;
                App.UserPreferences.SetString("EmployeeNo", _EmployeeNo);
            }
        }
        public static string EmployeeName
        {
            get
            {
                if (_EmployeeName == "")
                {
                    _EmployeeName = App.UserPreferences.GetString("EmployeeName");
                }
                return _EmployeeName;
            }
            set
            {
                _EmployeeName = value == null ? "" : value;
                App.UserPreferences.SetString("EmployeeName", _EmployeeName);
            }
        }
        // 对应3个平台的车间
        public static string Workgroup
        {
            get
            {
                if (_Workgroup == "")
                {
                    _Workgroup = App.UserPreferences.GetString("Workgroup");
                }
                return _Workgroup;
            }
            set
            {
                _Workgroup = value == null ? "" : value;
                App.UserPreferences.SetString("Workgroup", _Workgroup);
            }
        }
        public static string EmployeeType
        {
            get
            {
                if (_EmployeeType == "")
                {
                    _EmployeeType = App.UserPreferences.GetString("EmployeeType");
                }
                return _EmployeeType;
            }
            set
            {
                _EmployeeType = value == null ? "" : value;
                App.UserPreferences.SetString("EmployeeType", _EmployeeType);
            }
        }
        public static string LoginInfo
        {
            get
            {
                if (_LoginInfo == "")
                {
                    _LoginInfo = App.UserPreferences.GetString("LoginInfo");
                }
                return _LoginInfo;
            }
            set
            {
                _LoginInfo = value == null ? "" : value;
                App.UserPreferences.SetString("LoginInfo", _LoginInfo);
            }
        }
        public static string CardNo
        {
            get
            {
                if (_CardNo == "")
                {
                    _CardNo = App.UserPreferences.GetString("CardNo");
                }
                return _CardNo ?? "";
            }
            set
            {
                _CardNo = value == null ? "" : value;
                App.UserPreferences.SetString("CardNo", _CardNo);
            }
        }
        public static string CarNo
        {
            get
            {
                if (_CarNo == "")
                {
                    _CarNo = App.UserPreferences.GetString("CarNo");
                }
                return _CarNo ?? "";
            }
            set
            {
                _CarNo = value == null ? "" : value;
                App.UserPreferences.SetString("CarNo", _CarNo);
            }
        }
        public static string CarId
        {
            get
            {
                if (_CarId == "")
                {
                    _CarId = App.UserPreferences.GetString("CarId");
                }
                return _CarId ?? "";
            }
            set
            {
                _CarId = value == null ? "" : value;
                App.UserPreferences.SetString("CarId", _CarId);
            }
        }

        /// <summary>
        /// Zero doubles as not loaded, so a real payload of 0 sends every read back to storage. A
        /// missing or unparseable stored value also leaves 0, because TryParse writes 0 when it
        /// fails.
        /// </summary>
        public static decimal PayLoad
        {
            get
            {
                if (_PayLoad == 0)
                {
                    decimal.TryParse(App.UserPreferences.GetString("PayLoad"), out _PayLoad);
                }
                return _PayLoad;
            }
            set
            {
                _PayLoad = value;
                App.UserPreferences.SetString("PayLoad", _PayLoad.ToString());
            }
        }
        /// <summary>
        /// Unlike DeviceId, this uses Guid.Parse, so a non-empty stored value must be a well-formed
        /// GUID string. An empty or missing value leaves Guid.Empty, and storage is checked again
        /// on the next read.
        /// </summary>
        public static Guid DriverId
        {
            get
            {
                if (_DriverId == Guid.Empty)
                {
                    string s_DriverId = App.UserPreferences.GetString("DriverId");
                    if (!string.IsNullOrEmpty(s_DriverId))
                    {
                        _DriverId = Guid.Parse(s_DriverId);
                    }
                }
                return _DriverId;
            }
            set
            {
                _DriverId = value;
                App.UserPreferences.SetString("DriverId", _DriverId.ToString());
            }
        }

        public static string CompanyId
        {
            get
            {
                if (_CompanyId == "")
                {
                    _CompanyId = App.UserPreferences.GetString("CompanyId");
                }
                return _CompanyId ?? "";
            }
            set
            {
                _CompanyId = value == null ? "" : value;
                App.UserPreferences.SetString("CompanyId", _CompanyId);
            }
        }

        /// <summary>
        /// Falls back to a built-in default whenever storage has nothing, and keeps that fallback
        /// in memory only. Setting "" saves "", and the next read, finding the field empty, returns
        /// the default again.
        /// </summary>
        public static string CameraIp
        {
            get
            {
                if (string.IsNullOrEmpty(_CameraIp))
                {
                    _CameraIp = App.UserPreferences.GetString("CameraIp");
                }
                if (string.IsNullOrEmpty(_CameraIp))
                {
                    _CameraIp = "203.0.113.1";
                }
                return _CameraIp;
            }
            set
            {
                _CameraIp = value == null ? "" : value;
                App.UserPreferences.SetString("CameraIp", _CameraIp);
            }
        }


        #region 服务器基地址
        // 根据服务器地址生成基地址
        private static string GetBaseAddr(string serverAddress, string serverPort, string companyNo)
        {
            string baseAddress = "";
            if (serverAddress == "")
                if (companyNo == "")
                    baseAddress = "http://app.service.example:88";
                else
                    baseAddress = "http://comm.service.example:16888";
            else
                if (serverPort == "62388")
                baseAddress = "http://" + serverAddress + ":" + serverPort + "/" + companyNo;
            else
                baseAddress = "http://" + serverAddress + ":" + serverPort;
            return baseAddress;
        }
        // 当前服务地址
        public static string ServiceBaseAddress
        {
            get
            {
                // Recomputed on every access from the current ServerAddress, ServerPort and
                // CompanyNo. It ends in "/" so callers append a method name and query string
                // directly, as GetProductImage does.
                return GetBaseAddr(ServerAddress, ServerPort, CompanyNo) + "/BrilenorEmsServices/Brilenor.Trm.WcfServices.Mobile/MobileService/web/";
            }
        }
        public static string WebAppAddress
        {
            // When storage has nothing, a fallback derived from ServerAddress is cached in the
            // field but not saved. Because the field is then non-empty, later ServerAddress
            // changes do not alter it within this process.
            get
            {
                if (_WebAppAddress == "")
                {
                    _WebAppAddress = App.UserPreferences.GetString("WebAppAddress");
                }
                if (_WebAppAddress == null || _WebAppAddress == "")
                {
                    if (ServerAddress == "")
                        _WebAppAddress = "https://app.service.example/Trm/";
                    else
                        _WebAppAddress = "http://" + ServerAddress + "/Trm/";
                }
                return _WebAppAddress;
            }
            set
            {
                _WebAppAddress = value;
                App.UserPreferences.SetString("WebAppAddress", _WebAppAddress);
            }
        }
        // 需多线程处理，此处用于欢迎页显示时初始化，互不干扰
        public static bool CheckConnection(out string message, string serverAddress, string serverPort, string companyNo)
        {
            // Cleared first so that a failed or rejected check reports false instead of a stale
            // true from an earlier call.
            IsConnected = false;
            try
            {
                HttpClient httpClient = new HttpClient();
                // Builds the URL from the parameters instead of the stored settings, so a
                // candidate server can be tested before it is saved.
                string uri = GetBaseAddr(serverAddress, serverPort, companyNo) + "/BrilenorEmsServices/Brilenor.Trm.WcfServices.Mobile/MobileService/web/CheckConnection";
                // Waits synchronously through .Result. Any HTTP failure, including the
                // AggregateException the task throws, lands in the catch below.
                string result = httpClient.GetStringAsync(uri).Result;
                Result rs = JsonConvert.DeserializeObject<Result>(result);
                // The server's message is passed out whether or not Value is 0, so callers can
                // show the reason for a rejection.
                message = rs.Message;
                // Value 0 means success. Data carries the service version as text, and text that
                // float.TryParse rejects sets ServiceVersion to 0; on a non-zero Value,
                // ServiceVersion is left as it was.
                if (rs.Value == 0)
                {
                    IsConnected = true;
                    float ver = 0;
                    float.TryParse(rs.Data, out ver);
                    ServiceVersion = ver;
                }
            }
            catch (Exception ex)
            {
                // Every exception ends here with one fixed message, including a reply that
                // deserializes to null and then fails on rs.Message, and IsConnected stays false.
                message = "无法访问服务，请检查网络或服务器是否正常。";
            }
            return IsConnected;
        }

        public static string PackageMd5
        {
            get
            {
                if (_PackageMd5 == "")
                {
                    _PackageMd5 = App.UserPreferences.GetString("PackageMd5");
                }
                return _PackageMd5;
            }
            set
            {
                _PackageMd5 = value;
                App.UserPreferences.SetString("PackageMd5", _PackageMd5);
            }
        }
        /// <summary>
        /// Built on each access from UpdateServerAddress and UpdateServerPort, each of which has a
        /// built-in default; unlike GetBaseAddr it never adds a company segment.
        /// </summary>
        public static string UpdateServiceBaseAddress
        {
            get
            {
                return "http://" + UpdateServerAddress + ":" + UpdateServerPort + "/UpdateService/UpdataService_Web/web/";
            }
        }
        public static string UpdateServerAddress
        {
            get
            {
                if (_UpdateServerAddress == "")
                {
                    _UpdateServerAddress = App.UserPreferences.GetString("UpdateServerAddress");
                }
                // The default is held in memory only and not written back, so storage keeps
                // reporting nothing; UpdateServerPort handles its default the same way.
                if (_UpdateServerAddress == null || _UpdateServerAddress == "")
                {
                    _UpdateServerAddress = "soft.service.example";
                }
                return _UpdateServerAddress;
            }
            set
            {
                _UpdateServerAddress = value;
                App.UserPreferences.SetString("UpdateServerAddress", _UpdateServerAddress);
            }
        }
        public static string UpdateServerPort
        {
            get
            {
                if (_UpdateServerPort == "")
                {
                    _UpdateServerPort = App.UserPreferences.GetString("UpdateServerPort");
                }
                if (_UpdateServerPort == null || _UpdateServerPort == "")
                {
                    _UpdateServerPort = "88";  
                }
                return _UpdateServerPort;
            }
            set
            {
                _UpdateServerPort = value;
                App.UserPreferences.SetString("UpdateServerPort", _UpdateServerPort);
            }
        }
        public static bool IsDemoEdition
        {
            get
            {
                // Read from storage every time. Nothing stored means true, while any text
                // bool.TryParse rejects makes it write false. Example: stored "" gives true,
                // stored "yes" gives false, stored "FALSE" gives false.
                string s = App.UserPreferences.GetString("IsDemoEdition");
                if (s == null || s == "")
                {
                    _IsDemoEdition = true;
                }
                else
                {
                    bool.TryParse(s, out _IsDemoEdition);
                }
                return _IsDemoEdition;
            }
            set
            {
                _IsDemoEdition = value;
                App.UserPreferences.SetString("IsDemoEdition", _IsDemoEdition.ToString());
            }
        }
        public static bool IsUsingBle
        {
            get
            {
                // Same scheme as IsDemoEdition, but nothing stored means false; IsPublicDevice,
                // IsRememberSelection, IsReverseOrientation, IsQC and IsAdmin follow it too.
                string s = App.UserPreferences.GetString("IsUsingBle");
                if (s == null || s == "")
                {
                    _IsUsingBle = false;
                }
                else
                {
                    bool.TryParse(s, out _IsUsingBle);
                }
                return _IsUsingBle;
            }
            set
            {
                _IsUsingBle = value;
                App.UserPreferences.SetString("IsUsingBle", _IsUsingBle.ToString());
            }
        }
        public static bool IsPublicDevice
        {
            get
            {
                string s = App.UserPreferences.GetString("IsPublicDevice");
                if (s == null || s == "")
                {
                    _IsPublicDevice = false;
                }
                else
                {
                    bool.TryParse(s, out _IsPublicDevice);
                }
                return _IsPublicDevice;
            }
            set
            {
                _IsPublicDevice = value;
                App.UserPreferences.SetString("IsPublicDevice", _IsPublicDevice.ToString());
            }
        }
        public static bool IsRememberSelection
        {
            get
            {
                string s = App.UserPreferences.GetString("IsRememberSelection");
                if (s == null || s == "")
                {
                    _IsRememberSelection = false;
                }
                else
                {
                    bool.TryParse(s, out _IsRememberSelection);
                }
                return _IsRememberSelection;
            }
            set
            {
                _IsRememberSelection = value;
                App.UserPreferences.SetString("IsRememberSelection", _IsRememberSelection.ToString());
            }
        }
        public static bool IsReverseOrientation
        {
            get
            {
                string s = App.UserPreferences.GetString("IsReverseOrientation");
                if (s == null || s == "")
                {
                    _IsReverseOrientation = false;
                }
                else
                {
                    bool.TryParse(s, out _IsReverseOrientation);
                }
                return _IsReverseOrientation;
            }
            set
            {
                _IsReverseOrientation = value;
                App.UserPreferences.SetString("IsReverseOrientation", _IsReverseOrientation.ToString());
            }
        }
        public static string BleNo
        {
            get
            {
                if (_BleNo == "")
                {
                    _BleNo = App.UserPreferences.GetString("BleNo");
                }
                // A null from storage becomes "" so callers always get a string. That leaves the
                // field empty, so storage is read again next time; ManOrder, QCPrinterAddress and
                // ManOrderTipsText do the same.
                if (_BleNo == null)
                {
                    _BleNo = "";
                }
                return _BleNo;
            }
            set
            {
                _BleNo = value == null ? "" : value;
                App.UserPreferences.SetString("BleNo", _BleNo);
            }
        }
        public static string ManOrder
        {
            get
            {
                if (_ManOrder == "")
                {
                    _ManOrder = App.UserPreferences.GetString("ManOrder");
                }
                if (_ManOrder == null)
                {
                    _ManOrder = "";
                }
                return _ManOrder;
            }
            set
            {
                _ManOrder = value == null ? "" : value;
                App.UserPreferences.SetString("ManOrder", _ManOrder);
            }
        }


        public static string QCPrinterAddress
        {
            get
            {
                if (_QCPrinterAddress == "")
                {
                    _QCPrinterAddress = App.UserPreferences.GetString("QCPrinterAddress");
                }
                if (_QCPrinterAddress == null)
                {
                    _QCPrinterAddress = "";
                }
                return _QCPrinterAddress;
            }
            set
            {
                _QCPrinterAddress = value == null ? "" : value;
                App.UserPreferences.SetString("QCPrinterAddress", _QCPrinterAddress);
            }
        }
        public static bool IsUsingLocalPrinter
        {
            get
            {
                // True when the printer address does not split into exactly four dot-separated
                // parts, or when the connected service reported any version above 0. Example: an
                // address of the form a.b.c.d with ServiceVersion 0 gives false; "printer01" (one
                // part) or "" (one empty part) gives true.
                return QCPrinterAddress.Split(new char[] { '.' }).Length != 4 || ServiceVersion > 0;
            }
        }
        public static bool IsQC
        {
            get
            {
                string s = App.UserPreferences.GetString("IsQC");
                if (s == null || s == "")
                {
                    _IsQC = false;
                }
                else
                {
                    bool.TryParse(s, out _IsQC);
                }
                return _IsQC;
            }
            set
            {
                _IsQC = value;
                App.UserPreferences.SetString("IsQC", _IsQC.ToString());
            }
        }
        public static bool IsAdmin
        {
            get
            {
                string s = App.UserPreferences.GetString("IsAdmin");
                if (s == null || s == "")
                {
                    _IsAdmin = false;
                }
                else
                {
                    bool.TryParse(s, out _IsAdmin);
                }
                return _IsAdmin;
            }
            set
            {
                _IsAdmin = value;
                App.UserPreferences.SetString("IsAdmin", _IsAdmin.ToString());
            }
        }

        /// <summary>
        /// Public, so another IVersion can be assigned before first use; otherwise AppVersion
        /// creates the concrete AppVersion once and reuses it.
        /// </summary>
        public static IVersion _AppVersion;
        public static IVersion AppVersion
        {
            get
            {
                if (_AppVersion == null)
                {
                    _AppVersion = new AppVersion();
                }
                return _AppVersion;
            }
        }


        #region 工站描述
        public static string ManOrderTipsText
        {
            get
            {
                if (_ManOrderTipsText == "")
                {
                    _ManOrderTipsText = App.UserPreferences.GetString("ManOrderTipsText");
                }
                if (_ManOrderTipsText == null)
                {
                    _ManOrderTipsText = "";
                }
                return _ManOrderTipsText;
            }
            set
            {
                _ManOrderTipsText = value == null ? "" : value;
                App.UserPreferences.SetString("ManOrderTipsText", _ManOrderTipsText);
            }
        }
        #endregion
        
        #endregion
        #endregion
        #region 帮助函数
        #region 显示
        #region 显示表
        // 显示表
        public static void PushDataTableToListView(ListView listView, MobileDataTable table)
        {
            // Rebuilds the ListView's parent StackLayout as a header row of column captions
            // followed by the list itself, then binds the rows to table.Data. A null table leaves
            // everything untouched.
            if (table == null) return;
            // The ListView must sit directly inside a StackLayout; otherwise the cast gives null
            // and the first Children call below throws.
            StackLayout panel = (listView.Parent as StackLayout);
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            foreach (var tc in table.Columns)
            {
                // Columns with a Width of 0 or less get no caption, which is how columns are
                // hidden; the row template skips them the same way.
                if (tc.Width > 0)
                {
                    Label label = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    if (tc.HAlign == Align.Left)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tc.HAlign == Align.Center)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tc.HAlign == Align.Right)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tc.Width;
                    label.Text = tc.Text;
                    stackLayout.Children.Add(label);
                }
            }
            // Clearing removes every child, the ListView included, so it is added back after the
            // new header row to keep captions above the rows.
            panel.Children.Clear();
            panel.Children.Add(stackLayout);
            panel.Children.Add(listView);
            // Each item in table.Data must be indexable by column position, because the row labels
            // bind with paths like "[0]".
            listView.ItemsSource = table.Data;
            // The template runs once for each cell the ListView creates, so each row gets its own
            // fresh set of labels.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout stackLayout1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                int i = 0;
                foreach (var tc in table.Columns)
                {
                    if (tc.Width > 0)
                    {
                        // End is only the fallback for an HAlign outside the three handled values;
                        // header labels in the same case keep the Label default instead.
                        Label label = new Label()
                        {
                            HorizontalTextAlignment = TextAlignment.End,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        // Binds to the column's position in table.Columns, not its visible
                        // position. Example: widths 80, 0 and 60 produce two labels bound to "[0]"
                        // and "[2]", and the middle value is never shown.
                        label.SetBinding(Label.TextProperty, "[" + i.ToString() + "]");
                        if (tc.HAlign == Align.Left)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Start;
                        }
                        else if (tc.HAlign == Align.Center)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Center;
                        }
                        else if (tc.HAlign == Align.Right)
                        {
                            label.HorizontalTextAlignment = TextAlignment.End;
                        }
                        label.WidthRequest = tc.Width;
                        stackLayout1.Children.Add(label);
                    }
                    // Also counts hidden columns, which keeps the binding index aligned with the
                    // data even when some columns are skipped.
                    i++;
                }

                return new ViewCell
                {
                    View = stackLayout1
                };
            });
        }
        #endregion
        #region 显示结果集数据
        // 显示结果集数据
        public static void PushDataToListView(ListView listView, Table table)
        {
            // Same header-and-rows rebuild as PushDataTableToListView, for a Table; after binding
            // it can also switch the device to landscape when the columns are wider than the list.
            if (table == null) return;
            StackLayout panel = (listView.Parent as StackLayout);
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            foreach (var tc in table.Columns)
            {
                if (tc.Width > 0)
                {
                    Label label = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    if (tc.HAlign == Align.Left)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tc.HAlign == Align.Center)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tc.HAlign == Align.Right)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tc.Width;
                    label.Text = tc.Text;
                    stackLayout.Children.Add(label);
                }
            }
            panel.Children.Clear();
            panel.Children.Add(stackLayout);
            panel.Children.Add(listView);
            listView.ItemsSource = table.Data;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout stackLayout1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                int i = 0;
                foreach (var tc in table.Columns)
                {
                    if (tc.Width > 0)
                    {
                        Label label = new Label()
                        {
                            HorizontalTextAlignment = TextAlignment.End,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        label.SetBinding(Label.TextProperty, "[" + i.ToString() + "]");
                        if (tc.HAlign == Align.Left)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Start;
                        }
                        else if (tc.HAlign == Align.Center)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Center;
                        }
                        else if (tc.HAlign == Align.Right)
                        {
                            label.HorizontalTextAlignment = TextAlignment.End;
                        }
                        label.WidthRequest = tc.Width;
                        stackLayout1.Children.Add(label);
                    }
                    i++;
                }

                return new ViewCell
                {
                    View = stackLayout1
                };
            });
            // Sums every column width; hidden columns add 0 and any negative width lowers the
            // total. Example: 80 + 0 + 60 = 140, so a list narrower than 140 forces landscape.
            int w = 0;
            foreach (var tc in table.Columns)
            {
                w += tc.Width;
            }
            // Width is the laid-out width; before its first layout a Xamarin.Forms view reports
            // -1, which is below any positive total and so also forces landscape.
            if (listView.Width < w)
            {
                // Resolved through DependencyService on every call; a platform implementation of
                // IOrientationHandler has to be registered, because Get returns null when none is.
                DependencyService.Get<IOrientationHandler>().ForceLandscape();
            }
        }
        #endregion
        #region 显示结果集到表头
        /// <summary>
        /// Builds only the caption row into panel and removes everything panel held before. It has
        /// no null check, so table must not be null.
        /// </summary>
        public static void PushDataToListViewHeader(StackLayout panel, Table table)
        {
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            foreach (var tc in table.Columns)
            {
                if (tc.Width > 0)
                {
                    Label label = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    if (tc.HAlign == Align.Left)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tc.HAlign == Align.Center)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tc.HAlign == Align.Right)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tc.Width;
                    label.Text = tc.Text;
                    stackLayout.Children.Add(label);
                }
            }
            panel.Children.Clear();
            panel.Children.Add(stackLayout);
        }
        #endregion
        #region 显示表的详细内容
        public static void PushDataToListView(ListView listView, ListView listView0, Table table)
        {
            // listView：用于显示一条记录信息
            // listView0：用于显示这条记录的每个字段的信息
            listView0.Header = table;
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };
            foreach (var tc in table.Columns)
            {
                if (tc.Width > 0)
                {
                    Label label = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                    };
                    if (tc.HAlign == Align.Left)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tc.HAlign == Align.Center)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tc.HAlign == Align.Right)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tc.Width;
                    label.Text = tc.Text;
                    stackLayout.Children.Add(label);
                }
            }
            // The caption row is built once, outside the template, and this same StackLayout
            // instance is placed into each header the template produces.
            listView0.HeaderTemplate = new DataTemplate(() =>
            {
                var headerGrid = new StackLayout
                {
                    // Horizontal orientation for the StackLayout
                    Orientation = StackOrientation.Horizontal,
                };
                // Populate the StackLayout of the header, 
                // using the columns in the input Table.
                headerGrid.Children.Add(stackLayout);
                return headerGrid;
            });

            listView.ItemsSource = table.Data;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout stackLayout1 = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                int i = 0;
                foreach (var tc in table.Columns)
                {
                    if (tc.Width > 0)
                    {
                        Label label = new Label()
                        {
                            HorizontalTextAlignment = TextAlignment.End,
                            VerticalTextAlignment = TextAlignment.Center,
                        };
                        label.SetBinding(Label.TextProperty, "[" + i.ToString() + "]");
                        if (tc.HAlign == Align.Left)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Start;
                        }
                        else if (tc.HAlign == Align.Center)
                        {
                            label.HorizontalTextAlignment = TextAlignment.Center;
                        }
                        else if (tc.HAlign == Align.Right)
                        {
                            label.HorizontalTextAlignment = TextAlignment.End;
                        }
                        label.WidthRequest = tc.Width;
                        stackLayout1.Children.Add(label);
                    }
                    i++;
                }

                return new ViewCell
                {
                    View = stackLayout1
                };
            });
            // Same landscape rule as the single-list overload: the sum of all column widths is
            // compared with the row list's width.
            int w = 0;
            foreach (var tc in table.Columns)
            {
                w += tc.Width;
            }
            if (listView.Width < w)
            {
                DependencyService.Get<IOrientationHandler>().ForceLandscape();
            }
        }
        #endregion
        #endregion

        #region 获取产品图片
        /// <summary>
        /// Returns the product image, preferring the Base64 text Cache holds under fileName and
        /// otherwise downloading it. A null result means nothing could be shown; failures are
        /// reported to the user on page instead of being thrown.
        /// </summary>
        public static async Task<ImageSource> GetProductImage(Page page, string fileName)
        {
            ImageSource image = null;
            // Cache holds Base64 strings keyed by fileName; null means no entry, which is the only
            // case that triggers a download.
            string strFileCache = Cache.GetFile(fileName);

            if (strFileCache == null)
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    // Global.EmployeeNo不是必须的，此处是通过网络请求，本机的EmployeeNo表示自己可以看到自己车间的货品图片
                    string uri = Global.ServiceBaseAddress + "GetProductImage?employeeNo=" + Global.EmployeeNo + "&deviceId=" + Global.DeviceId.ToString() + "&fileName=" + fileName;
                    // Waits synchronously on .Result inside an async method, so the calling thread
                    // is held for the request; network failures surface as exceptions caught
                    // below.
                    string result = httpClient.GetStringAsync(uri).Result;
                    Result rs = JsonConvert.DeserializeObject<Result>(result);
                    // Value 0 with a message shows that message as a notice and still uses Data;
                    // any other Value shows the message as an error and the method returns null.
                    if (rs.Value == 0)
                    {
                        if (rs.Message != null && rs.Message != "")
                        {
                            await page.DisplayAlert("注意", rs.Message, "关闭");
                        }
                        // Empty Data yields a null image and nothing is cached, so the next call
                        // asks the server again.
                        if (rs.Data != string.Empty)
                        {
                            byte[] imgStr = Convert.FromBase64String(rs.Data);
                            // The factory opens a new MemoryStream over the same bytes each time
                            // the image source is loaded.
                            image = ImageSource.FromStream(() => new MemoryStream(imgStr));
                            // Stored only after FromBase64String has succeeded, so text it rejects
                            // throws before reaching the cache and is never saved.
                            Cache.AddFile(fileName, rs.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", rs.Message, "关闭");
                    }
                }
                catch (Exception ex)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                // A cache hit is decoded again on every call, with no network request.
                byte[] imgStr = Convert.FromBase64String(strFileCache);
                image = ImageSource.FromStream(() => new MemoryStream(imgStr));
            }
            return image;
        }
        #endregion
        #region 获取工艺文件
        /// <summary>
        /// Same flow as GetProductImage but against GetProcessFile, and the request sends an empty
        /// employeeNo.
        /// </summary>
        public static async Task<ImageSource> GetProcessFile(Page page, string fileName)
        {
            ImageSource image = null;
            string strFileCache = Cache.GetFile(fileName);

            if (strFileCache == null)
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    string uri = Global.ServiceBaseAddress + "GetProcessFile?employeeNo=" + "" + "&deviceId=" + Global.DeviceId.ToString() + "&fileName=" + fileName;
                    string result = httpClient.GetStringAsync(uri).Result;
                    Result rs = JsonConvert.DeserializeObject<Result>(result);
                    if (rs.Value == 0)
                    {
                        if (rs.Message != null && rs.Message != "")
                        {
                            await page.DisplayAlert("注意", rs.Message, "关闭");
                        }
                        if (rs.Data != string.Empty)
                        {
                            byte[] imgStr = Convert.FromBase64String(rs.Data);
                            image = ImageSource.FromStream(() => new MemoryStream(imgStr));
                            Cache.AddFile(fileName, rs.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", rs.Message, "关闭");
                    }
                }
                catch (Exception ex)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                byte[] imgStr = Convert.FromBase64String(strFileCache);
                image = ImageSource.FromStream(() => new MemoryStream(imgStr));
            }
            return image;
        }

        /// <summary>
        /// Fetches process-file data through the same cache lookup and service call as
        /// GetProcessFile; a null fileName returns at once, before the cache is touched.
        /// </summary>
        public static async Task OpenProcessFile(Page page, string fileName)
        {
            if (fileName == null)
            {
                return;
            }
            string strFileCache = Cache.GetFile(fileName);
            if (strFileCache == null)
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    string uri = Global.ServiceBaseAddress + "GetProcessFile?employeeNo=" + "" + "&deviceId=" + Global.DeviceId.ToString() + "&fileName=" + fileName;
                    string result = httpClient.GetStringAsync(uri).Result;
                    Result rs = JsonConvert.DeserializeObject<Result>(result);
                    if (rs.Value == 0)
                    {
                        if (rs.Message != null && rs.Message != "")
                        {
                            await page.DisplayAlert("注意", rs.Message, "关闭");
                        }
                        if (rs.Data != string.Empty)
                        {
                            strFileCache = rs.Data;
                            // The download is stored under the MD5 of its Base64 text, not under
                            // fileName.
                            Cache.AddFile(Global.GetMd5(strFileCache), rs.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", rs.Message, "关闭");
                    }
                }
                catch (Exception ex)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            // Still null when the cache had no entry and the download failed, was rejected, or
            // returned empty Data.
            if (strFileCache == null)
            {
                return;
            }
            byte[] buffer = Convert.FromBase64String(strFileCache);
            string fileExt = fileName.Split('.')[1];
        }
        #endregion
        #region 获取用户会话
        //获取用户的会话
        private static Guid _UserToken = Guid.Empty;

        /// <summary>
        /// Fetched lazily through Stations.GetUserToken and kept in memory only. While fetching
        /// fails, the token stays Guid.Empty, ErrorEvent is raised with the reason, and the next
        /// read tries again.
        /// </summary>
        public static Guid UserToken
        {
            get
            {
                if (_UserToken == Guid.Empty)
                {
                    string errMsg;
                    _UserToken = Stations.GetUserToken(out errMsg);
                    if (_UserToken == Guid.Empty)
                        TrigerErrorEvent(errMsg);
                }
                return _UserToken;
            }
            set
            {
                _UserToken = value;
            }
        }
        /// <summary>
        /// Same lazy fetch as UserToken, but a failure is shown on page instead of raising
        /// ErrorEvent. The alert is not awaited, so Guid.Empty comes back before the user has
        /// closed it.
        /// </summary>
        public static Guid GetUserToken(Page page)
        {
            if (_UserToken == Guid.Empty)
            {
                string message = "";
                _UserToken = Stations.GetUserToken(out message);
                if (_UserToken == Guid.Empty)
                    page.DisplayAlert("错误", message, "关闭");
            }
            return _UserToken;
        }
        /// <summary>
        /// Makes the next UserToken or GetUserToken call ask Stations for a fresh token.
        /// </summary>
        public static void ClearUserToken()
        {
            _UserToken = Guid.Empty;
        }
        #endregion
        #region 检查权限
        public static async Task<bool> CheckPermission(Page page)
        {
            // Requests location, camera and storage permissions in that order and returns true
            // only if all three were granted. The location result sets this flag and later
            // refusals can only clear it, so one refusal makes the result false while the
            // remaining permissions are still requested and alerted on.
            bool allGranted = false;
            // 检测GPS权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationWhenInUsePermission>() != PermissionStatus.Granted)
            {
                allGranted = false;
                await page.DisplayAlert("错误", "需要GPS位置信息才能判断车辆目前的位置，请允许聚宝库使用GPS位置功能。", "关闭");
            }
            else
            {
                allGranted = true;
            }
            // 检测摄像头权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>() != PermissionStatus.Granted)
            {
                allGranted = false;
                await page.DisplayAlert("错误", "需要使用摄像头拍摄照片，请允许聚宝库使用摄像头功能。", "关闭");
            }
            // 检测存储权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>() != PermissionStatus.Granted)
            {
                allGranted = false;
                await page.DisplayAlert("错误", "需要保存登记数据，请允许聚宝库存储功能。", "关闭");
            }

            return allGranted;
        }
        /// <summary>
        /// Single-permission form of CheckPermission for location: it requests once, alerts on
        /// refusal and returns whether access was granted. CheckPermission_Camera and
        /// CheckPermission_Storage do the same for their permissions.
        /// </summary>
        public static async Task<bool> CheckPermission_Gps(Page page)
        {
            bool allGranted = false;
            // 检测GPS权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationWhenInUsePermission>() != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "需要GPS位置信息才能判断车辆目前的位置，请允许聚宝库使用GPS位置功能。", "关闭");
            }
            else
            {
                allGranted = true;
            }

            return allGranted;
        }
        public static async Task<bool> CheckPermission_Camera(Page page)
        {
            bool allGranted = false;
            // 检测摄像头权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>() != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "需要使用摄像头拍摄照片，请允许聚宝库使用摄像头功能。", "关闭");
            }
            else
            {
                allGranted = true;
            }

            return allGranted;
        }
        public static async Task<bool> CheckPermission_Storage(Page page)
        {
            bool allGranted = false;
            // 检测存储权限
            if (await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>() != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "需要保存登记数据，请允许聚宝库存储功能。", "关闭");
            }
            else
            {
                allGranted = true;
            }

            return allGranted;
        }
        #endregion
        
        #region 字符转成16进制
        /// <summary>
        /// Encodes s as UTF-16 little-endian, so each character gives two bytes and four hex
        /// digits, and returns them in lowercase. Example: "A" is padded to "A " and gives bytes 41
        /// 00 20 00, so the result is "41002000".
        /// </summary>
        public static string ToHex(string s)
        {
            // Odd lengths are padded with a space before encoding, so the output always covers an
            // even number of characters; s must not be null.
            if (s.Length % 2 != 0) s += " ";
            byte[] strb = Encoding.Unicode.GetBytes(s);
            string strt = "";
            for (int i = 0; i < strb.Length; i++)
            {
                strt += string.Format("{0:X2}", strb[i]);
            }
            return strt.ToLower();
        }
        #endregion
        #region MD5加密
        /// <summary>
        /// Turns the text into bytes with Encoding.Default of the running platform and hashes them
        /// with the byte overload, so the digest for the same text depends on that encoding.
        /// </summary>
        public static string GetMd5(string str)
        {
            MD5 md5 = MD5.Create();//实例化一个md5对像
                                   // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            return GetMd5(Encoding.Default.GetBytes(str));
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest as 32 lowercase hex characters, two per byte through the
        /// "x2" format.
        /// </summary>
        public static string GetMd5(byte[] buffer)
        {
            MD5 md5 = MD5.Create();//实例化一个md5对像
            byte[] md5s = md5.ComputeHash(buffer);// 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < md5s.Length; i++)
            {
                builder.Append(md5s[i].ToString("x2"));
            }

            return builder.ToString();
        }
        #endregion

        #region 扫码枪指定音效
        /// <summary>
        /// Name of the clip currently loaded into the single shared player; Beep and Alarm compare
        /// against it so an already loaded file is not loaded again.
        /// </summary>
        private static string fileName = "";
        private static bool IsBeepFileLoaded = false;
        /// <summary>
        /// Loads beep.mp3 only when a different clip, or none, is loaded, then plays; calling it
        /// right after Alarm with another name reloads the beep first.
        /// </summary>
        public static void Beep()
        {
            ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
            if (fileName != "beep")
            {
                player.Load("beep.mp3");
                fileName = "beep";
                IsBeepFileLoaded = true;
            }
            player.Play();
        }
        /// <summary>
        /// Plays name + ".mp3" through the same shared player. Example: Alarm("warn") loads
        /// warn.mp3 once and a second Alarm("warn") just replays it, while Alarm("beep") loads
        /// beep.mp3 and marks it as "beep", so a later Beep skips its own load.
        /// </summary>
        public static void Alarm(string name)
        {
            ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
            if (fileName != name)
            {
                player.Load(name + ".mp3");
                fileName = name;
            }
            player.Play();
        }
        #endregion

        /// <summary>
        /// Replaces any message that contains the exact lowercase text "host" with a fixed
        /// network-unreachable message and returns every other message unchanged.
        /// </summary>
        public static string RegularErrorMsg(string msg)
        {
            string msg1 = msg;
            if (msg.Contains("host"))
            {
                msg1 = "网络不通，无法访问服务器。";
            }
            return msg1;
        }
        #endregion
    }
}
