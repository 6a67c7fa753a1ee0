/*
 * Closes the app by killing its own process, skipping normal activity shutdown.
 */
using Android.OS;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile.Droid
{
    public class ImpDroidCloseAppService : ICloseAppService
    {
        public void CloseApp()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
