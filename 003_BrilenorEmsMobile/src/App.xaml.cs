/*
 * Holds app-wide screen size and the preferences store, and starts the UI with MenuPage inside a
 * navigation stack, running an update check each time the app starts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class App : Application
    {
        public static int ScreenWidth;
        public static int ScreenHeight;
        public static IUserPreferences UserPreferences
        {
            get;
            private set;
        }
        /// <summary>
        /// Must run before anything reads UserPreferences, because Cache reads App.UserPreferences
        /// the first time it is used.
        /// </summary>
        public static void Init(IUserPreferences userPreferencesImpl)
        {
            UserPreferences = userPreferencesImpl;
        }
        public App()
        {
            InitializeComponent();
            
            MainPage = new NavigationPage(new MenuPage());
        }

        protected override void OnStart()
        {
            UpdateApp.CheckForUpdate();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
