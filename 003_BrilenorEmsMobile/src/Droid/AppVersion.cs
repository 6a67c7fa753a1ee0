using Android.App;

namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// The version name and code of the installed package, as its manifest gives them.
    /// </summary>
    public class AppVersion : IVersion
    {
        public string GetVersionName()
        {
            var context = Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public int GetVersionCode()
        {
            var context = Application.Context;
            return (int)context.PackageManager.GetPackageInfo(context.PackageName, 0).LongVersionCode;
        }
    }
}
