using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Core.App;
using Galvorio.Hms.Push;

namespace Brilenor.Ems.Mobile.Droid
{
    [Service(Exported = true), IntentFilter(new[] { "com.galvorio.push.action.MESSAGING_EVENT" })]
    public class GalvorioMessagingService : HmsMessageService
    {
        private static readonly string PUSHDEMO_ACTION = "com.companyname.pushdemo.action";      

        public override void OnMessageReceived(RemoteMessage message)
        {
        }

        // HMS calls this when a token is issued or refreshed; it is forwarded under the same
        // "galvorio" tag that GetToken_Galvorio uses.
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            PhoneMessageService.TrigeNewTokenEvent("galvorio", token);
        }
    }
}
