/*
 * Gives subclasses the current Android activity by casting Forms.Context to Activity.
 */
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile.Droid
{
    public class BaseDependencyImplementation
    {
        public Android.App.Activity GetActivity()
        {
            return (Android.App.Activity)Forms.Context;
        }
    }
}
