// Stand-ins for the outside push SDKs (Galvorio.Hms.*, Galvorio.Agconnect.Config, Com.Heytap.Msp.Push):
// registering hands out a token, which reaches the app through the callback it gave.
using System;
using System.IO;
using System.Linq;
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
        /// <summary>Issues a token for this device and app id. As the push service does, it hands the
        /// token to the app's messaging service (the one whose intent filter takes MESSAGING_EVENT)
        /// and answers null; with no such service registered, it answers the token itself.</summary>
        public string GetToken(string appId, string scope)
        {
            string token = StandIn.PushTokens.Issue("galvorio", appId);
            var service = StandIn.PushTokens.Registered(typeof(Galvorio.Hms.Push.HmsMessageService), "com.galvorio.push.action.MESSAGING_EVENT");
            if (service == null) return token;
            ((Galvorio.Hms.Push.HmsMessageService)Activator.CreateInstance(service)).OnNewToken(token);
            return null;
        }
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
            // The push service answers later, once Register has returned, on the app's main thread.
            string token = StandIn.PushTokens.Issue("oppo", appKey);
            StandIn.MainLoop.Instance.Post(() => callback.OnRegister(0, token));
        }
    }
}

namespace StandIn
{
    public static class PushTokens
    {
        /// <summary>The app's class that Android would start for an action: a [Service] or
        /// [BroadcastReceiver] of the given base type whose [IntentFilter] names the action.</summary>
        public static Type Registered(Type baseType, string action)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var type in assembly.GetTypes())
                    if (baseType.IsAssignableFrom(type) && type != baseType && !type.IsAbstract
                        && (type.IsDefined(typeof(Android.App.ServiceAttribute), false) || type.IsDefined(typeof(Android.Content.BroadcastReceiverAttribute), false))
                        && type.GetCustomAttributes(typeof(Android.App.IntentFilterAttribute), false).Cast<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                        return type;
            return null;
        }

        public static string AppId = "100000001";
        /// <summary>A token for this phone and app, the same for each registration of one data folder.</summary>
        public static string Issue(string service, string appId)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return service + "-" + BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Phone.DataDir + appId))).Replace("-", "");
        }
    }
}
