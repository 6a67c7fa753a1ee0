using Android.App;

namespace Brilenor.Trm.Mobile.Droid
{
    /// <summary>
    /// TRM's start: EMS's activity does the same work (Forms, preferences for both apps' Globals,
    /// the DependencyService implementations, scan results to the visible page) and loads TRM's App.
    /// </summary>
    [Activity(Label = "聚宝库运输", MainLauncher = true)]
    public class MainActivity : Brilenor.Ems.Mobile.MainActivity
    {
        protected override Xamarin.Forms.Application CreateApplication()
        {
            return new App();
        }
    }
}
