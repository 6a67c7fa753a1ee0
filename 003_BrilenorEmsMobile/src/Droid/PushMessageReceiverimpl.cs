using Android.App;
using Android.Content;
using Android.Util;
using Com.PrinoLor.Model;
using Com.PrinoLor.Sdk;
using Android;




namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// 消息接收处理通道
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new string[] { "com.selvabex.pushclient.action.RECEIVE" })]
    public class PushMessageReceiverImpl : OpenClientPushMessageReceiver
    {
        
    }
}
