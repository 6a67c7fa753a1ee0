/*
 * Shows a support web page in an embedded browser; the back and forward handlers move through its
 * history.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brilenor.Ems.Mobile
{
    public partial class SupportPage : ContentPage
    {
        public SupportPage()
        {
            InitializeComponent ();
            Browser.Source = "http://support.example/mobile/Support_Android.html";
        }
        
        void backClicked(object sender, EventArgs e)
        {
            // Browser history is used first, so the page itself is left only once there is nothing
            // to go back to.
            if(Browser.CanGoBack)
            { 
                Browser.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }
        
         void forwardClicked(object sender, EventArgs e)
        {
            if(Browser.CanGoForward)
            { 
                Browser.GoForward();
            }
        }

        
    }
}
