/*
 * Receives Heytap push SDK callbacks. Only registration does anything: it passes the register ID
 * to PhoneMessageService as a token tagged "oppo". Errors, status queries, push-time results and
 * unregister results are ignored.
 */
using Android.Content;
using Android.OS;
using Com.Heytap.Msp.Push.Callback;
using Com.Heytap.Msp.Push.Mode;

namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// 注册接口
    /// </summary>
    public class OppoCallBackResultService : Java.Lang.Object, ICallBackResultService
    {
        /// <summary>
        /// 主要业务逻辑，取得token
        /// </summary>
        public void OnRegister(int responseCode, string registerID)
        {
            // responseCode is not checked, so the register ID is forwarded whatever the result.
            PhoneMessageService.TrigeNewTokenEvent("oppo", registerID);
        }

        public void OnError(int p0, string p1)
        {
            
        }

        public void OnGetNotificationStatus(int p0, int p1)
        {
            
        }

        public void OnGetPushStatus(int p0, int p1)
        {
            
        }

        public void OnSetPushTime(int p0, string p1)
        {
            
        }

        public void OnUnRegister(int p0)
        {
            
        }
    }
}
