/*
 * Shows an online support page in an embedded browser, whose back button walks the browser history
 * before leaving the page.
 */
using System;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace Brilenor.Trm.Mobile
{
    public partial class SupportPage : ContentPage
    {
        public SupportPage()
        {
            InitializeComponent();
            Browser.Source = @"http://support.example/ems/mobile/Support_Android.html";
        }

        /// <summary>
        /// Steps back within the browser history first, and pops the page off the navigation stack
        /// only when there is nothing left to go back to.
        /// </summary>
        private void backClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
                return;
            }
            Navigation.PopAsync();
        }

        private void forwardClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoForward)
            {
                Browser.GoForward();
            }
        }
    }
}
