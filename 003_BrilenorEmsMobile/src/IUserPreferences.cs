namespace Brilenor.Ems.Mobile
{
    /// <summary>
    /// Where the apps keep their settings; the platform hands its implementation to App.Init.
    /// </summary>
    public interface IUserPreferences
    {
        /// <summary>
        /// Null for a key that was never set.
        /// </summary>
        string GetString(string key);
        void SetString(string key, string value);
        void DeleteString(string key);
    }
}
