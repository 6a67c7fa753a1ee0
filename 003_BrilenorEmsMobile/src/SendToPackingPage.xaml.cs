using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendToPackingPage : ContentPage
    {

        private bool IsLoaded;

        public SendToPackingPage()
        {
            this._LabelText = "正尝试连接服务…";
            this._LoginInfo = "";
            this.InitializeComponent();
            this.WebView.Navigating += WebView_Navigating;
            this.WebView.Navigated += WebView_Navigated;
            this.Appearing += SendToPackingPage_Appearing;


            // Appends the version name and code to the title, for example " V1.2.15" for name
            // "1.2" and code 15.
            this.Title = this.Title + " V" + Global.AppVersion.GetVersionName() + "." + Global.AppVersion.GetVersionCode();


            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { this.OnBack(s, e); };
            this.BackImg.GestureRecognizers.Add(tap);
        }


        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {

        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {

        }

        private void SendToPackingPage_Appearing(object sender, EventArgs e)
        {
            // Appearing fires again whenever this page becomes visible after a pushed or modal
            // page closes; the flag keeps orientation setup and the web page load to the first
            // appearance that loads it, so a reload doesn't lose the browser history.
            if (this.IsLoaded)
            {
                return;
            }

            //自动旋转
            DependencyService.Get<IOrientationHandler>().AutoOrientation();

            Guid userid = Global.GetUserToken(this);
            // With an empty token no address is set and the web view stays blank until a later
            // appearance finds one.
            if (userid != Guid.Empty)
            {
                this.IsLoaded = true;
                this.WebView.Source = new UrlWebViewSource() { Url = Global.WebAppAddress + "Home/FindManOrder?userid=" + userid.ToString() };
            }

        }

        private string _LabelText;
        public string LabelText
        {
            set
            {
                this._LabelText = value;
                this.OnPropertyChanged(nameof(this.LabelText));
            }
            get
            {
                return this._LabelText;
            }

        }

        private string _LoginInfo;
        public string LoginInfo
        {
            set
            {
                this._LoginInfo = value;
                this.OnPropertyChanged(nameof(this.LoginInfo));
            }
            get
            {
                return this._LoginInfo;
            }

        }


        /// <summary>
        /// Returning true always consumes the hardware back press, so the system never closes the
        /// page itself; stepping back in the browser or popping the modal is the only exit.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (this.WebView.CanGoBack)
            {
                this.WebView.GoBack();
            }
            else
            {
                // Closes the page with PopModalAsync, so this page only closes this way when it
                // was pushed modally.
                this.Navigation.PopModalAsync();
            }
            return true;
        }

        private void OnBack(object sender, EventArgs e)
        {
            if (this.WebView.CanGoBack)
            {
                this.WebView.GoBack();
            }
            else
            {
                this.Navigation.PopModalAsync();
            }
        }


    }
}
