/*
 * Contract for reading the installed package's version name and code.
 */
namespace Brilenor.Ems.Mobile
{
    public interface IVersion
    {
        string GetVersionName();
        int GetVersionCode();
    }
}
