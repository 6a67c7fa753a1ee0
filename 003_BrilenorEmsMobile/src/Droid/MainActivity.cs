using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Galvorio.Hms.Hmsscankit;
using Galvorio.Hms.Ml.Scan;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    [Activity(Label = "聚宝库", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity Instance;
        // The WebView's file chooser keeps its callback and the camera's target here until the
        // chooser's result comes back.
        public static IValueCallback UploadMessage;
        public static Android.Net.Uri mCapturedImageURI;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Instance = this;
            // The printers take GBK text (code page 936).
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            Forms.Init(this, savedInstanceState);
            var preferences = new Droid.UserPreferences();
            App.Init(preferences);
            // The pages EMS opens from the sister app (SettingPage, AdminMainPage...) keep their
            // settings through its Global, so both read the same preferences.
            Brilenor.Trm.Mobile.App.Init(preferences);
            DependencyService.Register<IOrientationHandler, Droid.MyOrientation>();
            DependencyService.Register<ICloseAppService, Droid.ImpDroidCloseAppService>();
            LoadApplication(CreateApplication());
        }

        protected virtual Xamarin.Forms.Application CreateApplication()
        {
            return new App();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == Droid.Constants.RequestCodeScanOne && resultCode == Android.App.Result.Ok && data != null)
            {
                if (data.GetParcelableExtra(ScanUtil.Result) is HmsScan scan)
                {
                    OnBarcode(scan.OriginalValue);
                }
            }
            // The WebView's file chooser (request code 1): the picked image, else the camera's photo.
            if (requestCode == 1 && UploadMessage != null)
            {
                UploadMessage.OnReceiveValue(resultCode == Android.App.Result.Ok ? data?.Data ?? mCapturedImageURI : null);
                UploadMessage = null;
            }
        }

        /// <summary>
        /// Hands a scanned code to the visible page's OnBarcode(string), which each scanning page has.
        /// </summary>
        static void OnBarcode(string code)
        {
            Page page = Xamarin.Forms.Application.Current.MainPage;
            var modal = page.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                page = modal[modal.Count - 1];
            }
            if (page is NavigationPage navigation)
            {
                page = navigation.CurrentPage;
            }
            page.GetType().GetMethod("OnBarcode", new[] { typeof(string) })?.Invoke(page, new object[] { code });
        }
    }
}
