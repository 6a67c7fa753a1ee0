using Android.App;
using Android.Content;
using Android.Util;
using Galvorio.Hms.Opendevice;
using Galvorio.Hms.Push;




namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// Listens for the same action string as PUSHDEMO_ACTION in GalvorioMessagingService.
    /// </summary>
    [BroadcastReceiver(Exported = true, Enabled = true)]
    [IntentFilter(new[] { "com.companyname.pushdemo.action" })]
    public class MyBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            
        }
    }
}
