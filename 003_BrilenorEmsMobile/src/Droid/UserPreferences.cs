/*
 * Keeps string settings in one private shared-preferences file named after the package, opened
 * once when each instance is built. Reads return null for unset keys, and each write or removal is
 * applied on its own edit.
 */
using Android.App;
using Android.Content;

namespace Brilenor.Ems.Mobile.Droid
{
    /// <summary>
    /// IUserPreferences over Android's shared preferences of the app's package.
    /// </summary>
    public class UserPreferences : IUserPreferences
    {
        private readonly ISharedPreferences preferences =
            Application.Context.GetSharedPreferences(Application.Context.PackageName, FileCreationMode.Private);

        public string GetString(string key)
        {
            return preferences.GetString(key, null);
        }

        public void SetString(string key, string value)
        {
            preferences.Edit().PutString(key, value).Apply();
        }

        public void DeleteString(string key)
        {
            preferences.Edit().Remove(key).Apply();
        }
    }
}
