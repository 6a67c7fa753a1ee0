/*
 * Holds app-wide state and helper routines for a Xamarin.Forms Android client. Most settings are
 * properties backed by a static field and a key in App.UserPreferences, and their setters write
 * through to it. String settings are read from preferences only while their field is empty, while
 * every persisted bool flag re-parses its stored value on each get. Server address, port and
 * company number feed GetBaseAddr, which both ServiceBaseAddress and CheckConnection use to build
 * HTTP endpoints; CheckConnection sets IsConnected and ServiceVersion, and IsUsingLocalPrinter
 * reads ServiceVersion. Setting IsLogin drops RightList and the in-memory token that GetUserToken
 * fetches and PushBrand sends, while the other helpers build list views from column descriptions,
 * fetch base64 files through Cache, request permissions and produce hex and MD5 strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using Brilenor;
using Brilenor.Ems;
using Newtonsoft.Json;
using Brilenor.Ems.Mobile;
using ICSharpCode.SharpZipLib.Zip;
using Java.Nio.Channels;
using Android.Util;
using System.Text;
using System.Security.Cryptography;


namespace Brilenor.Ems.Mobile
{
    /// <summary>
    /// 全局变量和函数
    /// </summary>
    public static class Global
    {
        public static int AutoKeyPressSpan = 35;//录入连续2次Key间隔时间，单位毫秒

        /// <summary>
        /// Pushes modalPage and completes only once that page raises Disappearing, so a caller can
        /// await a modal dialog as if it were a blocking call. If the page never disappears, the
        /// returned task never completes.
        /// </summary>
        public static async Task ShowModal(Page parentPage, Page modalPage)
        {
            // A manual-reset handle stays signalled once set, so a Disappearing that fires before
            // WaitOne starts still releases the wait.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            // The handler is attached before the push so the signal cannot be missed. It stays
            // attached, and a later Disappearing only sets the already-set handle again.
            modalPage.Disappearing += (sender2, e2) => { waitHandle.Set(); };
            await parentPage.Navigation.PushModalAsync(modalPage);
            // The blocking WaitOne runs on a thread-pool thread, so the UI thread stays free to
            // run the modal page while this method awaits.
            await Task.Run(() => waitHandle.WaitOne());
            return;
        }

        /// <summary>
        /// Created on first access and then reused for the life of the process, so every caller of
        /// MainPage gets the same page object and whatever state it holds.
        /// </summary>
        private static MainPage _MainPage;
        public static MainPage MainPage
        {
            get 
            {
                if (_MainPage == null)
                {
                    _MainPage = new MainPage();   
                }
                return _MainPage; 
            }
        }

        /// <summary>
        /// Same lazy single-instance pattern as MainPage: one QCMainPage per process.
        /// </summary>
        private static QCMainPage _QCMainPage;
        public static QCMainPage QCMainPage
        {
            get
            {
                if (_QCMainPage == null)
                {
                    _QCMainPage = new QCMainPage();
                }
                return _QCMainPage;
            }
        }

        /// <summary>
        /// Same lazy single-instance pattern: one AdminMainPage per process.
        /// </summary>
        private static AdminMainPage _AdminMainPage;
        public static AdminMainPage AdminMainPage
        {
            get
            {
                if (_AdminMainPage == null)
                {
                    _AdminMainPage = new AdminMainPage();
                }
                return _AdminMainPage;
            }
        }

        /// <summary>
        /// The empty string doubles as "not loaded yet". While the field is "", the getter reads
        /// the preference again, so a stored empty value is looked up on every access.
        /// </summary>
        private static string _ServerAddress = "";
        public static string ServerAddress
        {
            get 
            {
                if (_ServerAddress == "")
                {
                    // The ?? keeps the field non-null, so the == "" test above stays meaningful
                    // and GetBaseAddr's empty-address branch is reached when nothing is stored.
                    _ServerAddress = App.UserPreferences.GetString("ServerAddress") ?? "";
                }
                return _ServerAddress; 
            }
            set 
            { 
                // A null value is stored as is. Because null is not equal to "", the getter then
                // returns null without reading preferences again.
                _ServerAddress = value;
                App.UserPreferences.SetString("ServerAddress", _ServerAddress);
            }
        }

        private static string _ServerPort = "";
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

        private static bool _IsLogin;
        public static bool IsLogin
        {
            get
            {
                // The field is ignored on read. bool.TryParse writes false when the key is missing
                // or not "True"/"False" (any case), so a fresh install reports not logged in.
                bool.TryParse(App.UserPreferences.GetString("IsLogin"), out _IsLogin);
                return _IsLogin;
            }
            set
            {
                // Every assignment, including one that repeats the current value, triggers the
                // resets below.
                _IsLogin = value;
                App.UserPreferences.SetString("IsLogin", _IsLogin.ToString());
                // A new login or a logout drops the rights and token of the user before.
                RightList = null;
                ClearUserToken();
            }
        }

        /// <summary>
        /// Lives only in memory and starts at 0 on each launch. CheckConnection sets it from the
        /// server reply, and IsUsingLocalPrinter treats any value above 0 as a reason to print
        /// locally.
        /// </summary>
        private static float _ServiceVersion = 0f;
        public static float ServiceVersion
        {
            get => _ServiceVersion;
            set 
            { 
                _ServiceVersion = value; 
            }
        }

        private static Guid _DeviceId = Guid.Empty;
        public static Guid DeviceId
        {
            get
            {
                // The preference is consulted only while the field is empty. If the stored text is
                // missing or not a GUID, TryParse leaves Guid.Empty, so a new id is generated and
                // saved and stays the same on later launches.
                if (_DeviceId == Guid.Empty)
                {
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

        /// <summary>
        /// Same read pattern as IsLogin: re-parsed from preferences on every get, false when absent
        /// or unparsable.
        /// </summary>
        private static bool _修改工作记录需要员工授权码;
        public static bool 修改工作记录需要员工授权码
        {
            get
            {
                bool.TryParse(App.UserPreferences.GetString("修改工作记录需要员工授权码"), out _修改工作记录需要员工授权码);
                return _修改工作记录需要员工授权码;
            }
            set
            {
                _修改工作记录需要员工授权码 = value;
                App.UserPreferences.SetString("修改工作记录需要员工授权码", _修改工作记录需要员工授权码.ToString());
            }
        }
        

        private static string _CompanyNo = "";
        public static string CompanyNo
        {
            get
            {
                // When the key is missing the field becomes null, which no longer equals "". The
                // preference is then not read again until the setter runs, and the ?? below still
                // hands callers "".
                if (_CompanyNo == "")
                {
                    _CompanyNo = App.UserPreferences.GetString("CompanyNo");
                }

                // Callers such as GetBaseAddr compare the company number with "", so returning
                // null here would send an unset company into the branch meant for a set one.
                return _CompanyNo ?? "";
            }
            set
            {
                _CompanyNo = value ?? "";
                App.UserPreferences.SetString("CompanyNo", _CompanyNo);
            }
        }

        private static string _AdminPassword = "";
        public static string AdminPassword
        {
            get
            {
                // Unlike CompanyNo, this getter returns the raw preference value, so a missing key
                // yields null even though the setter never stores null.
                if (_AdminPassword == "")
                {
                    _AdminPassword = App.UserPreferences.GetString("AdminPassword");
                }

                return _AdminPassword;
            }
            set
            {
                _AdminPassword = value ?? "";
                App.UserPreferences.SetString("AdminPassword", _AdminPassword);
            }
        }


        /// <summary>
        /// The following employee and session strings share one pattern: the setter normalises null
        /// to "", but the getter can return null for a key that was never written. EmployeeNo is
        /// concatenated into request URLs, where null becomes an empty query value.
        /// </summary>
        private static string _EmployeeNo = "";
        public static string EmployeeNo
        {
            get
            {
                if (_EmployeeNo == "")
                {
                    _EmployeeNo = App.UserPreferences.GetString("EmployeeNo");
                }

                return _EmployeeNo;
            }
            set
            {
                _EmployeeNo = value ?? "";
                App.UserPreferences.SetString("EmployeeNo", _EmployeeNo);
            }
        }


        private static string _EmployeeName = "";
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
                _EmployeeName = value ?? "";
                App.UserPreferences.SetString("EmployeeName", _EmployeeName);
            }
        }

        private static string _Workgroup = "";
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
                _Workgroup = value ?? "";
                App.UserPreferences.SetString("Workgroup", _Workgroup);
            }
        }

        private static string _EmployeeType = "";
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
                _EmployeeType = value ?? "";
                App.UserPreferences.SetString("EmployeeType", _EmployeeType);
            }
        }

        private static string _LoginInfo = "";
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
                _LoginInfo = value ?? "";
                App.UserPreferences.SetString("LoginInfo", _LoginInfo);
            }
        }

        private static string _CardNo = "";
        public static string CardNo
        {
            get
            {
                // Same caching as CompanyNo: a null from a missing key stops further reads, and
                // the getter still returns "".
                if (_CardNo == "")
                {
                    _CardNo = App.UserPreferences.GetString("CardNo");
                }

                return _CardNo ?? "";
            }
            set
            {
                _CardNo = value ?? "";
                App.UserPreferences.SetString("CardNo", _CardNo);
            }
        }

        private static string GetBaseAddr(string serverAddress, string serverPort, string companyNo)
        {
            string baseAddress = "";
            if (serverAddress == "")
            {
                // The test is against "" only, so callers must pass a non-null company number;
                // CompanyNo's getter ensures this.
                if (companyNo == "")//通用手机端和社创
                {
                    baseAddress = "http://app.service.example:88";
                }
                else//电商手机端
                {
                    baseAddress = "http://comm.service.example:16888";//公司外IP地址
                }
            }
            else//定制手机端
            {
                if (serverPort == "62388")
                {
                    baseAddress = "http://" + serverAddress + ":" + serverPort + "/" + companyNo;
                }
                else
                {
                    baseAddress = "http://" + serverAddress + ":" + serverPort;
                }
            }

            return baseAddress;
        }

        public static string ServiceBaseAddress
        {
            get
            {
                // Recomputed on every read, so a changed ServerAddress, ServerPort or CompanyNo
                // takes effect on the next request without a restart.
                string baseAddress = GetBaseAddr(ServerAddress, ServerPort, CompanyNo);

                // The trailing slash lets callers append an operation name and query directly,
                // e.g. "GetUserToken?employeeNo=…".
                return baseAddress + "/BrilenorEmsServices/Brilenor.Ems.WcfServices.Mobile/MobileService/web/";
            }
        }

        public static string _WebAppAddress = "";
        public static string WebAppAddress
        {
            get 
            {
                // The public field can also be set directly, which bypasses the preference write
                // in the setter.
                if (_WebAppAddress == "")
                {
                    _WebAppAddress = App.UserPreferences.GetString("WebAppAddress");
                }

                // The fallback is assigned to the field but not persisted. After the first read, a
                // later change to ServerAddress in the same session no longer changes this
                // address, because the field is no longer empty.
                if (_WebAppAddress == null || _WebAppAddress == "")
                {
                    if (ServerAddress == "")
                    {
                        _WebAppAddress = "https://comm.service.example/jbk/";
                    }
                    else
                    {
                        _WebAppAddress = "http://" + ServerAddress + "/jbk/";
                    }
                }

                return _WebAppAddress; 
            }
            set 
            { 
                _WebAppAddress = value;
                App.UserPreferences.SetString("WebAppAddress", _WebAppAddress);
            }
        }

        public static bool IsConnected = false;
        /// <summary>
        /// Tests the address, port and company passed in rather than the stored settings, so a
        /// candidate server can be checked before it is saved. The call blocks the calling thread
        /// until the reply arrives. message is assigned on every path: the server's text on a
        /// reply, or a fixed alert text when the request or JSON parsing throws.
        /// </summary>
        public static bool CheckConnection(out string message, string serverAddress, string serverPort, string companyNo)
        {
            // Cleared first so that any failure below leaves IsConnected false.
            IsConnected = false;
            try
            {                
                HttpClient client = new HttpClient();
                string baseAddress = GetBaseAddr(serverAddress, serverPort, companyNo);
                string getAddress = baseAddress + "/BrilenorEmsServices/Brilenor.Ems.WcfServices.Mobile/MobileService/web/CheckConnection";             
                // .Result blocks until the response arrives. A failed request surfaces as an
                // AggregateException, which the catch below handles like any other exception.
                var response = client.GetStringAsync(getAddress).Result;
                Result result = JsonConvert.DeserializeObject<Result>(response);
                message = result.Message;
                // A reply with a non-zero Value counts as not connected and leaves ServiceVersion
                // unchanged.
                if (result.Value == 0)
                {
                    IsConnected = true;
                    float v;
                    // Data carries the service version: "2.5" yields 2.5, while null or
                    // non-numeric text yields 0. The current culture's number format applies.
                    if (!float.TryParse(result.Data, out v))
                        v = 0;
                    ServiceVersion = v;
                }
            }
            catch (Exception)
            {
                message = "无法访问服务，请检查网络或服务器是否正常。";
            }
            // The sister app's pages that EMS opens (分配工序) read the connection from their own Global.
            Brilenor.Trm.Mobile.Global.IsConnected = IsConnected;
            return IsConnected;
        }

        private static string _PackageMd5 = "";
        public static string PackageMd5
        {
            get
            {
                // Same lazy caching as the other strings: read from preferences only while the
                // field is empty.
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

        private static bool IsTesting = false;

        private static string _UpdateServiceBaseAddress;
        /// <summary>
        /// Built fresh on each read from UpdateServerAddress and UpdateServerPort, so it reflects
        /// their current values, including their built-in defaults.
        /// </summary>
        public static string UpdateServiceBaseAddress
        {
            get
            {
                return "http://" + UpdateServerAddress + ":" + UpdateServerPort + "/UpdateService/UpdataService_Web/web/";
            }
        }

        private static string _UpdateServerAddress = "";
        public static string UpdateServerAddress
        {
            get
            {
                if (_UpdateServerAddress == "")
                {
                    _UpdateServerAddress = App.UserPreferences.GetString("UpdateServerAddress");
                }

                // Covers both a missing key (null) and a stored empty value. The default host is
                // kept in the field only and is not written back to preferences.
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

        private static string _UpdateServerPort = "";
        public static string UpdateServerPort
        {
            get
            {
                if (_UpdateServerPort == "")
                {
                    _UpdateServerPort = App.UserPreferences.GetString("UpdateServerPort");
                }

                // Defaults to port "88" in memory only, as with the address above.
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
        public static IVersion _AppVersion;

        private static bool _IsDemoEdition = true;
        public static bool IsDemoEdition
        {
            get
            {
                // The only flag whose default is true: a missing or empty preference means demo
                // edition. A stored non-empty value that is not a valid bool gives false through
                // TryParse.
                string s = App.UserPreferences.GetString("IsDemoEdition");
                if (s == null || s == "")
                {
                    _IsDemoEdition = true;
                }
                else
                {
                    bool.TryParse(s, out _IsDemoEdition);//初始化时调用
                }

                return _IsDemoEdition;
            }
            set
            {
                _IsDemoEdition = value;
                App.UserPreferences.SetString("IsDemoEdition", _IsDemoEdition.ToString());
            }
        }

        private static bool _IsUsingBle = false;
        public static bool IsUsingBle
        {
            get
            {
                // Same pattern as IsDemoEdition, but false for a missing value. Since TryParse
                // also gives false on bad text, only a stored "True" (any case) returns true.
                string s = App.UserPreferences.GetString("IsUsingBle");
                if (s == null || s == "")
                {
                    _IsUsingBle = false;
                }
                else
                {
                    bool.TryParse(s, out _IsUsingBle);//初始化时调用
                }

                return _IsUsingBle;
            }
            set
            {
                _IsUsingBle = value;
                App.UserPreferences.SetString("IsUsingBle", _IsUsingBle.ToString());
            }
        }

        private static bool _IsPublicDevice = false;
        public static bool IsPublicDevice
        {
            get
            {
                // Re-read on every get with the same rules as IsUsingBle.
                string s = App.UserPreferences.GetString("IsPublicDevice");
                if (s == null || s == "")
                {
                    _IsPublicDevice = false;
                }
                else
                {
                    bool.TryParse(s, out _IsPublicDevice);//初始化时调用
                }
                return _IsPublicDevice;
            }
            set
            {
                _IsPublicDevice = value;
                App.UserPreferences.SetString("IsPublicDevice", _IsPublicDevice.ToString());
            }
        }

        private static bool _IsBlePrinter = false;
        public static bool IsBlePrinter
        {
            get
            {
                // Re-read on every get with the same rules as IsUsingBle.
                string s = App.UserPreferences.GetString("IsBlePrinter");
                if (s == null || s == "")
                {
                    _IsBlePrinter = false;
                }
                else
                {
                    bool.TryParse(s, out _IsBlePrinter);//初始化时调用
                }

                return _IsBlePrinter;
            }
            set
            {
                _IsBlePrinter = value;
                App.UserPreferences.SetString("IsBlePrinter", _IsBlePrinter.ToString());
            }
        }

        private static bool _IsRememberSelection = false;
        public static bool IsRememberSelection
        {
            get
            {
                // Re-read on every get with the same rules as IsUsingBle.
                string s = App.UserPreferences.GetString("IsRememberSelection");
                if (s == null || s == "")
                {
                    _IsRememberSelection = false;
                }
                else
                {
                    bool.TryParse(s, out _IsRememberSelection);//初始化时调用
                }

                return _IsRememberSelection;
            }
            set
            {
                _IsRememberSelection = value;
                App.UserPreferences.SetString("IsRememberSelection", _IsRememberSelection.ToString());
            }
        }

        private static bool _IsReverseOrientation = false;
        public static bool IsReverseOrientation
        {
            get
            {
                // Re-read on every get with the same rules as IsUsingBle.
                string s = App.UserPreferences.GetString("IsReverseOrientation");
                if (s == null || s == "")
                {
                    _IsReverseOrientation = false;
                }
                else
                {
                    bool.TryParse(s, out _IsReverseOrientation);//初始化时调用
                }

                return _IsReverseOrientation;
            }
            set
            {
                _IsReverseOrientation = value;
                App.UserPreferences.SetString("IsReverseOrientation", _IsReverseOrientation.ToString());
            }
        }

        private static string _BleNo = "";
        public static string BleNo
        {
            get
            {
                // A missing key yields null, which is turned into "" below. Because "" triggers a
                // reload, the preference is read again on every access until a value is stored.
                if (_BleNo == "")
                {
                    _BleNo = App.UserPreferences.GetString("BleNo");
                }

                if (_BleNo == null)
                {
                    _BleNo = "";
                }

                return _BleNo;
            }
            set
            {
                _BleNo = value ?? "";
                App.UserPreferences.SetString("BleNo", _BleNo);
            }
        }

        private static string _ManOrder = "";
        public static string ManOrder
        {
            get
            {
                // Same as BleNo: null is normalised to "", and the preference is re-read while it
                // stays empty.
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
                _ManOrder = value ?? "";
                App.UserPreferences.SetString("ManOrder", _ManOrder);
            }
        }

        private static string _QCPrinterAddress = "";
        public static string QCPrinterAddress
        {
            get
            {
                // Same as BleNo. IsUsingLocalPrinter relies on this getter never returning null,
                // since it calls Split on the result.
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
                _QCPrinterAddress = value ?? "";
                App.UserPreferences.SetString("QCPrinterAddress", _QCPrinterAddress);
            }
        }

        public static bool IsUsingLocalPrinter
        {
            get 
            {
                // Anything that does not split into exactly four dot-separated parts selects the
                // local printer. "" gives one part, so true; "a.b.c.d" gives four, so the decision
                // falls to ServiceVersion.
                if (QCPrinterAddress.Split('.').Length != 4)
                    return true;

                // With a four-part address, the result is true only after CheckConnection has
                // stored a version above 0. Before any successful check, or with an unparsable
                // version, it is false.
                if (ServiceVersion > 0f)
                    return true;

                return false;
            }
        }

        private static bool _IsQC = false;
        public static bool IsQC
        {
            get
            {
                // Re-read on every get; false when the key is missing, empty or not a valid bool.
                string s = App.UserPreferences.GetString("IsQC");
                if (s == null || s == "")
                {
                    _IsQC = false;
                }
                else
                {
                    bool.TryParse(s, out _IsQC);//初始化时调用
                }

                return _IsQC;
            }
            set
            {
                _IsQC = value;
                App.UserPreferences.SetString("IsQC", _IsQC.ToString());
            }
        }

        private static bool _IsAdmin = false;
        public static bool IsAdmin
        {
            get
            {
                // Re-read on every get with the same rules as IsQC.
                string s = App.UserPreferences.GetString("IsAdmin");
                if (s == null || s == "")
                {
                    _IsAdmin = false;
                }
                else
                {
                    bool.TryParse(s, out _IsAdmin);//初始化时调用
                }

                return _IsAdmin;
            }
            set
            {
                _IsAdmin = value;
                App.UserPreferences.SetString("IsAdmin", _IsAdmin.ToString());
            }
        }

        public static IVersion AppVersion
        {
            get
            {
                // Creates the Android AppVersion implementation once and reuses it. The public
                // _AppVersion field can also be assigned directly to replace it.
                if (_AppVersion == null)
                {
                    _AppVersion = new Brilenor.Ems.Mobile.Droid.AppVersion();
                }

                return _AppVersion;
            }
        }

        public static string _PushBrand;
        public static string PushBrand
        {
            get
            {
                // IsNullOrEmpty means a failed fetch or an empty reply is retried on the next
                // read, while a non-empty brand is fetched only once per process.
                if (string.IsNullOrEmpty(_PushBrand))
                {
                    try
                    {
                        // Uses the cached user token when present. If the token cannot be
                        // obtained, the empty Guid is sent as userid.
                        Guid userToken = GetUserToken(Application.Current.MainPage);
                        HttpClient client = new HttpClient();
                        string url = WebAppAddress + @"Home/GetPushBrand?userid=" + userToken.ToString();
                       // Blocks the calling thread until the web app replies. On failure the field
                       // stays null, and null is returned.
                       _PushBrand = client.GetStringAsync(url).Result;
                    }
                    catch (Exception)
                    {
                       // DisplayAlert is not awaited. The inner try keeps an exception from the
                       // alert call, for example when no MainPage exists yet, from escaping the
                       // getter.
                       try
                       {
                           Application.Current.MainPage.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                       }
                       catch(Exception)
                       {
                       }
                    }
                }
                return _PushBrand;
            }
        }

        public static string _DeviceInfo;
        public static string DeviceInfo
        {
            get
            {
                // Computed once by the Android DeviceInfo helper and then cached for the life of
                // the process.
                if (_DeviceInfo == null)
                {
                    _DeviceInfo = new Brilenor.Ems.Mobile.Droid.DeviceInfo().GetDeviceInfo();
                }

                return _DeviceInfo;
            }
        }

        private static string _ManOrderTipsText = "";
        public static string ManOrderTipsText //当前条码提示框显示内容
        {
            get
            {
                if (_ManOrderTipsText == "")
                {
                    // Same as BleNo: a missing key is normalised to "" and therefore re-read on
                    // every access until set.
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
                _ManOrderTipsText = value ?? "";
                App.UserPreferences.SetString("ManOrderTipsText", _ManOrderTipsText);
            }
        }

        /// <summary>
        /// In memory only and not persisted. The IsLogin setter resets it to null on every login
        /// state change.
        /// </summary>
        public static List<Dictionary<string, string>> RightList = null;

        private static bool _IsAcceptedPrivacyPolicy = false;
        public static bool IsAcceptedPrivacyPolicy
        {
            get
            {
                // Re-read on every get, so it reflects the stored value; false when absent or
                // unparsable.
                bool.TryParse(App.UserPreferences.GetString("IsAcceptedPrivacyPolicy"), out _IsAcceptedPrivacyPolicy);//初始化时调用
                return _IsAcceptedPrivacyPolicy;
            }
            set
            {
                _IsAcceptedPrivacyPolicy = value;
                App.UserPreferences.SetString("IsAcceptedPrivacyPolicy", _IsAcceptedPrivacyPolicy.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the list view's parent StackLayout: a header row of labels for the visible
        /// columns, then the list view itself, whose rows bind one label per visible column by
        /// position. The list view must already sit inside a StackLayout; otherwise parentPanel is
        /// null and Clear throws. A null table leaves the view unchanged.
        /// </summary>
        public static void PushDataTableToListView(ListView listView, MobileDataTable table)
        {
            if (table == null)
                return;
            StackLayout parentPanel = listView.Parent as StackLayout;
            StackLayout topPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            topPanel.HorizontalOptions = LayoutOptions.FillAndExpand;
            foreach (TableColumn tableHeader in table.Columns)
            {
                // Columns with zero or negative width are hidden: they get no header label here
                // and no row label below.
                if (tableHeader.Width <= 0)
                    continue;

                Label label = new Label { VerticalTextAlignment = TextAlignment.Center };
                // HAlign -1, 0 and 1 map to Start, Center and End. Other values leave the label's
                // default, which is Start for header labels and End for row labels, since only the
                // row labels' initialiser sets End.
                if (tableHeader.HAlign == -1)
                {
                    label.HorizontalTextAlignment = TextAlignment.Start;
                }
                else if (tableHeader.HAlign == 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                }
                else if (tableHeader.HAlign == 1)
                {
                    label.HorizontalTextAlignment = TextAlignment.End;
                }
                label.WidthRequest = tableHeader.Width;
                label.Text = tableHeader.Text;
                topPanel.Children.Add(label);
            }
            // Clearing also removes the list view, which is then re-added after the header so the
            // header sits on top. Any other children of the parent are discarded.
            parentPanel.Children.Clear();
            parentPanel.Children.Add(topPanel);
            parentPanel.Children.Add(listView);

            // Each item of Data is bound with an indexer path such as "[2]", so items must be
            // indexable by column position.
            listView.ItemsSource = table.Data;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout { Orientation = StackOrientation.Horizontal };
                // Hidden columns still advance the index, keeping bindings aligned with data
                // positions. With widths 0, 80 and 60, the two labels bind "[1]" and "[2]".
                int fieldIndex = 0;
                foreach (TableColumn tableHeader in table.Columns)
                {
                    if (tableHeader.Width <= 0)
                    {
                        fieldIndex++;
                        continue;
                    }

                    Label label = new Label { HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
                    label.SetBinding(Label.TextProperty, new Binding("["+fieldIndex.ToString()+"]"));
                    if (tableHeader.HAlign == -1)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tableHeader.HAlign == 0)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tableHeader.HAlign == 1)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tableHeader.Width;
                    layout.Children.Add(label);
                    fieldIndex++;
                }
                return new ViewCell { View = layout };
            });
        }

        /// <summary>
        /// Same layout as PushDataTableToListView for a Table, plus a check that switches the
        /// device to landscape when the columns are wider than the list.
        /// </summary>
        public static void PushDataToListView(ListView listView, Table table)
        {
            if (table == null) 
                return;
            StackLayout parentPanel = listView.Parent as StackLayout;
            StackLayout topPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            topPanel.HorizontalOptions = LayoutOptions.FillAndExpand;
            foreach (TableColumn tableHeader in table.Columns)
            {
                if (tableHeader.Width <= 0)
                    continue;

                Label label = new Label { VerticalTextAlignment = TextAlignment.Center };
                if (tableHeader.HAlign == -1)
                {
                    label.HorizontalTextAlignment = TextAlignment.Start;
                }
                else if (tableHeader.HAlign == 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                }
                else if (tableHeader.HAlign == 1)
                {
                    label.HorizontalTextAlignment = TextAlignment.End;
                }
                label.WidthRequest = tableHeader.Width;
                label.Text = tableHeader.Text;
                topPanel.Children.Add(label);
            }
            parentPanel.Children.Clear();
            parentPanel.Children.Add(topPanel);
            parentPanel.Children.Add(listView);

            listView.ItemsSource = table.Data;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout layout = new StackLayout { Orientation = StackOrientation.Horizontal };
                int fieldIndex = 0;
                foreach (TableColumn tableHeader in table.Columns)
                {
                    if (tableHeader.Width <= 0)
                    {
                        fieldIndex++;
                        continue;
                    }

                    Label label = new Label { HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
                    label.SetBinding(Label.TextProperty, new Binding("[" + fieldIndex.ToString() + "]"));
                    if (tableHeader.HAlign == -1)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tableHeader.HAlign == 0)
                    {
                        label.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tableHeader.HAlign == 1)
                    {
                        label.HorizontalTextAlignment = TextAlignment.End;
                    }
                    label.WidthRequest = tableHeader.Width;
                    layout.Children.Add(label);
                    fieldIndex++;
                }
                return new ViewCell { View = layout };
            });

            // Sums every column width, hidden ones included. Widths 120, 0 and 200 give 320, so a
            // list 300 wide forces landscape. Before the first layout pass Width is still -1,
            // which makes the check force landscape for any table with a non-negative total.
            int width = 0;
            foreach (TableColumn tableHeader in table.Columns)
            {
                width += tableHeader.Width;
            }
            if (listView.Width < width)
            {
                // Resolves the platform IOrientationHandler through DependencyService, so a
                // registered implementation must exist or this call fails.
                DependencyService.Get<IOrientationHandler>().ForceLandscape();
            }
        }

        /// <summary>
        /// Writes only the header row, into the given panel, after clearing everything already in
        /// it. Unlike the list versions, a null table is not checked and throws at table.Columns.
        /// </summary>
        public static void PushDataToListViewHeader(StackLayout panel, Table table)
        {
            StackLayout topPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
            topPanel.HorizontalOptions = LayoutOptions.FillAndExpand;
            foreach (TableColumn tableHeader in table.Columns)
            {
                if (tableHeader.Width <= 0)
                    continue;

                Label label = new Label { VerticalTextAlignment = TextAlignment.Center };
                if (tableHeader.HAlign == -1)
                {
                    label.HorizontalTextAlignment = TextAlignment.Start;
                }
                else if (tableHeader.HAlign == 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                }
                else if (tableHeader.HAlign == 1)
                {
                    label.HorizontalTextAlignment = TextAlignment.End;
                }
                label.WidthRequest = tableHeader.Width;
                label.Text = tableHeader.Text;
                topPanel.Children.Add(label);
            }
            panel.Children.Clear();
            panel.Children.Add(topPanel);
        }

        /// <summary>
        /// Splits header and rows across two list views. listView0 gets the table as its Header and
        /// a header template, and listView gets the rows. The landscape check below measures
        /// listView only.
        /// </summary>
        public static void PushDataToListView(ListView listView, ListView listView0,Table table)
        {
            listView0.Header = table;

            // The header row is built once, outside the template, and every header0 the template
            // creates wraps this same StackLayout.
            StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (TableColumn tableHeader in table.Columns)
            {
                if (tableHeader.Width <= 0)
                    continue;

                Label label = new Label { VerticalTextAlignment = TextAlignment.Center };
                if (tableHeader.HAlign == -1)
                {
                    label.HorizontalTextAlignment = TextAlignment.Start;
                }
                else if (tableHeader.HAlign == 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                }
                else if (tableHeader.HAlign == 1)
                {
                    label.HorizontalTextAlignment = TextAlignment.End;
                }
                label.WidthRequest = tableHeader.Width;
                label.Text = tableHeader.Text;
                header.Children.Add(label);
            }

            listView0.HeaderTemplate = new DataTemplate(() =>
            {
                StackLayout header0 = new StackLayout { Orientation = StackOrientation.Horizontal };
                header0.Children.Add(header);
                return header0;
            });

            listView.ItemsSource = table.Data;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout lineLayout = new StackLayout { Orientation = StackOrientation.Horizontal,  };
                int fieldIndex = 0;
                foreach (TableColumn tableHeader in table.Columns)
                {
                    if (tableHeader.Width <= 0)
                    {
                        fieldIndex++;
                        continue;
                    }

                    Label fieldLabel = new Label { HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center };
                    fieldLabel.SetBinding(Label.TextProperty, new Binding("[" + fieldIndex.ToString() + "]"));
                    
                    if (tableHeader.HAlign == -1)
                    {
                        fieldLabel.HorizontalTextAlignment = TextAlignment.Start;
                    }
                    else if (tableHeader.HAlign == 0)
                    {
                        fieldLabel.HorizontalTextAlignment = TextAlignment.Center;
                    }
                    else if (tableHeader.HAlign == 1)
                    {
                        fieldLabel.HorizontalTextAlignment = TextAlignment.End;
                    }

                    fieldLabel.WidthRequest = tableHeader.Width;
                    lineLayout.Children.Add(fieldLabel);
                    fieldIndex++;
                }
                return new ViewCell { View = lineLayout };
            });

            // Same width rule as the single-list overload: sum all column widths and force
            // landscape when the rows' list is narrower.
            int width = 0;
            foreach (TableColumn tableHeader in table.Columns)
            {
                width += tableHeader.Width;
            }
            if (listView.Width < width)
            {
                DependencyService.Get<IOrientationHandler>().ForceLandscape();
            }
        }

        public static void PlayAudio(string data)
        {
            // One shared player instance. For any string other than the three listed, no file is
            // loaded but Play is still called on that shared player.
            var player = Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Current;
            switch (data)
            {
                case "Beep":
                    player.Load("Beep.mp3");
                    break;
                case "Ok":
                    player.Load("Ok.mp3");
                    break;
                case "Alarm":
                    player.Load("Alarm.mp3");
                    break;
            }
            player.Play();
        }

        /// <summary>
        /// Looks the file up in Cache by fileName first, and on a hit decodes it with no network
        /// call. On a miss it asks the service and, when the reply's Value is 0 with non-empty
        /// Data, decodes it and caches the base64 text under fileName. Server errors and exceptions
        /// show an alert on page, and in those cases and when Data is empty the result is null.
        /// </summary>
        public static async Task<ImageSource> GetProductImage(Page page, string fileName)
        {
            ImageSource imageSource = null;
            string Base64Str = Cache.GetFile(fileName);
            if (Base64Str == null)
            {
                try
                {
                    HttpClient client = new HttpClient();

                    // fileName is appended to the query as given. The employee number and device
                    // id identify the caller to the service.
                    string url = ServiceBaseAddress + "GetProductImage?employeeNo=" + EmployeeNo + "&deviceId=" + DeviceId.ToString() + "&fileName=" + fileName;
                    // .Result blocks this thread until the reply arrives, even inside the async
                    // method.
                    var response = client.GetStringAsync(url).Result;
                    Result result = JsonConvert.DeserializeObject<Result>(response);
                    if (result.Value == 0)
                    {
                        if (result.Message != null && result.Message != "")
                            await page.DisplayAlert("注意", result.Message, "关闭");

                        // The comparison is with string.Empty only. A null Data reaches
                        // FromBase64String, throws, and ends in the catch with the network alert.
                        if (result.Data != string.Empty)
                        {
                            var imgStr = Convert.FromBase64String(result.Data);
                            // The decoded bytes are captured once, and the factory opens a new
                            // MemoryStream over them each time the image is loaded, so the source
                            // can be displayed more than once.
                            imageSource = ImageSource.FromStream(() => new MemoryStream(imgStr));

                            // Caching the base64 text rather than the ImageSource means later
                            // calls decode it again, as in the else branch.
                            Cache.AddFile(fileName, result.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                var imgStr = Convert.FromBase64String(Base64Str);
                imageSource = ImageSource.FromStream(() => new MemoryStream(imgStr));
            }

            return imageSource;
        }

        /// <summary>
        /// Same flow as GetProductImage, but against the GetProcessFile operation with an empty
        /// employeeNo, so only the device id identifies the caller.
        /// </summary>
        public static async Task<ImageSource> GetProcessFile(Page page, string fileName)
        {
            ImageSource imageSource = null;
            string Base64Str = Cache.GetFile(fileName);
            if (Base64Str == null)
            {
                try
                {
                    HttpClient client = new HttpClient();

                    string url = ServiceBaseAddress + "GetProcessFile?employeeNo=&deviceId=" + DeviceId.ToString() + "&fileName=" + fileName;
                    var response = client.GetStringAsync(url).Result;
                    Result result = JsonConvert.DeserializeObject<Result>(response);
                    if (result.Value == 0)
                    {
                        if (result.Message != null && result.Message != "")
                            await page.DisplayAlert("注意", result.Message, "关闭");

                        if (result.Data != string.Empty)
                        {
                            var imgStr = Convert.FromBase64String(result.Data);
                            imageSource = ImageSource.FromStream(() => new MemoryStream(imgStr));

                            Cache.AddFile(fileName, result.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            else
            {
                var imgStr = Convert.FromBase64String(Base64Str);
                imageSource = ImageSource.FromStream(() => new MemoryStream(imgStr));
            }

            return imageSource;
        }

        /// <summary>
        /// Fetches a process file's base64 content from Cache or from the service, with the same
        /// alert handling as GetProcessFile. A null fileName returns at once without any request.
        /// </summary>
        public static async Task OpenProcessFile(Page page, string fileName)
        {
            if (fileName == null)
                return;

            string strFileCache = Cache.GetFile(fileName);

            if (strFileCache == null)
            {
                try
                {
                    HttpClient client = new HttpClient();

                    string url = ServiceBaseAddress + "GetProcessFile?employeeNo=&deviceId=" + DeviceId.ToString() + "&fileName=" + fileName;
                    var response = client.GetStringAsync(url).Result;
                    Result result = JsonConvert.DeserializeObject<Result>(response);
                    if (result.Value == 0)
                    {
                        if (result.Message != null && result.Message != "")
                            await page.DisplayAlert("注意", result.Message, "关闭");

                        if (result.Data != string.Empty)
                        {
                            strFileCache = result.Data;

                            // A freshly fetched file is stored under the MD5 hex of its base64
                            // text, computed by GetMd5, rather than under fileName.
                            Cache.AddFile(Global.GetMd5(strFileCache), result.Data);
                        }
                    }
                    else
                    {
                        await page.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception)
                {
                    await page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }

            if (strFileCache == null)
                return;

            var imgStr = Convert.FromBase64String(strFileCache);
            string type = fileName.Split('.')[1];
        }

        /// <summary>
        /// Empty until the first successful fetch, then reused for every call. ClearUserToken and
        /// the IsLogin setter reset it.
        /// </summary>
        private static Guid _UserToken = Guid.Empty;
        /// <summary>
        /// Synchronously asks the service for a token tied to the employee number and device id,
        /// and parses Data as a Guid. On any failure the cached value stays Guid.Empty, so the next
        /// call tries again. Alerts are not awaited, so the method returns without waiting for the
        /// user to close them.
        /// </summary>
        public static Guid GetUserToken(Page page)
        {
            if (_UserToken == Guid.Empty)
            {
                try
                {
                    HttpClient client = new HttpClient();

                    string url = ServiceBaseAddress + "GetUserToken?employeeNo=" + EmployeeNo + "&deviceId=" + DeviceId.ToString();
                    var response = client.GetStringAsync(url).Result;
                    Result result = JsonConvert.DeserializeObject<Result>(response);
                    if (result.Value == 0)
                    {
                        if (result.Message != "")
                            page.DisplayAlert("注意", result.Message, "关闭");

                        // Guid.Parse throws on malformed Data, which lands in the catch and shows
                        // the network alert.
                        _UserToken = Guid.Parse(result.Data);
                    }
                    else
                    {
                        page.DisplayAlert("错误", result.Message, "关闭");
                    }
                }
                catch (Exception)
                {
                    // page is checked only here, so a null page suppresses the network alert.
                    if (page != null)
                        page.DisplayAlert("错误", "无法获取数据，请检查网络是否连通。", "关闭");
                }
            }
            return _UserToken;
        }

        /// <summary>
        /// Forces the next GetUserToken call to ask the server again.
        /// </summary>
        public static void ClearUserToken()
        {
            _UserToken = Guid.Empty;
        }

        public async static Task<bool> CheckPermission_BlueTooth(Page page)
        {
            bool hasPermission = false;
            // Requests the Bluetooth connect permission directly, without checking first. Anything
            // other than Granted shows a single alert and returns false.
            if (await Permissions.RequestAsync<Brilenor.Ems.Mobile.Droid.BluetoothConnectPermission>() != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "访问蓝牙设备需要蓝牙连接权限。", "关闭");
            }
            else
            {
                hasPermission = true;
            }
            return hasPermission;
        }

        /// <summary>
        /// Returns true at once when location is already granted. On iOS an earlier denial returns
        /// false without prompting. Otherwise the user sees an explanation, then the system
        /// request, and after a refusal two alerts in turn before false is returned.
        /// </summary>
        public async static Task<bool> CheckPermission_Gps(Page page)
        {
            bool hasPermission = false;
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (status == PermissionStatus.Denied && Device.RuntimePlatform == Device.iOS)
            {
                //// Prompt the user to turn on in settings
                //// On iOS once a permission has been denied it may not be requested again from the application
                return false;
            }

            await page.DisplayAlert("提示", "访问低功耗蓝牙设备和考勤功能需要位置权限。", "关闭");

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "访问低功耗蓝牙设备和考勤功能需要位置权限。", "关闭");
            }
            else
            {
                hasPermission = true;
            }
            if (!hasPermission)
            {
                await page.DisplayAlert("没有访问位置的权限", "访问低功耗蓝牙设备和考勤功能需要位置权限。", "关闭");
            }
            return hasPermission;
        }

        /// <summary>
        /// Same flow as CheckPermission_Gps for the camera: explain, request, and after a refusal
        /// show two alerts before returning false.
        /// </summary>
        public async static Task<bool> CheckPermission_Camera(Page page)
        {
            bool hasPermission = false;
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (status == PermissionStatus.Denied && Device.RuntimePlatform == Device.iOS)
            {
                //// Prompt the user to turn on in settings
                //// On iOS once a permission has been denied it may not be requested again from the application
                return false;
            }

            await page.DisplayAlert("提示", "扫描条码需要使用摄像头权限。", "关闭");

            status = await Permissions.RequestAsync<Permissions.Camera>();

            if (status != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "扫描条码需要使用摄像头权限。", "关闭");
            }
            else
            {
                hasPermission = true;
            }

            if (!hasPermission)
            {
                await page.DisplayAlert("没有访问摄像头的权限", "请到手机设置里面授权<聚宝库工票>访问摄像头。", "关闭");
            }
            return hasPermission;
        }

        /// <summary>
        /// Same check-explain-request flow as the camera version, but a refusal shows only one
        /// alert.
        /// </summary>
        public async static Task<bool> CheckPermission_Storage(Page page)
        {
            bool hasPermission = false;
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (status == PermissionStatus.Denied && Device.RuntimePlatform == Device.iOS)
            {
                //// Prompt the user to turn on in settings
                //// On iOS once a permission has been denied it may not be requested again from the application
                return false;
            }

            await page.DisplayAlert("提示", "需要保存登记数据，请允许聚宝库使用存储权限。", "关闭");

            status = await Permissions.RequestAsync<Permissions.StorageWrite>();

            if (status != PermissionStatus.Granted)
            {
                await page.DisplayAlert("错误", "需要保存登记数据，请允许聚宝库使用存储权限。", "关闭");
            }
            else
            {
                hasPermission = true;
            }

            return hasPermission;
        }

        /// <summary>
        /// Pads an odd-length string with one space, encodes it as UTF-16 little-endian (two bytes
        /// per char), and writes each byte as two hex digits in lower case. "AB" gives bytes 41 00
        /// 42 00 and so "41004200". "A" becomes "A " and gives "41002000". A null string throws at
        /// s.Length.
        /// </summary>
        public static string ToHex(string s)
        {
            if (s.Length % 2 != 0)
            {
                s += " ";
            }

            byte[] data = System.Text.Encoding.Unicode.GetBytes(s);
            string result = "";
            for (int i = 0; i < data.Length; i++)
            {
                result += string.Format("{0:X2}", data[i]);
            }

            return result.ToLower();
        }

        public static string GetMd5(string str)
        {
            MD5 md5 = MD5.Create();
            // Encoding.Default sets the bytes that are hashed, so the same text hashes identically
            // only where that default encoding is the same.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(str);

            return GetMd5(bytes);
        }

        /// <summary>
        /// MD5 gives 16 bytes. Each is written as two lower-case hex digits, so the result always
        /// has 32 characters; a byte 0x0A, for example, becomes "0a".
        /// </summary>
        public static string GetMd5(Byte[]  buffer)
        {
            Byte[] toData = MD5.Create().ComputeHash(buffer);

            //根据加密结果的数组进行遍历，把其存储到字符串变量上
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < toData.Length; i++)
            {
                sb.Append(toData[i].ToString("x2"));//转换成字符串，32位
            }
            return sb.ToString();
        }
    }
}
