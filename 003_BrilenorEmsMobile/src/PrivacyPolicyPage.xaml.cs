/*
 * Shows the privacy policy, loaded from the web app, in a WebView and records the user's choice in
 * Global.IsAcceptedPrivacyPolicy. Rejecting closes the app through a platform service; accepting
 * dismisses the page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public PrivacyPolicyPage()
        {
            InitializeComponent();
            this.Appearing += PrivacyPolicy_Appearing;

            AcceptButton.Clicked += AcceptButton_Clicked;
            RejectButton.Clicked += RejectButton_Clicked;

            var ges = new TapGestureRecognizer();
            ges.Tapped += (s, e) => OnBack(s, e);
            this.BackImg.GestureRecognizers.Add(ges);
        }

        private void RejectButton_Clicked(object sender, EventArgs e)
        {
            Global.IsAcceptedPrivacyPolicy = false;
            DependencyService.Get<ICloseAppService>().CloseApp();
        }

        private void AcceptButton_Clicked(object sender, EventArgs e)
        {
            Global.IsAcceptedPrivacyPolicy = true;
            // A page found on the navigation stack was pushed, so it is popped from there.
            // Otherwise it is treated as modal and popped from the modal stack.
            if (Navigation.NavigationStack.Contains(this) ) //是新建页
                Navigation.PopAsync();
            else
                Navigation.PopModalAsync();
        }

        private void PrivacyPolicy_Appearing(object sender, EventArgs e)
        {
            // The source is reset on every appearance, so the page reloads each time it is shown.
            this.WebView.Source = new UrlWebViewSource
            {
                Url = Global.WebAppAddress + "Home/PrivacyPolicy",
            };
        }

        private void OnBack(object sender, EventArgs e)
        {
        }
    }
}
