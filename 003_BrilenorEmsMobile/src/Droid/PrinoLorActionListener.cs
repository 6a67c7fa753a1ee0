using Android.Util;
using Com.PrinoLor;

namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// Told by the push client whether turning push on worked; 0 is success.
    /// </summary>
    public class PrinoLorActionListener : Java.Lang.Object, IPushActionListener
    {
        public void OnStateChanged(int state)
        {
            if (state != 0)
            {
                Log.Error("PrinoLorPush", "TurnOnPush state " + state);
            }
        }
    }
}
