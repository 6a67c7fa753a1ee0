namespace Brilenor.Trm.Mobile.Droid
{
    /// <summary>
    /// The package's version, read as EMS reads its own.
    /// </summary>
    public class AppVersion : Brilenor.Ems.Mobile.Droid.AppVersion
    {
    }
}
