/*
 * Sets the requested screen orientation of the current activity, found through the inherited
 * GetActivity helper. It can lock the screen to landscape, portrait or reverse portrait, or hand
 * rotation back to the user's preference.
 */
using Android.Content.PM;

namespace Brilenor.Ems.Mobile.Droid
{
    public class MyOrientation : BaseDependencyImplementation, IOrientationHandler
    {
        public void ForceLandscape()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.Portrait;
        }
        public void ForcePortraitReverse()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.ReversePortrait;
        }


        public void AutoOrientation()
        {
            GetActivity().RequestedOrientation = ScreenOrientation.User;
        }
    }
}
