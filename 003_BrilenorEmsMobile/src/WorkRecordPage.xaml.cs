using System;
using Xamarin.Forms;

namespace Brilenor.Ems.Mobile
{
    /// <summary>
    /// The user's own work records: the web app's MobileNet_WorkRecord function, as the sister
    /// app's tile of the same key opens it.
    /// </summary>
    public partial class WorkRecordPage : ContentPage
    {
        bool IsLoaded;

        public WorkRecordPage()
        {
            InitializeComponent();
            Appearing += WorkRecordPage_Appearing;
        }

        void WorkRecordPage_Appearing(object sender, EventArgs e)
        {
            if (IsLoaded) return;
            IsLoaded = true;
            DependencyService.Get<IOrientationHandler>().AutoOrientation();

            Guid userId = Global.GetUserToken(this);
            if (userId == Guid.Empty) return;
            WebView.Source = new UrlWebViewSource
            {
                Url = Global.WebAppAddress + "Home/SubmitDataSet?userid=" + userId.ToString() + "&args=MobileNet_WorkRecord&nocache=true",
            };
        }

        protected override bool OnBackButtonPressed()
        {
            if (WebView.CanGoBack)
            {
                WebView.GoBack();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
