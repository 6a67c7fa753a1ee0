// Stand-ins for the outside push SDKs (Galvorio.Hms.*, Galvorio.Agconnect.Config, Com.Heytap.Msp.Push):
// registering hands out a token, which reaches the app through the callback it gave.
using System;
using System.IO;
using Android.Content;
using Android.Runtime;

namespace Galvorio.Hms.Opendevice { public class OpenDevice : Java.Lang.Object { } }

namespace Galvorio.Hms.Push
{
    public class RemoteMessage : Java.Lang.Object { }
    public class HmsMessageService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}

namespace Galvorio.Hms.Aaid
{
    public class HmsInstanceId : Java.Lang.Object
    {
        public static HmsInstanceId GetInstance(Context context) { return new HmsInstanceId(); }
        /// <summary>Issues a token for this device and app id.</summary>
        public string GetToken(string appId, string scope) { return StandIn.PushTokens.Issue("galvorio", appId); }
    }
}

namespace Galvorio.Agconnect.Config
{
    public abstract class LazyInputStream : Java.Lang.Object
    {
        protected LazyInputStream(Context context) { }
        public abstract Stream Get(Context context);
    }
    public class AGConnectServicesConfig : Java.Lang.Object
    {
        public static AGConnectServicesConfig FromContext(Context context) { return new AGConnectServicesConfig(); }
        public string GetString(string path) { return path == "client/app_id" ? StandIn.PushTokens.AppId : null; }
    }
}

namespace Com.Heytap.Msp.Push.Mode { public class MessageType : Java.Lang.Object { } }

namespace Com.Heytap.Msp.Push.Callback
{
    public interface ICallBackResultService : IJavaObject
    {
        void OnRegister(int responseCode, string registerID);
        void OnUnRegister(int p0);
        void OnGetPushStatus(int p0, int p1);
        void OnSetPushTime(int p0, string p1);
        void OnGetNotificationStatus(int p0, int p1);
        void OnError(int p0, string p1);
    }
}

namespace Com.Heytap.Msp.Push
{
    public static class HeytapPushManager
    {
        static bool initialised;
        public static void Init(Context context, bool needLog) { initialised = true; }
        public static bool IsSupportPush { get { return initialised && StandIn.Phone.Brand.ToLower() is "oppo" or "oneplus"; } }
        public static void Register(Context context, string appKey, string appSecret, Com.Heytap.Msp.Push.Callback.ICallBackResultService callback)
        {
            callback.OnRegister(0, StandIn.PushTokens.Issue("oppo", appKey));
        }
    }
}

namespace StandIn
{
    public static class PushTokens
    {
        public static string AppId = "100000001";
        /// <summary>A token for this phone and app, the same for each registration of one data folder.</summary>
        public static string Issue(string service, string appId)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return service + "-" + BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Phone.DataDir + appId))).Replace("-", "");
        }
    }
}
