/*
 * Shows an about page whose web view loads a server page for the signed-in user, with the app
 * version added to the title. Links starting with alipay or weixin go to the system launcher. The
 * hardware back button and the back image both step back through web history first, then close the
 * modal page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();

            // The URL is set on each appearance and only when the user token isn't empty;
            // otherwise the previous source stays.
            Appearing += AboutPage_Appearing;

            WebView.Navigating += WebView_Navigating;

            Title = Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OnBack(s, e);
            BackImg.GestureRecognizers.Add(tap);
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // An index of 0 means the URL begins with that text; cancelling keeps the web view
            // from loading it.
            if (e.Url.IndexOf("alipay") == 0 || e.Url.IndexOf("weixin") == 0)
            {
                e.Cancel = true;
                try
                {
                    Launcher.OpenAsync(new Uri(e.Url));
                }
                catch (Exception)
                {
                }
            }
        }

        private void AboutPage_Appearing(object sender, EventArgs e)
        {
            DependencyService.Get<IOrientationHandler>().AutoOrientation();

            var userid = Global.GetUserToken(this);
            if (userid != Guid.Empty)
            {
                WebView.Source = new UrlWebViewSource
                {
                    Url = Global.WebAppAddress + "Home/About?userid=" + userid.ToString()
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (WebView.CanGoBack)
            {
                WebView.GoBack();
            }
            else
            {
                Navigation.PopModalAsync();
            }
            // Returning true marks the press as handled, so the platform's default back action
            // does not run as well.
            return true;
        }

        void OnBack(object sender, EventArgs e)
        {
            if (WebView.CanGoBack)
            {
                WebView.GoBack();
            }
            else
            {
                Navigation.PopModalAsync();
            }
        }
    }
}
