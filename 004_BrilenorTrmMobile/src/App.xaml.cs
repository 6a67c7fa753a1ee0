/*
 * Sets up the Xamarin.Forms app: static screen size fields, a preferences store injected through
 * Init, and a navigation page rooted at MenuPage; it calls UpdateApp.CheckForUpdate on start and
 * Global.TrigerAppResumEvent on resume.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Trm.Mobile
{
    public partial class App : Application
    {
        
        public static int ScreenWidth;
        public static int ScreenHeight;

        public static IUserPreferences UserPreferences { get; private set; }
        /// <summary>
        /// Must run before anything reads UserPreferences, such as Cache, which dereferences it
        /// directly.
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
            Global.TrigerAppResumEvent();

        }


    }
}
