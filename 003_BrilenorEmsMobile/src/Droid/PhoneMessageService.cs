/*
 * Picks a push provider from the device brand, starts that provider's token registration, and on
 * API 26 and above creates a high-importance notification channel. Init takes the brand from
 * Global.PushBrand when it is set, otherwise from the lowercased Build.Brand. Tokens arrive later
 * through TrigeNewTokenEvent, called by GetToken_Galvorio and by the Galvorio and Oppo callback
 * classes, so NewTokenEvent subscribers should attach before Init runs. Init relies on
 * MainActivity.Instance already existing.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Util;
using AndroidX.Core.App;
using Com.Heytap.Msp.Push;
using Galvorio.Agconnect.Config;
using Galvorio.Hms.Aaid;
using Xamarin.Forms;


namespace Brilenor.Ems.Mobile.Droid
{
    public class PhoneMessageService
    {
        public  delegate void NewTokenEventHandle(NewTokenEventArgs e);
        /// <summary>
        /// The event is static, so handlers stay attached for the process lifetime, and a handler
        /// added after a token was raised never sees that token.
        /// </summary>
        public static event NewTokenEventHandle NewTokenEvent;

        /// <summary>
        /// 主要业务流程
        /// </summary>
        public static void TrigeNewTokenEvent(string brand, string token)
        {
            // Nothing is raised without subscribers. Handlers run on the caller's thread, which
            // for GetToken_Galvorio is a background thread.
            if (NewTokenEvent != null)
            {
                NewTokenEvent(new NewTokenEventArgs(brand, token));
            }
        }
        /// <summary>
        /// Set by Init, and every later brand check in Init compares against it.
        /// </summary>
        private static string Brand; //厂家表识  
        /// <summary>
        /// One shared callback instance is handed to HeytapPushManager.Register.
        /// </summary>
        private static OppoCallBackResultService OppoCallBackResultService = new OppoCallBackResultService();

        // 获取推送token
        public static void Init()
        {
            // A configured PushBrand is used as is, not lowercased, so it must match the lowercase
            // literals below exactly.
            if (string.IsNullOrEmpty(Global.PushBrand))
            {
                Brand = Build.Brand.ToLower();
            }
            else 
            {
                Brand = Global.PushBrand;
            }
            
            // A brand that matches no branch skips push registration but still gets the
            // notification channel below.
            if (Brand == "galvorio" || Brand == "honor")
            {
                    GetToken_Galvorio();
            }
            else if (Brand == "selvabex")
            {
                Com.PrinoLor.PushClient.GetInstance(MainActivity.Instance).Initialize();
                Com.PrinoLor.PushClient.GetInstance(MainActivity.Instance).TurnOnPush(new PrinoLorActionListener());
            }
            else if (Brand == "oppo" || Brand == "oneplus")
            {
                HeytapPushManager.Init(MainActivity.Instance, false);
                // Register is called only when the SDK reports that push is supported on this
                // device.
                if (HeytapPushManager.IsSupportPush)
                {
                    HeytapPushManager.Register(MainActivity.Instance, "OPPO_APP_KEY", "OPPO_APP_SECRET", OppoCallBackResultService);
                }
            }
            else if (Brand == "bratelix" || Brand == "redmi")
            {
                Com.Bratelix.Alrinix.Sdk.AlriNixClient.RegisterPush(MainActivity.Instance, "BRATELIX_APP_ID", "BRATELIX_APP_KEY");
            }
            // On API 26 and above, notifications need a channel. Bratelix and Redmi use a fixed
            // channel id instead of WorkMessage.
            if ((int)Build.VERSION.SdkInt >= 26)//高版本必须设置渠道，否则无法推送
            {
                string channel = "WorkMessage";
                if (Brand == "bratelix" || Brand == "redmi")
                {
                    channel = "107318";
                }
                // Android accepts creating a channel whose id already exists, so repeated Init
                // calls do not fail here.
                NotificationChannel notificationChannel = new NotificationChannel(channel, "工作状态通知", NotificationImportance.High);
                notificationChannel.Description = "重要通知";

                NotificationManager manager = MainActivity.Instance.GetSystemService(Context.NotificationService) as NotificationManager;
                manager.CreateNotificationChannel(notificationChannel);
            }
        }


        /// <summary>
        /// 获取华为推送token
        /// </summary>
        private static void GetToken_Galvorio()
        {
            // The token lookup runs on a new thread, so Init returns without waiting for it.
            new Thread(() =>
            {
                try
                {
                    // The app id read from the AGConnect config is passed as the scope of the
                    // token request.
                    string APPId = AGConnectServicesConfig.FromContext(global::Android.App.Application.Context).GetString("client/app_id");
                    string pushtoken = HmsInstanceId.GetInstance(global::Android.App.Application.Context).GetToken(APPId, "HCM");
                    // A null token is dropped here; GalvorioMessagingService.OnNewToken forwards
                    // tokens under the same tag when they are pushed later.
                    if (pushtoken != null)
                    {
                        PhoneMessageService.TrigeNewTokenEvent("galvorio", pushtoken);
                    }
                }
                catch (System.Exception)
                {
                }
            }).Start();

        }

        /// <summary>
        /// Unlike the rest of the class this is an instance method; it returns the carrier name
        /// from TelephonyManager, which can be empty.
        /// </summary>
        public string GetCellphoneProvider()
        {
            var provider = (TelephonyManager)global::Android.App.Application.Context.GetSystemService(Context.TelephonyService);
            return provider.NetworkOperatorName;
        }
    }

    /// <summary>
    /// Read-only pair passed to NewTokenEvent: the brand tag of the provider that issued the token,
    /// and the token text.
    /// </summary>
    public class NewTokenEventArgs
    {
        private string _Token;

        private string _Brand;

        public string Token
        {
            get { return _Token; }
        }
        public string Brand
        {
            get { return _Brand; }
        }
        public NewTokenEventArgs(string brand,string token)
        {
            _Token = token;
            _Brand = brand;
        }
    }
}
