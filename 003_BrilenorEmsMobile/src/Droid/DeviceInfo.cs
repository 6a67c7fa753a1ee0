using Android.OS;

namespace Brilenor.Ems.Mobile.Droid
{
    public class DeviceInfo
    {
        /// <summary>
        /// Maker, model and Android version, e.g. "oppo PBAM00 Android 11".
        /// </summary>
        public string GetDeviceInfo()
        {
            return Build.Manufacturer + " " + Build.Model + " Android " + Build.VERSION.Release;
        }
    }
}
